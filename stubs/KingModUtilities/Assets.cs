// Working replacement for the maker's utility library (NS_KingModUtilities): asset loading, small utilities, pop-up text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using RoR2.UI;
using UnityEngine;

namespace NS_KingModUtilities
{
    public static class AssetLoader
    {
        internal static readonly List<AssetBundle> s_loadedBundles = new List<AssetBundle>();

        /// <summary>
        /// Loads the bundle embedded in the calling assembly under resourceName.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LoadAssetBundle(string resourceName, ref AssetBundle bundle)
        {
            using (Stream stream = Assembly.GetCallingAssembly().GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    MainPlugin.DebugError("LoadAssetBundle(): no embedded resource " + resourceName);
                    return;
                }
                bundle = AssetBundle.LoadFromStream(stream);
            }
            s_loadedBundles.Add(bundle);
        }

        /// <summary>
        /// Hands the sound bank embedded in the calling assembly to the sound engine.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LoadSoundBank(string resourceName)
        {
            using (Stream stream = Assembly.GetCallingAssembly().GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    MainPlugin.DebugError("LoadSoundBank(): no embedded resource " + resourceName);
                    return;
                }
                MemoryStream bytes = new MemoryStream();
                stream.CopyTo(bytes);
                AkSoundEngine.LoadBank(bytes.ToArray(), out uint bankId);
                MainPlugin.DebugLog("LoadSoundBank(): " + resourceName + " = " + bankId);
            }
        }

        public static void LoadAsset<T>(ref T target, string assetName, AssetBundle bundle) where T : UnityEngine.Object
        {
            target = bundle.LoadAsset<T>(assetName);
            if (target == null)
            {
                MainPlugin.DebugError("LoadAsset(): " + typeof(T).Name + " " + assetName + " not found");
            }
        }
    }

    public static class AssetFinder
    {
        public class FoundAsset
        {
            public GameObject assetGO;
        }

        /// <summary>
        /// The prefab of that name in the bundles loaded through AssetLoader.
        /// </summary>
        public static FoundAsset FindAsset(string name)
        {
            FoundAsset found = new FoundAsset();
            foreach (AssetBundle bundle in AssetLoader.s_loadedBundles)
            {
                found.assetGO = found.assetGO ? found.assetGO : bundle.LoadAsset<GameObject>(name);
            }
            if (!found.assetGO)
            {
                MainPlugin.DebugError("FindAsset(): " + name + " not found");
            }
            return found;
        }
    }

    public static class BaseAssets
    {
        static GameObject s_auraFX;

        /// <summary>
        /// The library's aura effect: an inactive template that instances switch on.
        /// </summary>
        public static GameObject Aura_KK_FX
        {
            get
            {
                if (!s_auraFX)
                {
                    s_auraFX = new GameObject("Aura_KK_FX");
                    s_auraFX.SetActive(false);
                    UnityEngine.Object.DontDestroyOnLoad(s_auraFX);
                }
                return s_auraFX;
            }
        }
    }

    public static class KingUtil
    {
        public static float MultToPercent(float mult)
        {
            return mult * 100f;
        }

        public static TooltipProvider SetupTooltipProvider(GameObject go)
        {
            TooltipProvider tooltip = go.GetComponent<TooltipProvider>();
            return tooltip ? tooltip : go.AddComponent<TooltipProvider>();
        }

        /// <summary>
        /// "A,B" or ",A" into its non-empty names; null gives an empty list.
        /// </summary>
        public static List<string> CreateListFromString(string csv)
        {
            return new List<string>((csv ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
        }

        public static Transform FindTransformRecursive(this Transform parent, string name)
        {
            return MainPlugin.FindTransformRecursive(parent, name);
        }
    }

    public class DynamicArray<T>
    {
        readonly List<T> m_elements = new List<T>();

        public void AddElement(T element)
        {
            m_elements.Add(element);
        }

        public int GetCount()
        {
            return m_elements.Count;
        }

        public T AccessElement(int index)
        {
            return m_elements[index];
        }
    }

    /// <summary>
    /// Large centred messages drawn with IMGUI for a few seconds each.
    /// </summary>
    public class PopUpTextHandler
    {
        const float DURATION = 4f;
        Vector2 m_screenPercent = new Vector2(0.5f, 0.5f);
        readonly List<KeyValuePair<string, float>> m_texts = new List<KeyValuePair<string, float>>();

        public void SetTextScreenPositionPercent(Vector2 percentOfScreen)
        {
            m_screenPercent = percentOfScreen;
        }

        public void AddNewPopUpText(string text)
        {
            m_texts.Add(new KeyValuePair<string, float>(text, Time.time + DURATION));
        }

        public void DrawGUI()
        {
            m_texts.RemoveAll(t => Time.time >= t.Value);
            for (int i = 0; i < m_texts.Count; i++)
            {
                float x = Screen.width * m_screenPercent.x, y = Screen.height * m_screenPercent.y + 40f * i;
                GUI.Box(new Rect(x - 300f, y - 20f, 600f, 40f), m_texts[i].Key);
            }
        }
    }
}
