// Stand-in for UnityEngine.UI: graphics keep colour, text and sprite; controls keep their value and raise their events when it changes.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;

        public void SetNativeSize()
        {
            // Unity also divides the sprite's size by the image's pixels per unit, and this stub
            // does not.
            if (sprite != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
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
        bool on;

        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        /// <summary>
        /// Changing these fields does not re-clamp value here. Unity's setters for them do.
        /// </summary>
        public float minValue, maxValue = 1f;
        float current;

        public float value
        {
            get { return current; }
            set
            {
                float v = Math.Clamp(value, Math.Min(minValue, maxValue), Math.Max(minValue, maxValue));
                if (current == v) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }
        public class DropdownEvent : UnityEvent<int> { }
        public DropdownEvent onValueChanged = new DropdownEvent();
        public List<OptionData> options = new List<OptionData>();
        int current;

        // As the engine does: ignored when unchanged or when there are no options.
        public int value
        {
            get { return current; }
            set
            {
                if (value == current || options.Count == 0) return;
                current = Math.Clamp(value, 0, options.Count - 1);
                onValueChanged.Invoke(current);
            }
        }
    }

    public class InputField : Selectable
    {
        /// <summary>
        /// Setting text raises no event here. Unity's InputField raises onValueChanged.
        /// </summary>
        public string text = "";
    }

    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition;
    }

    // While enabled it places its active children each frame, top to bottom from its origin, each taking its own height.
    public class GridLayoutGroup : MonoBehaviour
    {
        /// <summary>
        /// Unity's GridLayoutGroup instead sets out its children in a grid of one fixed cellSize.
        /// </summary>
        void LateUpdate()
        {
            float y = 0f;
            foreach (Transform child in transform.children.ToArray())
            {
                if (!child.gameObject.activeSelf) continue;
                RectTransform rect = child as RectTransform;
                float h = rect != null ? rect.sizeDelta.y : 0f;
                child.localPosition = new Vector3(0f, y - h / 2f, 0f);
                y -= h;
            }
        }
    }

    public class CanvasScaler : MonoBehaviour
    {
        public float matchWidthOrHeight;
    }
}
