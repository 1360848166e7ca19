/*
 * Shows and hides HUD hotkey hints to match the player's state machine, whether a fishing set is
 * equipped and whether leaving the water is possible. OnEnable first applies the current values
 * and then subscribes, so the hints are right without waiting for a change. The state handler runs
 * two independent switches: one for the fishing-set and casting hints, and one for the boat and
 * line hints.
 */
using Obvious.Soap;
using UnityEngine;

public class UI_HUDHotkeys : MonoBehaviour
{
    public SoapCustomVariable.FSMVariable PlayerFSM;
    public BoolVariable IsFishingSetEquiped;
    public BoolVariable IsLeaveWaterPosible;
    public BoolVariable IsBoatInRange;
    public GameObjectVariable bobberObject;
    [Header("UI Elements")]
    public GameObject EnterBoat;
    public GameObject FishingSet1;
    public GameObject FishingSet2;
    public GameObject CastFar;
    public GameObject CastPrecise;
    public GameObject ExitBoat;
    public GameObject ChangeSeat;
    public GameObject CallBoat;
    public GameObject LeaveWater;
    public GameObject cutLine;
    public GameObject cancelPreciseCast;
    public GameObject doPreciseCast;
    public GameObject zoom;
    public GameObject resetLine;
    public GameObject boatLights;

    /// <summary>
    /// Start runs once, after the first OnEnable, so on first activation these three stay hidden
    /// even if OnEnable's state pass showed them, until the next state change.
    /// </summary>
    private void Start()
    {
        cancelPreciseCast.SetActive(false);
        doPreciseCast.SetActive(false);
        zoom.SetActive(false);
    }


    private void OnEnable()
    {
        CallBoat.SetActive(false);
        // Hides the cast hints first; the state pass below shows them again when the state allows
        // casting and a set is equipped.
        OnFishingSetUnequipOnOnRaised();
        PlayerFSMOnOnValueChanged(PlayerFSM.Value);
        IsLeaveWaterPosibleOnOnValueChanged(IsLeaveWaterPosible.Value);
        PlayerFSM.OnValueChanged += PlayerFSMOnOnValueChanged;
        IsFishingSetEquiped.OnValueChanged += OnFishingSetEquipOnOnRaised;
        IsLeaveWaterPosible.OnValueChanged += IsLeaveWaterPosibleOnOnValueChanged;
    }

    private void OnDisable()
    {
        PlayerFSM.OnValueChanged -= PlayerFSMOnOnValueChanged;
        IsFishingSetEquiped.OnValueChanged -= OnFishingSetEquipOnOnRaised;
        IsLeaveWaterPosible.OnValueChanged -= IsLeaveWaterPosibleOnOnValueChanged;
    }

    private void PlayerFSMOnOnValueChanged(SoapCustomVariable.State newState)
    {
        boatLights.SetActive(newState == SoapCustomVariable.State.vehicle);
        
        // Leaving precise-cast aim hides its two hints; entering it shows them again in the switch
        // below.
        if (PlayerFSM.PreviousValue == SoapCustomVariable.State.preciseCastIdle)
        {
            cancelPreciseCast.SetActive(false);
            doPreciseCast.SetActive(false);
        }

        switch (newState)
        {
            case SoapCustomVariable.State.idle:
            case SoapCustomVariable.State.run:
            case SoapCustomVariable.State.vehicleFishing:
                FishingSet1.SetActive(true);
                FishingSet2.SetActive(true);
                // The casting hints need an equipped set as well as a casting-ready state.
                CastFar.SetActive(IsFishingSetEquiped.Value);
                CastPrecise.SetActive(IsFishingSetEquiped.Value);

                break;


            case SoapCustomVariable.State.preciseCastIdle:
                cancelPreciseCast.SetActive(true);
                doPreciseCast.SetActive(true);
                FishingSet1.SetActive(false);
                FishingSet2.SetActive(false);
                CastFar.SetActive(false);
                CastPrecise.SetActive(false);
                break;

            default:
                FishingSet1.SetActive(false);
                FishingSet2.SetActive(false);
                CastFar.SetActive(false);
                CastPrecise.SetActive(false);
                break;
        }

        // The cases here set only some hints; fishing and fight leave the exit-boat, change-seat
        // and call-boat hints as they were.
        switch (newState)
        {
            case SoapCustomVariable.State.vehicle:
            case SoapCustomVariable.State.vehicleFishing:
                cutLine.SetActive(false);
                resetLine.SetActive(false);
                CallBoat.SetActive(false);
                ExitBoat.SetActive(true);
                ChangeSeat.SetActive(true);
                zoom.SetActive(false);
                break;

            case SoapCustomVariable.State.fishing:
            case SoapCustomVariable.State.fight:
                resetLine.SetActive(newState == SoapCustomVariable.State.fishing);
                cutLine.SetActive(newState == SoapCustomVariable.State.fight);
                // GameObject converts to bool, so zoom shows only while a bobber object exists.
                zoom.SetActive(bobberObject.Value);
                break;
            default:
                ExitBoat.SetActive(false);
                ChangeSeat.SetActive(false);
                cutLine.SetActive(false);
                resetLine.SetActive(false);
                zoom.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Reacts to equip changes in any state, so the cast hints follow the flag even in states where
    /// the state pass hid them.
    /// </summary>
    private void OnFishingSetEquipOnOnRaised(bool isEquiped)
    {
        CastFar.SetActive(isEquiped);
        CastPrecise.SetActive(isEquiped);
    }

    private void IsLeaveWaterPosibleOnOnValueChanged(bool isPosible)
    {
        LeaveWater.SetActive(isPosible);
    }

    private void OnFishingSetUnequipOnOnRaised()
    {
        CastFar.SetActive(false);
        CastPrecise.SetActive(false);
    }
}
