/*
 * Controls HUD pieces around the inventory: the enabler flag sets the canvas alpha, several events
 * pop up notice panels, and the ground-setting slider shows only for a float-type fishing set in
 * an idle, running or boat-fishing state. OnEnable applies the current enabler and state before
 * subscribing.
 */
using Michsky.UI.Heat;
using Obvious.Soap;
using UnityEngine;

public class UI_HUDInventoryDisabler : MonoBehaviour
{
    public ScriptableEventNoParam onOpenInventoryNotAllowed;
    public ScriptableEventFishingSetData onFishingSetUnassembled;
    public ScriptableEventFishingSetData onFishingSetEquip;
    public FloatVariable groundSetting;
    public SoapCustomVariable.FSMVariable playerState;
    public ScriptableEventNoParam onGearDamaged;
    
    [SerializeField] private BoolVariable enabler;
    [SerializeField] private GameObject fishingSetUnassembledNotifyPanel;
    [SerializeField] private SliderManager groundSettingSlider;
    [SerializeField] private GameObject menuNotAllowedPromtPanel;
    [SerializeField] private GameObject yourGearIsDamaged;
    private CanvasGroup _canvasGroup;
    /// <summary>
    /// Set from the last equipped set's type; it is false until an equip event arrives, so the
    /// slider stays hidden until then.
    /// </summary>
    private bool _isSetGroundControlled;
    private void OnEnable()
    {
        Enabler_OnValueChanged(enabler.Value);
        PlayerStateOnOnValueChanged(playerState.Value);
        enabler.OnValueChanged += Enabler_OnValueChanged;
        onFishingSetUnassembled.OnRaised += OnFishingSetUnassembledOnOnRaised;
        playerState.OnValueChanged += PlayerStateOnOnValueChanged;
        onFishingSetEquip.OnRaised += OnFishingSetEquipOnOnRaised;
        onOpenInventoryNotAllowed.OnRaised += OnOpenInventoryNotAllowedOnOnRaised;
        onGearDamaged.OnRaised += OnGearDamagedOnOnRaised;
    }

    private void OnDisable()
    {
        enabler.OnValueChanged -= Enabler_OnValueChanged;
        onFishingSetUnassembled.OnRaised -= OnFishingSetUnassembledOnOnRaised;
        playerState.OnValueChanged -= PlayerStateOnOnValueChanged;
        onFishingSetEquip.OnRaised -= OnFishingSetEquipOnOnRaised;
        onOpenInventoryNotAllowed.OnRaised -= OnOpenInventoryNotAllowedOnOnRaised;
        onGearDamaged.OnRaised -= OnGearDamagedOnOnRaised;
    }

    /// <summary>
    /// This class only shows the notice panels; nothing here hides them again.
    /// </summary>
    private void OnGearDamagedOnOnRaised()
    {
        yourGearIsDamaged.SetActive(true);
    }

    private void OnOpenInventoryNotAllowedOnOnRaised()
    {
        menuNotAllowedPromtPanel.SetActive(true);
    }

    private void OnFishingSetEquipOnOnRaised(FishingSetData fishingSet)
    {
        // Only a float set counts. The slider then loads the stored ground setting, and its
        // visibility is worked out again for the current state.
        _isSetGroundControlled = fishingSet.SetType == FishingMethodType.Float;
        groundSettingSlider.mainSlider.value = groundSetting.Value;
        PlayerStateOnOnValueChanged(playerState.Value);
    }

    private void PlayerStateOnOnValueChanged(SoapCustomVariable.State state)
    {
        // Example: a float set while idle shows the slider; the same set while fishing hides it.
        switch (state)
        {
            case SoapCustomVariable.State.idle:
            case SoapCustomVariable.State.run:
            case SoapCustomVariable.State.vehicleFishing:
                groundSettingSlider.gameObject.SetActive(_isSetGroundControlled);
                break;

            default:
                groundSettingSlider.gameObject.SetActive(false);
                break;
        }
    }

    private void OnFishingSetUnassembledOnOnRaised(FishingSetData obj)
    {
        fishingSetUnassembledNotifyPanel.SetActive(true);
    }

    private void Enabler_OnValueChanged(bool isEnabled)
    {
        // Fetched lazily because OnEnable calls this before anything else could cache it. Only
        // alpha changes here; blocksRaycasts and interactable are left as they are.
        _canvasGroup = _canvasGroup ? _canvasGroup : GetComponent<CanvasGroup>();
        _canvasGroup.alpha = isEnabled ? 1f : 0f;
    }
}
