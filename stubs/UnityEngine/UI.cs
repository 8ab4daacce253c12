// Stand-in for the game engine's UI (UnityEngine.UI, UnityEngine.EventSystems), TMPro, Camera and UnityEngine.Video: controls that keep their values.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        static EventSystem fallback;
        public static EventSystem current
        {
            get
            {
                var found = FindObjectOfType<EventSystem>();
                if (found != null) return found;
                // With no EventSystem in the scene this creates one and reuses it, unlike Unity,
                // where current is null until an EventSystem exists.
                if (fallback == null) fallback = new GameObject("EventSystem").AddComponent<EventSystem>();
                return fallback;
            }
        }
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite;
        public Type type;
        public bool preserveAspect;
        float fill = 1f;
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }

    public class RawImage : Graphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0, 0, 1, 1);
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        Graphic graphic;
        /// <summary>
        /// When nothing was assigned, the getter finds a Graphic on the same object and keeps it,
        /// unlike Unity, which returns only the assigned graphic.
        /// </summary>
        public Graphic targetGraphic { get => graphic != null ? graphic : graphic = GetComponent<Graphic>(); set => graphic = value; }
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
        public void Select() => EventSystem.current.SetSelectedGameObject(gameObject);
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        float min, max = 1f, current;
        public float minValue { get => min; set { min = value; this.value = current; } }
        public float maxValue { get => max; set { max = value; this.value = current; } }
        public float value
        {
            get => current;
            set
            {
                value = Mathf.Clamp(value, min, max);
                if (value == current) return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class GridLayoutGroup : UIBehaviour { }
}

namespace UnityEngine
{
    public class Camera : Behaviour { }
}

namespace UnityEngine.Video
{
    public class VideoClip : Object { }

    public class VideoPlayer : Behaviour
    {
        public VideoClip clip;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = clip != null;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        string value = "";
        public string text { get => value; set => this.value = value ?? ""; }
        public void SetText(string sourceText, bool syncTextInputBox = true) => text = sourceText;
    }
}
