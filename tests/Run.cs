using System.Collections.Generic;
using System.IO;
using System.Linq;
using KLEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the stand-in engine in-process on a scene folder of tests/scenes and an input text, the
/// way the runner does, and keeps the printed lines.
/// </summary>
public class Run
{
    public readonly List<string> Lines = new List<string>();
    public readonly Engine Engine;

    public Run(string folder, string scene, string input, string saves = null)
    {
        string dir = Path.Combine(Path.GetDirectoryName(new System.Uri(typeof(Run).Assembly.CodeBase).LocalPath), "scenes", folder);
        saves = saves ?? Path.Combine(Path.GetTempPath(), "kl-saves-" + System.Guid.NewGuid().ToString("N"));
        Engine = new Engine(dir, Lines.Add, saves);
        Engine.Run(scene, input.Split('\n'));
    }

    public bool Has(string text) { return Lines.Any(l => l.Contains(text)); }

    /// <summary>The frame of the first line that holds text, or -1.</summary>
    public int FrameOf(string text)
    {
        string line = Lines.FirstOrDefault(l => l.Contains(text));
        return line == null ? -1 : int.Parse(line.Split(' ')[0]);
    }

    public string Last(string text) { return Lines.LastOrDefault(l => l.Contains(text)); }

    /// <summary>The first line printed at that frame that holds text, or null.</summary>
    public string At(int frame, string text) { return Lines.FirstOrDefault(l => l.StartsWith(frame + " ") && l.Contains(text)); }
}
