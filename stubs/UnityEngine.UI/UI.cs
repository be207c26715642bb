// Stand-in for the Unity engine's UnityEngine.UI components (not the real engine): they keep their values; a Button click invokes onClick.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;

        // The GameObject's RectTransform. Build UI objects with one (new GameObject(name, typeof(RectTransform))):
        // a plain Transform is swapped for one here on first use, and references to the old Transform then read as null.
        public RectTransform rectTransform { get { return transform as RectTransform ?? gameObject.AddComponent<RectTransform>(); } }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
    }

    public class Text : MaskableGraphic
    {
        public string text = string.Empty;
        public int fontSize = 14;
        public TextAnchor alignment = TextAnchor.UpperLeft;
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public SpriteState spriteState;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        // A copy made by Instantiate gets its own empty listener list, as in the engine.
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        // A click reaches the listeners only while the button is active, enabled and interactable.
        public void OnPointerClick(PointerEventData eventData)
        {
            if (enabled && gameObject.activeInHierarchy && interactable)
                onClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        public string text = string.Empty;
    }

    public class Scrollbar : Selectable
    {
        private float _value;

        // Kept within 0..1 as the engine does.
        public float value
        {
            get { return _value; }
            set { _value = value < 0f ? 0f : (value > 1f ? 1f : value); }
        }
    }

    public class ScrollRect : UIBehaviour
    {
    }
}
