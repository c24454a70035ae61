// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events).
// Part of a plain stand-in that lets the game's scripts run headless; it is not Unity.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        private List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0>
    {
        private List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine
{
    public class CanvasRenderer : Component
    {
        private float alpha = 1;

        public void SetAlpha(float value) { alpha = value; }
        public float GetAlpha() { return alpha; }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Only some of Unity's trigger types are defined here. The ones present keep Unity's numbers,
    /// which is why the values jump from 2 to 4 and from 5 to 13.
    /// </summary>
    public enum EventTriggerType
    {
        PointerEnter = 0,
        PointerExit = 1,
        PointerDown = 2,
        PointerClick = 4,
        Drag = 5,
        BeginDrag = 13,
        EndDrag = 14
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is dropped here, whereas Unity's BaseEventData keeps it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
    }

    public class EventSystem
    {
        private static EventSystem system = new EventSystem();

        public static EventSystem current { get { return system; } }

        /// <summary>The whole screen is UI here, so a pointer that is down is over a UI object.</summary>
        public bool IsPointerOverGameObject(int pointerId) { return Input.PointerDown; }
    }

    public class EventTrigger : MonoBehaviour
    {
        public class TriggerEvent : UnityEngine.Events.UnityEvent<BaseEventData>
        {
        }

        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        internal override Component CloneComponent()
        {
            EventTrigger copy = (EventTrigger)base.CloneComponent();
            copy.triggers = new List<Entry>();
            return copy;
        }

        internal void Send(EventTriggerType id, BaseEventData data)
        {
            foreach (Entry entry in triggers.ToArray())
            {
                if (entry.eventID == id)
                {
                    entry.callback.Invoke(data);
                }
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        private static Material defaultMaterial;
        private Material customMaterial;
        private float fadeFrom;
        private float fadeTo;
        private float fadeTime;
        private float fadeElapsed = -1;

        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;

        public Material material
        {
            get
            {
                if (customMaterial != null)
                {
                    return customMaterial;
                }
                if (defaultMaterial == null)
                {
                    defaultMaterial = new Material(Shader.Find("UI/Default"));
                }
                return defaultMaterial;
            }
            set { customMaterial = value; }
        }

        /// <summary>A Graphic needs a CanvasRenderer, which is added with it.</summary>
        internal override void OnAttached()
        {
            if (gameObject.GetComponent(typeof(CanvasRenderer)) == null)
            {
                gameObject.AddComponent<CanvasRenderer>();
            }
        }

        /// <summary>Fades the CanvasRenderer's alpha to the target over the duration.</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            fadeFrom = GetComponent<CanvasRenderer>().GetAlpha();
            fadeTo = alpha;
            fadeTime = duration;
            fadeElapsed = 0;
        }

        private void Update()
        {
            if (fadeElapsed < 0)
            {
                return;
            }
            // Scaled Time.deltaTime advances the fade whatever ignoreTimeScale says; Unity fades
            // on unscaled time when it is true.
            fadeElapsed += Time.deltaTime;
            float t = fadeTime <= 0 ? 1 : Mathf.Clamp(fadeElapsed / fadeTime, 0, 1);
            GetComponent<CanvasRenderer>().SetAlpha(fadeFrom + (fadeTo - fadeFrom) * t);
            if (t >= 1)
            {
                fadeElapsed = -1;
            }
        }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = string.Empty;

        /// <summary>
        /// A fixed seven units per character replaces Unity's font measurement, so "Hello" gives 35
        /// whatever the font or size.
        /// </summary>
        internal float preferredWidth { get { return text.Length * 7; } }
    }

    public class Image : Graphic
    {
        private float fill = 1;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return fill; }
            set { fill = Mathf.Clamp(value, 0, 1); }
        }

        /// <summary>Sizes the object to the sprite's rectangle.</summary>
        public void SetNativeSize()
        {
            if (sprite != null)
            {
                ((RectTransform)transform).sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
            }
        }
    }

    public class Mask : MonoBehaviour
    {
        public bool showMaskGraphic { get; set; } = true;
    }

    public class GraphicRaycaster : MonoBehaviour
    {
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEngine.Events.UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; private set; } = new ButtonClickedEvent();

        internal override Component CloneComponent()
        {
            Button copy = (Button)base.CloneComponent();
            copy.onClick = new ButtonClickedEvent();
            return copy;
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEngine.Events.UnityEvent<bool>
        {
        }

        private bool on = true;

        public ToggleEvent onValueChanged { get; private set; } = new ToggleEvent();

        /// <summary>A change fires onValueChanged.</summary>
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on != value)
                {
                    on = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        internal override Component CloneComponent()
        {
            Toggle copy = (Toggle)base.CloneComponent();
            copy.onValueChanged = new ToggleEvent();
            return copy;
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEngine.Events.UnityEvent<float>
        {
        }

        private float current;
        private float min;
        private float max = 1;

        public SliderEvent onValueChanged { get; private set; } = new SliderEvent();

        /// <summary>Clamped to minValue..maxValue; a change fires onValueChanged.</summary>
        public float value
        {
            get { return current; }
            set
            {
                float clamped = Mathf.Clamp(value, min, max);
                if (clamped != current)
                {
                    current = clamped;
                    onValueChanged.Invoke(clamped);
                }
            }
        }

        public float minValue
        {
            get { return min; }
            set
            {
                min = value;
                this.value = current;
            }
        }

        public float maxValue
        {
            get { return max; }
            set
            {
                max = value;
                this.value = current;
            }
        }

        internal override Component CloneComponent()
        {
            Slider copy = (Slider)base.CloneComponent();
            copy.onValueChanged = new SliderEvent();
            return copy;
        }
    }

    public class ContentSizeFitter : MonoBehaviour
    {
        public enum FitMode
        {
            Unconstrained,
            MinSize,
            PreferredSize
        }

        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }

        /// <summary>Fits the width to the text on the same object.</summary>
        public void SetLayoutHorizontal()
        {
            // MinSize and PreferredSize both fit to the preferred width here, and verticalFit is
            // never applied; Unity fits MinSize to the minimum size and applies the vertical fit
            // too.
            if (horizontalFit != FitMode.Unconstrained)
            {
                RectTransform rect = (RectTransform)transform;
                rect.sizeDelta = new Vector2(LayoutUtility.GetPreferredSize(rect, 0), rect.sizeDelta.y);
            }
        }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            // Only a fitter on the root object itself runs, and only horizontally; Unity rebuilds
            // the layout of the whole hierarchy under the root.
            ContentSizeFitter fitter = layoutRoot.gameObject.GetComponent(typeof(ContentSizeFitter)) as ContentSizeFitter;
            if (fitter != null)
            {
                fitter.SetLayoutHorizontal();
            }
        }
    }

    public static class LayoutUtility
    {
        public static float GetMinSize(RectTransform rect, int axis)
        {
            // The current sizeDelta is returned as the minimum, where Unity asks the object's
            // layout components.
            return axis == 0 ? rect.sizeDelta.x : rect.sizeDelta.y;
        }

        /// <summary>A text's width follows its length; anything else keeps its size.</summary>
        public static float GetPreferredSize(RectTransform rect, int axis)
        {
            // For a Text on axis 1, or any object without a Text, this falls back to the current
            // size; Unity computes the preferred size from the layout components.
            foreach (Component c in rect.gameObject.components)
            {
                if (axis == 0 && c is Text)
                {
                    return ((Text)c).preferredWidth;
                }
            }
            return GetMinSize(rect, axis);
        }
    }
}
