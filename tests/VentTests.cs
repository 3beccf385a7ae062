/*
 * Runs the "vents" scene in batches of frames with key events and checks the light player at each
 * stage: entering a vent, travelling to the linked vent, leaving it, and returning. Entity handles
 * are fetched once and read again after later frames.
 */
using KLEngine;
using Xunit;

public class VentTests
{
    [Fact]
    public void HoldingTheKeyIntoTheOpenSideTravelsToTheLinkedVentAndOut()
    {
        // Twenty idle frames come before A is held for sixty.
        var run = new Run("vents", "Level1").Frames(20).Frames(60, "keydown A");
        Entity light = run.E("LightPlayer");
        Assert.True(run.Has("achievement Its_a_me"));
        Assert.True(run.Has("sound VentEnter"));
        // Inside the vent, the player's script and sprite are off and gravity is zero.
        Assert.False(light.Enabled(ComponentType.eScript));
        Assert.False(light.Enabled(ComponentType.eSprite));
        Assert.Equal(0f, light.Gravity);
        Assert.False(run.E("VentB").ColliderActive);

        run.Frames(40, "keyup A");
        // After release it sits near x=300, dimmed below the radius of 300 restored later.
        Assert.InRange(light.Position.x, 299f, 301f);
        Assert.True(run.E("VentB").LightOn);
        Assert.True(light.LightRadius < 300);

        run.Frames(80);
        Assert.True(run.Has("sound VentExit"));
        // Eighty more frames bring it out to about x=1125.
        Assert.InRange(light.Position.x, 1120f, 1130f);
        Assert.True(light.Enabled(ComponentType.eScript));
        Assert.True(light.Enabled(ComponentType.eSprite));
        Assert.Equal(-1500f, light.Gravity);
        Assert.Equal(300f, light.LightRadius);
        Assert.True(run.E("VentA").ColliderActive && run.E("VentB").ColliderActive);
        Assert.Same(light, run.Engine.CameraTarget);

        // The round trip: back toward the vent it came out of, then through it and out of side A.
        run.Frames(20, "keydown A");
        // Moving left from about 1125 to below 1060 means at least 65 units in twenty frames.
        Assert.True(light.Position.x < 1060);
        run.Frames(60, "keyup A", "keydown D").Frames(150, "keyup D");
        Assert.InRange(light.Position.x, 365f, 375f);
        run.Frames(20, "keydown D");
        float away = light.Position.x;
        Assert.True(away > 420);
        run.Frames(10, "keyup D", "keydown A");
        // Ten frames of A must undo more than 30 units of the rightward move.
        Assert.True(light.Position.x < away - 30);
    }
}
