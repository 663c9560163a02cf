// The rules, bounds and error paths that the jobs rest on.
using System;
using System.Reflection;
using GetStinky;
using HarmonyLib;
using UnityEngine;
using Xunit;

public class RuleTests {
    readonly Body player = Host.Start();

    [Fact]
    public void DialogueFallsBackToSetZeroAndLeavesOtherKeysToTheGame() {
        // An unknown character number such as 7 or −1 gets set zero, which has 19 lines.
        Assert.Equal(19, Locale.GetCharacter("dirty", 7).Count);
        Assert.Equal("Man i reek...", Locale.GetCharacter("dirty", -1)[0]);
        Assert.Equal(new[] { "(game: hello, character 1)" }, Locale.GetCharacter("hello", 1));
        // With no body, and then with no camera at all, the one-key overload still answers from
        // set zero.
        PlayerCamera.main.body = null;
        Assert.Equal("Man i reek...", Locale.GetCharacter("dirty")[0]);
        PlayerCamera.main = null;
        Assert.Equal(new[] { "You're fucking disgusting, you know that?" }, Locale.GetCharacter("dirtyresponse"));
    }

    [Fact]
    public void LineIndexOutOfRangeGivesEmpty() {
        Assert.Equal("There's soot in my fur.", Locale.GetCharacter("dirty", 0, 18));
        // Index 18 is set zero's last line, so 19 and −1 both fall outside it and give an empty
        // string.
        Assert.Equal("", Locale.GetCharacter("dirty", 0, 19));
        Assert.Equal("", Locale.GetCharacter("dirty", 0, -1));
        Assert.Equal("(game: hello, character 0, line 2)", Locale.GetCharacter("hello", 0, 2));
    }

    [Fact]
    public void HappinessBonusOnlyForThePlayerOverFifty() {
        player.dirtyness = 50f; player.happiness = 40f;
        // Dirt of exactly 50 gives no bonus, since the bonus needs more than 50.
        Assert.Equal(40f, player.totalHappiness);
        player.dirtyness = 51f; player.happiness = 90f;
        Assert.Equal(100f, player.totalHappiness);
        // A body that is not the camera's gets no bonus, and neither does the player while
        // mindWipe is set.
        Assert.Equal(90f, new Body { dirtyness = 80f, happiness = 90f }.totalHappiness);
        player.mindWipe = true;
        Assert.Equal(90f, player.totalHappiness);
    }

    [Fact]
    public void ImmunityResetSkipsMissingCurveAndOtherBodies() {
        player.dirtyness = 80f; player.immunityInfectionSpeed = null;
        player.HandlePeriodicChecks();
        Assert.Equal(100f, player.immunity);
        // With no curve, immunity is still reset to 100, but the multiplier keeps its starting
        // value of 1.
        Assert.Equal(1f, player.curImmunityMult);
        var other = new Body { dirtyness = 80f };
        other.HandlePeriodicChecks();
        // Another body runs the stub's own math: 100 − 80 / 10 = 92.
        Assert.Equal(92f, other.immunity);
        Assert.Equal(other.immunityInfectionSpeed.Evaluate(92f), other.curImmunityMult);
    }

    [Fact]
    public void EatingJustUnderSeventyFiveKeepsTheGamesChange() {
        player.dirtyness = 74f;
        player.Eat(20f, 5f, 1);
        // At 74 the stub's −10 stands, giving 64; together with J8, this puts the threshold at 75.
        Assert.Equal(64f, player.dirtyness);
    }

    [Fact]
    public void LockFloorMovesWithTheButtonsAndStartsAfreshForAnotherBody() {
        player.dirtyness = 60f;
        Host.Lock(true);
        Host.Frame();
        PlayerCamera.main.body = new Body { dirtyness = 10f };
        // A new body gets no floor from the old one and shows its own 10.
        Assert.Contains("| Dirtiness: 10%", Host.Frame());
        Assert.Contains("| Dirtiness: 0%", Host.Click("Clean me"));
        // Clean me lowered the floor to 0 along with the dirt, so the next frame stays at 0.
        Assert.Contains("| Dirtiness: 0%", Host.Frame());
        Host.Lock(false);
    }

    [Fact]
    public void OutsideARunTheControlsAreGreyedAndDoNothing() {
        // Without a world there is no run, so the menu's controls are disabled.
        WorldGeneration.world = null;
        string menu = Host.Menu(true);
        Assert.Contains("| Not in a run.   (greyed)", menu);
        Assert.Contains("| [Max stink]   (greyed)", menu);
        Host.Click("Max stink");
        // Control returns false while GUI.enabled is off, so the click changes nothing.
        Assert.Equal(0f, player.dirtyness);
    }

    [Fact]
    public void AMissingGameMethodIsSkippedAndCountedZero() {
        var hook = typeof(Plugin).GetMethod("Hook", BindingFlags.NonPublic | BindingFlags.Static);
        object ok = null;
        string log = Host.Capture(() => ok = hook.Invoke(null, new object[] {
            new Harmony("getstinky.tests"), typeof(Body), "Sleep", Type.EmptyTypes, null, "HappinessPostfix" }));
        // Hook returns a boxed int here, and 0 counts no hook applied.
        Assert.Equal(0, ok);
        Assert.Contains("Couldn't find Body.Sleep, skipping it.", log);
    }
}
