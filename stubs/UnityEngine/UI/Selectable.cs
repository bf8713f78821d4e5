// The engine stand-in: UI controls keep what is set on them; the Player's tap invokes a button's onClick and flips a toggle, its type sets an input field's text.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;

        public void Select() { }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        private bool isOn_;

        /// <summary>A change of value calls the listeners, as in the engine.</summary>
        public bool isOn
        {
            get { return isOn_; }
            set
            {
                if (isOn_ == value) return;
                isOn_ = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }

        public string text { get; set; } = "";
        public SubmitEvent onEndEdit = new SubmitEvent();
        protected TouchScreenKeyboard m_Keyboard;
        private Graphic placeholder_;

        /// <summary>There is no keyboard to give focus to.</summary>
        public bool isFocused => false;

        /// <summary>The text shown while the field is empty, the child "Placeholder" as the
        /// engine's field is made (a placeholder's child is made where the scene is missing).</summary>
        public Graphic placeholder
        {
            get
            {
                if (placeholder_ == null) placeholder_ = transform.Find("Placeholder")?.GetComponent<Text>();
                return placeholder_;
            }
            set { placeholder_ = value; }
        }

        public void ActivateInputField() { }
    }

    public class Slider : Selectable
    {
        public float minValue;
        public float maxValue = 1;
        public float value;
    }

    public class Scrollbar : Selectable
    {
        private float value_;
        internal ScrollRect scrollRect;

        /// <summary>1 at the top, 0 at the end; setting it moves the scroll view's content there.</summary>
        public float value
        {
            get { return value_; }
            set { value_ = Mathf.Clamp01(value); if (scrollRect != null) scrollRect.MoveTo(value_); }
        }
    }

    /// <summary>A vertical scroll view, made as the engine's is: the child "Viewport" shows
    /// "Viewport/Content", whose top slides up by the part that the viewport can't show.</summary>
    public class ScrollRect : MonoBehaviour
    {
        private Scrollbar verticalScrollbar_;

        /// <summary>The child "Scrollbar Vertical", as the engine's scroll view is made.</summary>
        public Scrollbar verticalScrollbar
        {
            get
            {
                if (verticalScrollbar_ == null) verticalScrollbar = transform.Find("Scrollbar Vertical")?.GetComponent<Scrollbar>();
                return verticalScrollbar_;
            }
            set { verticalScrollbar_ = value; if (value != null) value.scrollRect = this; }
        }

        RectTransform Content => transform.Find("Viewport/Content") as RectTransform;
        float Overflow => Mathf.Max(0f, Content.sizeDelta.y - ((transform.Find("Viewport") as RectTransform)?.rect.height ?? 0f));

        internal void MoveTo(float value)
        {
            if (Content != null) Content.anchoredPosition = new Vector2(Content.anchoredPosition.x, Overflow * (1f - value));
        }

        // a touch moving up by dy pixels moves the content up with it, as far as it goes
        internal void Drag(float dy)
        {
            if (Content == null) return;
            float y = Mathf.Clamp(Content.anchoredPosition.y + dy, 0f, Overflow);
            if (verticalScrollbar != null) verticalScrollbar.value = Overflow > 0f ? 1f - y / Overflow : 1f;
            else Content.anchoredPosition = new Vector2(Content.anchoredPosition.x, y);
        }
    }
}
