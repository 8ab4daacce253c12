// Stand-in for the game's built-in character content: the named defs (RoR2Content, DLC1Content, DLC2Content,
// JunkContent) and StandIn.CharacterContent, which creates them, a few more per tier for the drop tables,
// and the body and master prefabs of the survivors and monsters the mod names.
using System;
using System.Reflection;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public static class RoR2Content
    {
        public static class Items
        {
            static Items() { StandIn.CharacterContent.Load(); }
            public static ItemDef ArtifactKey, Bandolier, CrippleWardOnLevel, Dagger, ExtraLife, ExtraLifeConsumed, Firework, FocusConvergence,
                HeadHunter, HealWhileSafe, LunarTrinket, MonstersOnShrineUse, Plant, RandomDamageZone, RoboBallBuddy, ScrapGreen, ScrapRed,
                ScrapWhite, ScrapYellow, ShieldOnly, SprintOutOfCombat, Squid, TPHealingNova, TitanGoldDuringTP, TonicAffliction, TreasureCache,
                UseAmbientLevel, WardOnLevel, Syringe, Hoof, Knurl, PersonalShield, CritGlasses, Infusion;
        }

        public static class Equipment
        {
            static Equipment() { StandIn.CharacterContent.Load(); }
            public static EquipmentDef AffixBlue, AffixHaunted, AffixLunar, AffixPoison, AffixRed, AffixWhite, BurnNearby, Gateway, LunarPotion,
                Meteor, QuestVolatileBattery, Recycle, Scanner;
        }

        public static class Buffs
        {
            static Buffs() { StandIn.CharacterContent.Load(); }
            public static BuffDef Immune, HiddenInvincibility, ElephantArmorBoost, Cloak, AffixRed, AffixBlue, AffixWhite, AffixPoison, AffixHaunted, AffixLunar;
        }

        public static class Elites
        {
            static Elites() { StandIn.CharacterContent.Load(); }
            public static EliteDef Fire, Ice, Lightning, Poison, Haunted, Lunar;
        }

        public static class Survivors
        {
            static Survivors() { StandIn.CharacterContent.Load(); }
            public static SurvivorDef Commando, Huntress, Engi, Mage, Merc, Treebot, Loader, Croco, Captain, Bandit2;
        }

        public static class GameEndings
        {
            public static readonly GameEndingDef StandardLoss = Make();
            static GameEndingDef Make()
            {
                var def = ScriptableObject.CreateInstance<GameEndingDef>();
                def.name = "StandardLoss";
                return def;
            }
        }
    }

    public static class DLC1Content
    {
        public static class Survivors
        {
            static Survivors() { StandIn.CharacterContent.Load(); }
            public static SurvivorDef Railgunner, VoidSurvivor;
        }
    }

    public static class DLC2Content
    {
        public static class Buffs
        {
            static Buffs() { StandIn.CharacterContent.Load(); }
            public static BuffDef ChakraBuff, RevitalizeBuff;
        }

        public static class Survivors
        {
            static Survivors() { StandIn.CharacterContent.Load(); }
            public static SurvivorDef Seeker;
        }
    }
}

namespace StandIn
{
    public static class CharacterContent
    {
        static bool loaded;

        // name, tier: 1 2 3 L(unar) B(oss) N(o tier) V1 V2 V3
        const string ItemTable =
            "Syringe 1,Hoof 1,Crowbar 1,Mushroom 1,SprintBonus 1,Medkit 1,Tooth 1,CritGlasses 1,PersonalShield 1,Bear 1,Firework 1,WardOnLevel 1," +
            "HealWhileSafe 1,TreasureCache 1,ScrapWhite 1,Bandolier 2,Dagger 2,Feather 2,ChainLightning 2,Missile 2,Infusion 2,Thorns 2," +
            "IgniteOnKill 2,SprintOutOfCombat 2,Squid 2,TPHealingNova 2,Plant 2,ScrapGreen 2,ExtraLife 3,HeadHunter 3,Behemoth 3,Clover 3," +
            "AlienHead 3,ShockNearby 3,Icicle 3,ScrapRed 3,ShieldOnly L,LunarTrinket L,FocusConvergence L,RandomDamageZone L," +
            "MonstersOnShrineUse L,LunarDagger L,LunarBadLuck L,GoldOnHit L,RepeatHeal L,LunarSun L,TitanGoldDuringTP B,RoboBallBuddy B,Knurl B," +
            "BeetleGland B,Pearl B,ShinyPearl B,ScrapYellow B,SprintWisp B,FireballsOnHit B,LightningStrikeOnHit B,BleedOnHitAndExplode B," +
            "ExtraLifeConsumed N,ArtifactKey N,TonicAffliction N,UseAmbientLevel N,CrippleWardOnLevel N,ExtraLifeVoidConsumed N," +
            "CritGlassesVoid V1,TreasureCacheVoid V1,BleedOnHitVoid V1,ChainLightningVoid V2,MissileVoid V2,ExtraLifeVoid V3,CloverVoid V3,"+
            "AncestralIncubator 2,BarrageOnBoss 2,BurnNearby 2,CaptainDefenseMatrix 2,CritHeal 2,DroneWeapons 2,Duplicator 2,ExtraShrineItem 2,ExtraStatsOnLevelUp 2,FreeChest 2,HelpWake 2,ItemDropChanceOnKill 2,LemurianHarness 2,LowerPricedChests 2,MasterBattery 2,MasterCore 2,MinorConstructOnKill 2,MushShot 2,OnLevelUpFreeUnlock 2,PermanentDebuffOnHit 2,PhysicsProjectile 2,RandomEquipmentTrigger 2,RandomlyLunar 2,RegeneratingScrap 2,SkullCounter 2,SpeedBoostPickup 2,TeleportOnLowHealth 2,TempestOnKill 2,TransferDebuffOnHit 2,VoidMegaCrabItem 2,WarCryOnCombat 2,FragileDamageBonusConsumed N,HealingPotionConsumed N,LowerPricedChestsConsumed N,RegeneratingScrapConsumed N,ScrapGreenSuppressed N,ScrapRedSuppressed N,ScrapWhiteSuppressed N,TeleportOnLowHealthConsumed N";

