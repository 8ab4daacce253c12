// Stand-in for the game's HUD parts (RoR2.UI: item inventory display, buff display and icons, tooltips,
// objective panel, scoreboard, ally cards, combat health bars, boss health bar): plain components that
// show what the game state holds; the hooked methods run through their On.* chains.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RoR2.UI
{
    public class TooltipProvider : MonoBehaviour
    {
        public string titleToken = "";
        public string bodyToken = "";
        public Color titleColor = Color.white;
        public Color bodyColor = Color.white;
        public string overrideTitleText = "";
        public string overrideBodyText = "";

        public string titleText => string.IsNullOrEmpty(overrideTitleText) ? Language.GetString(titleToken) : overrideTitleText;

        public string bodyText => string.IsNullOrEmpty(overrideBodyText) ? Language.GetString(bodyToken) : overrideBodyText;
    }

    public class CursorOpener : MonoBehaviour
    {
        public static int openCount;

        private void OnEnable() => openCount++;

        private void OnDisable() => openCount--;
    }

    public class ItemIcon : MonoBehaviour
    {
        public ItemIndex itemIndex;
        public int itemCount;

        public void SetItemIndex(ItemIndex newItemIndex, int newItemCount)
        {
            itemIndex = newItemIndex;
            itemCount = newItemCount;
        }
    }

    public class ItemInventoryDisplay : MonoBehaviour
    {
        public GameObject itemIconPrefab;
        public float maxHeight;
        public float maxIconWidth;
        public float verticalMargin;
        private List<ItemIcon> itemIcons = new List<ItemIcon>();
        private Inventory inventory;

        public void SetSubscribedInventory(Inventory newInventory)
        {
            inventory = newInventory;
            UpdateDisplay();
        }

        public void UpdateDisplay()
        {
            List<ItemIndex> order = inventory ? inventory.itemAcquisitionOrder : new List<ItemIndex>();
            while (itemIcons.Count > order.Count)
            {
                Destroy(itemIcons[itemIcons.Count - 1].gameObject);
                itemIcons.RemoveAt(itemIcons.Count - 1);
            }
            while (itemIcons.Count < order.Count)
            {
                GameObject icon = itemIconPrefab ? Instantiate(itemIconPrefab, transform) : new GameObject("ItemIcon", typeof(ItemIcon));
                icon.transform.SetParent(transform);
                itemIcons.Add(icon.GetComponent<ItemIcon>() ?? icon.AddComponent<ItemIcon>());
            }
            for (int i = 0; i < order.Count; i++)
                itemIcons[i].SetItemIndex(order[i], inventory.GetItemCount(order[i]));
        }

        /// <summary>
        /// In this stub the icons are rebuilt every frame while an inventory is set. The game's
        /// ItemInventoryDisplay refreshes when the subscribed inventory raises onInventoryChanged.
        /// </summary>
        private void Update()
        {
            if (inventory)
                UpdateDisplay();
        }
    }

    public class BuffIcon : MonoBehaviour
    {
        public BuffDef buffDef;
        public int buffCount;
        public Image iconImage;

        public void UpdateIcon() => On.RoR2.UI.BuffIcon.Invoke_UpdateIcon(s => s.UpdateIconPlain(), this);

        private void UpdateIconPlain()
        {
            if (iconImage && buffDef)
            {
                iconImage.sprite = buffDef.iconSprite;
                iconImage.color = buffDef.buffColor;
            }
        }
    }

    public class BuffDisplay : MonoBehaviour
    {
        public CharacterBody source;
        public readonly List<BuffIcon> buffIcons = new List<BuffIcon>();

        private void Update()
        {
            List<BuffDef> shown = new List<BuffDef>();
            if (source)
            {
                for (int i = 0; i < source.activeBuffsListCount; i++)
                    shown.Add(BuffCatalog.GetBuffDef(source.activeBuffsList[i]));
            }
            while (buffIcons.Count > shown.Count)
            {
                Destroy(buffIcons[buffIcons.Count - 1].gameObject);
                buffIcons.RemoveAt(buffIcons.Count - 1);
            }
            while (buffIcons.Count < shown.Count)
            {
                GameObject icon = new GameObject("BuffIcon", typeof(Image));
                icon.transform.SetParent(transform);
                BuffIcon buffIcon = icon.AddComponent<BuffIcon>();
                buffIcon.iconImage = icon.GetComponent<Image>();
                buffIcons.Add(buffIcon);
            }
            for (int i = 0; i < shown.Count; i++)
            {
                int count = source.GetBuffCount(shown[i]);
                if (buffIcons[i].buffDef != shown[i] || buffIcons[i].buffCount != count)
                {
                    buffIcons[i].buffDef = shown[i];
                    buffIcons[i].buffCount = count;
                    buffIcons[i].UpdateIcon();
                }
            }
        }
    }

    public class ObjectivePanelController : MonoBehaviour
    {
        public class ObjectiveTracker
        {
            public string baseToken;
        }

        public readonly List<ObjectiveTracker> objectiveTrackers = new List<ObjectiveTracker>();

        /// <summary>
        /// In this stub the panel always holds just this one fixed tracker. The game builds its
        /// trackers from the objective sources gathered each frame through collectObjectiveSources.
        /// </summary>
        private void Start() => AddObjectiveTracker(new ObjectiveTracker { baseToken = "OBJECTIVE_FIND_TELEPORTER" });

        private void AddObjectiveTracker(ObjectiveTracker objectiveTracker)
            => On.RoR2.UI.ObjectivePanelController.Invoke_AddObjectiveTracker((s, t) => s.objectiveTrackers.Add(t), this, objectiveTracker);
    }

    public class UIElementAllocator<T> where T : Component
    {
        private readonly Transform containerTransform;
        private readonly GameObject elementPrefab;
        private readonly List<T> elementsList = new List<T>();
        public readonly ReadOnlyCollection<T> elements;

        public UIElementAllocator(Transform containerTransform, GameObject elementPrefab)
        {
            this.containerTransform = containerTransform;
            this.elementPrefab = elementPrefab;
            elements = new ReadOnlyCollection<T>(elementsList);
        }

        public void AllocateElements(int desiredCount)
        {
            while (elementsList.Count > desiredCount)
            {
                Object.Destroy(elementsList[elementsList.Count - 1].gameObject);
                elementsList.RemoveAt(elementsList.Count - 1);
            }
            while (elementsList.Count < desiredCount)
                elementsList.Add(Object.Instantiate(elementPrefab, containerTransform).GetComponent<T>());
        }
    }

    public class ScoreboardStrip : MonoBehaviour
    {
        public CharacterMaster master;

        public void SetMaster(CharacterMaster newMaster) => master = newMaster;
    }

    public class ScoreboardController : MonoBehaviour
    {
        private UIElementAllocator<ScoreboardStrip> stripAllocator;

        public ReadOnlyCollection<ScoreboardStrip> strips => stripAllocator.elements;

        private static GameObject stripPrefab;

        private void Awake()
        {
            if (stripPrefab == null)
                stripPrefab = StandIn.GameUI.CreatePrefab("ScoreboardStrip", typeof(ScoreboardStrip));
            stripAllocator = new UIElementAllocator<ScoreboardStrip>(transform, stripPrefab);
        }

        private void SetStripCount(int newCount) => stripAllocator.AllocateElements(newCount);

        private void Update() => Rebuild();

        private void Rebuild() => On.RoR2.UI.ScoreboardController.Invoke_Rebuild(s => s.RebuildPlain(), this);

        private void RebuildPlain()
        {
            List<CharacterMaster> masters = new List<CharacterMaster>();
            foreach (PlayerCharacterMasterController player in PlayerCharacterMasterController.instances)
            {
                if (player && player.master)
                    masters.Add(player.master);
            }
            SetStripCount(masters.Count);
            for (int i = 0; i < masters.Count; i++)
                stripAllocator.elements[i].SetMaster(masters[i]);
        }
    }

    public class AllyCardManager : MonoBehaviour
    {
        public GameObject sourceGameObject;
        public readonly List<CharacterBody> allyBodies = new List<CharacterBody>();

        private void Update() => On.RoR2.UI.AllyCardManager.Invoke_Update(s => s.UpdatePlain(), this);

        private void UpdatePlain()
        {
            allyBodies.Clear();
            CharacterBody source = sourceGameObject ? sourceGameObject.GetComponent<CharacterBody>() : null;
            if (!source || !source.teamComponent)
                return;
            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList)
            {
                if (body && body != source && body.teamComponent && body.teamComponent.teamIndex == source.teamComponent.teamIndex)
                    allyBodies.Add(body);
            }
        }
    }

    public class CombatHealthBarViewer : MonoBehaviour
    {
        private static readonly List<CombatHealthBarViewer> instances = new List<CombatHealthBarViewer>();

        public CharacterBody viewerBody;
        public HealthComponent crosshairTarget;
        public float healthBarDuration = 5f;
        public readonly Dictionary<HealthComponent, float> victimEndTimes = new Dictionary<HealthComponent, float>();

        private TeamIndex viewerTeamIndex => viewerBody && viewerBody.teamComponent ? viewerBody.teamComponent.teamIndex : TeamIndex.None;

        private void OnEnable() => GlobalEventManager.onClientDamageNotified += OnClientDamageNotified;

        private void OnDisable() => GlobalEventManager.onClientDamageNotified -= OnClientDamageNotified;

        private void OnClientDamageNotified(DamageDealtMessage message)
        {
            HealthComponent victim = message.victim ? message.victim.GetComponent<HealthComponent>() : null;
            if (victim && victim.body && victim.body.teamComponent)
                HandleDamage(victim, victim.body.teamComponent.teamIndex);
        }

        private void HandleDamage(HealthComponent victimHealthComponent, TeamIndex victimTeam)
            => On.RoR2.UI.CombatHealthBarViewer.Invoke_HandleDamage((s, v, t) => s.HandleDamagePlain(v, t), this, victimHealthComponent, victimTeam);

        private void HandleDamagePlain(HealthComponent victimHealthComponent, TeamIndex victimTeam)
        {
            if (victimTeam != viewerTeamIndex)
                victimEndTimes[victimHealthComponent] = Time.time + healthBarDuration;
        }

        private void Update() => On.RoR2.UI.CombatHealthBarViewer.Invoke_Update(s => s.UpdatePlain(), this);

        private void UpdatePlain()
        {
            if (crosshairTarget && crosshairTarget.body && crosshairTarget.body.teamComponent)
                HandleDamagePlain(crosshairTarget, crosshairTarget.body.teamComponent.teamIndex);
            foreach (HealthComponent victim in new List<HealthComponent>(victimEndTimes.Keys))
            {
                if (!victim || !victim.alive || victimEndTimes[victim] < Time.time)
                    victimEndTimes.Remove(victim);
            }
        }
    }

    public class HUDBossHealthBarController : MonoBehaviour
    {
        public GameObject container;
        public Image fillRectImage;
        public Image delayRectImage;
        public TextMeshProUGUI healthLabel;
        public TextMeshProUGUI bossNameLabel;
        public TextMeshProUGUI bossSubtitleLabel;
        public BossGroup currentBossGroup;

        private void Update() => On.RoR2.UI.HUDBossHealthBarController.Invoke_Update(s => s.UpdatePlain(), this);

        private void UpdatePlain()
        {
            currentBossGroup = null;
            foreach (BossGroup group in FindObjectsOfType<BossGroup>())
            {
                if (group && group.combatSquad && group.combatSquad.readOnlyMembersList.Count > 0)
                    currentBossGroup = group;
            }
            if (container)
                container.SetActive(currentBossGroup != null);
        }

        private void LateUpdate() => On.RoR2.UI.HUDBossHealthBarController.Invoke_LateUpdate(s => s.LateUpdatePlain(), this);

        private void LateUpdatePlain()
        {
            if (!currentBossGroup)
                return;
            float health = 0f;
            float maxHealth = 0f;
            string bossName = "";
            foreach (CharacterMaster master in currentBossGroup.combatSquad.readOnlyMembersList)
            {
                CharacterBody body = master ? master.GetBody() : null;
                if (!body || !body.healthComponent)
                    continue;
                health += body.healthComponent.combinedHealth;
                maxHealth += body.healthComponent.fullCombinedHealth;
                if (bossName.Length == 0)
                    bossName = Util.GetBestBodyName(body.gameObject);
            }
            if (fillRectImage)
                fillRectImage.fillAmount = maxHealth > 0f ? health / maxHealth : 0f;
            // In this stub the delay bar always equals the fill bar, and bossSubtitleLabel is
            // never written. In the game the delay bar trails behind after damage, and the
            // subtitle label shows the boss's subtitle.
            if (delayRectImage)
                delayRectImage.fillAmount = fillRectImage ? fillRectImage.fillAmount : 0f;
            if (healthLabel)
                healthLabel.SetText(string.Format("{0}/{1}", Mathf.CeilToInt(health), Mathf.CeilToInt(maxHealth)), true);
            if (bossNameLabel)
                bossNameLabel.SetText(bossName, true);
        }
    }
}
