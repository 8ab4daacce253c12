// Stand-in for smaller world-side parts of the game (RoR2.Stats.StatManager, artifacts, RoR2.ContentManagement,
// surfaces, forced spectating, LegacyResourcesAPI, and one type in each namespace the mod imports).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public enum ArtifactIndex
    {
        None = -1
    }

    public class ArtifactDef : ScriptableObject
    {
        public string cachedName;
        public ArtifactIndex artifactIndex = ArtifactIndex.None;
    }

    /// <summary>
    /// Unlike the game, which fills its artifact catalog from loaded content, this stub always
    /// builds the same eleven defs, each with the index of its position in the name list.
    /// </summary>
    public static class ArtifactCatalog
    {
        private static ArtifactDef[] s_defs;

        private static ArtifactDef[] defs
        {
            get
            {
                if (s_defs == null)
                {
                    string[] names = { "Bomb", "Command", "EliteOnly", "FriendlyFire", "Glass", "MixEnemy", "Sacrifice", "ShadowClone", "Swarms", "TeamDeath", "WeakAssKnees" };
                    s_defs = new ArtifactDef[names.Length];
                    for (int i = 0; i < names.Length; i++)
                    {
                        s_defs[i] = ScriptableObject.CreateInstance<ArtifactDef>();
                        s_defs[i].name = s_defs[i].cachedName = names[i];
                        s_defs[i].artifactIndex = (ArtifactIndex)i;
                    }
                }
                return s_defs;
            }
        }

        public static int artifactCount => defs.Length;

        public static ArtifactDef GetArtifactDef(ArtifactIndex artifactIndex)
            => artifactIndex >= 0 && (int)artifactIndex < defs.Length ? defs[(int)artifactIndex] : null;
    }

    public class RunArtifactManager : NetworkBehaviour
    {
        public static RunArtifactManager instance { get; private set; }
        private readonly HashSet<ArtifactDef> enabledArtifacts = new HashSet<ArtifactDef>();

        private void OnEnable()
        {
            instance = this;
        }

        private void OnDisable()
        {
            if (instance == this)
                instance = null;
        }

        /// <summary>
        /// Unlike the game, which syncs enabled artifacts to clients, this stub only stores the
        /// flag in a set on the server instance.
        /// </summary>
        public void SetArtifactEnabledServer(ArtifactDef artifactDef, bool newEnabled)
        {
            if (!NetworkServer.active || artifactDef == null)
                return;
            if (newEnabled)
                enabledArtifacts.Add(artifactDef);
            else
                enabledArtifacts.Remove(artifactDef);
        }

        public bool IsArtifactEnabled(ArtifactDef artifactDef) => artifactDef != null && enabledArtifacts.Contains(artifactDef);
    }

    public class SurfaceDef : ScriptableObject
    {
    }

    public class SurfaceDefProvider : MonoBehaviour
    {
        public SurfaceDef surfaceDef;
    }

    public class ForceSpectate : NetworkBehaviour
    {
        internal static readonly List<ForceSpectate> instances = new List<ForceSpectate>();

        public GameObject target;

        private void Awake() => instances.Add(this);

        private void OnDestroy() => instances.Remove(this);

        /// <summary>
        /// The setter here only assigns the field; a UNet SyncVar property would also mark the
        /// value for sending to clients.
        /// </summary>
        public GameObject Networktarget
        {
            get => target;
            set => target = value;
        }
    }

    // Loads the game's resources by path: spawn cards, and the effect and networked prefabs the mod names.
    public static class LegacyResourcesAPI
    {
        private static readonly Dictionary<string, UnityEngine.Object> cache = new Dictionary<string, UnityEngine.Object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Unlike the game, which loads real assets from its resources, this stub builds bare
        /// objects at runtime for a few recognised paths and returns null for any other path.
        /// </summary>
        public static T Load<T>(string path) where T : UnityEngine.Object
        {
            if (!cache.TryGetValue(path, out UnityEngine.Object asset) || asset == null)
            {
                asset = Build(path.ToLowerInvariant());
                if (asset != null)
                    cache[path] = asset;
            }
            return asset as T;
        }

        private static UnityEngine.Object Build(string path)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (path.StartsWith("spawncards/characterspawncards/") && name.StartsWith("csc"))
            {
                GameObject master = MasterCatalog.FindMasterPrefab(MasterNameForCard(name.Substring(3)));
                if (master == null)
                    return null;
                CharacterSpawnCard card = ScriptableObject.CreateInstance<CharacterSpawnCard>();
                card.name = path.Substring(path.LastIndexOf('/') + 1);
                card.prefab = master;
                CharacterBody body = master.GetComponent<CharacterMaster>().bodyPrefab?.GetComponent<CharacterBody>();
                if (body != null)
                {
                    card.hullSize = body.hullClassification;
                    card.nodeGraphType = body.isFlying ? Navigation.MapNodeGroup.GraphType.Air : Navigation.MapNodeGroup.GraphType.Ground;
                }
                card.sendOverNetwork = true;
                // The cost is fixed at 10 for every card here, while real spawn cards each carry
                // their own cost.
                card.directorCreditCost = 10;
                return card;
            }
            if (path.StartsWith("prefabs/effects/"))
                return Prefab(path, typeof(EffectComponent));
            switch (path)
            {
                case "prefabs/networkedobjects/encounters/shadowcloneencounter": return Prefab(path, typeof(NetworkIdentity), typeof(CombatSquad));
                case "prefabs/networkedobjects/forcespectate": return Prefab(path, typeof(NetworkIdentity), typeof(ForceSpectate));
            }
            return null;
        }

        // cscLesserWisp -> WispMaster, cscTitanGolemPlains -> TitanMaster, cscBeetle -> BeetleMaster.
        private static string MasterNameForCard(string cardName)
        {
            foreach (string stage in new[] { "golemplains", "blackbeach", "snowyforest" })
            {
                if (cardName.EndsWith(stage))
                    cardName = cardName.Substring(0, cardName.Length - stage.Length);
            }
            if (cardName.StartsWith("lesser"))
                cardName = cardName.Substring(6);
            foreach (string knownName in new[] { "Beetle", "BeetleQueen", "Golem", "Lemurian", "Wisp", "GreaterWisp", "Imp", "Vulture", "Jellyfish", "Vagrant", "Titan" })
            {
                if (string.Equals(knownName, cardName, StringComparison.OrdinalIgnoreCase))
                    return knownName + "Master";
            }
            return char.ToUpperInvariant(cardName[0]) + cardName.Substring(1) + "Master";
        }

        private static GameObject Prefab(string path, params Type[] components)
        {
            string original = path.Substring(path.LastIndexOf('/') + 1);
            GameObject prefab = new GameObject(original);
            foreach (Type type in components)
                prefab.AddComponent(type);
            StandIn.EngineLoop.MarkAsPrefab(prefab);
            return prefab;
        }
    }
}

