// Working replacement for R2API's parts that the mod uses: its plug-in entry (so the mod's hard
// dependency on it is met), PrefabAPI and ContentAddition (content lands in the game stand-in's catalogs).
using System.Security.Cryptography;
using System.Text;
using BepInEx;
using UnityEngine;
using UnityEngine.Networking;

namespace R2API
{
    [BepInPlugin("com.bepis.r2api", "R2API", "1.0.0")]
    public class R2APIPlugin : BaseUnityPlugin
    {
    }

    public static class PrefabAPI
    {
        // A copy of g that is a prefab (outside the scene, no lifecycle calls). A networked copy gets
        // its own asset id, taken from its name, and is registered for spawning.
        public static GameObject InstantiateClone(GameObject g, string nameToSet, bool registerNetwork = true)
        {
            GameObject clone = StandIn.EngineLoop.InstantiateAsPrefab(g);
            clone.name = nameToSet;
            NetworkIdentity identity = clone.GetComponent<NetworkIdentity>();
            if (registerNetwork && identity != null)
            {
                byte[] hash;
                using (var md5 = MD5.Create())
                    hash = md5.ComputeHash(Encoding.UTF8.GetBytes(nameToSet));
                var hex = new StringBuilder();
                foreach (byte b in hash)
                    hex.Append(b.ToString("x2"));
                identity.SetDynamicAssetId(NetworkHash128.Parse(hex.ToString()));
                ClientScene.RegisterPrefab(clone);
            }
            return clone;
        }
    }

    public static class ContentAddition
    {
        public static bool AddBuffDef(RoR2.BuffDef buffDef)
        {
            RoR2.BuffCatalog.Register(buffDef);
            return true;
        }

        public static bool AddSkillDef(RoR2.Skills.SkillDef skillDef)
        {
            RoR2.Skills.SkillCatalog.Register(skillDef);
            return true;
        }

        public static bool AddEffect(GameObject effect)
        {
            RoR2.EffectCatalog.Register(effect);
            return true;
        }
    }
}

namespace R2API.Networking
{
    [System.Flags]
    public enum NetworkDestination : byte
    {
        Clients = 1,
        Server = 2
    }
}

namespace R2API.Networking.Interfaces
{
    public interface ISerializableObject
    {
        void Serialize(NetworkWriter writer);
        void Deserialize(NetworkReader reader);
    }

    public interface INetMessage : ISerializableObject
    {
        void OnReceived();
    }
}
