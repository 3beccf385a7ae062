/*
 * Pauses a Level1 run with Esc and checks what PauseManager does: time stops, BGM and SFX pause,
 * and the menu is built relative to a known camera position. Esc, Resume or a lost focus also ends
 * or starts the pause. The other tests cover the restart confirmation and the options page. They
 * reach its toggles and sliders by fixed indices into PauseManager's OptionsMenu array, so
 * reordering that array breaks them.
 */
using KLEngine;
using Xunit;

public class PauseTests
{
    static Run Paused()
    {
        var run = new Run("pause", "Level1").Frames(3);
        // A known camera position lets the test check where the pause menu entities are placed.
        run.Engine.CameraPos = new Vec3(500, 200, 0);
        return run.Step("keydown ESCAPE").Step("keyup ESCAPE");
    }

    [Fact]
    public void EscPausesAtTheCameraAndEscOrResumeUnpauses()
    {
        var run = Paused();
        var pause = run.Script<PauseManager>("PauseManager");
        Assert.True(PauseManager.paused);
        Assert.Equal(0f, run.Engine.TimeScale);
        Assert.True(run.Engine.GroupPaused["BGM"] && run.Engine.GroupPaused["SFX"]);
        Assert.Equal(new Vec3(-150, 400, 1), run.Engine.Get(pause.PauseMenu[4]).Position);

        run.Step("keydown ESCAPE").Step("keyup ESCAPE");
        Assert.False(PauseManager.paused);
        Assert.Equal(1f, run.Engine.TimeScale);
        Assert.False(run.Engine.GroupPaused["BGM"]);
        // Unpausing destroys the menu entities and sets the stored handles back to zero.
        Assert.Equal(System.IntPtr.Zero, pause.PauseMenu[0]);
        Assert.Empty(run.Engine.GetEntitiesOf("Button"));

        // A lost focus pauses like Esc does; a second one while already paused builds no second
        // menu, as the count of two PAUSED lines shows.
        run.Step("focus 0");
        Assert.Equal(0f, run.Engine.TimeScale);
        run.Step("focus 0").Step("click Options").Step("click Resume");
        Assert.Equal(1f, run.Engine.TimeScale);
        Assert.Empty(run.Engine.GetEntitiesOf("OptionsButton"));
        Assert.Equal(2, run.Lines.FindAll(l => l.Contains("text TitleText \"PAUSED\"")).Count);

        // With time already stopped (a tooltip open), Esc doesn't pause.
        run.Engine.TimeScale = 0;
        run.Step("keydown ESCAPE").Step("keyup ESCAPE");
        Assert.False(PauseManager.paused);
        Assert.Empty(run.Engine.GetEntitiesOf("Button"));
        Assert.Equal(0f, run.Engine.TimeScale);
    }

    [Fact]
    public void RestartAsksFirstThenReloadsTheScene()
    {
        var run = Paused().Step("click Restart").Step("click NO");
        // While the restart dialog is open, time stays stopped and PrevScene stays empty; only YES
        // reloads the scene.
        Assert.Equal("", run.Engine.PrevScene);
        Assert.Equal(0f, run.Engine.TimeScale);
        run.Step("click Restart").Step("click YES");
        Assert.Equal("Level1", run.Engine.PrevScene);
        Assert.Equal(1f, run.Engine.TimeScale);
        Assert.False(PauseManager.paused);
    }

    [Fact]
    public void OptionsSetFullscreenVolumesAndSpeedrunWhichTheSceneDataKeeps()
    {
        var run = Paused().Step("click Options");
        var pause = run.Script<PauseManager>("PauseManager");
        // Entries 5, 7, 11, 15 and 19 of OptionsMenu are the fullscreen toggle, the master, music
        // and effects sliders, and the speedrun toggle, as the asserts that follow show.
        run.Engine.Click(run.Engine.Get(pause.OptionsMenu[5]));
        Assert.True(run.Engine.Fullscreen);
        Assert.Equal("ON", run.Engine.Get(pause.OptionsMenu[5]).Text);
        run.Engine.Slide(run.Engine.Get(pause.OptionsMenu[7]), 0.3f);
        run.Engine.Slide(run.Engine.Get(pause.OptionsMenu[11]), 0.4f);
        run.Engine.Slide(run.Engine.Get(pause.OptionsMenu[15]), 0.6f);
        Assert.Equal(0.3f, run.Engine.MasterVolume);
        Assert.Equal(0.4f, run.Engine.GroupVolume["BGM"]);
        Assert.Equal(0.6f, run.Engine.GroupVolume["UISFX"]);
        run.Engine.Click(run.Engine.Get(pause.OptionsMenu[19]));
        Assert.Equal(1, PauseManager.Speedrun);
        // The save action's log line must show Speedrun saved as 1, and Controls then replaces the
        // options page with the key help.
        run.Step("save PauseManager").Step("click Controls");
        Assert.True(run.Has("saved PauseManager Speedrun = 1"));
        Assert.Empty(run.Engine.GetEntitiesOf("OptionsButton"));
        Assert.True(run.Has("text SubtitleText \"A/D - Move\""));

        // A new Run loads the scene again, and Speedrun must be back at 0 afterwards.
        new Run("pause", "Level1");
        Assert.Equal(0, PauseManager.Speedrun);
    }
}
