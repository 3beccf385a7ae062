/*
 * Drives the checkpoints scenes through Run and checks what W does beside a torch: which torch
 * gets lit and which gets dimmed, the checkpoint tag and respawn point PlayerManager keeps, and
 * how they survive a scene reload. The last test sets the knight's unlock flag in slot 0's globals
 * and checks that the armour moves to the torch while both lights dim and come back.
 */
using KLEngine;
using Xunit;

public class CheckpointTests
{
    /// <summary>
    /// Compared with exact equality, so the lit colour here must match the one the torch gets to
    /// the last digit.
    /// </summary>
    static readonly Vec4 On = new Vec4(0.6862745f, 0.09411765f, 0.8f, 1f);

    /// <summary>
    /// D goes down once and stays down for 60 frames, which walks the player up to Torch1, then W
    /// is tapped over two frames; the first two tests start from this lit state.
    /// </summary>
    static Run LightTorch1() { return new Run("checkpoints", "Level1").Frames(60, "keydown D").Step("keyup D").Step("keydown W").Step("keyup W"); }

    [Fact]
    public void WLightsTheNearTorchDarkensTheOtherAndRespawnsBesideIt()
    {
        // After only 20 frames the player is not yet at a torch, so W must leave Torch1 unlit.
        var far = new Run("checkpoints", "Level1").Frames(20).Step("keydown W").Step("keyup W");
        Assert.NotEqual(On, far.E("Torch1").LightColor);

        var run = LightTorch1();
        Assert.Equal(On, run.E("Torch1").LightColor);
        Assert.Equal(new Vec4(0, 0, 0.39215687f, 1), run.E("Torch2").LightColor);
        Assert.Equal("Checkpoint1", run.Script<PlayerManager>("PlayerManager").checkTag);

        // Moving the player away and running 200 frames checks that he ends up beside Torch1, at
        // the x of about 348 that the reload test reads from respawnPos.
        run.E("LightPlayer").Position = new Vec3(-200, -2100, 0);
        run.Frames(200);
        Assert.InRange(run.E("LightPlayer").Position.x, 347f, 349f);
    }

    [Fact]
    public void TheSavedTorchIsLitAgainWhenTheSceneIsReloaded()
    {
        var run = LightTorch1();
        // PendingScene takes effect on the next Step, so going to Level2 and back reloads Level1
        // from the saved checkpoint.
        run.Engine.PendingScene = "Level2";
        run.Step();
        run.Engine.PendingScene = "Level1";
        run.Frames(3);
        Assert.Equal(On, run.E("Torch1").LightColor);
        Assert.NotEqual(On, run.E("Torch2").LightColor);
        Assert.Equal(348f, run.Script<PlayerManager>("PlayerManager").respawnPos.x);
    }

    [Fact]
    public void OnceTheKnightIsUnlockedLightingATorchMovesTheArmourThereInTheDark()
    {
        var run = new Run("checkpoints", "Level1");
        // Written before the first frame, so the scene starts as if the knight were already
        // unlocked.
        run.Engine.Slots[0].Global["KnightUnlocked"] = "1";
        run.Frames(60, "keydown D").Step("keyup D").Step("keydown W").Frames(3, "keyup W");
        // Just after the light, torch and player are both below 0.35; after 50 more frames both
        // settle at exactly 0.35.
        Assert.True(run.E("Torch1").LightPower < 0.35f);
        run.Frames(10);
        Assert.Equal(new Vec3(348, -80, 0), run.E("KnightPlayer").Position);
        Assert.True(run.E("LightPlayer").LightPower < 0.35f);
        run.Frames(40);
        Assert.Equal(0.35f, run.E("LightPlayer").LightPower);
        Assert.Equal(0.35f, run.E("Torch1").LightPower);
    }
}
