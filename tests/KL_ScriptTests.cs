/*
 * Probe adds each engine callback, tagged with its parent handle, to one static list, and the
 * tests compare that list with the expected order. Startup comes when the scene loads. On the
 * first frame every script reads its dumps before any LateInit, and then each script's LateInit
 * and Update run in turn. The second test checks that a script created later gets no dump reads
 * until the scene is reloaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>A script that records what the engine calls on it, through KL_Script's own EngineUpdate.</summary>
public class Probe : KL_Script
{
    public static readonly List<string> Calls = new List<string>();
    public string Me = "";
    public override void Startup(IntPtr parent) { Parent = parent; Me = "#" + parent; Calls.Add(Me + " Startup"); }
    public void GameDumpRead(IntPtr file) { Calls.Add(Me + " Read"); }
    public void GameDumpReadGlobal(IntPtr file) { Calls.Add(Me + " ReadGlobal"); }
    public override void LateInit() { Calls.Add(Me + " LateInit"); }
    public override void Update(float dt) { Calls.Add(Me + " Update " + dt); }
    public override void Exit() { Calls.Add(Me + " Exit"); }
}

public class KL_ScriptTests
{
    [Fact]
    public void StartupOnceLateInitOnceAfterTheDumpReadsUpdateEachFrameWithTheScaledDt()
    {
        Probe.Calls.Clear();
        var run = new Run("rules", "One");
        // Startup has already run during LoadScene, before any Step, in entity order.
        Assert.Equal(new[] { "#1 Startup", "#2 Startup" }, Probe.Calls);
        run.Step();
        Assert.Equal(new[] { "#1 Startup", "#2 Startup", "#1 Read", "#2 Read", "#1 ReadGlobal", "#2 ReadGlobal",
            "#1 LateInit", "#1 Update 0.016", "#2 LateInit", "#2 Update 0.016" }, Probe.Calls);
        run.Engine.TimeScale = 0.5f;
        Probe.Calls.Clear();
        run.Step().Step();
        // With TimeScale 0.5 the 0.016 frame time becomes 0.008 for every Update.
        Assert.Equal(new[] { "#1 Update 0.008", "#2 Update 0.008", "#1 Update 0.008", "#2 Update 0.008" }, Probe.Calls);
    }

    [Fact]
    public void TheDumpsAreReadAgainOnlyAfterResetSavedFlag()
    {
        var run = new Run("rules", "One").Step();
        Probe.Calls.Clear();
        // An entity created mid-scene gets Startup, LateInit and its Updates, but no dump reads.
        KLEngine.Native.CreateEntity("Late", "layer");
        run.Step().Step();
        Assert.Equal(new[] { "#3 Startup", "#3 LateInit", "#3 Update 0.016", "#3 Update 0.016" }, Probe.Calls.Where(c => c.StartsWith("#3")));
        Assert.DoesNotContain(Probe.Calls, c => c.EndsWith("Read"));

        run.Engine.PendingScene = "One";
        run.Step();
        Probe.Calls.Clear();
        run.Step();
        // After the reload, each of the two scripts in the scene reads its dump once.
        Assert.Equal(2, Probe.Calls.Count(c => c.EndsWith(" Read")));
    }
}
