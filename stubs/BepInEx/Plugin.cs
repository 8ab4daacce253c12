// Stand-in for the mod loader (BepInEx): the plug-in base class, its attributes and the loaded-plug-in table.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        public Version Version { get; }

        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = System.Version.TryParse(Version, out Version v) ? v : new Version(0, 0);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        [Flags]
        public enum DependencyFlags
        {
            HardDependency = 1,
            SoftDependency = 2
        }

        public string DependencyGUID { get; }
        public DependencyFlags Flags { get; }

        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency)
        {
            this.DependencyGUID = DependencyGUID;
            this.Flags = Flags;
        }
    }

    public class PluginInfo
    {
        public BepInPlugin Metadata { get; internal set; }
        public BaseUnityPlugin Instance { get; internal set; }
        public override string ToString() => Metadata.Name + " " + Metadata.Version;
    }

    public static class Paths
    {
        /// <summary>
        /// These paths can be set here, unlike BepInEx, where the loader fixes them at start-up;
        /// the defaults here are built from the working directory.
        /// </summary>
        public static string ConfigPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config");
        public static string PluginPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "plugins");
    }

    public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        public PluginInfo Info { get; }
        public ConfigFile Config { get; }
        protected ManualLogSource Logger { get; }

        protected BaseUnityPlugin()
        {
            BepInPlugin meta = GetType().GetCustomAttribute<BepInPlugin>()
                ?? throw new InvalidOperationException(GetType().FullName + " has no BepInPlugin attribute");
            // The loader registers the entry before adding the component, as the real loader does.
            if (!Bootstrap.Chainloader.PluginInfos.TryGetValue(meta.GUID, out PluginInfo info) || !(info.Instance is null))
                info = new PluginInfo { Metadata = meta };
            info.Instance = this;
            Info = info;
            // This source is not registered anywhere, unlike BepInEx's Logger.CreateLogSource,
            // which adds the source to its global list of sources.
            Logger = new ManualLogSource(meta.Name);
            // This passes saveOnInit as true, so a missing file is written at once; BepInEx passes
            // false here.
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, meta.GUID + ".cfg"), true);
        }
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        public static Dictionary<string, PluginInfo> PluginInfos { get; } = new Dictionary<string, PluginInfo>();
    }
}

namespace StandIn
{
    using BepInEx;
    using BepInEx.Bootstrap;

    // Plays the mod loader: one GameObject per plug-in, hard dependencies must already be loaded.
    public static class Loader
    {
        public static bool IsLoaded(string guid)
            => Chainloader.PluginInfos.TryGetValue(guid, out PluginInfo info) && info.Instance;

        public static T LoadPlugin<T>() where T : BaseUnityPlugin
        {
            BepInPlugin meta = typeof(T).GetCustomAttribute<BepInPlugin>()
                ?? throw new InvalidOperationException(typeof(T).FullName + " has no BepInPlugin attribute");
            if (IsLoaded(meta.GUID))
                throw new InvalidOperationException("Plug-in " + meta.GUID + " is already loaded");
            foreach (BepInDependency dep in typeof(T).GetCustomAttributes<BepInDependency>())
            {
                if ((dep.Flags & BepInDependency.DependencyFlags.HardDependency) != 0 && !IsLoaded(dep.DependencyGUID))
                    throw new InvalidOperationException("Plug-in " + meta.GUID + " needs " + dep.DependencyGUID + ", which is not loaded");
            }
            var go = new UnityEngine.GameObject(meta.Name);
            UnityEngine.Object.DontDestroyOnLoad(go);
            Chainloader.PluginInfos[meta.GUID] = new PluginInfo { Metadata = meta };
            T plugin;
            try
            {
                plugin = go.AddComponent<T>();
            }
            catch
            {
                Chainloader.PluginInfos.Remove(meta.GUID);
                throw;
            }
            Console.WriteLine("[Info   :   BepInEx] Loaded plug-in " + plugin.Info);
            return plugin;
        }
    }
}
