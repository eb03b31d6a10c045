// Stand-in for the BepInEx mod loader: only the members that DomaRapida calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        public string GUID;
        public BepInPlugin(string guid, string name, string version) { GUID = guid; }
    }

    public abstract class BaseUnityPlugin
    {
        protected ManualLogSource Logger { get; } = new ManualLogSource();
        protected ConfigFile Config { get; }

        protected BaseUnityPlugin()
        {
            Config = new ConfigFile(Path.Combine("BepInEx", "config", GetType().GetCustomAttribute<BepInPlugin>().GUID + ".cfg"));
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        /// <summary>
        /// Writes straight to the console, where the tests capture it; in BepInEx the message goes
        /// to the registered log listeners.
        /// </summary>
        public void LogWarning(object data) { Console.WriteLine("[Warning] " + data); }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public ConfigFile(string path)
        {
            if (!File.Exists(path)) return;
            string section = "";
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                int igual = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
                else if (igual > 0 && !line.StartsWith("#"))
                    values[section + "." + line.Substring(0, igual).Trim()] = line.Substring(igual + 1).Trim();
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription description)
        {
            T value = values.TryGetValue(section + "." + key, out string text)
                ? (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture) : defaultValue;
            if (description.AcceptableValues is AcceptableValueRange<T> range) value = range.Clamp(value);
            return new ConfigEntry<T> { Value = value };
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(section, key, defaultValue, new ConfigDescription(description));
    }

    public class ConfigEntry<T>
    {
        /// <summary>
        /// Setting Value here stores it as given; in BepInEx the setter clamps it through the
        /// entry's AcceptableValues and saves the file.
        /// </summary>
        public T Value { get; set; }
    }

    public class ConfigDescription
    {
        public object AcceptableValues;
        public ConfigDescription(string description, object acceptableValues = null) { AcceptableValues = acceptableValues; }
    }

    public class AcceptableValueRange<T>
    {
        private readonly T min, max;
        public AcceptableValueRange(T min, T max) { this.min = min; this.max = max; }
        public T Clamp(T value)
        {
            var c = Comparer<T>.Default;
            return c.Compare(value, min) < 0 ? min : c.Compare(value, max) > 0 ? max : value;
        }
    }
}
