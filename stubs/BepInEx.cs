/*
 * Stand-in for the mod loader (BepInEx-style): the plug-in attribute, the plug-in base class with
 * its Logger and Config, a console log source and a plain text config file. Not the loader itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx {
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute {
        public string GUID, Name, Version;
        public BepInPlugin(string guid, string name, string version) { GUID = guid; Name = name; Version = version; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour {
        protected ManualLogSource Logger { get; }
        protected ConfigFile Config { get; }

        protected BaseUnityPlugin() {
            var info = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new ManualLogSource(info.Name);
            // The path is relative to the working directory, while BepInEx places config files
            // under its own config folder inside the game's folder.
            Config = new ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"));
        }
    }
}

namespace BepInEx.Logging {
    public class ManualLogSource {
        public string SourceName { get; }
        public ManualLogSource(string sourceName) { SourceName = sourceName; }
        public void LogInfo(object data) { Console.WriteLine($"[Info   :{SourceName}] {data}"); }
        public void LogWarning(object data) { Console.WriteLine($"[Warning:{SourceName}] {data}"); }
    }
}

namespace BepInEx.Configuration {
    // A [Section] / ## description / Key = Value file; saved values are read once, when it is opened.
    public class ConfigFile {
        readonly string path;
        readonly Dictionary<string, string> saved = new Dictionary<string, string>();
        readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();

        public ConfigFile(string path) {
            this.path = path;
            if (!File.Exists(path)) return;
            string section = "";
            foreach (string raw in File.ReadAllLines(path)) {
                string line = raw.Trim();
                if (line.StartsWith("[")) section = line.Trim('[', ']');
                else if (!line.StartsWith("#") && line.Contains('=')) {
                    string[] kv = line.Split('=', 2);
                    saved[section + "." + kv[0].Trim()] = kv[1].Trim();
                }
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) {
            T value = saved.TryGetValue(section + "." + key, out string s)
                ? (T)(typeof(T).IsEnum ? Enum.Parse(typeof(T), s, true) : Convert.ChangeType(s, typeof(T)))
                : defaultValue;
            var entry = new ConfigEntry<T>(this, section, key, description, value);
            entries.Add(entry);
            Save();
            return entry;
        }

        /// <summary>
        /// Writes only the section, "## description" and key lines, whereas BepInEx also writes a
        /// file header and setting-type and default-value comment lines.
        /// </summary>
        internal void Save() {
            var text = new List<string>();
            string section = null;
            foreach (var e in entries) {
                if (e.Section != section) { section = e.Section; text.Add($"[{section}]"); text.Add(""); }
                text.Add("## " + e.Description);
                text.Add($"{e.Key} = {e.BoxedValue}");
                text.Add("");
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, text);
        }
    }

    public abstract class ConfigEntryBase {
        public string Section, Key, Description;
        public abstract object BoxedValue { get; }
    }

    public class ConfigEntry<T> : ConfigEntryBase {
        readonly ConfigFile file;
        T value;
        internal ConfigEntry(ConfigFile file, string section, string key, string description, T value) {
            this.file = file; Section = section; Key = key; Description = description; this.value = value;
        }
        public override object BoxedValue => value;
        // Setting the value saves the file again.
        public T Value { get => value; set { this.value = value; file.Save(); } }
    }
}
