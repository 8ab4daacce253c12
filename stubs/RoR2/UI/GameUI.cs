// Stand-in host part: builds the game's interface objects as the game would (a local player's camera rig, the HUD,
// the character-select screen, the main menu) and the blank prefabs that game types hold.
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using RoR2;
using RoR2.UI;
using RoR2.UI.MainMenu;

namespace StandIn
{
    public static class GameUI
    {
        private static GameObject itemIconPrefab;
        private static CharacterSelectController characterSelect;

        public static GameObject CreatePrefab(string name, params Type[] components)
        {
            GameObject prefab = new GameObject(name, components);
            EngineLoop.MarkAsPrefab(prefab);
            return prefab;
        }

        private static Transform Child(Transform parent, string name, params Type[] components)
        {
            GameObject child = new GameObject(name, components);
            child.transform.SetParent(parent, false);
            return child.transform;
        }

        public static CameraRigController CreateCameraRig()
        {
            GameObject rigObject = new GameObject("CameraRig");
            CameraRigController rig = rigObject.AddComponent<CameraRigController>();
            rig.sceneCam = Child(rigObject.transform, "Scene Camera", typeof(Camera), typeof(AkAudioListener)).GetComponent<Camera>();
            return rig;
        }

        public static HUD CreateHUD(CharacterMaster localMaster, CameraRigController rig)
        {
            // The HUD tree holds just these named children and components, unlike the game's HUD
            // prefab, which has many more parts; code that looks up any other part of the HUD by
            // path gets null here.
            GameObject root = new GameObject("HUDSimple");
            Transform main = Child(root.transform, "MainContainer");
            Transform area = Child(main, "MainUIArea");
            Transform spring = Child(area, "SpringCanvas");
            Transform bottomLeft = Child(spring, "BottomLeftCluster");
            Child(Child(bottomLeft, "BarRoots"), "BuffDisplayRoot", typeof(BuffDisplay));
            Child(spring, "BottomRightCluster");
            Child(Child(spring, "UpperRightCluster"), "ObjectivePanel", typeof(ObjectivePanelController));
            Child(Child(spring, "LeftCluster"), "AllyCardContainer", typeof(AllyCardManager));

            Transform bossRoot = Child(Child(spring, "TopCenterCluster"), "BossHealthBarRoot");
            Transform container = Child(bossRoot, "Container");
            HUDBossHealthBarController bossBar = bossRoot.gameObject.AddComponent<HUDBossHealthBarController>();
            bossBar.container = container.gameObject;
            bossBar.fillRectImage = Child(container, "FillRect", typeof(Image)).GetComponent<Image>();
            bossBar.delayRectImage = Child(container, "DelayRect", typeof(Image)).GetComponent<Image>();
            bossBar.healthLabel = Child(container, "HealthText", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            bossBar.bossNameLabel = Child(container, "BossNameLabel", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            bossBar.bossSubtitleLabel = Child(container, "BossSubtitleLabel", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            container.gameObject.SetActive(false);

            if (itemIconPrefab == null)
                itemIconPrefab = CreatePrefab("ItemIcon", typeof(ItemIcon));
            ItemInventoryDisplay inventoryDisplay = Child(Child(spring, "BottomCenterCluster"), "ItemInventoryDisplay").gameObject.AddComponent<ItemInventoryDisplay>();
            inventoryDisplay.itemIconPrefab = itemIconPrefab;
            Child(area, "ScoreboardPanel", typeof(ScoreboardController));
            Child(main, "CombatHealthBarViewer", typeof(CombatHealthBarViewer));

            HUD hud = root.AddComponent<HUD>();
            hud.cameraRigController = rig;
            rig.hud = hud;
            hud.targetMaster = localMaster;
            return hud;
        }

        public static CharacterSelectController OpenCharacterSelect()
        {
            CloseCharacterSelect();
            // The lobby is hosted: the host's server is already up while character select shows.
            if (!UnityEngine.Networking.NetworkServer.active)
                NetworkHost.StartHost();
            GameObject root = new GameObject("CharacterSelectUI");
            Child(Child(root.transform, "SafeArea"), "ReadyPanel");
            characterSelect = root.AddComponent<CharacterSelectController>();
            return characterSelect;
        }

        public static void CloseCharacterSelect()
        {
            if (characterSelect != null)
            {
                characterSelect.gameObject.SetActive(false);
                UnityEngine.Object.Destroy(characterSelect.gameObject);
            }
            characterSelect = null;
        }

        public static MainMenuController OpenMainMenu()
        {
            MainMenuController controller = new GameObject("MainMenu").AddComponent<MainMenuController>();
            BaseMainMenuScreen titleScreen = Child(controller.transform, "TitleMenu").gameObject.AddComponent<BaseMainMenuScreen>();
            controller.SetDesiredMenuScreen(titleScreen);
            return controller;
        }
    }
}
