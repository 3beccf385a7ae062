/*
 * Each test builds a Run on a scene, feeds it key, mouse and click events over a number of frames,
 * and then checks the entities' colour, light, position and tag, the time scale, the camera and
 * the printed lines. Together they cover the prompts and glows, the hazard flag, the falling
 * stars, the play-time display, the death pop-up, the test character, the credits, and script
 * data. Fields that are static, such as PauseManager.Speedrun and Hazard.touchingPlayer, are read
 * or set directly on the class rather than through the run.
 */
using System.Linq;
using KLEngine;
using Xunit;

/// <summary>The jobs whose code was whole: each run through the engine as the game joins it.</summary>
public class JobTests
{
    [Fact]
    public void PromptsSpritesAndGlowsFadeWithThePlayersDistanceAndWaitAfterTheIntro()
    {
        var run = new Run("jobs", "Level1").Frames(60);
        // Near the start the prompt, arrow and glow are all showing. After 120 frames of walking
        // left, the prompt and arrow are below 0.05 alpha and the glow is off.
        Assert.True(run.E("PromptText").Color.w > 0.9f);
        Assert.True(run.E("Arrow").Color.w > 0.5f);
        Assert.Equal(-1, run.E("Arrow").Flip);
        Assert.True(run.E("Glow").LightOn);
        Assert.InRange(run.E("Glow").LightPower, 0.24f, 0.27f);
        run.Frames(120, "keydown A");
        Assert.True(run.E("PromptText").Color.w < 0.05f);
        Assert.True(run.E("Arrow").Color.w < 0.05f);
        Assert.False(run.E("Glow").LightOn);

        // A second run starts in Intro and goes to Level1. The prompt must hold full alpha for its
        // first 60 frames and change only after that.
        run = new Run("jobs", "Intro");
        run.Engine.PendingScene = "Level1";
        run.Frames(60);
        Assert.Equal(1f, run.E("PromptText").Color.w);
        run.Frames(100);
        Assert.NotEqual(1f, run.E("PromptText").Color.w);
    }

    [Fact]
    public void AHazardOnlyFlagsTheKnightStandingOnIt()
    {
        var run = new Run("player", "Level1");
        run.Engine.Slots[0].Global["KnightUnlocked"] = "1";
        // The saved KnightUnlocked flag, 30 frames to land and 120 frames holding Button2 put the
        // player in knight mode, as the assert checks.
        run.Frames(30).Frames(120, "mousedown Button2").Step("mouseup Button2");
        Assert.Equal(PlayerManager.PlayerMode.Knight, run.Script<PlayerManager>("PlayerManager").playerMode);
        run.E("KnightPlayer").Position = new Vec3(1400, -450, 0);
        run.Frames(40);
        Assert.True(Hazard.touchingPlayer);
        // The flag is set but deathCounter stays 0, so standing on this hazard counts no death for
        // the knight.
        Assert.Equal(0, PlayerMovement.deathCounter);
        run.Frames(60, "keydown A");
        Assert.False(Hazard.touchingPlayer);
    }

    [Fact]
    public void StarsFallAfterTheDelayTintedAndReplaceThemselves()
    {
        // No star exists after 680 frames, but one does within the next 30, spawned between y 1700
        // and 1800.
        var run = new Run("jobs", "Ending").Frames(680);
        Assert.Empty(run.Engine.GetEntitiesOf("FallingOtherLight"));
        run.Frames(30);
        var star = run.Engine.GetEntitiesOf("FallingOtherLight").Concat(run.Engine.GetEntitiesOf("FallingOtherLightS")).First();
        Assert.InRange(star.Position.y, 1700f, 1800f);
        Assert.Equal(0.39215687f, star.Color.w);
        // The alpha is the same fixed value for every star, and at least one colour channel is
        // full.
        Assert.Contains(1f, new[] { star.Color.x, star.Color.y, star.Color.z });
        Vec4 begin = star.Emitters["falling"].BeginColor;
        Assert.Equal(new Vec4(star.Color.x, star.Color.y, star.Color.z, 1), begin);
        float y = star.Position.y;
        run.Frames(100);
        Assert.True(star.Position.y < y);
        run.Frames(600);
        Assert.True(star.Deleted);
        // The first star is gone by now, yet 69 entities still run FallingOtherLight, so deleted
        // stars are replaced.
        Assert.Equal(69, run.Engine.Live.Count(e => e.ScriptClass == "FallingOtherLight"));

        run = new Run("jobs", "ZalriroTestingNew").Frames(10);
        Assert.InRange(run.Engine.Live.First(e => e.ScriptClass == "FallingOtherLight").Position.y, 990f, 1000f);
    }

