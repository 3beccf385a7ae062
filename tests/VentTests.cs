using KLEngine;
using Xunit;

public class VentTests
{
    [Fact]
    public void HoldingTheKeyIntoTheOpenSideTravelsToTheLinkedVentAndOut()
    {
        var run = new Run("vents", "Level1").Frames(20).Frames(60, "keydown A");
        Entity light = run.E("LightPlayer");
        Assert.True(run.Has("achievement Its_a_me"));
        Assert.True(run.Has("sound VentEnter"));
        Assert.False(light.Enabled(ComponentType.eScript));
        Assert.False(light.Enabled(ComponentType.eSprite));
        Assert.Equal(0f, light.Gravity);
        Assert.False(run.E("VentB").ColliderActive);

        run.Frames(40, "keyup A");
        Assert.InRange(light.Position.x, 299f, 301f);
        Assert.True(run.E("VentB").LightOn);
        Assert.True(light.LightRadius < 300);

        run.Frames(80);
        Assert.True(run.Has("sound VentExit"));
        Assert.InRange(light.Position.x, 1120f, 1130f);
        Assert.True(light.Enabled(ComponentType.eScript));
        Assert.True(light.Enabled(ComponentType.eSprite));
        Assert.Equal(-1500f, light.Gravity);
        Assert.Equal(300f, light.LightRadius);
        Assert.True(run.E("VentA").ColliderActive && run.E("VentB").ColliderActive);
        Assert.Same(light, run.Engine.CameraTarget);
    }
}
