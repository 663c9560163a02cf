// The host's part: does what the mod loader, the engine and the game do, and none of the plug-in's
// work. Loads the plug-in at the main menu, then runs one typed command a line and steps a frame.
using System;
using System.Linq;
using GetStinky;
using UnityEngine;

// Creates the plug-in's host object, and adding the Plugin component runs its Awake at once. Then
// one typed line at a time is read until input ends, and each line is matched to a command. A
// command may change the run, the player's body or the pending input, and then one engine frame is
// stepped. An unknown or incomplete command prints the help line instead and steps no frame.
new GameObject("BepInEx_Manager").AddComponent<Plugin>();
string line;
while ((line = Console.ReadLine()) != null) {
    string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (a.Length == 0) continue;
    int Arg(int i, int otherwise) => a.Length > i ? int.Parse(a[i]) : otherwise;
    Body player = PlayerCamera.main?.body;
    string cmd = a[0].ToLowerInvariant();
    // Without a run the player is null, so these four commands, which all use the body, are
    // refused before they reach it.
    if (player == null && "dirt happy check eat".Split(' ').Contains(cmd)) Console.WriteLine("No run yet: type start first.");
    else if (cmd == "start") {
        WorldGeneration.world = new WorldGeneration();
        PlayerCamera.main = new PlayerCamera { body = new Body { charType = Arg(1, 0) } };
        Console.WriteLine($"A run starts, as character {PlayerCamera.main.body.charType}.");
    } else if (cmd == "key" && a.Length > 1) Engine.Press(Enum.Parse<KeyCode>(a[1], true));
    else if (cmd == "click" && a.Length > 1) Engine.Click(line.Trim().Substring(5).Trim());
    else if (cmd == "dirt" && a.Length > 1) player.dirtyness = float.Parse(a[1]);
    else if (cmd == "say" && a.Length > 1) {
        var said = a.Length == 2 ? Locale.GetCharacter(a[1]) : a.Length == 3 ? Locale.GetCharacter(a[1], Arg(2, 0))
            : new() { Locale.GetCharacter(a[1], Arg(2, 0), Arg(3, 0)) };
        foreach (string s in said) Console.WriteLine($"  \"{s}\"");
    } else if (cmd == "mood" && a.Length > 1) Console.WriteLine($"  \"{Locale.GetMoodle(a[1])}\"");
    else if (cmd == "happy") {
        if (a.Length > 1) player.happiness = float.Parse(a[1]);
        Console.WriteLine($"Happiness {player.happiness}, totalHappiness {player.totalHappiness}");
    } else if (cmd == "check") {
        player.HandlePeriodicChecks();
        Console.WriteLine($"Immunity {player.immunity}, curImmunityMult {player.curImmunityMult}");
    } else if (cmd == "eat") {
        player.Eat(20f, 5f, 1);
        Console.WriteLine($"Dirt {player.dirtyness}");
    } else {
        Console.WriteLine("Commands: start [CHAR], key KEY, click TEXT, dirt N, say KEY [CHR [INDEX]], mood KEY, happy [N], check, eat");
        // Skipping Engine.Step here means the help line costs no frame.
        continue;
    }
    // Each handled command, and the no-run message above, ends with exactly one frame.
    Engine.Step();
}
