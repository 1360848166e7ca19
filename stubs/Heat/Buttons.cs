// Stand-in for Heat UI (Michsky.UI.Heat) buttons: ButtonManager, BoxButtonManager and ShopButtonManager hold their content and raise click and hover events.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Michsky.UI.Heat
{
    /// <summary>Shared gate of the Heat buttons: a left click on an active, interactable button counts.</summary>
    internal static class HeatClick
    {
        public static bool Accepts(Behaviour button, bool isInteractable, PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
                return false;
            return isInteractable && button.isActiveAndEnabled;
        }
    }

    public class ButtonManager : MonoBehaviour, IPointerClickHandler
    {
        public string buttonText = "Button";
        public bool isInteractable = true;
        public UnityEvent onClick = new UnityEvent();

        public void SetText(string text)
        {
            buttonText = text;
        }

        /// <summary>A button that is not interactable ignores clicks.</summary>
        public void Interactable(bool value)
        {
            isInteractable = value;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (HeatClick.Accepts(this, isInteractable, eventData))
                onClick.Invoke();
        }
    }

    public class BoxButtonManager : MonoBehaviour, IPointerClickHandler
    {
        public bool isInteractable = true;
        public UnityEvent onClick = new UnityEvent();

        public void Interactable(bool value)
        {
            isInteractable = value;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (HeatClick.Accepts(this, isInteractable, eventData))
                onClick.Invoke();
        }
    }

    /// <summary>
    /// Shop entry with icon, title, description and price. State carries this game's HiddenPrice and
    /// ShowPrice besides Heat's Default and Purchased.
    /// </summary>
    public class ShopButtonManager : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public enum State
        {
            Default,
            Purchased,
            HiddenPrice,
            ShowPrice
        }

        public State state = State.Default;
        public Sprite buttonIcon;
        public string buttonTitle = "Button";
        public string buttonDescription = "";
        public string priceText = "";
        public bool isInteractable = true;
        /// <summary>The text that shows the description, if any.</summary>
        public TMPro.TMP_Text descriptionObj;

        public UnityEvent onClick = new UnityEvent();
        public UnityEvent onHover = new UnityEvent();
        public UnityEvent onLeave = new UnityEvent();

        public void SetText(string text)
        {
            buttonTitle = text;
            UpdateUI();
        }

        public void SetIcon(Sprite icon)
        {
            buttonIcon = icon;
            UpdateUI();
        }

        public void SetPrice(string text)
        {
            priceText = text;
            UpdateUI();
        }

        public void SetState(State newState)
        {
            state = newState;
            UpdateUI();
        }

        /// <summary>Applies the content to the visuals: the description to its text, if one is set.</summary>
        public void UpdateUI()
        {
            if (descriptionObj != null) descriptionObj.text = buttonDescription;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (HeatClick.Accepts(this, isInteractable, eventData))
                onClick.Invoke();
        }

        /// <summary>Raises onHover when interactable; eventData may be null (the game passes null).</summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (isInteractable)
                onHover.Invoke();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (isInteractable)
                onLeave.Invoke();
        }
    }
}
