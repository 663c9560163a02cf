// One test a job of the plug-in, through the patches and the menu as the host's part drives them.
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

public class JobTests {
    /// <summary>
    /// xUnit builds a new instance for each test, so every test begins a fresh run with the lock
    /// off and the menu closed.
    /// </summary>
    readonly Body player = Host.Start();

    [Fact]
    public void J1_LoadAppliesEveryHookAndStartsTheMenu() {
        // The load log was captured once, in Host's static constructor, before any test ran.
        Assert.Contains("Get Stinky 1.1.0 loaded (7/7 hooks). F6 opens the menu. Game version 1.0", Host.LoadLog);
        Assert.Contains("+ Get Stinky  (F6 to close)", Host.Key(KeyCode.F6));
    }

    [Fact]
    public void J2_DirtyDialogueForACharacter() {
        Assert.Equal("Du-ne... Dir-ty..?", Locale.GetCharacter("dirty", 2)[0]);
        Assert.Equal(new[] { "D-Dirty..? oou..?" }, Locale.GetCharacter("dirtyresponse", 2));
    }

    [Fact]
    public void J3_ThePlayersOwnLines() {
        Host.Start(1);
        Assert.Equal("I guess smelling like ass isn't so bad.", Locale.GetCharacter("dirty")[0]);
    }

    [Fact]
    public void J4_OneLineByNumber() {
        Assert.Equal("mmph.. I'm dirty.", Locale.GetCharacter("dirty", 1, 2));
    }

    [Fact]
    public void J5_MoodTexts() {
        Assert.Equal("Slightly stinky", Locale.GetMoodle("dirty1"));
        Assert.Equal("You're starting to reek. (<>%)", Locale.GetMoodle("dirty1dsc"));
        Assert.Equal("Uh oh, stinky~", Locale.GetMoodle("dirty2"));
        Assert.StartsWith("Your whole body reeks", Locale.GetMoodle("dirty2dsc"));
        Assert.Equal("(game mood: hungry)", Locale.GetMoodle("hungry"));
    }

    [Fact]
    public void J6_HappinessBonusWhileDirty() {
        player.dirtyness = 60f; player.happiness = 40f;
        // The stub getter returns happiness alone, so the extra 15 over 40 can only come from the
        // plug-in's patch.
        Assert.Equal(55f, player.totalHappiness);
    }

    [Fact]
    public void J7_ImmunityStaysFull() {
        player.dirtyness = 80f;
        player.HandlePeriodicChecks();
        // Unpatched, the stub would give 100 − 80 / 10 = 92 and a multiplier of 4 + (0.5 − 4) ×
        // 0.92 = 0.78; at 100 the curve gives its end value, 0.5.
        Assert.Equal(100f, player.immunity);
        Assert.Equal(0.5f, player.curImmunityMult);
    }

    [Fact]
    public void J8_EatingKeepsHighDirt() {
        player.dirtyness = 75f;
        player.Eat(20f, 5f, 1);
        // The stub's Eat would take 10 off and leave 65.
        Assert.Equal(75f, player.dirtyness);
    }

    [Fact]
    public void J9_MenuWindowShowsAndSetsDirt() {
        // Host.Start closed the menu, so this F6 press opens it.
        Assert.Contains("| Dirtiness: 0%", Host.Key(KeyCode.F6));
        Assert.Contains("| Dirtiness: 100%", Host.Click("Max stink"));
        player.dirtyness = 50f;
        // With dirt set to 50, one +25% click shows 75, and the next reaches 100.
        Assert.Contains("| Dirtiness: 75%", Host.Click("+25%"));
        Assert.Contains("| Dirtiness: 100%", Host.Click("+25%"));
        Assert.Contains("| Dirtiness: 0%", Host.Click("Clean me"));
        Assert.DoesNotContain("Get Stinky  (", Host.Key(KeyCode.F6));
    }

    [Fact]
    public void J10_StayStinkyForeverKeepsTheHighestDirt() {
        player.dirtyness = 60f;
        string on = Host.Lock(true);
        Assert.Contains("Stay stinky forever: ON", on);
        Assert.Contains("| Dirtiness: 60%  (locked)", on);
        Assert.Contains("StayStinkyForever = True", File.ReadAllText("BepInEx/config/getstinky.cfg"));
        Host.Frame();   // the next frame records the floor
        player.dirtyness = 40f;
        // The dirt was pushed back down to 40, yet the window still shows the recorded floor of
        // 60.
        Assert.Contains("| Dirtiness: 60%", Host.Frame());
        player.dirtyness = 70f; Host.Frame();
        player.dirtyness = 40f;
        // Dirt rose to 70 for one frame, so the floor followed it up and now holds at 70.
        Assert.Contains("| Dirtiness: 70%", Host.Frame());
        Assert.Contains("Stay stinky forever: OFF", Host.Lock(false));
        player.dirtyness = 40f;
        Assert.Contains("| Dirtiness: 40%", Host.Frame());
    }

    [Fact]
    public void J11_ClickBlockerLiesOnTheOpenWindow() {
        string open = Host.Menu(true);
        // Seven rows under the title bar give a height of 22 + 20 × 7 = 162; the 300 width comes
        // from a Width option.
        Assert.Contains("at (40, 120), size 300 x 162", open);
        // 798 equals the stub's screen height of 1080 less the window's y of 120 and its height of
        // 162, so the image covers the window's rectangle measured from the bottom.
        Assert.Contains("canvas image Block at (40, 798), size 300 x 162", open);
        Assert.DoesNotContain("canvas image", Host.Menu(false));
    }

    [Fact]
    public void J12_SettingsAreWrittenAndReadAtTheNextLoad() {
        // A new temporary working directory means the child process reads and writes its own
        // BepInEx/config, separate from the tests'.
        string folder = Directory.CreateTempSubdirectory().FullName, config = Path.Combine(folder, "BepInEx", "config", "getstinky.cfg");
        // With no config file, the menu key is the default F6, so pressing F7 opens nothing; the
        // load still writes out the defaults.
        Assert.DoesNotContain("Get Stinky  (", RunExample(folder, "key F7"));
        string saved = File.ReadAllText(config);
        Assert.Contains("StayStinkyForever = False", saved);
        Assert.Contains("MenuKey = F6", saved);
        File.WriteAllText(config, saved.Replace("MenuKey = F6", "MenuKey = F7"));
        // The second process reads the edited file when the plug-in loads, so F7 now opens the
        // menu.
        Assert.Contains("+ Get Stinky  (F7 to close)", RunExample(folder, "key F7"));
        Directory.Delete(folder, true);
    }

    static string RunExample(string folder, string input) {
        // A separate process gives a fresh plug-in load, which the static Host cannot repeat
        // within this one.
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll")) {
            WorkingDirectory = folder, RedirectStandardInput = true, RedirectStandardOutput = true
        };
        using var example = Process.Start(start);
        example.StandardInput.WriteLine(input);
        // Closing input ends the example's ReadLine loop, so the process exits after the one
        // command.
        example.StandardInput.Close();
        // Reading all output before WaitForExit keeps a full output pipe from stalling the child.
        string output = example.StandardOutput.ReadToEnd();
        example.WaitForExit();
        return output;
    }
}
