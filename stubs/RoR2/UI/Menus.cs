// Stand-in for the game's menus (RoR2.UI.CharacterSelectController, RoR2.UI.MainMenu): the screens
// StandIn.GameUI opens; their OnEnable/OnDisable/OnEnter run through the On.* hook chains.
using UnityEngine;

namespace RoR2.UI
{
    public class CharacterSelectController : MonoBehaviour
    {
        public GameObject readyPanel;

        private void OnEnable() => On.RoR2.UI.CharacterSelectController.Invoke_OnEnable(s => s.OnEnablePlain(), this);

        private void OnEnablePlain()
        {
            Transform ready = transform.Find("SafeArea/ReadyPanel");
            readyPanel = ready ? ready.gameObject : null;
        }

        private void OnDisable() => On.RoR2.UI.CharacterSelectController.Invoke_OnDisable(s => { }, this);
    }
}

namespace RoR2.UI.MainMenu
{
    public class MainMenuController : MonoBehaviour
    {
        public BaseMainMenuScreen currentMenuScreen;

        public void SetDesiredMenuScreen(BaseMainMenuScreen newScreen)
        {
            if (currentMenuScreen)
                currentMenuScreen.gameObject.SetActive(false);
            currentMenuScreen = newScreen;
            newScreen.gameObject.SetActive(true);
            newScreen.OnEnter(this);
        }
    }

    public class BaseMainMenuScreen : MonoBehaviour
    {
        public MainMenuController myMainMenuController;

        public virtual void OnEnter(MainMenuController mainMenuController)
            => On.RoR2.UI.MainMenu.BaseMainMenuScreen.Invoke_OnEnter((s, m) => s.myMainMenuController = m, this, mainMenuController);
    }
}
