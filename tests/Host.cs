// Loads the plug-in once for the whole run, as the loader does, from no saved settings, and plays
// the engine's and the game's part for the tests, which run one at a time.
using System;
using System.IO;
using GetStinky;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Host {
    internal static readonly string LoadLog;

    static Host() {
        if (Directory.Exists("BepInEx")) Directory.Delete("BepInEx", true);
        LoadLog = Capture(() => new GameObject("BepInEx_Manager").AddComponent<Plugin>());
    }

    internal static string Capture(Action action) {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try { action(); } finally { Console.SetOut(console); }
        return output.ToString();
    }

    // A new run with the lock off and the menu closed.
    internal static Body Start(int chr = 0) {
        WorldGeneration.world = new WorldGeneration();
        PlayerCamera.main = new PlayerCamera { body = new Body { charType = chr } };
        Lock(false);
        Menu(false);
        return PlayerCamera.main.body;
    }

    internal static string Frame() => Capture(Engine.Step);
    internal static string Key(KeyCode key) { Engine.Press(key); return Frame(); }
    internal static string Click(string text) { Engine.Click(text); return Frame(); }
    internal static string Menu(bool open) { string s = Frame(); return s.Contains("Get Stinky  (") == open ? s : Key(KeyCode.F6); }
    internal static string Lock(bool on) => Menu(true).Contains("[x] Stay") == on ? "" : Click("Stay stinky forever");
}
