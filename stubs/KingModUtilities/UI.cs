// Working replacement for the maker's utility library (NS_KingModUtilities): the HUD element manager.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NS_KingModUtilities
{
    public enum EHUDSkew
    {
        None,
        Growth,
        Shrink,
        INVERSE_UP,
        WESTWARD
    }

    /// <summary>
    /// A HUD window wrapping one GameObject; drawn by UIManager every frame.
    /// </summary>
    public class UI_Element
    {
        protected internal GameObject m_uiGO;

        /// <summary>
        /// Binds the element: shows or hides its object; false while there is none.
        /// </summary>
        protected bool InternalInit(bool active)
        {
            if (m_uiGO == null)
            {
                return false;
            }
            m_uiGO.SetActive(active);
            return true;
        }

        public virtual void DrawElement() { }

        public virtual bool ValidateElement()
        {
            return m_uiGO != null;
        }

        public static void AddUIElement_Hook(Transform bottomLeftCluster, Transform bottomRightCluster, Transform barRoots) { }
    }

    public class UIManager
    {
        static UIManager s_instance;
        public static Action<Transform, Transform, Transform> s_delegate_AddAdditionalHUDUIElements;
        public static Action s_onSetupHUDEnd;
        public GameObject m_itemIconPrefab;
        readonly List<UI_Element> m_elements = new List<UI_Element>();

        public static UIManager Get()
        {
            return s_instance ?? (s_instance = new UIManager());
        }

        /// <summary>
        /// A new HUD replaces the elements of the previous one, then every registered builder adds its own.
        /// </summary>
        public void SetupHUD(RoR2.UI.HUD hud)
        {
            m_elements.Clear();
            m_itemIconPrefab = hud.itemInventoryDisplay ? hud.itemInventoryDisplay.itemIconPrefab : null;
            Transform bottomLeft = MainPlugin.FindTransformRecursive(hud.transform, "BottomLeftCluster");
            s_delegate_AddAdditionalHUDUIElements?.Invoke(bottomLeft, MainPlugin.FindTransformRecursive(hud.transform, "BottomRightCluster"), MainPlugin.FindTransformRecursive(bottomLeft, "BarRoots"));
            s_onSetupHUDEnd?.Invoke();
        }

        public void AddHUDUIElement(ref UI_Element element)
        {
            m_elements.Add(element);
        }

        /// <summary>
        /// Keyed by the element's class name; null when the current HUD has none.
        /// </summary>
        public UI_Element FindHUDUIElement(string name)
        {
            return m_elements.Find(e => e.GetType().Name == name);
        }

        public void DrawElements()
        {
            m_elements.RemoveAll(e => e.m_uiGO == null);
            foreach (UI_Element element in m_elements.ToArray())
            {
                element.DrawElement();
            }
        }

        /// <summary>
        /// An instance under parent, keeping the prefab's local layout, tilted by the skew preset.
        /// </summary>
        public static GameObject CreateUIElement(Transform parent, GameObject prefab, EHUDSkew skew)
        {
            GameObject go = UnityEngine.Object.Instantiate(prefab, parent, false);
            Vector3[] tilts = { Vector3.zero, new Vector3(0f, -6f, 0f), new Vector3(0f, 6f, 0f), new Vector3(-6f, 0f, 0f), new Vector3(0f, 0f, 6f) };
            go.transform.localRotation = go.transform.localRotation * Quaternion.Euler(tilts[(int)skew]);
            return go;
        }
    }
}
