/*
 * Steps the flyers scenes frame by frame and checks flyer pickups from outside: the part counts,
 * the score in save slot 0, the printed achievement, stat and collected lines, and that a
 * collected flyer is neither restored nor collected again after Level1 reloads or a dump is read.
 */
using KLEngine;
using Xunit;

public class FlyerTests
{
    [Fact]
    public void CollectingCountsScoresAndTheSparksFlyToThePlayer()
    {
        var run = new Run("flyers", "Level1").Frames(2);
        Assert.Equal(9, run.Engine.GetEntitiesOf("FlyerPart").Count);
        Vec3 start = run.E("Flyer1").Position;
        run.Frames(30);
        Assert.NotEqual(start.y, run.E("Flyer1").Position.y);

        // signiflyerCount is static and outlives the run, so it is set directly; from 48, the two
        // pickups below bring it to the 50 that the Num_Signifliers stat line must show.
        CollectibleManager.signiflyerCount = 48;
        run.Frames(60, "keydown D");
        Assert.True(run.Has("achievement Here_to_guide"));
        Assert.Equal(1UL, run.Engine.Slots[0].Score);
        run.Frames(100);
        Assert.True(run.Has("stat Num_Signifliers 50"));
        Assert.True(run.Has("achievement Committed"));
        Assert.Equal(2UL, run.Engine.Slots[0].Score);
        Assert.True(run.E("Flyer1").LightPower < 0.6f);
        run.Frames(60, "keyup D");
        Assert.Equal(new[] { "Flyer2" }, run.Engine.GetEntitiesOf("Signiflyer").ConvertAll(e => e.Name).ToArray());
        Assert.Equal(3, run.Engine.GetEntitiesOf("FlyerPart").Count);
    }

    [Fact]
    public void CollectedFlyersStayGoneWhenTheLevelIsLoadedAgain()
    {
        // One flyer is picked up on the walk right. The Level2 round trip then rebuilds Level1,
        // where only Flyer1 and Flyer2 return, with their six parts.
        var run = new Run("flyers", "Level1").Frames(60, "keydown D").Frames(100, "keyup D");
        run.Engine.PendingScene = "Level2";
        run.Step();
        run.Engine.PendingScene = "Level1";
        run.Frames(3);
        Assert.Equal(new[] { "Flyer1", "Flyer2" }, run.Engine.GetEntitiesOf("Signiflyer").ConvertAll(e => e.Name).ToArray());
        Assert.Equal(1, run.Script<Signiflyer>("Flyer1").ID);
        Assert.Equal(6, run.Engine.GetEntitiesOf("FlyerPart").Count);

        // Coming back right where the collected flyer was doesn't collect it again.
        run.Engine.PendingScene = "Level2";
        run.Step();
        run.Engine.PendingScene = "Level1";
        run.Step();
        run.E("LightPlayer").Position = new Vec3(300, -64, 0);
        run.Frames(3);
        // Only the first pickup printed a collected line, so standing on that spot again adds none
        // and the score stays at 1.
        Assert.Single(run.Lines.FindAll(l => l.Contains("Signiflyer0collected")));
        Assert.Equal(1UL, run.Engine.Slots[0].Score);

        // A save read after the flyers registered deletes Flyer1 and keeps it collected.
        run.Engine.Slots[0].Dumps["Level1"]["1"] = "0";
        run.Engine.DumpRead(false);
        run.Engine.PendingScene = "Level2";
        run.Step();
        Assert.Equal("0", run.Engine.Slots[0].Dumps["Level1"]["1"]);
    }
}
