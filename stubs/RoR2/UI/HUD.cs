// Stand-in for the game's HUD (RoR2.UI.HUD): a GameObject hierarchy built by StandIn.GameUI.CreateHUD;
// Awake finds its parts among its children and raises the On.RoR2.UI.HUD.Awake hook chain.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace RoR2.UI
{
    public class HUD : MonoBehaviour
    {
        private static readonly List<HUD> instancesList = new List<HUD>();
        public static readonly ReadOnlyCollection<HUD> readOnlyInstanceList = new ReadOnlyCollection<HUD>(instancesList);

        public GameObject mainContainer;
        public GameObject mainUIPanel;
        public ItemInventoryDisplay itemInventoryDisplay;
        public ObjectivePanelController objectivePanelController;
        public ScoreboardController scoreboardPanel;
        public HUDBossHealthBarController bossHealthBarController;
        public AllyCardManager allyCardManager;
        public BuffDisplay buffDisplay;
        public CombatHealthBarViewer combatHealthBarViewer;
        public CameraRigController cameraRigController;
        private CharacterMaster _targetMaster;

        public CharacterMaster targetMaster
        {
            get => _targetMaster;
            set
            {
                if (_targetMaster == value)
                    return;
                _targetMaster = value;
                if (itemInventoryDisplay)
                    itemInventoryDisplay.SetSubscribedInventory(value ? value.inventory : null);
            }
        }

        public GameObject targetBodyObject => _targetMaster ? _targetMaster.GetBodyObject() : null;

        private void Awake() => On.RoR2.UI.HUD.Invoke_Awake(s => s.AwakePlain(), this);

        private void AwakePlain()
        {
            Transform main = transform.Find("MainContainer");
            mainContainer = main ? main.gameObject : null;
            Transform panel = main ? main.Find("MainUIArea") : null;
            mainUIPanel = panel ? panel.gameObject : null;
            itemInventoryDisplay = GetComponentInChildren<ItemInventoryDisplay>();
            objectivePanelController = GetComponentInChildren<ObjectivePanelController>();
            scoreboardPanel = GetComponentInChildren<ScoreboardController>();
            bossHealthBarController = GetComponentInChildren<HUDBossHealthBarController>();
            allyCardManager = GetComponentInChildren<AllyCardManager>();
            buffDisplay = GetComponentInChildren<BuffDisplay>();
            combatHealthBarViewer = GetComponentInChildren<CombatHealthBarViewer>();
            instancesList.Add(this);
        }

        private void Update()
        {
            GameObject body = targetBodyObject;
            if (buffDisplay)
                buffDisplay.source = body ? body.GetComponent<CharacterBody>() : null;
            if (allyCardManager)
                allyCardManager.sourceGameObject = body;
            if (combatHealthBarViewer)
                combatHealthBarViewer.viewerBody = body ? body.GetComponent<CharacterBody>() : null;
        }

        private void OnDestroy() => instancesList.Remove(this);
    }
}

namespace On.RoR2.UI
{
    /// <summary>
    /// Awake_Endpoint and Invoke_Awake have no counterpart in a HookGen class. There, adding to the
    /// event detours RoR2.UI.HUD.Awake itself. Here a hook runs only because HUD.Awake passes
    /// itself to Invoke_Awake.
    /// </summary>
    public static class HUD
    {
        public delegate void orig_Awake(global::RoR2.UI.HUD self);
        public delegate void hook_Awake(orig_Awake orig, global::RoR2.UI.HUD self);
        public static readonly HookStandIn.HookEndpoint<hook_Awake, orig_Awake> Awake_Endpoint = new HookStandIn.HookEndpoint<hook_Awake, orig_Awake>();
        public static event hook_Awake Awake { add => Awake_Endpoint.Add(value); remove => Awake_Endpoint.Remove(value); }
        public static void Invoke_Awake(orig_Awake orig, global::RoR2.UI.HUD self)
            => Awake_Endpoint.Chain(orig, (h, next) => s => h(next, s))(self);
    }
}
