using System;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>A new run of the game for each test: its own PlayerPrefs file, no objects, the model
/// not yet loaded.</summary>
public static class TestEngine
{
    public static string Prefs { get; private set; }

    public static void Fresh()
    {
        Prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
        Restart();
    }

    /// <summary>The program started again on the same PlayerPrefs file.</summary>
    public static void Restart()
    {
        EngineHost.Reset();
        EngineHost.UsePlayerPrefs(Prefs);
        typeof(Mahjong.Model.Model).GetField("init", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
    }
}
