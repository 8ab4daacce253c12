// Stand-in for the game engine's AssetBundle: reads the plain-text bundle view (see CONVENTIONS.md) into placeholder assets and prefab hierarchies.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using StandIn;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        /// <summary>
        /// Any bytes give a bundle here. They are read as UTF-8 text lines, and lines that are not
        /// understood are skipped or logged. Unity expects binary bundle data and gives null, with
        /// an error, for data it cannot load.
        /// </summary>
        public static AssetBundle LoadFromMemory(byte[] binary) => LoadFromStream(new MemoryStream(binary));
        public static AssetBundle LoadFromStream(Stream stream)
        {
            var bundle = new AssetBundle();
            using (var reader = new StreamReader(stream, Encoding.UTF8))
                bundle.Parse(reader.ReadToEnd().Split('\n'));
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
        public Object LoadAsset(string name, Type type)
        {
            if (!assets.TryGetValue(name, out var a))
                foreach (var kv in assets) if (string.Equals(kv.Key, name, StringComparison.OrdinalIgnoreCase)) a = kv.Value;
            return type.IsInstanceOfType(a) ? a : null;
        }

        void Parse(string[] lines)
        {
            var stack = new List<Transform>();
            for (int n = 0; n < lines.Length; n++)
            {
                var raw = StripComment(lines[n].TrimEnd('\r'));
                if (raw.Trim().Length == 0) continue;
                int depth = (raw.Length - raw.TrimStart(' ').Length) / 2;
                var line = raw.Trim();
                if (depth == 0)
                {
                    stack.Clear();
                    var kind = line.Split(' ')[0];
                    line = line.Substring(kind.Length).Trim();
                    if (kind == "asset")
                    {
                        var parts = line.Split(new[] { ' ' }, 2);
                        var t = Resolve(parts[0], typeof(Object));
                        if (t == null) { Debug.LogError($"AssetBundle line {n + 1}: unknown asset type {parts[0]}"); continue; }
                        Object asset = t == typeof(GameObject) ? Prefab(parts[1].Trim())
                            : typeof(ScriptableObject).IsAssignableFrom(t) ? ScriptableObject.CreateInstance(t)
                            : (Object)Activator.CreateInstance(t, true);
                        asset.name = parts[1].Trim();
                        assets[asset.name] = asset;
                    }
                    else if (kind == "prefab")
                    {
                        var g = Build(line, null, n);
                        assets[g.name] = g;
                        stack.Add(g.transform);
                    }
                    continue;
                }
                if (depth > stack.Count) { Debug.LogError($"AssetBundle line {n + 1}: bad indentation"); continue; }
                stack.RemoveRange(depth, stack.Count - depth);
                stack.Add(Build(line, stack[depth - 1], n).transform);
            }
        }

        static string StripComment(string s)
        {
            int braces = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '{') braces++;
                else if (s[i] == '}') braces--;
                else if (s[i] == '#' && braces == 0) return s.Substring(0, i);
            }
            return s;
        }

        static GameObject Prefab(string name)
        {
            var g = new GameObject(name);
            EngineLoop.MarkAsPrefab(g);
            return g;
        }

        static GameObject Build(string line, Transform parent, int n)
        {
            var colon = line.IndexOf(" :", StringComparison.Ordinal);
            if (colon < 0 && line.EndsWith(":")) colon = line.Length - 1;
            var head = colon < 0 ? line : line.Substring(0, colon);
            var comps = colon < 0 ? "" : line.Substring(colon + 2);
            Vector3? pos = null;
            var at = head.IndexOf(" @", StringComparison.Ordinal);
            if (at >= 0)
            {
                var xyz = head.Substring(at + 2).Trim().Split(',');
                pos = new Vector3(F(xyz[0]), F(xyz[1]), F(xyz[2]));
                head = head.Substring(0, at);
            }
            var g = parent == null ? Prefab(head.Trim()) : new GameObject(head.Trim());
            if (parent != null) g.transform.Attach(parent);
            if (pos is Vector3 p) g.transform.localPosition = p;
            foreach (Match m in Regex.Matches(comps, @"(\w+)\s*(?:\{([^}]*)\})?"))
            {
                var t = Resolve(m.Groups[1].Value, typeof(Component));
                if (t == null) { Debug.LogError($"AssetBundle line {n + 1}: unknown component {m.Groups[1].Value}"); continue; }
                var c = g.AddComponent(t);
                if (m.Groups[2].Success) foreach (var pair in m.Groups[2].Value.Split(';')) Assign(c, pair, n);
            }
            return g;
        }

        static void Assign(Component c, string pair, int n)
        {
            var eq = pair.IndexOf('=');
            if (eq < 0) return;
            var key = pair.Substring(0, eq).Trim();
            var text = pair.Substring(eq + 1).Trim();
            var f = c.GetType().GetField(key);
            var p = f == null ? c.GetType().GetProperty(key) : null;
            var type = f?.FieldType ?? p?.PropertyType;
            if (type == null) { Debug.LogError($"AssetBundle line {n + 1}: {c.GetType().Name} has no member {key}"); return; }
            var xyz = text.Split(',');
            object value = type.IsEnum ? Enum.Parse(type, text)
                : type == typeof(float) ? F(text)
                : type == typeof(Vector3) ? new Vector3(F(xyz[0]), F(xyz[1]), F(xyz[2]))
                : type == typeof(Vector2) ? new Vector2(F(xyz[0]), F(xyz[1]))
                : type == typeof(Color) ? new Color(F(xyz[0]), F(xyz[1]), F(xyz[2]), xyz.Length > 3 ? F(xyz[3]) : 1f)
                : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            if (f != null) f.SetValue(c, value); else p.SetValue(c, value);
        }

        static float F(string s) => float.Parse(s.Trim(), CultureInfo.InvariantCulture);

        static Type Resolve(string name, Type baseType)
        {
            var key = baseType.Name + ":" + name;
            if (types.TryGetValue(key, out var found)) return found;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] all;
                try { all = asm.GetTypes(); }
                catch (System.Reflection.ReflectionTypeLoadException e) { all = e.Types; }
                foreach (var t in all)
                {
                    if (t == null || t.Name != name || !baseType.IsAssignableFrom(t) || t.IsAbstract) continue;
                    if (found == null || (t.Namespace ?? "").StartsWith("UnityEngine") && !(found.Namespace ?? "").StartsWith("UnityEngine")) found = t;
                }
            }
            return types[key] = found;
        }
    }
}
