/*
 * Runs the player scenes and checks the light's and knight's movement from outside: walking,
 * walls, edges, variable and coyote jumps, ceilings, one-way landing, god mode, deaths and
 * respawns, unlocking the knight, recalls, throws and launches, the stun cooldown, and the drop in
 * from the Intro. The helpers Landed and AsTheKnight share the starting steps, and the tests set
 * public fields such as godMode and read static ones such as deathCounter directly.
 */
using System;
using KLEngine;
using Xunit;

public class PlayerTests
{
    /// <summary>
    /// Thirty frames let the light settle on the floor before any input is given.
    /// </summary>
    static Run Landed() { return new Run("player", "Level1").Frames(30); }

    /// <summary>The knight unlocked from the save, and the light recalled into it.</summary>
    static Run AsTheKnight(bool launchUnlocked)
    {
        var run = new Run("player", "Level1");
        run.Engine.Slots[0].Global["KnightUnlocked"] = "1";
        if (launchUnlocked) run.Engine.Slots[0].Global["LaunchUnlocked"] = "1";
        // The 30 frames to land come before Button2 is held for 120 frames and then released.
        return run.Frames(30).Frames(120, "mousedown Button2").Step("mouseup Button2");
    }

    /// <summary>
    /// Holds SPACE for holdFrames steps and releases it. It then takes the highest y over the next
    /// 60 steps, starting from the height at the moment of release.
    /// </summary>
    static float PeakAfterJump(int holdFrames)
    {
        var run = Landed().Step("keydown SPACE").Frames(holdFrames).Step("keyup SPACE");
        float peak = run.E("LightPlayer").Position.y;
        for (int i = 0; i < 60; i++) peak = Math.Max(peak, run.Step().E("LightPlayer").Position.y);
        return peak;
    }

    [Fact]
    public void WalksStopsAtTheWallFallsOffTheEdgeAndLands()
    {
        var run = Landed();
        Entity light = run.E("LightPlayer");
        Assert.Equal("IdleState", run.Script<PlayerMovement>("LightPlayer").stateMachine.GetCurrentStateName());
        run.Frames(120, "keydown A");
        // The wall on the left holds the light between x -366 and -360.
        Assert.InRange(light.Position.x, -366f, -360f);
        // From x 1 the last step over the edge overlaps the floor less in x than in y.
        light.Position = new Vec3(1, light.Position.y, 0);
        run.Frames(200, "keyup A", "keydown D").Frames(60, "keyup D");
        Assert.True(light.Position.x > 520);
        Assert.InRange(light.Position.y, -580f, -560f);
        Assert.True(run.Script<PlayerMovement>("LightPlayer").isGrounded);
    }

    [Fact]
    public void HoldingJumpLongerJumpsHigherAndTheCeilingStopsIt()
    {
        // A 12-frame hold must peak more than 40 units above a 1-frame tap.
        Assert.True(PeakAfterJump(12) > PeakAfterJump(1) + 40);
        var run = Landed().Frames(40, "keydown A").Step("keyup A");
        // Forty frames of walking left put the light under the ceiling, at x -215 to -185. The
        // jump from there must peak below 50.
        Assert.InRange(run.E("LightPlayer").Position.x, -215f, -185f);
        float peak = -100;
        run.Step("keydown SPACE");
        for (int i = 0; i < 60; i++) peak = Math.Max(peak, run.Step().E("LightPlayer").Position.y);
        Assert.True(peak < 50, "went through the ceiling: " + peak);

        // Scraping along the ceiling and leaving it at its end doesn't block the next jump.
        var scrape = Landed().Frames(45, "keydown A").Step("keyup A").Frames(30, "keydown SPACE", "keydown D").Frames(45, "keyup SPACE", "keyup D");
        // The first step of the new jump already gives an upward velocity.
        Assert.True(scrape.Step("keydown SPACE").E("LightPlayer").Velocity.y > 0);
    }

    [Fact]
    public void CoyoteJumpOnlyJustAfterLeavingTheEdge()
    {
        // The edge is at x 516: at 300 per second the player leaves it at about frame 108 of walking.
        var late = Landed().Frames(125, "keydown D").Step("keydown SPACE");
        Assert.True(late.E("LightPlayer").Velocity.y < 0);
        var early = Landed().Frames(112, "keydown D").Step("keydown SPACE");
        Assert.Equal("JumpState", early.Script<PlayerMovement>("LightPlayer").stateMachine.GetCurrentStateName());
        Assert.True(early.E("LightPlayer").Velocity.y > 0);
    }

    [Fact]
    public void JumpingThroughTheLineLandsOnIt()
    {
        // After a short walk right and a 12-frame jump, the light ends up on the line at y 55 to
        // 57 and grounded.
        var run = Landed().Frames(40, "keydown D").Step("keyup D").Frames(12, "keydown SPACE").Frames(60, "keyup SPACE");
        Assert.InRange(run.E("LightPlayer").Position.y, 55f, 57f);
        Assert.True(run.Script<PlayerMovement>("LightPlayer").isGrounded);
    }

