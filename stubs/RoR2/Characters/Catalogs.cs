// Stand-in for the game's content definitions and catalogs (items, equipment, buffs, elites, pickups,
// bodies, masters, survivors). Defs get their index when registered; the built-in content is created
// by StandIn.CharacterContent on first use of any catalog.
using System.Collections.Generic;
using UnityEngine;

namespace RoR2
{
    public class ItemDef : ScriptableObject
    {
        public ItemIndex itemIndex = ItemIndex.None;
        public ItemTier tier;
        public string nameToken, descriptionToken, loreToken;
        public Sprite pickupIconSprite;
        public bool hidden;
        public ColorCatalog.ColorIndex darkColorIndex => tier == ItemTier.Tier1 ? ColorCatalog.ColorIndex.Tier1ItemDark : tier == ItemTier.Tier2 ? ColorCatalog.ColorIndex.Tier2ItemDark
            : tier == ItemTier.Tier3 ? ColorCatalog.ColorIndex.Tier3ItemDark : tier == ItemTier.Lunar ? ColorCatalog.ColorIndex.LunarItemDark
            : tier == ItemTier.Boss ? ColorCatalog.ColorIndex.BossItemDark : tier >= ItemTier.VoidTier1 ? ColorCatalog.ColorIndex.VoidItemDark : ColorCatalog.ColorIndex.Tier1ItemDark;
    }

    public class EquipmentDef : ScriptableObject
    {
        public EquipmentIndex equipmentIndex = EquipmentIndex.None;
        public string nameToken, descriptionToken, loreToken;
        public Sprite pickupIconSprite;
        public float cooldown = 45f;
        public ColorCatalog.ColorIndex colorIndex = ColorCatalog.ColorIndex.Equipment;
        public bool isLunar, isBoss, canDrop = true;
        public BuffDef passiveBuffDef;
    }

    public class BuffDef : ScriptableObject
    {
        public BuffIndex buffIndex = BuffIndex.None;
        public bool canStack, isDebuff, isCooldown;
        public Sprite iconSprite;
        public Color buffColor = Color.white;
        public EliteDef eliteDef;
    }

    public class EliteDef : ScriptableObject
    {
        public EliteIndex eliteIndex = EliteIndex.None;
        public EquipmentDef eliteEquipmentDef;
    }

    public class SurvivorDef : ScriptableObject
    {
        public SurvivorIndex survivorIndex = SurvivorIndex.None;
        public string cachedName, displayNameToken;
        public GameObject bodyPrefab;
    }

    public struct PickupIndex : System.IEquatable<PickupIndex>
    {
        public readonly int value;
        public PickupIndex(int value) { this.value = value; }
        public static readonly PickupIndex none = new PickupIndex(-1);
        public bool Equals(PickupIndex other) => value == other.value;
        public override bool Equals(object obj) => obj is PickupIndex p && Equals(p);
        public override int GetHashCode() => value;
        public static bool operator ==(PickupIndex a, PickupIndex b) => a.value == b.value;
        public static bool operator !=(PickupIndex a, PickupIndex b) => a.value != b.value;
    }

    public class PickupDef
    {
        public PickupIndex pickupIndex;
        public string internalName, nameToken;
        public UnityEngine.AddressableAssets.AssetReferenceT<Sprite> iconReference;
        public ItemIndex itemIndex = ItemIndex.None;
        public EquipmentIndex equipmentIndex = EquipmentIndex.None;
        public ItemTier itemTier = ItemTier.NoTier;
        public Sprite iconSprite;
        public bool isLunar, isBoss;
        public UnityEngine.AddressableAssets.AssetReferenceT<Sprite> GetIconReference() => iconReference;
        public Sprite GetIcon() => iconSprite;
    }

    public static class ColorCatalog
    {
        public enum ColorIndex
        {
            None, Tier1Item, Tier2Item, Tier3Item, LunarItem, BossItem, VoidItem, Equipment, Money, Teleporter, LunarCoin, Artifact,
            Tier1ItemDark, Tier2ItemDark, Tier3ItemDark, LunarItemDark, BossItemDark, VoidItemDark,
        }

        private static readonly uint[] colors =
        {
            0xFFFFFF, 0xFFFFFF, 0x77FF17, 0xE7543A, 0x307FFF, 0xFFEB04, 0xED7FCC, 0xFF8000, 0xEFEB1A, 0xE7543A, 0xADBDEF, 0x8E5BFF,
            0x9B9B9B, 0x4A8C0F, 0x8C3020, 0x1F4C99, 0x997F04, 0x8C4C78,
        };

        public static Color32 GetColor(ColorIndex colorIndex)
        {
            uint rgb = colors[(int)colorIndex];
            return new Color32((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb, 255);
        }
    }