        // name, kind: E(quipment) L(unar) A(ffix, boss)
        const string EquipmentTable =
            "CommandMissile E,Fruit E,Blackhole E,Lightning E,BFG E,Cleanse E,Jetpack E,CritOnUse E,DroneBackup E,TeamWarCry E,Gateway E," +
            "Scanner E,Recycle E,QuestVolatileBattery E,Meteor L,BurnNearby L,LunarPotion L,Tonic L,CrippleWard L,AffixRed A,AffixBlue A," +
            "AffixWhite A,AffixPoison A,AffixHaunted A,AffixLunar A,"+
            "BossHunter E,GummyClone E,LunarPortalOnUse E,MultiShopCard E,OrbOnUse E,VendingMachine E,HealAndRevive E,GroundEnemies E,GhostGun E,OrbitalLaser E,SoulCorruptor E,SoulJar E,SpawnAltar E,BossHunterConsumed N,AffixEarth A,AffixSecretSpeed A,AffixVoid A,AffixBead A,AffixAurelionite A,AffixCollective A,AffixDeath A,AffixGold A";

        const string BuffTable = "Immune,HiddenInvincibility,ElephantArmorBoost,Cloak,ChakraBuff,RevitalizeBuff";

        // elite, its equipment
        const string EliteTable = "Fire AffixRed,Ice AffixWhite,Lightning AffixBlue,Poison AffixPoison,Haunted AffixHaunted,Lunar AffixLunar";

        // body name (without "Body"), base health, base damage, base armor, flying, survivor
        const string BodyTable =
            "Commando 110 12 0 0 1,Huntress 90 12 0 0 1,Bandit2 110 12 0 0 1,Engi 130 14 0 0 1,Mage 110 12 0 0 1,Merc 110 12 20 0 1," +
            "Treebot 120 12 20 0 1,Loader 160 12 20 0 1,Croco 160 12 20 0 1,Captain 110 12 0 0 1,Railgunner 110 12 0 0 1,VoidSurvivor 130 12 0 0 1," +
            "Heretic 440 18 0 0 1,Seeker 110 12 0 0 1,Beetle 80 12 0 0 0,Golem 480 20 20 0 0,Lemurian 80 11 0 0 0,Wisp 35 3.5 0 1 0," +
            "GreaterWisp 750 15 0 1 0,Imp 140 10 0 0 0,Vulture 140 15 0 1 0,Jellyfish 60 5 0 1 0,Vagrant 2100 10 15 1 0,BeetleQueen2 2100 25 20 0 0," +
            "Titan 2100 40 20 0 0";

