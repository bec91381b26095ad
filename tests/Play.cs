// Shared by the tests: a fresh start of the game on its own PlayerPrefs file, driven by the
// start's commands as a player would.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Play : IDisposable
{
    public readonly StringWriter Output = new StringWriter();
    readonly Commands commands;
    public readonly string PrefsFile;
    readonly bool ownPrefsFile;

    /// <summary>Starts the game; with a prefs file, carries its saved progress on.</summary>
    public Play(string prefsFile = null)
    {
        ownPrefsFile = prefsFile == null;
        PrefsFile = prefsFile ?? Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
        PlayerPrefs.FilePath = PrefsFile;
        UnityEngine.Random.InitState(1); // the same rolls every run: enemy kinds and spawns are random
        Scene.Load();
        commands = new Commands(Output);
    }

    /// <summary>Runs the start's commands, one a line; returns what they printed.</summary>
    public string Do(params string[] lines)
    {
        var start = Output.GetStringBuilder().Length;
        foreach (var l in lines) commands.Run(l);
        return Output.ToString().Substring(start);
    }

    /// <summary>Deletes the prefs file this start made; one handed in stays.</summary>
    public void Dispose() { if (ownPrefsFile) File.Delete(PrefsFile); }
}
