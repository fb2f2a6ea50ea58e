// Stand-in for the BepInEx-style mod loader (BepInEx, BepInEx.Configuration, BepInEx.Bootstrap):
// plugin attributes, a console logger, a settings file reader and the chain loader that creates
// plugins on a game object, written from how the plugin calls them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }

        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class BepInDependency : Attribute
    {
        [Flags]
        public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }

        /// <summary>
        /// This stub drops the GUID and flags, which BepInEx keeps and checks before it loads a
        /// plugin.
        /// </summary>
        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class BepInIncompatibility : Attribute
    {
        /// <summary>
        /// The GUID is dropped here, unlike BepInEx, which keeps it on the attribute.
        /// </summary>
        public BepInIncompatibility(string IncompatibilityGUID) { }
    }

    public static class Paths
    {
        public static string ConfigPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config");
    }

    public sealed class ManualLogSource
    {
        readonly string source;

        public ManualLogSource(string source) { this.source = source; }

        public void LogInfo(object data) { Write("Info", data); }
        public void LogWarning(object data) { Write("Warning", data); }

        /// <summary>
        /// Writes straight to the console, where BepInEx instead raises a log event for its
        /// registered listeners.
        /// </summary>
        void Write(string level, object data) { Console.WriteLine("[" + level.PadRight(7) + ":" + source.PadLeft(10) + "] " + data); }
    }

    public class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            BepInPlugin metadata = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new ManualLogSource(metadata.Name);
            Config = new Configuration.ConfigFile(Path.Combine(Paths.ConfigPath, metadata.GUID + ".cfg"));
        }

        protected ManualLogSource Logger { get; }
        public Configuration.ConfigFile Config { get; }
    }

    public sealed class PluginInfo
    {
        public BepInPlugin Metadata { get; internal set; }
        public BaseUnityPlugin Instance { get; internal set; }
    }
}

namespace BepInEx.Configuration
{
    public sealed class ConfigEntry<T>
    {
        public ConfigEntry(T value) { Value = value; }

        /// <summary>
        /// A plain property here; in BepInEx, setting Value raises SettingChanged and saves the
        /// file.
        /// </summary>
        public T Value { get; set; }
    }

    /// <summary>
    /// Reads "[Section]" and "Key = value" lines of the file, when it is there, and hands each bound
    /// setting its value from them. Nothing is written back.
    /// </summary>
    public sealed class ConfigFile
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public ConfigFile(string path)
        {
            if (!File.Exists(path)) return;
            string section = "";
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2).Trim();
                else if (line.Length > 0 && line[0] != '#' && line.Contains('='))
                {
                    int equals = line.IndexOf('=');
                    values[section + "." + line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                }
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            return values.TryGetValue(section + "." + key, out string text)
                ? new ConfigEntry<T>((T)Convert.ChangeType(text, typeof(T), System.Globalization.CultureInfo.InvariantCulture))
                : new ConfigEntry<T>(defaultValue);
        }
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        public static Dictionary<string, PluginInfo> PluginInfos { get; } = new Dictionary<string, PluginInfo>();

        /// <summary>
        /// Lists the plugin, then creates it on its own game object, which runs its Awake.
        /// </summary>
        public static BaseUnityPlugin LoadPlugin(Type type)
        {
            var info = new PluginInfo { Metadata = type.GetCustomAttribute<BepInPlugin>() };
            PluginInfos[info.Metadata.GUID] = info;
            // Each plugin gets a new game object here, whereas BepInEx adds every plugin to one
            // shared manager object.
            info.Instance = (BaseUnityPlugin)new GameObject("BepInEx_Manager").AddComponent(type);
            return info.Instance;
        }

        public static T LoadPlugin<T>() where T : BaseUnityPlugin, new() { return (T)LoadPlugin(typeof(T)); }
    }
}