        public static void Load()
        {
            if (loaded)
                return;
            loaded = true;
            foreach (var entry in ItemTable.Split(','))
            {
                var p = entry.Split(' ');
                var def = ScriptableObject.CreateInstance<ItemDef>();
                def.name = p[0];
                def.nameToken = "ITEM_" + p[0].ToUpperInvariant() + "_NAME";
                def.descriptionToken = "ITEM_" + p[0].ToUpperInvariant() + "_DESC";
                def.tier = p[1] == "1" ? ItemTier.Tier1 : p[1] == "2" ? ItemTier.Tier2 : p[1] == "3" ? ItemTier.Tier3 : p[1] == "L" ? ItemTier.Lunar
                    : p[1] == "B" ? ItemTier.Boss : p[1] == "N" ? ItemTier.NoTier : (ItemTier)Enum.Parse(typeof(ItemTier), "VoidTier" + p[1].Substring(1));
                // Every no-tier item is hidden here, whereas the game sets hidden item by item and
                // shows some no-tier items, such as ExtraLifeConsumed, in the inventory.
                def.hidden = def.tier == ItemTier.NoTier;
                def.pickupIconSprite = new Sprite { name = "tex" + p[0] + "Icon" };
                ItemCatalog.Register(def);
                Addressable(PickupCatalog.FindPickupIndex(def.itemIndex), def.pickupIconSprite);
                Publish(def);
            }
            foreach (var entry in BuffTable.Split(','))
                Publish(NewBuff(entry, false));
            foreach (var entry in EquipmentTable.Split(','))
            {
                var p = entry.Split(' ');
                var def = ScriptableObject.CreateInstance<EquipmentDef>();
                def.name = p[0];
                def.nameToken = "EQUIPMENT_" + p[0].ToUpperInvariant() + "_NAME";
                def.descriptionToken = "EQUIPMENT_" + p[0].ToUpperInvariant() + "_DESC";
                def.isLunar = p[1] == "L";
                def.isBoss = p[1] == "A";
                def.canDrop = p[1] == "E" || p[1] == "L";
                def.pickupIconSprite = new Sprite { name = "tex" + p[0] + "Icon" };
                if (p[1] == "A")
                    Publish(def.passiveBuffDef = NewBuff(p[0], false));
                if (def.isLunar)
                    def.colorIndex = ColorCatalog.ColorIndex.LunarItem;
                EquipmentCatalog.Register(def);
                Addressable(PickupCatalog.FindPickupIndex(def.equipmentIndex), def.pickupIconSprite);
                Publish(def);
            }
            foreach (var entry in EliteTable.Split(','))
            {
                var p = entry.Split(' ');
                var def = ScriptableObject.CreateInstance<EliteDef>();
                def.name = "Elite" + p[0];
                def.eliteEquipmentDef = EquipmentCatalog.GetEquipmentDef(EquipmentCatalog.FindEquipmentIndex(p[1]));
                def.eliteEquipmentDef.passiveBuffDef.eliteDef = def;
                EliteCatalog.Register(def);
                Publish(def, p[0]);
            }
            foreach (var entry in BodyTable.Split(','))
            {
                var p = entry.Split(' ');
                var body = CreateBodyPrefab(p[0], float.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture),
                    float.Parse(p[2], System.Globalization.CultureInfo.InvariantCulture), float.Parse(p[3]), p[4] == "1", p[5] == "1" ? 2 : 1);
                var master = CreateMasterPrefab(p[5] == "1" ? p[0] + "MonsterMaster" : (p[0] == "BeetleQueen2" ? "BeetleQueen" : p[0]) + "Master", body, true);
                master.GetComponent<CharacterMaster>().destroyOnBodyDeath = p[5] != "1";
                if (p[5] == "1")
                {
                    var def = ScriptableObject.CreateInstance<SurvivorDef>();
                    def.name = def.cachedName = p[0];
                    def.displayNameToken = body.GetComponent<CharacterBody>().baseNameToken;
                    def.bodyPrefab = body;
                    SurvivorCatalog.Register(def);
                    Publish(def);
                }
            }
            var playerMaster = CreateMasterPrefab("PlayerMaster", BodyCatalog.FindBodyPrefab("CommandoBody"), false);
            playerMaster.AddComponent<PlayerCharacterMasterController>();
            playerMaster.GetComponent<CharacterMaster>().teamIndex = TeamIndex.Player;
        }

        // Built-in pickup icons are served as addressable assets, as the game's are.
        static void Addressable(PickupIndex pickupIndex, Sprite icon)
        {
            string key = "RoR2/Base/" + icon.name + ".png";
            AssetRegistry.Register(key, icon);
            PickupCatalog.GetPickupDef(pickupIndex).iconReference = new UnityEngine.AddressableAssets.AssetReferenceT<Sprite>(key);
        }

        static BuffDef NewBuff(string name, bool debuff)
        {
            var def = ScriptableObject.CreateInstance<BuffDef>();
            def.name = name;
            def.isDebuff = debuff;
            def.iconSprite = new Sprite { name = "tex" + name + "Icon" };
            BuffCatalog.Register(def);
            return def;
        }

        // Sets the static field of that name and type in the content classes, if one is declared.
        static void Publish(UnityEngine.Object def, string fieldName = null)
        {
            foreach (var holder in new[] { typeof(RoR2Content), typeof(DLC1Content), typeof(DLC2Content) })
                foreach (var nested in holder.GetNestedTypes())
                {
                    var field = nested.GetField(fieldName ?? def.name, BindingFlags.Public | BindingFlags.Static);
                    if (field != null && field.FieldType == def.GetType())
                        field.SetValue(null, def);
                }
        }

