using KLEngine;
using Xunit;

public class TransitionTests
{
    [Fact]
    public void WalkingIntoATransitionFadesTheLightsAndFlyersThenLoadsItsScene()
    {
        var run = new Run("transitions", "Level1").Frames(85, "keydown D");
        Assert.False(run.E("LightPlayer").Enabled(ComponentType.eScript));
        Assert.Equal("LightPlayer", PlayerManager.playerTransitionedFrom);
        Assert.True(run.Engine.GetEntitiesOf("FlyerPart")[0].Color.w < 0.5f);
        Assert.True(run.Engine.GroupVolume["BGM"] < 1f);
        Assert.Equal("Level1", run.Engine.Scene);
        run.Frames(20);
        Assert.Equal("Level2", run.Engine.Scene);
    }

    [Fact]
    public void ArrivingThePlayerIsWalkedInFromTheWayBackWithSoundMutedUntilTheLightsRise()
    {
        var run = new Run("transitions", "Level1").Frames(110, "keydown D").Step("keyup D");
        Assert.Equal("Level2", run.Engine.Scene);
        run.Step();
        Entity light = run.E("LightPlayer");
        Assert.Equal(0f, run.Engine.GroupVolume["SFX"]);
        Assert.InRange(light.Position.x, -400f, -360f);
        Assert.False(light.Enabled(ComponentType.eScript));
        run.Frames(30);
        Assert.InRange(light.Position.x, -276f, -250f);
        Assert.True(light.Enabled(ComponentType.eScript));
        Assert.True(run.E("ToLevel1").ColliderActive);
        run.Frames(50);
        Assert.Equal(1f, run.Engine.GroupVolume["SFX"]);
        run.Frames(20, "keydown D");
        Assert.True(light.Position.x > -200f);
    }
}
