/*
 * Stand-in for the game's own classes, written from the plug-in's calls alone: its texts, a body and
 * the player's camera. Not the game. The methods the plug-in patches are kept from being inlined, so
 * Harmony's patches reach every caller.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class Locale {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static List<string> GetCharacter(string str, int chr) => new List<string> { $"(game: {str}, character {chr})" };
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static List<string> GetCharacter(string str) => new List<string> { $"(game: {str})" };
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetCharacter(string str, int chr, int index) => $"(game: {str}, character {chr}, line {index})";
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetMoodle(string str) => $"(game mood: {str})";
}

public class Body {
    public float dirtyness, immunity = 100f, curImmunityMult = 1f, happiness;
    public bool mindWipe;
    public int charType;
    public AnimationCurve immunityInfectionSpeed = AnimationCurve.Linear(0f, 4f, 100f, 0.5f);

    public float totalHappiness { [MethodImpl(MethodImplOptions.NoInlining)] get => happiness; }

    // Immunity falls as dirt rises, and the infection speed follows it.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void HandlePeriodicChecks() {
        immunity = Mathf.Clamp(immunity - dirtyness / 10f, 0f, 100f);
        if (immunityInfectionSpeed != null) curImmunityMult = immunityInfectionSpeed.Evaluate(immunity);
    }

    // Eating wipes a little dirt off.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Eat(float food, float water, int quality) {
        dirtyness = Mathf.Clamp(dirtyness - 10f, 0f, 100f);
    }
}

public class PlayerCamera {
    public static PlayerCamera main;
    public Body body;
}

public class WorldGeneration {
    public static WorldGeneration world;
}
