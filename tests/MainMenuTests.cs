/*
 * Walks through the main menu as a player would, spreading key presses and clicks over frame
 * counts long enough for camera pans and fades to finish. The tests cover the save slot screen,
 * starting a new game, continuing a saved scene, deleting a slot, the options and controls pages,
 * and the quit and credits buttons. Save files are tab-separated key and value lines in a fresh
 * temporary directory for each Run unless one is passed in, so the tests do not share saves.
 */
using System.IO;
using KLEngine;
using Xunit;

public class MainMenuTests
{
    /// <summary>
    /// Loads MainMenu directly, optionally on a prepared save directory, and runs 60 frames before
    /// the tests click anything.
    /// </summary>
    static Run Menu(string saves = null) { return new Run("menu", "MainMenu", null, saves).Frames(60); }

    [Fact]
    public void PressAKeyPlayAnEmptySlotAndStartANewGameInIntro()
    {
        var run = new Run("menu", "SplashScreen").Frames(3, "keydown SPACE").Frames(30, "keyup SPACE");
        Assert.Equal("MainMenu", run.Engine.Scene);
        Assert.False(run.E("PlayButton").ButtonActive);
        // Until a key is pressed, the play button is inactive and far off screen; ENTER brings it
        // to x 0.
        Assert.Equal(-69420f, run.E("PlayButton").Position.x);
        run.Frames(60, "keydown ENTER");
        Assert.True(run.E("PlayButton").ButtonActive);
        Assert.Equal(0f, run.E("PlayButton").Position.x);
        // Both fades run to their ends.
        run.Frames(120, "keyup ENTER");
        Assert.True(run.E("PressKeyPrompt").Color.w < 0.01f);
        Assert.True(run.E("PlayButton").ButtonColor.w > 0.95f);

        run.Frames(40, "click PlayButton");
        // Each click starts a camera pan, and 40 frames are enough for the camera to land within
        // the checked range.
        Assert.InRange(run.Engine.CameraPos.y, -3000f, -2850f);
        run.Frames(40, "click SaveFileButton1");
        Assert.Equal("No save data", run.E("EpisodeText").Text);
        Assert.InRange(run.Engine.CameraPos.x, 1800f, 1920f);
        // The scene changes between 180 and 220 frames after Start, and slot 1 becomes the current
        // save.
        run.Frames(180, "click StartButton");
        Assert.Equal("MainMenu", run.Engine.Scene);
        run.Frames(40);
        Assert.Equal("Intro", run.Engine.Scene);
        Assert.Equal(1, run.Engine.CurrentSave);
    }

    [Fact]
    public void AUsedSlotShowsItsInfoContinuesItsSceneAndCanBeDeleted()
    {
        string saves = Run.NewSaveDir();
        Directory.CreateDirectory(saves);
        // The time is read as milliseconds: 3723456 is 1 h, 2 min and 3.456 s, as the playtime
        // text shows. The score is shown out of 50, and Level2 is shown as ACT II.
        File.WriteAllLines(Path.Combine(saves, "save2.txt"), new[] { "score\t7", "time\t3723456", "scene\tLevel2", "date\t2026-12-01\t10:00" });
        var run = Menu(saves);
        Assert.Equal("EMPTY", run.E("SaveFileLabel1").Text);
        Assert.NotEqual("EMPTY", run.E("SaveFileLabel2").Text);
        run.Step("click PlayButton").Step("click SaveFileButton2");
        Assert.Equal("ACT II", run.E("EpisodeText").Text);
        Assert.Equal("Playtime: 01:02:03.456", run.E("PlaytimeText").Text);
        Assert.Equal("7/50", run.E("CollectibleText").Text);
        Assert.Equal("2026-12-01 10:00", run.E("SaveTimeText").Text);

        // NO must keep the file; the second DELETE with YES removes it, and the slot label reads
        // EMPTY one frame later.
        run.Step("click DeleteButton").Step("click NO");
        Assert.True(File.Exists(Path.Combine(saves, "save2.txt")));
        // DELETE's listener outlives the dialog and a collection.
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        run.Step("click DeleteButton").Step("click YES").Step();
        Assert.False(File.Exists(Path.Combine(saves, "save2.txt")));
        Assert.Equal("EMPTY", run.E("SaveFileLabel2").Text);

        // A fresh Run on the same directory sees the newly written slot 3, and continuing it loads
        // the scene saved there.
        File.WriteAllLines(Path.Combine(saves, "save3.txt"), new[] { "score\t2", "time\t10", "scene\tLevel3", "date\t2026-12-01\t10:00" });
        run = Menu(saves).Step("click PlayButton").Step("click SaveFileButton3").Step("click StartButton").Frames(220);
        Assert.Equal("Level3", run.Engine.Scene);
        Assert.Equal(3, run.Engine.CurrentSave);

        // Back to the menu through the pause menu and on into the same slot: the menu is not its scene.
        run.Step("keydown ESCAPE").Step("keyup ESCAPE").Step("click Main Menu").Step("click YES").Step();
        Assert.Equal("MainMenu", run.Engine.Scene);
        run.Frames(60, "keydown SPACE").Step("click PlayButton").Step("click SaveFileButton3").Step("click StartButton").Frames(220);
        Assert.Equal("Level3", run.Engine.Scene);
        Assert.Equal("Level3", run.Engine.Slots[3].Scene);
    }