    [Fact]
    public void PlayTimeShowsWhilePausedOrWithSpeedrunOn()
    {
        // Speedrun is static and shared with other runs, so the test clears it first and sets it
        // back to 0 at the end.
        PauseManager.Speedrun = 0;
        var run = new Run("jobs", "Level2");
        run.Engine.StartSave(1);
        run.Frames(3);
        Entity display = run.E("PlaytimeDisplay");
        Assert.Equal("", display.Text);
        run.Engine.Slots[1].TimeMs = 3723045;
        run.Step("keydown ESCAPE").Step("keyup ESCAPE");
        // 3723045 ms is 1 h 2 min 3.045 s. The text shows those hours, minutes and seconds in the
        // form hh:mm:ss.mmm, with a later millisecond part.
        Assert.Equal("01:02:03.061", display.Text);
        // The display sits at a fixed offset from the camera: 675 left and 475 up.
        Assert.Equal(run.Engine.CameraPos.x - 675, display.Position.x);
        Assert.Equal(run.Engine.CameraPos.y + 475, display.Position.y);
        run.Step("keydown ESCAPE").Step("keyup ESCAPE");
        Assert.Equal("", display.Text);
        PauseManager.Speedrun = 1;
        run.Step();
        // With Speedrun set to 1 the time shows without pausing, and it stays after pausing. Only
        // the prefix is compared because the milliseconds are not fixed here.
        Assert.StartsWith("01:02:03.", display.Text);
        run.Step("keydown ESCAPE").Step("keyup ESCAPE");
        Assert.StartsWith("01:02:03.", display.Text);
        PauseManager.Speedrun = 0;
    }

    [Fact]
    public void TheDeathPopUpPausesAtTheCameraUntilALeftClick()
    {
        var run = new Run("jobs", "Zalriro").Frames(3);
        run.Engine.CameraPos = new Vec3(10, 20, 0);
        run.Script<DeathPopUp>("PopUp").InstantiatedPopUp();
        Assert.Equal(0f, run.Engine.TimeScale);
        // The tooltip is placed 150 above the camera, on z 1: camera (10, 20) gives (10, 170, 1).
        Assert.Equal(new Vec3(10, 170, 1), run.Engine.GetEntitiesOf("TooltipText")[0].Position);
        Assert.True(run.Has("text TooltipText \"YOU DIED\""));
        run.Step("mousedown Button1");
        Assert.Equal(1f, run.Engine.TimeScale);
        Assert.Empty(run.Engine.GetEntitiesOf("TooltipBG"));
    }

    [Fact]
    public void TheTestCharacterStunsDiesOnAHazardAndRespawnsAtItsCheckpoint()
    {
        var run = new Run("jobs", "Zalriro").Frames(10);
        Assert.Equal(new Vec3(0.5f, 0.5f, 1), run.E("Zalriro").Scale);
        run.Step("mousedown Button1").Frames(30, "mouseup Button1");
        Assert.Equal("stun", run.E("LightStun").Tag);
        Assert.Equal(300f, run.E("Zalriro").LightRadius);

        // Moving right at 300, the character reaches the hazard. By then Flag is gone, and the
        // respawn after the pop-up is at x 200.
        run.E("Zalriro").Velocity = new Vec3(300, 0, 0);
        run.Frames(50);
        Assert.Empty(run.Engine.Live.Where(e => e.Name == "Flag"));
        run.Frames(30);
        Assert.Equal(0f, run.Engine.TimeScale);
        Assert.True(run.Has("text TooltipText \"YOU DIED\""));
        run.Step("mousedown Button1");
        Assert.Equal(1f, run.Engine.TimeScale);
        Assert.Equal(200f, run.E("Zalriro").Position.x);
        // Both parts of the hazard were touched at once; no second pop-up is left behind.
        Assert.Empty(run.Engine.GetEntitiesOf("TooltipBG"));

        // Past the cooldown, while the first stun's power is still coming back.
        run.Step("mouseup Button1").Frames(200).Step("mousedown Button1").Frames(30, "mouseup Button1");
        Assert.Equal("stun2", run.E("stun2").Tag);

        // Holding W jumps.
        Assert.True(new Run("jobs", "Zalriro").Frames(5, "keydown W").E("Zalriro").Position.y > -60f);
    }