    [Fact]
    public void GodModeFliesWithoutCollisionsUntilSwitchedOff()
    {
        var run = Landed();
        var movement = run.Script<PlayerMovement>("LightPlayer");
        movement.godMode = true;
        // With godMode set, holding W flies the light up with its collider off. Clearing godMode
        // turns the collider on again and leaves GodState.
        run.Frames(20, "keydown W");
        Assert.Equal("GodState", movement.stateMachine.GetCurrentStateName());
        Assert.False(run.E("LightPlayer").ColliderActive);
        Assert.True(run.E("LightPlayer").Position.y > 0);
        movement.godMode = false;
        run.Frames(3, "keyup W");
        Assert.True(run.E("LightPlayer").ColliderActive);
        Assert.NotEqual("GodState", movement.stateMachine.GetCurrentStateName());
    }

    [Fact]
    public void DiesOnTheHazardAndOutOfBoundsFadesAndRespawnsAtTheStart()
    {
        var run = Landed();
        // Placed on the hazard, the light dies once and earns Womp_womp. The global light fades to
        // 0 and comes back to 1, with the light again near (0, -65).
        run.E("LightPlayer").Position = new Vec3(1400, -400, 0);
        run.Frames(30);
        Assert.Equal(1, PlayerMovement.deathCounter);
        Assert.True(run.Has("achievement Womp_womp"));
        run.Frames(40);
        Assert.Equal(0f, run.Engine.GlobalLight);
        run.Frames(120);
        Assert.Equal(1f, run.Engine.GlobalLight);
        Assert.InRange(run.E("LightPlayer").Position.x, -1f, 1f);
        Assert.InRange(run.E("LightPlayer").Position.y, -66f, -64f);

        // At y -2100 the light is out of bounds, and two frames count the second death.
        run.E("LightPlayer").Position = new Vec3(0, -2100, 0);
        run.Frames(2);
        Assert.Equal(2, PlayerMovement.deathCounter);

        // The deaths are kept in the global dump when the scene changes.
        run.Engine.PendingScene = "Level1";
        run.Step();
        // The count is written as the string "2".
        Assert.Equal("2", run.Engine.Slots[0].Global["Deaths"]);
    }

    [Fact]
    public void ReachingTheArmourUnlocksTheKnightAndTheFirstRecallPullsTheLightIn()
    {
        // Walking right for 200 frames reaches the armour. The knight is unlocked and the time
        // scale is 0, while the light is still in control.
        var run = Landed().Frames(200, "keydown D");
        var manager = run.Script<PlayerManager>("PlayerManager");
        Assert.True(manager.knightUnlocked);
        Assert.True(run.Has("achievement Man"));
        Assert.Equal(0f, run.Engine.TimeScale);
        Assert.Equal(PlayerManager.PlayerMode.Light, manager.playerMode);

        // Holding W for 90 frames resumes time, deletes the TooltipBG, hands control to the knight
        // and disables the light's script.
        run.Frames(90, "keyup D", "keydown W");
        Assert.Equal(1f, run.Engine.TimeScale);
        Assert.True(run.Has("delete TooltipBG"));
        Assert.Equal(PlayerManager.PlayerMode.Knight, manager.playerMode);
        Assert.False(run.E("LightPlayer").Enabled(ComponentType.eScript));

        // The swap button hands control back to the light, and a recall brings it in again.
        run.Frames(5, "keyup W", "mousedown Button2").Step("mouseup Button2");
        Assert.Equal(PlayerManager.PlayerMode.Light, manager.playerMode);
        run.Frames(120, "mousedown Button2").Step("mouseup Button2");
        Assert.Equal(PlayerManager.PlayerMode.Knight, manager.playerMode);
    }

    [Fact]
    public void TheKnightThrowsTheLightAlongTheMouseInSlowMotionWhenAirborne()
    {
        var run = AsTheKnight(true);
        var manager = run.Script<PlayerManager>("PlayerManager");
        Assert.Equal(PlayerManager.PlayerMode.Knight, manager.playerMode);

        Vec3 knight = run.E("KnightPlayer").Position;
        // The mouse is set 300 right of and 400 above the knight, and SPACE and Button1 are
        // pressed together. The throw arrow appears, and time runs at 0.2 while aiming.
        run.Step("mouse " + (knight.x + 300) + "," + (knight.y + 400)).Step("keydown SPACE", "mousedown Button1").Step();
        Assert.True(run.Has("create LightThrowArrow"));
        Assert.Equal(0.2f, run.Engine.TimeScale);
        run.Step("keyup SPACE", "mouseup Button1");
        Assert.True(run.Has("achievement Now_hit_a_360"));
        Assert.Equal(1f, run.Engine.TimeScale);
        Assert.Equal(PlayerManager.PlayerMode.Light, manager.playerMode);
        Vec3 velocity = run.E("LightPlayer").Velocity;
        // The light's velocity keeps the aim: x/y is 300/400, that is 0.75. Its length of about
        // 1500 matches the Launch Power that JobTests sees saved as 1500.
        Assert.InRange(velocity.x / velocity.y, 0.7f, 0.8f);
        Assert.InRange(Math.Sqrt(velocity.x * velocity.x + velocity.y * velocity.y), 1450, 1550);
    }