        static GameObject CreateBodyPrefab(string name, float health, float damage, float armor, bool flying, int variants)
        {
            var go = new GameObject(name + "Body");
            EngineLoop.MarkAsPrefab(go);
            go.AddComponent<NetworkIdentity>().localPlayerAuthority = true;
            var body = go.AddComponent<CharacterBody>();
            body.baseNameToken = name.ToUpperInvariant() + "_BODY_NAME";
            body.baseMaxHealth = health;
            body.levelMaxHealth = health * 0.3f;
            body.baseDamage = damage;
            body.levelDamage = damage * 0.2f;
            body.baseArmor = armor;
            body.baseRegen = health / 110f;
            body.levelRegen = body.baseRegen * 0.2f;
            body.isFlying = flying;
            body.hullClassification = health > 1000f ? HullClassification.BeastHull : health > 300f ? HullClassification.Golem : HullClassification.Human;
            body.portraitIcon = new Texture2D(1, 1) { name = "tex" + name + "Icon" };
            go.AddComponent<HealthComponent>();
            go.AddComponent<TeamComponent>();
            go.AddComponent<InputBankTest>();
            go.AddComponent<CharacterMotor>();
            go.AddComponent<CharacterDirection>();
            go.AddComponent<EquipmentSlot>();
            go.AddComponent<SetStateOnHurt>().canBeStunned = true;
            foreach (var machineName in new[] { "Body", "Weapon" })
            {
                var machine = go.AddComponent<EntityStateMachine>();
                machine.customName = machineName;
                machine.initialStateType = machine.mainStateType = new EntityStates.SerializableEntityStateType(typeof(EntityStates.BaseState));
            }
            var capsule = go.AddComponent<CapsuleCollider>();
            capsule.radius = flying ? 1f : 0.5f;
            go.AddComponent<Rigidbody>();
            var locator = go.AddComponent<SkillLocator>();
            var skills = new GenericSkill[4];
            for (int slot = 0; slot < 4; slot++)
            {
                var skill = skills[slot] = go.AddComponent<GenericSkill>();
                skill.skillName = ((SkillSlot)slot).ToString();
                var family = ScriptableObject.CreateInstance<SkillFamily>();
                family.variants = new SkillFamily.Variant[variants];
                for (int v = 0; v < variants; v++)
                {
                    var def = ScriptableObject.CreateInstance<SkillDef>();
                    def.name = def.skillName = name + ((SkillSlot)slot) + (v + 1);
                    def.skillNameToken = (name + "_" + ((SkillSlot)slot) + "_" + (v + 1) + "_NAME").ToUpperInvariant();
                    // Cooldowns follow one fixed pattern by slot here rather than each survivor's
                    // own values: slot 0 gets 0, slot 1 gets 2 + 2·1 = 4, slot 2 gets 6 and slot 3
                    // gets 8 seconds, whereas the game gives each skill its own cooldown
                    // (Commando's Phase Round, for example, recharges in 3 seconds).
                    def.baseRechargeInterval = slot == 0 ? 0f : 2f + 2f * slot;
                    def.activationStateMachineName = "Weapon";
                    family.variants[v].skillDef = def;
                    SkillCatalog.Register(def);
                }
                skill.skillFamily = family;
            }
            locator.primary = skills[0];
            locator.secondary = skills[1];
            locator.utility = skills[2];
            locator.special = skills[3];
            var model = new GameObject("mdl" + name);
            model.transform.SetParent(go.transform);
            var group = model.AddComponent<HurtBoxGroup>();
            var hurtBoxObject = new GameObject("MainHurtBox");
            hurtBoxObject.transform.SetParent(model.transform);
            var hurtBox = hurtBoxObject.AddComponent<HurtBox>();
            hurtBox.healthComponent = go.GetComponent<HealthComponent>();
            hurtBox.hurtBoxGroup = group;
            group.mainHurtBox = hurtBox;
            body.mainHurtBox = hurtBox;
            body.hurtBoxGroup = group;
            BodyCatalog.Register(go);
            return go;
        }

        static GameObject CreateMasterPrefab(string name, GameObject bodyPrefab, bool ai)
        {
            var go = new GameObject(name);
            EngineLoop.MarkAsPrefab(go);
            go.AddComponent<NetworkIdentity>();
            go.AddComponent<Inventory>();
            go.AddComponent<MinionOwnership>();
            var master = go.AddComponent<CharacterMaster>();
            master.bodyPrefab = bodyPrefab;
            master.teamIndex = TeamIndex.Monster;
            if (ai)
                go.AddComponent<RoR2.CharacterAI.BaseAI>();
            MasterCatalog.Register(go);
            return go;
        }
    }
}
