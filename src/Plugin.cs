/*
 * Loads the settings, starts the hidden menu object and patches game methods through Harmony. The
 * patches make dialogue and mood lookups return dirty texts, reset the player's immunity to full
 * after each periodic check, keep eating at high dirt from changing the dirt value, and add
 * happiness while the player is dirty. Awake does all of this once. Each Hook call attaches one
 * static method from Patches to one game method. The patches share no state beyond the player
 * check through PlayerCamera.main.body and the value EatPrefix passes to EatPostfix.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GetStinky {
    [BepInPlugin("getstinky", "Get Stinky", Version)]
    public class Plugin : BaseUnityPlugin {
        public const string Version = "1.1.0";
        /// <summary>
        /// Set first in Awake because Hook and the menu both log through it.
        /// </summary>
        internal static ManualLogSource Log;
        /// <summary>
        /// Read every frame by the menu, whose toggle also writes it, so the menu and the config
        /// share one value.
        /// </summary>
        internal static ConfigEntry<bool> StayStinky;
        internal static ConfigEntry<KeyCode> MenuKey;

        void Awake() {
            Log = Logger;
            // Bind returns the saved value if one exists, otherwise the default of false.
            StayStinky = Config.Bind("Stinky", "StayStinkyForever", false,
                "Your dirtiness never goes down: water, showers and everything else can't clean you.");
            MenuKey = Config.Bind("Stinky", "MenuKey", KeyCode.F6,
                "Opens the Get Stinky menu.");

            // The menu lives on its own hidden object that survives scene loads.
            GameObject runner = new GameObject("GetStinkyRunner");
            runner.hideFlags = HideFlags.HideAndDontSave;
            DontDestroyOnLoad(runner);
            runner.AddComponent<StinkMenu>();

            // One Harmony id for every patch below.
            var h = new Harmony("getstinky");
            // Counts successful hooks; a failed hook only lowers this count, and the other patches
            // still apply.
            int ok = 0;
            // What dirty NPCs and the player himself say.
            ok += Hook(h, typeof(Locale), "GetCharacter", new[] { typeof(string), typeof(int) }, null, "LinesPostfix");
            ok += Hook(h, typeof(Locale), "GetCharacter", new[] { typeof(string) }, null, "LinesPlayerPostfix");
            ok += Hook(h, typeof(Locale), "GetCharacter", new[] { typeof(string), typeof(int), typeof(int) }, null, "LineIndexPostfix");
            // Immunity stays full.
            ok += Hook(h, typeof(Body), "HandlePeriodicChecks", Type.EmptyTypes, null, "ImmunityPostfix");
            // Eating while very dirty is kept from touching the dirt level.
            ok += Hook(h, typeof(Body), "Eat", new[] { typeof(float), typeof(float), typeof(int) }, "EatPrefix", "EatPostfix");
            // Mood texts and the happiness bonus for being dirty.
            ok += Hook(h, typeof(Locale), "GetMoodle", new[] { typeof(string) }, null, "MoodlePostfix");
            // get_totalHappiness is the getter of the totalHappiness property, so the postfix
            // changes the value every reader of the property sees.
            ok += Hook(h, typeof(Body), "get_totalHappiness", Type.EmptyTypes, null, "HappinessPostfix");

            Log.LogInfo($"Get Stinky {Version} loaded ({ok}/7 hooks). {MenuKey.Value} opens the menu. Game version {Application.version}.");
        }

        // Patches one method with the named prefix/postfix from Patches; returns 1 on success.
        static int Hook(Harmony h, Type t, string name, Type[] args, string prefix, string postfix) {
            try {
                // Null when no method with exactly these argument types exists; that case is
                // logged and counted as 0 rather than thrown.
                var m = AccessTools.Method(t, name, args);
                if (m == null) { Log.LogWarning($"Couldn't find {t.Name}.{name}, skipping it."); return 0; }
                // Either prefix or postfix may be null; Eat is the only hook that uses both.
                h.Patch(m,
                    prefix  == null ? null : new HarmonyMethod(typeof(Patches), prefix),
                    postfix == null ? null : new HarmonyMethod(typeof(Patches), postfix));
                return 1;
            } catch (Exception e) { Log.LogWarning($"Couldn't patch {t.Name}.{name}: {e.Message}"); return 0; }
        }
    }

    // Stinky dialogue, one set per character index.
    //   key "dirty":         the lines they say when they're smelly
    //   key "dirtyresponse": what they say back to the player
    static class Lines {
        /// <summary>
        /// The outer index is the character index passed as chr, and each inner array is that
        /// character's full pool of lines.
        /// </summary>
        static readonly string[][] Dirty = {
            new[] { "Man i reek...","*sniffs pits* sour...","I'm all musky!","How bad do i smell to the others...?","mmh... My fur is all dirty.",
                    "I want to take a shower, but... I like this feeling...","It might just be me, but I think I'm starting to smell.",
                    "All this dirt on me... goodness...","This is not very hygienic... or is it?","Being smelly ain't so bad.","I shouldn't clean myself.",
                    "Way too dirty? Who cares.","Let's get THIS unclean...","Time for a bath! ...I'm joking, by the way","How'd I get so dirty?","Gosh, I am COVERED in gunk!",
                    "My fur is so yucky! I think i like it...","Guh! I'm completely covered in filth.","There's soot in my fur." },
            new[] { "I guess smelling like ass isn't so bad.","I am filthy. I like seeing myself in this state.","mmph.. I'm dirty.","I shouldn't get this dirt off of me.",
                    "Suboptimal hygiene.","I appear to be covered in filth.","My ass reeks, oh god.","This cannot be hygienic.","My fur is covered in dirt." },
            new[] { "Du-ne... Dir-ty..?","Du-ne d-doesn't need bat-h...","Du-ne feel smell.","Feel dirt.","Sme-ll smell.","Stin-ky.","Stink. Good~","Too stin-k." }
        };
        /// <summary>
        /// Indexed the same way as Dirty, with one reply per character.
        /// </summary>
        static readonly string[][] Reply = {
            new[] { "You're fucking disgusting, you know that?" },
            new[] { "Please get the hell away from me, you reek." },
            new[] { "D-Dirty..? oou..?" }
        };

        internal static string[] For(string key, int chr) {
            // Any key other than these two gives null, which every patch reads as leaving the
            // game's own result alone.
            string[][] t = key == "dirty" ? Dirty : key == "dirtyresponse" ? Reply : null;
            if (t == null) return null;
            // An out-of-range character index falls back to set 0, so chr 5 or -1 both get the
            // first character's lines.
            if (chr < 0 || chr >= t.Length) chr = 0;
            return t[chr];
        }

        // The mood names and tooltips.
        internal static string Moodle(string key) {
            switch (key) {
                case "dirty1": return "Slightly stinky";
                case "dirty1dsc": return "You're starting to reek. (<>%)";
                case "dirty2": return "Uh oh, stinky~";
                case "dirty2dsc": return "Your whole body reeks, your pits smell, your ass is rank. Your paws... well.. are sour...  (<>%)";
            }
            // Null for every other key, so MoodlePostfix keeps the game's text.
            return null;
        }

        // The player's character index; 0 if the camera or body isn't there yet.
        internal static int PlayerChar() {
            // An exception while reaching the camera or body is swallowed and also gives 0.
            try { if (PlayerCamera.main != null && PlayerCamera.main.body != null) return PlayerCamera.main.body.charType; }
            catch { }
            return 0;
        }
    }

    static class Patches {
        // Locale.GetCharacter(string, int): the dirty keys get this mod's lines for that character.
        public static void LinesPostfix(string str, int chr, ref List<string> __result) {
            string[] l = Lines.For(str, chr);
            // A new list on each call, so callers that change the result never touch the arrays in
            // Lines.
            if (l != null) __result = new List<string>(l);
        }
        // Same, for the player's own character.
        public static void LinesPlayerPostfix(string str, ref List<string> __result) {
            // This overload has no character index, so the player's own is used.
            string[] l = Lines.For(str, Lines.PlayerChar());
            if (l != null) __result = new List<string>(l);
        }
        // Same thing, but picks out one single specific line by its number.
        public static void LineIndexPostfix(string str, int chr, int index, ref string __result) {
            string[] l = Lines.For(str, chr);
            // Set 0 holds 19 lines (0 to 18), so index 19 returns an empty string instead of
            // throwing.
            if (l != null) __result = index >= 0 && index < l.Length ? l[index] : "";
        }

        // +15 happiness for the player while over 50% dirty.
        public static void HappinessPostfix(Body __instance, ref float __result) {
            // Exactly 50 gets no bonus, and a body other than the player's, or one with mindWipe
            // set, keeps its value.
            if (__instance == null || __instance.dirtyness <= 50f || __instance.mindWipe || !IsPlayer(__instance)) return;
            // Clamped to the -100 to 100 range, so 90 becomes 100, not 105.
            __result = Mathf.Clamp(__result + 15f, -100f, 100f);
        }
        // Mood texts for the dirty keys.
        public static void MoodlePostfix(string str, ref string __result) {
            string l = Lines.Moodle(str);
            if (l != null) __result = l;
        }

        // --- Only the player's own Body. PlayerCamera.main.body is a Body too ---
        static bool IsPlayer(Body b) {
            // A reference comparison against the camera's body, so NPC bodies never match.
            return b != null && PlayerCamera.main != null && PlayerCamera.main.body == b;
        }

        // Keeps the player's immunity at 100.
        public static void ImmunityPostfix(Body __instance) {
            if (!IsPlayer(__instance)) return;
            // Runs after every HandlePeriodicChecks, so any drop made during the check is
            // overwritten at once.
            __instance.immunity = 100f;
            // The multiplier is recomputed from immunityInfectionSpeed at 100 to match the reset
            // immunity, and the step is skipped when immunityInfectionSpeed is null.
            if (__instance.immunityInfectionSpeed != null)
                __instance.curImmunityMult = __instance.immunityInfectionSpeed.Evaluate(100f);
        }

        // While Eat runs, a dirt level of 75% or more is lowered to just under 75;
        // afterwards the real number is put back.
        public static void EatPrefix(Body __instance, out float __state) {
            // -1 marks that nothing was changed; Harmony hands this __state to EatPostfix for the
            // same call.
            __state = -1f;
            if (!IsPlayer(__instance) || __instance.dirtyness < 75f) return;
            __state = __instance.dirtyness;
            // Dirt of 80 is seen by Eat as 74.9, and the postfix puts 80 back, so whatever Eat did
            // to dirt is discarded; below 75, Eat's own change stays.
            __instance.dirtyness = 74.9f;
        }
        public static void EatPostfix(Body __instance, float __state) {
            // Dirt that was saved is at least 75, so any value of 0 or more tells it apart from
            // the -1 marker.
            if (__state >= 0f) __instance.dirtyness = __state;
        }
    }
}