    public static class ItemCatalog
    {
        static readonly List<ItemDef> defs = new List<ItemDef>();
        static ItemCatalog() { StandIn.CharacterContent.Load(); }
        public static int itemCount => defs.Count;
        public static IEnumerable<ItemIndex> allItems { get { for (int i = 0; i < defs.Count; i++) yield return (ItemIndex)i; } }
        public static ItemDef[] allItemDefs => defs.ToArray();
        public static ItemDef GetItemDef(ItemIndex itemIndex) => itemIndex >= 0 && (int)itemIndex < defs.Count ? defs[(int)itemIndex] : null;
        public static ItemIndex FindItemIndex(string name) => defs.Find(d => d.name == name)?.itemIndex ?? ItemIndex.None;

        /// <summary>
        /// Gives the def the next index in registration order and, for items, also adds a pickup. A
        /// def that already has an index is returned unchanged. The game has no per-def
        /// registration and instead sets every catalog index in one pass when its content loads.
        /// </summary>
        public static ItemIndex Register(ItemDef def)
        {
            if (def.itemIndex == ItemIndex.None)
            {
                def.itemIndex = (ItemIndex)defs.Count;
                defs.Add(def);
                PickupCatalog.Add(new PickupDef { internalName = "ItemIndex." + def.name, nameToken = def.nameToken, itemIndex = def.itemIndex, itemTier = def.tier, iconSprite = def.pickupIconSprite, isLunar = def.tier == ItemTier.Lunar, isBoss = def.tier == ItemTier.Boss });
            }
            return def.itemIndex;
        }
    }

    public static class EquipmentCatalog
    {
        static readonly List<EquipmentDef> defs = new List<EquipmentDef>();
        static EquipmentCatalog() { StandIn.CharacterContent.Load(); }
        public static int equipmentCount => defs.Count;
        public static EquipmentDef[] equipmentDefs => defs.ToArray();
        public static IEnumerable<EquipmentIndex> allEquipment { get { for (int i = 0; i < defs.Count; i++) yield return (EquipmentIndex)i; } }
        public static EquipmentDef GetEquipmentDef(EquipmentIndex equipmentIndex) => equipmentIndex >= 0 && (int)equipmentIndex < defs.Count ? defs[(int)equipmentIndex] : null;
        public static EquipmentIndex FindEquipmentIndex(string name) => defs.Find(d => d.name == name)?.equipmentIndex ?? EquipmentIndex.None;

        public static EquipmentIndex Register(EquipmentDef def)
        {
            if (def.equipmentIndex == EquipmentIndex.None)
            {
                def.equipmentIndex = (EquipmentIndex)defs.Count;
                defs.Add(def);
                PickupCatalog.Add(new PickupDef { internalName = "EquipmentIndex." + def.name, nameToken = def.nameToken, equipmentIndex = def.equipmentIndex, iconSprite = def.pickupIconSprite, isLunar = def.isLunar, isBoss = def.isBoss });
            }
            return def.equipmentIndex;
        }
    }

    public static class BuffCatalog
    {
        static readonly List<BuffDef> defs = new List<BuffDef>();
        static BuffCatalog() { StandIn.CharacterContent.Load(); }
        public static int buffCount => defs.Count;
        public static BuffDef GetBuffDef(BuffIndex buffIndex) => buffIndex >= 0 && (int)buffIndex < defs.Count ? defs[(int)buffIndex] : null;

        public static BuffIndex Register(BuffDef def)
        {
            if (def.buffIndex == BuffIndex.None)
            {
                def.buffIndex = (BuffIndex)defs.Count;
                defs.Add(def);
            }
            return def.buffIndex;
        }
    }

    public static class EliteCatalog
    {
        static readonly List<EliteDef> defs = new List<EliteDef>();
        static EliteCatalog() { StandIn.CharacterContent.Load(); }

        public static EliteIndex Register(EliteDef def)
        {
            if (def.eliteIndex == EliteIndex.None)
            {
                def.eliteIndex = (EliteIndex)defs.Count;
                defs.Add(def);
            }
            return def.eliteIndex;
        }
    }