    [Fact]
    public void CreditsScrollPauseFastForwardFreeCameraAndReturn()
    {
        // The credits scroll the camera down from y 0. Holding S sets the time scale to 4, and
        // space sets it back to 1. Holding W moves the camera up and stops it at 0. The return
        // button leads to MainMenu.
        var run = new Run("jobs", "Credits").Frames(60);
        Assert.Equal(1f, run.Engine.GlobalLight);
        Assert.Equal(0f, run.Engine.CameraPos.y);
        run.Frames(200);
        float y = run.Engine.CameraPos.y;
        Assert.True(y < -50f);
        run.Step("keydown S");
        Assert.Equal(4f, run.Engine.TimeScale);
        run.Frames(30);
        Assert.True(run.Engine.CameraPos.y < y - 150f);
        run.Step("keyup S").Step("keydown SPACE").Step("keyup SPACE");
        Assert.Equal(1f, run.Engine.TimeScale);
        y = run.Engine.CameraPos.y;
        run.Frames(30, "keydown W");
        Assert.True(run.Engine.CameraPos.y > y + 150f);
        run.Frames(200);
        Assert.Equal(0f, run.Engine.CameraPos.y);
        run.Step("keyup W", "click CreditsReturnButton").Frames(200);
        Assert.Equal("MainMenu", run.Engine.Scene);
    }

    [Fact]
    public void ScriptDataLoadsIntoTheScriptsSavesBackAndShowsInTheEditor()
    {
        // The script runs 2 frames and, at frame 2, saves and then inspects the listed entities.
        // The saved lines read "saved <entity> <key> = <value>".
        var run = new Run("player", "Level1", "frames 2\n@2 save LightPlayer\n@2 save KnightPlayer\n@2 save PlayerLightSourceManager\n@2 save PlayerManager\n@2 save Recall\n@2 inspect LightPlayer\n@2 inspect PlayerLightSourceManager\n@2 inspect Recall\n@2 inspect PlayerManager");
        Assert.True(run.Has("saved LightPlayer Move Speed = 300"));
        Assert.True(run.Has("saved LightPlayer Jump Force = 500"));
        Assert.True(run.Has("saved KnightPlayer WalkAnimation = Walk"));
        Assert.True(run.Has("saved PlayerLightSourceManager Active Knight Light Radius = 400"));
        Assert.True(run.Has("saved PlayerLightSourceManager Inactive Knight Light Radius = 50"));
        Assert.True(run.Has("saved PlayerManager Launch Power = 1500"));
        Assert.True(run.Has("saved PlayerManager Swap Button = 1"));
        Assert.True(run.Has("saved Recall Recall time = 0.75"));
        Assert.True(run.Has("editor Move Speed 300"));
        // EditorDragFloat prints "editor ", the label, a space and the value, so the label "Recall
        // time: " gives the two spaces before 0.75.
        Assert.True(run.Has("editor Recall time:  0.75"));
        Assert.True(run.Has("editor Launch power:  1500"));
        // This matches the Inactive Knight Light Radius saved as 50 above.
        Assert.Equal(50f, run.E("KnightPlayer").LightRadius);
        // Lines in run.Lines can begin with the frame number, so this one is found by its prefix
        // "2 editor Active".
        Assert.Contains(run.Lines, l => l.StartsWith("2 editor Active") && l.Contains("400"));
    }
}
