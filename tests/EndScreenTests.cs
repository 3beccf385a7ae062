/*
 * Plays the WinScreen and Outro scenes frame by frame and checks their timed reveals: title
 * colour, subtitle and timer alpha, global light, and buttons that turn active one after another.
 * Both scenes end in yes/no dialogs. NO must close the dialog and leave its button usable, even
 * after a garbage collection. YES on Main Menu or Return loads MainMenu, and YES on Quit closes
 * the engine.
 */
using KLEngine;
using Xunit;

public class EndScreenTests
{
    [Fact]
    public void TheWinScreenRevealsItsPartsInTurnAndItsDialogsLeadToTheMainMenuOrQuit()
    {
        // The frame counts fall between reveal steps: at 47 the title is still white and the light
        // dim, and at 63 the title has its colour while Main Menu is still inactive.
        var run = new Run("endscreens", "WinScreen").Frames(47);
        Assert.InRange(run.Engine.GlobalLight, 0.2f, 0.3f);
        Assert.Equal(new Vec4(1, 1, 1, 1), run.E("Title").Color);
        run.Frames(16);
        Assert.Equal(new Vec4(0.6862745f, 0.10666667f, 0.8f, 1f), run.E("Title").Color);
        Assert.False(run.E("Main Menu").ButtonActive);
        Assert.Equal(0f, run.E("Subtitle").Color.w);
        run.Frames(100);
        Assert.Equal(1f, run.E("Subtitle").Color.w);
        run.Frames(60);
        Assert.True(run.E("Main Menu").ButtonActive);
        Assert.False(run.E("Quit").ButtonActive);
        run.Frames(20);
        Assert.True(run.E("Quit").ButtonActive);
        Assert.Equal(1f, run.E("Timer").Color.w);
        Assert.Equal(1f, run.Engine.GlobalLight);

        run.Step("click Main Menu").Step("click NO").Step("click Quit");
        // After NO on Main Menu and then a click on Quit, exactly one dialog background exists, so
        // the first dialog was removed before the second one opened.
        Assert.Single(run.Engine.GetEntitiesOf("PauseMenuBG"));
        // The Main Menu button's listener outlives its dialog and a collection.
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        run.Step("click Main Menu").Step("click YES").Frames(40);
        Assert.Empty(run.Engine.GetEntitiesOf("PauseMenuBG"));
        // Forty frames after YES the dialog is gone and the light is part way through its fade;
        // the scene changes only after about 30 more frames.
        Assert.InRange(run.Engine.GlobalLight, 0.3f, 0.5f);
        run.Frames(30);
        Assert.Equal("MainMenu", run.Engine.Scene);

        run = new Run("endscreens", "WinScreen").Frames(240).Step("click Quit").Step("click YES");
        Assert.True(run.Engine.Closed);
    }

    [Fact]
    public void TheOutroWalksPansShowsTheResultsOnTheirClockAndReturns()
    {
        // deathCounter is a static that Run does not reset, so it is cleared here for the
        // Deathless achievement to be given.
        PlayerMovement.deathCounter = 0;
        var run = new Run("endscreens", "Outro").Frames(2);
        foreach (string a in new[] { "Thanks_for_playing", "Deathless", "Thanks_for_staying", "Faster_than_most", "Signiflyerless" })
            Assert.True(run.Has("achievement " + a), a);
        // With no recorded play time, the playtime text reads all zeros.
        Assert.True(run.Has("Playtime: 00:00:00.000"));
        Assert.Equal(new Vec3(-1300, -200, 0), run.E("FakePlayer").Position);
        Assert.True(run.E("Outro").Color.w < 1f);

        run.Frames(300);
        Assert.InRange(run.E("FakePlayer").Position.x, -700f, -645f);
        Assert.Equal(0f, run.E("CamTarget").Position.y);
        run.Frames(400);
        Assert.True(run.E("CamTarget").Position.y > 100f);
        Assert.Same(run.E("CamTarget"), run.Engine.CameraTarget);
        Assert.Equal(0f, run.E("ThanksText").Color.w);
        run.Frames(230);
        Assert.True(run.E("ThanksText").Color.w > 0.5f);
        Assert.True(run.E("KnightLightText").Color.w < 0.1f);
        Assert.False(run.E("Return").ButtonActive);
        run.Frames(300);
        Assert.True(run.E("Return").ButtonActive);
        Assert.Equal(new Vec3(400, 850, 0), run.E("Quit").Position);

        // The same NO, collect, YES sequence as on WinScreen, here for the Return button's dialog.
        run.Step("click Return").Step("click NO");
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        run.Step("click Return").Step("click YES").Step();
        Assert.Equal("MainMenu", run.Engine.Scene);
    }
}
