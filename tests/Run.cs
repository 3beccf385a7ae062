using System.Collections.Generic;
using System.IO;
using System.Linq;
using KLEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the stand-in engine in-process on a scene folder of tests/scenes, the way the runner does:
/// either a whole input text, or frame by frame through the engine's own Step.
/// </summary>
public class Run
{
    public readonly List<string> Lines = new List<string>();
    public readonly Engine Engine;
    public static string Scenes = Path.Combine(Path.GetDirectoryName(new System.Uri(typeof(Run).Assembly.CodeBase).LocalPath), "scenes");

    public Run(string folder, string scene, string input = null, string saves = null)
    {
        saves = saves ?? NewSaveDir();
        // A new run is a new game: the statics that scenes hand on start empty.
        PlayerManager.playerTransitionedFrom = "";
        PauseManager.paused = false;
        Hazard.touchingPlayer = false;
        Engine = new Engine(Path.Combine(Scenes, folder), Lines.Add, saves);
        if (input != null)
        {
            Engine.Run(scene, input.Split('\n'));
        }
        else
        {
            Engine.LoadScene(scene);
            Engine.Frame = 1;
        }
    }

    public static string NewSaveDir() { return Path.Combine(Path.GetTempPath(), "kl-saves-" + System.Guid.NewGuid().ToString("N")); }

    /// <summary>One frame with these input actions (as in an input file, without "@N").</summary>
    public Run Step(params string[] actions)
    {
        Engine.Step(actions);
        Engine.Frame++;
        return this;
    }

    public Run Frames(int n, params string[] actions)
    {
        Step(actions);
        for (int i = 1; i < n; i++) Step();
        return this;
    }

    /// <summary>The first live entity of that name or tag, else of that text.</summary>
    public Entity E(string nameOrTag)
    {
        return Engine.Live.FirstOrDefault(e => e.Name == nameOrTag || e.Tag == nameOrTag) ?? Engine.Live.First(e => e.Text == nameOrTag);
    }
    public T Script<T>(string nameOrTag) where T : KL_Script { return (T)E(nameOrTag).Script; }

    public bool Has(string text) { return Lines.Any(l => l.Contains(text)); }

    /// <summary>The frame of the first line that holds text, or -1.</summary>
    public int FrameOf(string text)
    {
        string line = Lines.FirstOrDefault(l => l.Contains(text));
        return line == null ? -1 : int.Parse(line.Split(' ')[0]);
    }

    /// <summary>The first line printed at that frame that holds text, or null.</summary>
    public string At(int frame, string text) { return Lines.FirstOrDefault(l => l.StartsWith(frame + " ") && l.Contains(text)); }
}
