/*
 * Checks scene transitions in the "transitions" project: walking right in Level1 fades the player,
 * flyers and music before Level2 loads. On arrival the player is walked in with SFX muted until
 * the lights rise, and this holds at a 1/30 s frame step too.
 */
using KLEngine;
using Xunit;

public class TransitionTests
{
    [Fact]
    public void WalkingIntoATransitionFadesTheLightsAndFlyersThenLoadsItsScene()
    {
        // 85 frames of holding D reach the fade but not the scene swap, which the later 20 frames
        // complete.
        var run = new Run("transitions", "Level1").Frames(85, "keydown D");
        // The player's script is off during the fade, so input no longer drives it.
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
        // D is released right after arrival, so any further movement comes from the walk-in
        // itself.
        var run = new Run("transitions", "Level1").Frames(88, "keydown D").Frames(5, "keyup D");
        Assert.Equal("Level2", run.Engine.Scene);
        Entity light = run.E("LightPlayer");
        Assert.Equal(0f, run.Engine.GroupVolume["SFX"]);
        Assert.InRange(light.Position.x, -400f, -360f);
        Assert.Equal(-40f, light.Position.y);
        run.Frames(30);
        Assert.InRange(light.Position.x, -276f, -250f);
        Assert.True(run.E("ToLevel1").ColliderActive);
        // It arrived above the floor, and lands once the walk-in is over.
        Assert.InRange(light.Position.y, -70f, -60f);
        run.Frames(50);
        Assert.Equal(1f, run.Engine.GroupVolume["SFX"]);
        // Once the walk-in ends and SFX is back at full volume, holding D moves the player again.
        run.Frames(20, "keydown D");
        Assert.True(light.Position.x > -200f);

        // At 30 frames a second the lights rise too.
        run = new Run("transitions", "Level1");
        // With a 1/30 s frame step, the frame counts below cover a different span of game time.
        run.Engine.Dt = 1 / 30f;
        run.Frames(45, "keydown D").Frames(150, "keyup D");
        Assert.Equal("Level2", run.Engine.Scene);
        Assert.Equal(1f, run.Engine.GlobalLight);
        Assert.Equal(1f, run.Engine.GroupVolume["SFX"]);
    }

    [Fact]
    public void ArrivingWithTheInwardKeyHeldThePlayerWalksInItself()
    {
        // D stays held through the scene swap and the arrival.
        var run = new Run("transitions", "Level1").Frames(110, "keydown D");
        Assert.Equal("Level2", run.Engine.Scene);
        run.Frames(40);
        Entity light = run.E("LightPlayer");
        Assert.True(light.Position.x > -200f);
        Assert.True(run.E("ToLevel1").ColliderActive);
        Assert.InRange(light.Position.y, -70f, -60f);
    }
}