    [Fact]
    public void OptionsToggleFullscreenAndSpeedrunSetTheVolumesAndReachTheControls()
    {
        // Speedrun is a static on PauseManager, so it is cleared both before and after the test to
        // keep other tests independent of it.
        PauseManager.Speedrun = 0;
        var run = Menu().Frames(40, "click OptionsButton");
        Assert.InRange(run.Engine.CameraPos.y, 2850f, 3000f);
        run.Step("click OMFullscreenToggle").Step("click OMSpeedrunToggle");
        Assert.True(run.Engine.Fullscreen);
        Assert.Equal("ON", run.E("OMFullscreenToggle").Text);
        Assert.Equal(1, PauseManager.Speedrun);
        Assert.True(run.Engine.SpeedrunTimer);
        // The sliders are taken in the order GetEntitiesOf returns them: master, music and effects
        // volume, as the asserts below show.
        var sliders = run.Engine.GetEntitiesOf("OMSlider");
        run.Engine.Slide(sliders[0], 0.5f);
        run.Engine.Slide(sliders[1], 0.25f);
        run.Engine.Slide(sliders[2], 0.75f);
        Assert.Equal(0.5f, run.Engine.MasterVolume);
        Assert.Equal(0.25f, run.Engine.GroupVolume["UIBGM"]);
        Assert.Equal(0.75f, run.Engine.GroupVolume["UISFX"]);
        // An effects volume of 0.75 shows as the text 75.
        Assert.Equal("75", run.E("SFXVolumeNumber").Text);
        run.Frames(40, "click OMControlsButton");
        Assert.InRange(run.Engine.CameraPos.x, 2850f, 3000f);
        run.Frames(40, "click CMReturnButton");
        Assert.InRange(run.Engine.CameraPos.x, 0f, 150f);
        run.Step("click OMFullscreenToggle");
        Assert.False(run.Engine.Fullscreen);
        PauseManager.Speedrun = 0;
    }

    [Fact]
    public void QuitAsksFirstAndCreditsFadeOutToTheCreditsScene()
    {
        var run = Menu().Step("click QuitButton").Step("click NO");
        Assert.False(run.Engine.Closed);
        Assert.Empty(run.Engine.GetEntitiesOf("PauseMenuBG"));
        run.Step("click QuitButton").Step("click YES");
        Assert.True(run.Engine.Closed);

        // Ten frames into the credits fade the fade box is partly opaque, and the Credits scene
        // loads within 40 frames.
        run = Menu().Frames(10, "click CreditsButton");
        Assert.True(run.E("FadeOutBox").Color.w > 0.2f);
        run.Frames(30);
        Assert.Equal("Credits", run.Engine.Scene);
    }
}
