using KLEngine;
using Xunit;

public class CheckpointTests
{
    static readonly Vec4 On = new Vec4(0.6862745f, 0.09411765f, 0.8f, 1f);

    static Run LightTorch1() { return new Run("checkpoints", "Level1").Frames(60, "keydown D").Step("keyup D").Step("keydown W").Step("keyup W"); }

    [Fact]
    public void WLightsTheNearTorchDarkensTheOtherAndRespawnsBesideIt()
    {
        var far = new Run("checkpoints", "Level1").Frames(20).Step("keydown W").Step("keyup W");
        Assert.NotEqual(On, far.E("Torch1").LightColor);

        var run = LightTorch1();
        Assert.Equal(On, run.E("Torch1").LightColor);
        Assert.Equal(new Vec4(0, 0, 0.39215687f, 1), run.E("Torch2").LightColor);
        Assert.Equal("Checkpoint1", run.Script<PlayerManager>("PlayerManager").checkTag);

        run.E("LightPlayer").Position = new Vec3(-200, -2100, 0);
        run.Frames(200);
        Assert.InRange(run.E("LightPlayer").Position.x, 347f, 349f);
    }

    [Fact]
    public void TheSavedTorchIsLitAgainWhenTheSceneIsReloaded()
    {
        var run = LightTorch1();
        run.Engine.PendingScene = "Level2";
        run.Step();
        run.Engine.PendingScene = "Level1";
        run.Frames(3);
        Assert.Equal(On, run.E("Torch1").LightColor);
        Assert.NotEqual(On, run.E("Torch2").LightColor);
        Assert.Equal(348f, run.Script<PlayerManager>("PlayerManager").respawnPos.x);
    }
}
