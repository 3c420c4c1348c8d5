// Stand-in for Unity's UI components (UnityEngine.UI): Button, Image, Text, Slider, Toggle keep their
// values and events; nothing is drawn.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;

        public Image image
        {
            get { return GetComponent<Image>(); }
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable && gameObject.activeInHierarchy)
            {
                onClick.Invoke();
            }
        }
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite { get; set; }
        /// <summary>
        /// Not clamped here; Unity clamps fillAmount to 0..1.
        /// </summary>
        public float fillAmount { get; set; } = 1f;
    }

    public class Text : MonoBehaviour
    {
        public string text { get; set; } = "";
    }

    /// <summary>
    /// Has no wholeNumbers option, so values are never rounded the way Unity's Slider can round
    /// them.
    /// </summary>
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        float min;
        float max = 1f;
        float current;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public RectTransform handleRect { get; set; }

        public float minValue
        {
            get { return min; }
            set
            {
                min = value;
                Set(current);
            }
        }

        public float maxValue
        {
            get { return max; }
            set
            {
                max = value;
                Set(current);
            }
        }

        public float value
        {
            get { return current; }
            set { Set(value); }
        }

        void Set(float newValue)
        {
            newValue = Mathf.Clamp(newValue, min, max);
            if (newValue == current)
            {
                return;
            }
            current = newValue;
            onValueChanged.Invoke(newValue);
        }
    }

    /// <summary>
    /// Empty, unlike Unity's Toggle, which has isOn and an onValueChanged event.
    /// </summary>
    public class Toggle : Selectable
    {
    }
}
