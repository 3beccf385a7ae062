/*
 * Runs the doors scene and checks that lighting the lamp opens its door once, with one open sound,
 * a camera pan to the door and a shake, and that the camera then returns to the player. The open
 * state is stored under Door1Open in slot 0's Level1 dump, and a reload must place the door open
 * without panning again. The second test checks that each kind of level light gets its own colour.
 */
using KLEngine;
using Xunit;

public class DoorTests
{
    [Fact]
    public void ALitLampOpensItsDoorOnceWithTheCameraAndTheDoorStaysOpenAfterAReload()
    {
        var run = new Run("doors", "Level1").Frames(100, "keydown D");
        // At frame 100 the door is still at its closed height of 20; after the opening it is at
        // 220.
        Assert.Equal(20f, run.E("Door").Position.y);
        run.Frames(40).Frames(20, "keyup D");
        Assert.True(run.Has("sound DoorOpen"));
        Assert.Same(run.E("Door"), run.Engine.CameraTarget);
        Assert.NotEqual(0f, run.Engine.CameraShakeMag);
        run.Frames(250);
        Assert.Same(run.E("LightPlayer"), run.Engine.CameraTarget);
        run.Frames(800);
        Assert.Equal(220f, run.E("Door").Position.y);
        Assert.Equal(-900f, run.E("SideDoor").Position.x);
        Assert.Single(run.Lines.FindAll(l => l.Contains("sound DoorOpen")));

        // Reloading Level1 has to read Door1Open back from the dump rather than play the opening
        // again.
        run.Engine.PendingScene = "Level1";
        run.Frames(10);
        Assert.Equal("1", run.Engine.Slots[0].Dumps["Level1"]["Door1Open"]);
        Assert.Equal(220f, run.E("Door").Position.y);
        Assert.Same(run.E("LightPlayer"), run.Engine.CameraTarget);
    }

    [Fact]
    public void TheLevelLightsGetTheColourOfTheirKind()
    {
        var run = new Run("doors", "Level1").Frames(2);
        Assert.Equal(new Vec4(0.9098039f, 0.5647059f, 0.019607844f, 1f), run.E("Lamp").LightColor);
        Assert.Equal(new Vec4(0.8117647f, 0.07058824f, 0.34901962f, 1f), run.E("Spikes").LightColor);
        Assert.Equal(new Vec4(0.0f, 0.49019608f, 0.0f, 1f), run.E("Vent").LightColor);
        Assert.Equal(new Vec4(1, 1, 1, 1), run.E("Torch").LightColor);
    }
}
