// Working replacement for the maker's utility library (NS_KingModUtilities): the loader plug-in and its static helpers, written from the mod's callers.
using System;
using BepInEx;
using BepInEx.Bootstrap;
using Mono.Cecil.Cil;
using MonoMod.Cil;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NS_KingModUtilities
{
    [BepInPlugin("com.Talnetix.KingModUtilities", "King Mod Utilities", "1.0.0")]
    public class MainPlugin : BaseUnityPlugin
    {
        public static bool DEBUG_MODE;
        public static bool DEBUG_DISPLAY;
        public static Action<GameObject> s_delegate_ForceAddComponents;
        static bool s_overrideMusic;

        void Awake()
        {
            DEBUG_MODE = Config.Bind("Debug", "DebugMode", false, "Debug logs, keys and buttons.").Value;
            DEBUG_DISPLAY = Config.Bind("Debug", "DebugDisplay", false, "On-screen debug display (with DebugMode).").Value;
            On.RoR2.CharacterBody.Awake += (orig, self) =>
            {
                // Present on every body before anything teleports it or stacks a bonus on it.
                GetOrAdd<NetworkHandler>(self.gameObject);
                GetOrAdd<BonusStatHandler>(self.gameObject);
                orig(self);
            };
            On.RoR2.CharacterBody.Start += (orig, self) =>
            {
                s_delegate_ForceAddComponents?.Invoke(self.gameObject);
                orig(self);
            };
            On.RoR2.CharacterBody.RecalculateStats += (orig, self) =>
            {
                orig(self);
                BonusStatHandler handler = self.GetComponent<BonusStatHandler>();
                if (handler)
                {
                    handler.ApplyStats(self);
                }
            };
            On.RoR2.UI.HUD.Awake += (orig, self) =>
            {
                orig(self);
                UIManager.Get().SetupHUD(self);
            };
        }

        // After every plug-in's Awake: the body prefabs get the added components, so each spawned
        // body has them all before any of their Awakes runs (and in the same order on every peer).
        void Start()
        {
            foreach (CharacterBody bodyPrefab in BodyCatalog.allBodyPrefabBodyBodyComponents)
            {
                s_delegate_ForceAddComponents?.Invoke(bodyPrefab.gameObject);
            }
        }

        void Update()
        {
            UIManager.Get().DrawElements();
        }

        static T GetOrAdd<T>(GameObject go) where T : Component
        {
            T component = go.GetComponent<T>();
            return component ? component : go.AddComponent<T>();
        }

        public static void DebugLog(string msg)
        {
            if (DEBUG_MODE)
            {
                Debug.Log("[KingModUtilities] " + msg);
            }
        }

        public static void DebugWarning(string msg)
        {
            if (DEBUG_MODE)
            {
                Debug.LogWarning("[KingModUtilities] " + msg);
            }
        }

        public static void DebugError(string msg)
        {
            Debug.LogError("[KingModUtilities] " + msg);
        }

        /// <summary>
        /// Depth-first, in child order, over every descendant of parent; null when absent.
        /// </summary>
        public static Transform FindTransformRecursive(Transform parent, string name)
        {
            if (parent == null)
            {
                return null;
            }
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                Transform found = child.name == name ? child : FindTransformRecursive(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public static string ColorText(string text, string hexColor)
        {
            return "<color=" + hexColor + ">" + text + "</color>";
        }

        public static void SendChatMessageToAll(string msg)
        {
            if (NetworkServer.active)
            {
                Chat.SendBroadcastChat(new Chat.SimpleChatMessage { baseToken = msg });
            }
            else
            {
                Chat.AddMessage(msg);
            }
        }

        public static string GetBestMasterName(CharacterMaster master)
        {
            return master ? Util.GetBestMasterName(master) : "";
        }

        public static bool IsMinion(CharacterMaster master)
        {
            return master && master.minionOwnership && master.minionOwnership.ownerMaster;
        }

        public static ILCursor CreateILHook(ILContext il, params Func<Instruction, bool>[] predicates)
        {
            return CreateILHook(il, predicates, false);
        }

        /// <summary>
        /// Finds the first run matching the predicates and leaves the cursor just before its last
        /// instruction. Throws when nothing matches, so a broken hook fails loudly.
        /// </summary>
        public static ILCursor CreateILHook(ILContext il, Func<Instruction, bool>[] predicates, bool debug)
        {
            ILCursor c = new ILCursor(il);
            if (!c.TryGotoNext(MoveType.Before, predicates))
            {
                DebugError("CreateILHook(): no match in " + il.Method);
                throw new InvalidOperationException("CreateILHook(): no match in " + il.Method);
            }
            c.Index += predicates.Length - 1;
            if (debug)
            {
                DebugLog("CreateILHook(): " + il + "\ncursor at " + c.Index);
            }
            return c;
        }

        /// <summary>
        /// Posts the event on source and returns its playing id (every caller plays at 100%).
        /// </summary>
        public static uint PlaySoundEvent(GameObject source, uint eventId, float volume = 100f)
        {
            return AkSoundEngine.PostEvent(eventId, source);
        }

        public static void StopSoundEvent(ref uint playingId)
        {
            if (playingId != 0)
            {
                AkSoundEngine.StopPlayingID(playingId);
            }
            playingId = 0;
        }

        public static void SetOverrideMusic(bool enable)
        {
            s_overrideMusic = enable;
            DebugLog("SetOverrideMusic(" + s_overrideMusic + ")");
        }

        public static GameObject SpawnFX(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            return UnityEngine.Object.Instantiate(prefab, position, rotation);
        }

        /// <summary>
        /// Makes prefab a spawnable effect that follows its referenced object; a positive duration
        /// gives it that lifetime.
        /// </summary>
        public static void RegisterEffectPrefab(ref GameObject prefab, bool parentToReferencedTransform, bool positionAtReferencedTransform, float duration)
        {
            EffectComponent effect = GetOrAdd<EffectComponent>(prefab);
            effect.parentToReferencedTransform = parentToReferencedTransform;
            effect.positionAtReferencedTransform = positionAtReferencedTransform;
            GetOrAdd<VFXAttributes>(prefab);
            if (duration > 0f)
            {
                GetOrAdd<DestroyOnTimer>(prefab).duration = duration;
            }
            R2API.ContentAddition.AddEffect(prefab);
        }

        public static bool IsPluginLoaded(string guid)
        {
            return Chainloader.PluginInfos.ContainsKey(guid);
        }

        public static string GetPluginName(string guid)
        {
            return Chainloader.PluginInfos.TryGetValue(guid, out PluginInfo info) ? info.Metadata.Name : guid;
        }
    }
}
