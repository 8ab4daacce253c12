// Stand-in for the mod loader's settings (BepInEx.Configuration): entries bound by section and key,
// kept in a plain text file ("[Section]" and "Key = Value" lines) that is rewritten on every change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace BepInEx.Configuration
{
    public abstract class ConfigEntryBase
    {
        internal readonly ConfigFile Owner;
        internal readonly string Section;
        internal readonly string Key;
        internal readonly string Description;

        protected ConfigEntryBase(ConfigFile file, string section, string key, object defaultValue, string description)
        {
            Owner = file;
            Section = section;
            Key = key;
            DefaultValue = defaultValue;
            Description = description;
        }

        public object DefaultValue { get; }
        public abstract object BoxedValue { get; set; }
        public abstract Type SettingType { get; }

        internal static string Serialize(object v)
        {
            if (v is bool b)
                return b ? "true" : "false";
            if (v is string s)
                return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r");
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        // Sets the value read from the file; text that does not parse leaves the value as it was.
        internal void Deserialize(string text, bool notify)
        {
            object v;
            try
            {
                if (SettingType == typeof(string))
                    v = text.Replace("\\r", "\r").Replace("\\n", "\n").Replace("\\\\", "\\");
                else if (SettingType.IsEnum)
                    v = Enum.Parse(SettingType, text, true);
                else
                    v = Convert.ChangeType(text, SettingType, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is InvalidCastException || e is OverflowException)
            {
                Console.WriteLine("[Warning:    Config] " + Section + "." + Key + ": cannot read \"" + text + "\" as " + SettingType.Name);
                return;
            }
            SetValue(v, notify);
        }

        internal abstract void SetValue(object value, bool notify);
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T m_value;

        internal ConfigEntry(ConfigFile file, string section, string key, T defaultValue, string description)
            : base(file, section, key, defaultValue, description)
        {
            m_value = defaultValue;
        }

        public T Value
        {
            get => m_value;
            set => SetValue(value, true);
        }

        public override object BoxedValue
        {
            get => m_value;
            set => SetValue(value, true);
        }

        public override Type SettingType => typeof(T);

        /// <summary>
        /// Unlike BepInEx, setting a value here raises no SettingChanged event and applies no
        /// acceptable-value clamp; the new value is stored, and then, if SaveOnConfigSet is on, the
        /// whole file is saved.
        /// </summary>
        internal override void SetValue(object value, bool notify)
        {
            T v = (T)value;
            if (EqualityComparer<T>.Default.Equals(v, m_value))
                return;
            m_value = v;
            if (notify && Owner.SaveOnConfigSet)
                Owner.Save();
        }
    }

    public class ConfigFile
    {
        private readonly List<ConfigEntryBase> m_entries = new List<ConfigEntryBase>();
        // Values found in the file for keys that nothing has bound yet; kept and written back.
        private readonly Dictionary<(string, string), string> m_unbound = new Dictionary<(string, string), string>();

        public string ConfigFilePath { get; }
        public bool SaveOnConfigSet { get; set; } = true;

        public ConfigFile(string configPath, bool saveOnInit)
        {
            ConfigFilePath = Path.GetFullPath(configPath);
            if (File.Exists(ConfigFilePath))
                Reload();
            else if (saveOnInit)
                Save();
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            ConfigEntryBase existing = m_entries.Find(e => e.Section == section && e.Key == key);
            if (existing != null)
                return (ConfigEntry<T>)existing;
            var entry = new ConfigEntry<T>(this, section, key, defaultValue, description);
            m_entries.Add(entry);
            if (m_unbound.TryGetValue((section, key), out string text))
            {
                m_unbound.Remove((section, key));
                entry.Deserialize(text, false);
            }
            if (SaveOnConfigSet)
                Save();
            return entry;
        }

        public void Reload()
        {
            m_unbound.Clear();
            string section = "";
            foreach (string raw in File.ReadAllLines(ConfigFilePath))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                int eq = line.IndexOf('=');
                if (eq < 0)
                    continue;
                string key = line.Substring(0, eq).Trim();
                string value = line.Substring(eq + 1).Trim();
                ConfigEntryBase entry = m_entries.Find(e => e.Section == section && e.Key == key);
                if (entry != null)
                    entry.Deserialize(value, false);
                else
                    m_unbound[(section, key)] = value;
            }
        }

        public void Save()
        {
            var lines = m_entries.Select(e => (e.Section, e.Key, Value: ConfigEntryBase.Serialize(e.BoxedValue), Entry: e))
                .Concat(m_unbound.Select(u => (u.Key.Item1, u.Key.Item2, Value: u.Value, Entry: (ConfigEntryBase)null)));
            var sb = new StringBuilder();
            foreach (var group in lines.GroupBy(l => l.Item1).OrderBy(g => g.Key, StringComparer.Ordinal))
            {
                sb.Append('[').Append(group.Key).Append("]\n\n");
                foreach (var l in group)
                {
                    if (l.Entry != null)
                    {
                        if (!string.IsNullOrEmpty(l.Entry.Description))
                            sb.Append("## ").Append(l.Entry.Description.Replace("\n", "\n## ")).Append('\n');
                        sb.Append("# Default value: ").Append(ConfigEntryBase.Serialize(l.Entry.DefaultValue)).Append('\n');
                    }
                    sb.Append(l.Item2).Append(" = ").Append(l.Value).Append("\n\n");
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
            File.WriteAllText(ConfigFilePath, sb.ToString());
        }
    }
}