    [Fact]
    public void ALaunchFromTheGroundFliesClearOfTheArmourAndLandsStill()
    {
        var run = AsTheKnight(true);
        Vec3 knight = run.E("KnightPlayer").Position;
        // The aim is 100 to the left and 400 up from the knight, on the ground, so the light must
        // be above the knight and to its left 10 frames later.
        run.Step("mouse " + (knight.x - 100) + "," + (knight.y + 400)).Step("mousedown Button1").Step("mouseup Button1").Frames(10);
        Entity light = run.E("LightPlayer");
        Assert.True(light.Position.y > knight.y + 100 && light.Position.x < knight.x - 30);
        // It comes down on the upper floor, not on the armour.
        run.Frames(150);
        Assert.InRange(light.Position.y, -80f, -60f);
        Assert.Equal("IdleState", run.Script<PlayerMovement>("LightPlayer").stateMachine.GetCurrentStateName());
        // Landed, the light is idle with zero velocity and stays exactly in place over 30 more
        // frames.
        Assert.Equal(new Vec3(0, 0, 0), light.Velocity);
        Vec3 landed = light.Position;
        run.Frames(30);
        Assert.Equal(landed, light.Position);
    }

    [Fact]
    public void TheKnightFallingOutOfTheLevelDiesOnceAndRespawnsAtTheStart()
    {
        var run = AsTheKnight(false);
        Entity knight = run.E("KnightPlayer");
        // The knight, without launch, is put out of bounds. Over 300 frames it is counted dead
        // only once and respawns near x 0, at y -40 to -30.
        knight.Position = new Vec3(2500, -2100, 0);
        run.Frames(300);
        Assert.Equal(1, PlayerMovement.deathCounter);
        Assert.InRange(knight.Position.x, -1f, 1f);
        Assert.InRange(knight.Position.y, -40f, -30f);
    }

    [Fact]
    public void LightStunShrinksTheLightSpawnsTheStunAndWaitsForItsCooldown()
    {
        // Five frames after the click the radius is below 300. Thirty frames later the stun exists
        // and the radius is back to 300.
        var run = Landed().Step("mousedown Button1").Step("mouseup Button1").Frames(5);
        Assert.True(run.E("LightPlayer").LightRadius < 300);
        run.Frames(30);
        Assert.Equal("stun", run.E("LightStun").Tag);
        Assert.True(run.Has("achievement Let_there_be_light"));
        Assert.Equal(300f, run.E("LightPlayer").LightRadius);
        run.Step("mousedown Button1");
        // A press during the cooldown plays no second StunPowerUp, and a press 160 frames later
        // does.
        Assert.Single(run.Lines.FindAll(l => l.Contains("sound StunPowerUp")));
        run.Frames(160, "mouseup Button1").Step("mousedown Button1");
        Assert.Equal(2, run.Lines.FindAll(l => l.Contains("sound StunPowerUp")).Count);
        // The first stun's power is still coming back; the second spawns its own stun.
        run.Frames(30, "mouseup Button1");
        Assert.Equal("stun2", run.E("stun2").Tag);
    }

    [Fact]
    public void ArrivingFromTheIntroTheLightHoversThenDropsAndItsLandingStartsTheLevel()
    {
        var run = new Run("player", "Intro");
        run.Engine.Slots[0].Global["KnightUnlocked"] = "1";
        run.Engine.PendingScene = "Level1";
        run.Frames(40);
        Entity light = run.E("LightPlayer");
        // For the first 40 frames the light hovers at (0, 400) with no camera target. It then
        // drops, and its landing prints SET LIGHT and makes the camera target it.
        Assert.Equal(new Vec3(0, 400, 0), light.Position);
        Assert.Null(run.Engine.CameraTarget);
        run.Frames(60);
        Assert.True(light.Position.y < 400);
        run.Frames(60);
        Assert.True(run.Has("info SET LIGHT"));
        Assert.Same(light, run.Engine.CameraTarget);
        run.Frames(20, "keydown D");
        Assert.True(light.Position.x > 50);
        // Later swaps move the camera as usual.
        run.Frames(120, "keyup D", "mousedown Button2").Step("mouseup Button2");
        Assert.Same(run.E("KnightPlayer"), run.Engine.CameraTarget);
        run.Frames(5, "mousedown Button2").Step("mouseup Button2");
        Assert.Same(light, run.Engine.CameraTarget);
    }
}
