// Stand-in for UnityEngine.UI Selectable, Button and Slider: interactable state, click and value events.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Keeps the interactable flag, target graphic and colours of UI controls, invokes a Button's
    /// click event and clamps a Slider's value, with no visual colour transitions.
    /// </summary>
    [Serializable]
    public struct ColorBlock
    {
        [SerializeField] private Color m_NormalColor;
        [SerializeField] private Color m_PressedColor;

        public Color normalColor { get => m_NormalColor; set => m_NormalColor = value; }
        public Color pressedColor { get => m_PressedColor; set => m_PressedColor = value; }

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            m_NormalColor = new Color(1f, 1f, 1f, 1f),
            m_PressedColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 1f)
        };
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;
        [SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        public Graphic targetGraphic
        {
            get => m_TargetGraphic;
            set => m_TargetGraphic = value;
        }

        public Image image
        {
            get => m_TargetGraphic as Image;
            set => m_TargetGraphic = value;
        }

        public ColorBlock colors
        {
            get => m_Colors;
            set => m_Colors = value;
        }

        /// <summary>False when this control or any parent CanvasGroup is not interactable.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
                return false;
            // Every parent CanvasGroup counts here, even a disabled one, and ignoreParentGroups is
            // never checked, unlike Unity, which skips disabled groups and stops at one that
            // ignores parent groups.
            foreach (CanvasGroup group in GetComponentsInParent<CanvasGroup>(false))
            {
                if (!group.interactable)
                    return false;
            }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => m_OnClick;
            set => m_OnClick = value;
        }

        /// <summary>A left click on an active, interactable button invokes onClick.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // A null eventData gets through here, where Unity would throw.
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
                return;
            if (!isActiveAndEnabled || !IsInteractable())
                return;
            m_OnClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] protected float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public float minValue
        {
            get => m_MinValue;
            set { m_MinValue = value; Set(m_Value); }
        }

        public float maxValue
        {
            get => m_MaxValue;
            set { m_MaxValue = value; Set(m_Value); }
        }

        /// <summary>Clamped to min..max; a change invokes onValueChanged.</summary>
        public virtual float value
        {
            get => m_Value;
            set => Set(value);
        }

        protected virtual void Set(float input)
        {
            float newValue = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_Value == newValue)
                return;
            m_Value = newValue;
            m_OnValueChanged.Invoke(newValue);
        }
    }
}
