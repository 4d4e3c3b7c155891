// Stand-in for Unity's UI: the components hold their values (text, colours, slider values, layout
// settings), a Button's onClick holds its listeners, and the EventSystem says whether a touch is
// over UI (the host says so).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    /// <summary>
    /// Listeners are called in the order they were added, from a copy of the list, so a listener
    /// may add or remove listeners while Invoke runs. The components only hold what is set on them,
    /// and the EventSystem makes itself current when enabled.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>Listeners from the scene and from code; Instantiate gives a copy an empty event.</summary>
    public class UnityEvent
    {
        readonly List<UnityAction> m_listeners = new List<UnityAction>();
        readonly List<UnityAction> m_persistent = new List<UnityAction>();

        /// <summary>Stand-in only: a call wired in the scene, which RemoveAllListeners keeps and Invoke calls first, as in Unity.</summary>
        public void AddPersistentListener(UnityAction call) { m_persistent.Add(call); }
        public void AddListener(UnityAction call) { m_listeners.Add(call); }
        public void RemoveAllListeners() { m_listeners.Clear(); }

        public void Invoke()
        {
            foreach (UnityAction call in m_persistent.ToArray()) call();
            foreach (UnityAction call in m_listeners.ToArray()) call();
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> m_listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { m_listeners.Add(call); }
        public void RemoveAllListeners() { m_listeners.Clear(); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in m_listeners.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;

        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
    }
}

namespace UnityEngine.EventSystems
{
    [RequireComponent(typeof(RectTransform))]
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        /// <summary>Stand-in only: whether the touch in the coming frames is over a UI element.</summary>
        public static bool pointerOverUI;

        internal override void OnEnableInternal() { current = this; }

        public bool IsPointerOverGameObject() { return pointerOverUI; }
        /// <summary>
        /// Both overloads give the static flag, ignoring pointerId and doing no raycast, unlike
        /// Unity, which checks whether that pointer is over a UI object.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId) { return pointerOverUI; }
    }

    public class BaseInputModule : UIBehaviour { }

    public class StandaloneInputModule : BaseInputModule { }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData { }

    public interface IEventSystemHandler { }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public int dirtyCount;

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        /// <summary>
        /// Only counts calls here, where Unity's SetAllDirty marks layout, vertices and material
        /// for rebuild.
        /// </summary>
        public void SetAllDirty() { dirtyCount++; }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = string.Empty;
        public string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_Value;
        public float minValue;
        public float maxValue = 1f;
        public SliderEvent onValueChanged = new SliderEvent();

        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] string m_Text = string.Empty;
        public string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public Vector2 velocity;

        /// <summary>0 to 1 along the content's travel, read from and written to the content's position.</summary>
        public Vector2 normalizedPosition
        {
            // Only the x axis is handled: y always reads 0 and a written y is ignored, unlike
            // Unity's ScrollRect, which handles both axes.
            get
            {
                RectTransform view = transform as RectTransform;
                if (content == null || view == null) return Vector2.zero;
                float travel = content.sizeDelta.x - view.sizeDelta.x;
                return new Vector2(travel <= 0f ? 0f : Mathf.Clamp01((travel / 2f - content.anchoredPosition.x) / travel), 0f);
            }
            set
            {
                RectTransform view = transform as RectTransform;
                if (content == null || view == null) return;
                float travel = content.sizeDelta.x - view.sizeDelta.x;
                content.anchoredPosition = new Vector2(travel / 2f - value.x * travel, content.anchoredPosition.y);
            }
        }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
    }

    /// <summary>Lays its children out left to right: child i at x = padding.left + spacing * (i + 0.5).</summary>
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        void LateUpdate() { Layout(); }

        internal override void OnEnableInternal() { Layout(); }

        void Layout()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                RectTransform child = transform.GetChild(i) as RectTransform;
                if (child == null) continue;
                child.anchoredPosition = new Vector2(padding.left + spacing * (i + 0.5f), child.anchoredPosition.y);
            }
        }
    }

    public class LayoutElement : UIBehaviour { }
}
