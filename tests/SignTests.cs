/*
 * Walks the player into signs and a chest in Level3 and checks their tooltips. Opening one stops
 * time and builds the tooltip entities, and W closes it and restores time. A sign opens again only
 * after the player has left it, and which signs were seen is kept in slot 0's globals. The chest
 * test checks that its first close unlocks the launch and gives the achievement, and that the open
 * texture survives a reload.
 */
using KLEngine;
using Xunit;

public class SignTests
{
    [Fact]
    public void ASignOpensPausedWClosesItAndItOpensAgainOnlyAfterLeaving()
    {
        var run = new Run("signs", "Level3").Frames(40, "keydown D");
        Assert.Equal(0f, run.Engine.TimeScale);
        // An open tooltip is seven entities in all, across its text, background and foreground
        // tags.
        Assert.Equal(7, run.Engine.GetEntitiesOf("TooltipText").Count + run.Engine.GetEntitiesOf("TooltipBG").Count + run.Engine.GetEntitiesOf("TooltipFG").Count);
        Assert.Equal(new Vec3(2900, 3280, 1), run.Engine.GetEntitiesOf("TooltipBG")[0].Position);
        run.Step("keyup D", "keydown W").Step("keyup W");
        Assert.Equal(1f, run.Engine.TimeScale);
        Assert.Empty(run.Engine.GetEntitiesOf("TooltipBG"));
        run.Frames(10);
        Assert.Equal(1f, run.Engine.TimeScale);

        // Walking on and then back left stops time again, while the log still holds only one
        // tooltip seen line.
        run.Frames(50, "keydown D").Frames(60, "keyup D", "keydown A");
        Assert.Equal(0f, run.Engine.TimeScale);
        Assert.Single(run.Lines.FindAll(l => l.Contains("tooltip seen")));

        run.Engine.PendingScene = "Level3";
        run.Step("keyup A", "keydown W");
        Assert.Equal("0", run.Engine.Slots[0].Global["TT1D"]);
        Assert.Equal("1", run.Engine.Slots[0].Global["TT1A"]);
    }

    [Fact]
    public void TheChestOpensWithWAndItsFirstCloseUnlocksTheLaunch()
    {
        var run = new Run("signs", "Level3").Frames(40, "keydown D").Step("keydown W").Step("keyup W").Frames(140);
        Assert.Equal(1f, run.Engine.TimeScale);
        // This W opens the chest; its tooltip background sits at z 2, where the sign tooltip's sat
        // at z 1.
        run.Step("keyup D", "keydown W").Step("keyup W");
        Assert.Equal(0f, run.Engine.TimeScale);
        Assert.True(run.Has("text TooltipText \"1x Spring Part\""));
        Assert.Equal(new Vec3(3197, 3276, 2), run.Engine.GetEntitiesOf("TooltipBG")[0].Position);
        run.Step("keydown W").Step("keyup W");
        Assert.Equal(1f, run.Engine.TimeScale);
        Assert.True(run.Script<PlayerManager>("PlayerManager").launchUnlocked);
        Assert.True(run.Has("achievement Have_fun"));
        Assert.Equal("openchest", run.E("LaunchUnlock").Texture);
        // After the first close the chest only shows Empty.
        run.Step("keydown W").Step("keyup W");
        Assert.True(run.Has("text TooltipText \"Empty\""));

        // The reload happens with W still held, and the chest must still show its open texture
        // afterwards.
        run.Step("keydown W");
        run.Engine.PendingScene = "Level3";
        run.Frames(3, "keyup W");
        Assert.Equal("openchest", run.E("LaunchUnlock").Texture);
    }
}
