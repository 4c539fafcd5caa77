using System;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>A new run of the game for each test: its own PlayerPrefs file, whose server settings
/// point at a closed port of this machine, no objects, the model not yet loaded.</summary>
public static class TestEngine
{
    public static string Prefs { get; private set; }

    public static void Fresh()
    {
        Prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
        Restart();
        PlayerPrefs.SetString("server_web", "http://127.0.0.1:9");
        PlayerPrefs.SetString("server_game", "127.0.0.1:9");
    }

    /// <summary>The program started again on the same PlayerPrefs file.</summary>
    public static void Restart()
    {
        EngineHost.Reset();
        EngineHost.UsePlayerPrefs(Prefs);
        typeof(Mahjong.Model.Model).GetField("init", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
    }
}