    /// <summary>
    /// Holds only the pickups made by item and equipment registration, in the order those happened.
    /// The game's pickup catalog also lists artifacts and other pickup kinds such as lunar coins.
    /// </summary>
    public static class PickupCatalog
    {
        static readonly List<PickupDef> defs = new List<PickupDef>();
        static PickupCatalog() { StandIn.CharacterContent.Load(); }
        public static int pickupCount => defs.Count;
        public static PickupDef GetPickupDef(PickupIndex pickupIndex) => pickupIndex.value >= 0 && pickupIndex.value < defs.Count ? defs[pickupIndex.value] : null;
        public static PickupIndex FindPickupIndex(ItemIndex itemIndex) => itemIndex == ItemIndex.None ? PickupIndex.none : Find(d => d.itemIndex == itemIndex);
        public static PickupIndex FindPickupIndex(EquipmentIndex equipmentIndex) => equipmentIndex == EquipmentIndex.None ? PickupIndex.none : Find(d => d.equipmentIndex == equipmentIndex);
        static PickupIndex Find(System.Predicate<PickupDef> match) => defs.Find(match)?.pickupIndex ?? PickupIndex.none;

        internal static void Add(PickupDef def)
        {
            def.pickupIndex = new PickupIndex(defs.Count);
            defs.Add(def);
        }
    }

    public static class BodyCatalog
    {
        static readonly List<GameObject> prefabs = new List<GameObject>();
        static BodyCatalog() { StandIn.CharacterContent.Load(); }
        public static IEnumerable<CharacterBody> allBodyPrefabBodyBodyComponents => prefabs.ConvertAll(p => p.GetComponent<CharacterBody>());
        public static GameObject GetBodyPrefab(BodyIndex bodyIndex) => bodyIndex >= 0 && (int)bodyIndex < prefabs.Count ? prefabs[(int)bodyIndex] : null;
        public static BodyIndex FindBodyIndex(string bodyName) => (BodyIndex)prefabs.FindIndex(p => p.name == bodyName);
        public static BodyIndex FindBodyIndex(GameObject bodyObject) => bodyObject ? FindBodyIndex(bodyObject.GetComponent<CharacterBody>()) : BodyIndex.None;
        public static BodyIndex FindBodyIndex(CharacterBody body) => body ? body.bodyIndex : BodyIndex.None;
        public static GameObject FindBodyPrefab(string bodyName) => GetBodyPrefab(FindBodyIndex(bodyName));

        public static BodyIndex Register(GameObject bodyPrefab)
        {
            var body = bodyPrefab.GetComponent<CharacterBody>();
            if (body.bodyIndex == BodyIndex.None)
            {
                body.bodyIndex = (BodyIndex)prefabs.Count;
                prefabs.Add(bodyPrefab);
                Loadout.BodyLoadoutManager.AddBody(body);
            }
            return body.bodyIndex;
        }
    }

    public static class MasterCatalog
    {
        public struct MasterIndex
        {
            public readonly int i;
            public MasterIndex(int i) { this.i = i; }
            public static readonly MasterIndex none = new MasterIndex(-1);
            public static bool operator ==(MasterIndex a, MasterIndex b) => a.i == b.i;
            public static bool operator !=(MasterIndex a, MasterIndex b) => a.i != b.i;
            public override bool Equals(object obj) => obj is MasterIndex m && m.i == i;
            public override int GetHashCode() => i;
        }

        static readonly List<GameObject> prefabs = new List<GameObject>();
        static MasterCatalog() { StandIn.CharacterContent.Load(); }
        public static IEnumerable<GameObject> allMasterPrefabs => prefabs;
        public static GameObject GetMasterPrefab(MasterIndex masterIndex) => masterIndex.i >= 0 && masterIndex.i < prefabs.Count ? prefabs[masterIndex.i] : null;
        public static MasterIndex FindMasterIndex(string masterName) => new MasterIndex(prefabs.FindIndex(p => p.name == masterName));
        public static GameObject FindMasterPrefab(string masterName) => GetMasterPrefab(FindMasterIndex(masterName));

        public static MasterIndex FindAiMasterIndexForBody(BodyIndex bodyIndex)
        {
            var bodyPrefab = BodyCatalog.GetBodyPrefab(bodyIndex);
            return new MasterIndex(prefabs.FindIndex(p => p.GetComponent<CharacterMaster>().bodyPrefab == bodyPrefab && p.GetComponent<CharacterAI.BaseAI>() != null));
        }

        public static MasterIndex Register(GameObject masterPrefab)
        {
            if (!prefabs.Contains(masterPrefab))
                prefabs.Add(masterPrefab);
            return new MasterIndex(prefabs.IndexOf(masterPrefab));
        }
    }

    public static class SurvivorCatalog
    {
        static readonly List<SurvivorDef> defs = new List<SurvivorDef>();
        static SurvivorCatalog() { StandIn.CharacterContent.Load(); }
        public static IEnumerable<SurvivorDef> allSurvivorDefs => defs;

        public static SurvivorIndex Register(SurvivorDef def)
        {
            if (def.survivorIndex == SurvivorIndex.None)
            {
                def.survivorIndex = (SurvivorIndex)defs.Count;
                defs.Add(def);
            }
            return def.survivorIndex;
        }
    }
}
