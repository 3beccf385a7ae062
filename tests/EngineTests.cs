/*
 * Feeds whole input texts to the splash scene and reads the printed lines back by their frame
 * number. The tests check that the logos show in turn before MainMenu loads, and that a key or
 * mouse press loads MainMenu on that same frame.
 */
using Xunit;

public class EngineTests
{
    [Fact]
    public void SplashSweepsOverTheThreeLogosThenLoadsMainMenu()
    {
        var run = new Run("splash", "SplashScreen", "frames 1200\n@100 dump FmodLogo\n@400 dump FmodLogo\n@700 dump LuminosityLogo");
        Assert.Contains("sprite=off", run.At(100, "dump name=FmodLogo"));
        Assert.DoesNotContain("sprite=off", run.At(400, "dump name=FmodLogo"));
        Assert.DoesNotContain("sprite=off", run.At(700, "dump name=LuminosityLogo"));
        int menu = run.FrameOf("scene MainMenu");
        Assert.True(menu > 700, "MainMenu at " + menu);
    }

    [Fact]
    public void SplashKeyOrClickSkipsStraightToMainMenu()
    {
        Assert.Equal(5, new Run("splash", "SplashScreen", "frames 20\n@5 keydown SPACE").FrameOf("scene MainMenu"));
        Assert.Equal(7, new Run("splash", "SplashScreen", "frames 20\n@7 mousedown Button1").FrameOf("scene MainMenu"));
    }
}