namespace RoR2.Stats
{
    public static class StatManager
    {
        private static readonly Queue<(CharacterMaster master, ulong amount)> goldEvents = new Queue<(CharacterMaster, ulong)>();
        public static readonly Dictionary<CharacterMaster, ulong> totalGoldCollected = new Dictionary<CharacterMaster, ulong>();

        public static void OnGoldCollected(CharacterMaster characterMaster, ulong amount)
            => On.RoR2.Stats.StatManager.Invoke_OnGoldCollected((m, a) => goldEvents.Enqueue((m, a)), characterMaster, amount);

        // Adds the queued gold to each master's total (run by the run every fixed frame on the server).
        public static void ProcessGoldEvents() => On.RoR2.Stats.StatManager.Invoke_ProcessGoldEvents(ProcessGoldEventsPlain);

        private static void ProcessGoldEventsPlain()
        {
            while (goldEvents.Count > 0)
            {
                var (master, amount) = goldEvents.Dequeue();
                if (master == null)
                    continue;
                // This stub keeps one running total per master in a plain dictionary, where the
                // game records collected gold in players' stat sheets.
                totalGoldCollected.TryGetValue(master, out ulong total);
                totalGoldCollected[master] = total + amount;
            }
        }
    }
}

namespace RoR2.ContentManagement
{
    public static class ContentManager
    {
        public static IEnumerable<SurvivorDef> survivorDefs => SurvivorCatalog.allSurvivorDefs;
        public static IEnumerable<GameObject> masterPrefabs => MasterCatalog.allMasterPrefabs;
    }
}

namespace RoR2.Networking
{
    // The game's network manager; the stand-in's host is StandIn.GameHost.
    public class NetworkManagerSystem : MonoBehaviour
    {
    }
}

namespace RoR2.Audio
{
    public class NetworkSoundEventDef : ScriptableObject
    {
        public string eventName;
    }
}

namespace RoR2.EntityLogic
{
    public class DelayedEvent : MonoBehaviour
    {
    }
}

namespace RoR2.CharacterSpeech
{
    public class CharacterSpeechController : MonoBehaviour
    {
    }
}

namespace RoR2.Artifacts
{
    // The game's per-artifact managers live here; the stand-in's artifacts are plain on/off flags in RunArtifactManager.
    public static class CommandArtifactManager
    {
    }
}

namespace RoR2
{
    public static class RoR2Application
    {
        // Set by the host when a run starts: one local player and nobody else is a single-player run.
        public static bool isInSinglePlayer;
        public static bool isInMultiPlayer => NetworkServer.active && !isInSinglePlayer;
    }
}
