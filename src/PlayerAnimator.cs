/*
 * Drives the player's Animator from shared Soap variables and events. Each time the player state
 * variable changes, the booleans tied to the state being left are cleared, and then the ones for
 * the state being entered are set, along with hand IK and a MagicBlending weight. LateUpdate eases
 * the Forward and Turn blend parameters toward the current move and rotation speeds. It also
 * passes rod position and grounding straight through. Finally it eases the Torso layer weight
 * toward a flag that the gear controller's equip and unequip events switch.
 */
using System;
using Obvious.Soap;
using SoapCustomVariable;
using UnityEngine;

/// <summary>
/// Unity adds an Animator when this component is added, so the GetComponent call in Awake always
/// has one to find.
/// </summary>
[RequireComponent(typeof(Animator))]
public class PlayerAnimator : MonoBehaviour
{
    public FloatVariable RotationSpeed;
    public BoolVariable IsThrowButtonPressed;
    
    [SerializeField] public Vector2Variable rodPosition;
    [SerializeField] public BoolVariable isGrounded;
    [SerializeField] public FloatVariable currentMoveSpeed;
    [SerializeField] public FSMVariable playerFSMState;
    [SerializeField] public ItemDataVariable currentRod;
    [SerializeField] public ScriptableEventItemData onGearUpdate;
    [SerializeField] public ScriptableEventFishData onFishCatched;
    [SerializeField] public ScriptableEventFishData onFishCollected;
    [SerializeField] public ScriptableEventFishData onFishRelease;
    
    private Animator _Animator;
    private PlayerIK _IK;
    [SerializeField] private PlayerFishingGearController _PlayerEquipment;
    
    /// <summary>
    /// Parameter names are hashed once, so the per-frame SetBool and SetFloat calls skip string
    /// lookup. Each string must match a parameter in the Animator controller exactly, including the
    /// spaces in the rod and precise-cast names.
    /// </summary>
    private static readonly int IsSwiming = Animator.StringToHash("Swim");
    private static readonly int ThrowFar = Animator.StringToHash("ThrowFar");
    private static readonly int BoatDriving = Animator.StringToHash("BoatDriving");
    private static readonly int BaitInWater = Animator.StringToHash("BaitInWater");
    private static readonly int HeldRod = Animator.StringToHash("HeldRod");
    private static readonly int RodArming = Animator.StringToHash("RodArming");
    private static readonly int Forward = Animator.StringToHash("Forward");
    private static readonly int Turn = Animator.StringToHash("Turn");
    private static readonly int OnGround = Animator.StringToHash("OnGround");
    private static readonly int RodRight = Animator.StringToHash("rod right");
    private static readonly int RodForward = Animator.StringToHash("rod forward");
    private static readonly int PreciseCast = Animator.StringToHash("Precise Cast");
    private static readonly int PreciseIdle = Animator.StringToHash("Precise Idle");
    private SOLRIVEX.MagicBlend.Runtime.MagicBlending _magicBlending;
    /// <summary>
    /// True while in vehicle or vehicleFishing; LateUpdate then reports OnGround as true whatever
    /// isGrounded holds.
    /// </summary>
    private bool _IsInVehicle = false;

    public Action OnBailOpen;
    /// <summary>
    /// Target for the Torso layer weight: LateUpdate moves the weight toward 1 after a set is
    /// equipped and toward 0 after unequip.
    /// </summary>
    private bool _isTorsoLayerEnabled;

    private void Awake()
    {
        _magicBlending = GetComponent<SOLRIVEX.MagicBlend.Runtime.MagicBlending>();
        _Animator = GetComponent<Animator>();
        // Keeps parameter values and the current states when the component is disabled, so
        // re-enabling resumes from the same point instead of the default state.
        _Animator.keepAnimatorStateOnDisable = true;
        _IK = GetComponent<PlayerIK>();
        // These subscriptions are made once in Awake and stay in place while the component is
        // disabled, unlike the state subscription made in OnEnable.
        _PlayerEquipment.OnFishingSetEquiped += OnFishingSetEquiped_OnRaised;
        _PlayerEquipment.OnFishingSetUnequip += OnFishingSetUnequip;
    }

    private void OnEnable()
    {
        playerFSMState.OnValueChanged += PlayerFSMState_OnValueChanged;
    }

    private void OnDisable()
    {
        playerFSMState.OnValueChanged -= PlayerFSMState_OnValueChanged;
    }

    private void OnFishingSetUnequip()
    {
        _isTorsoLayerEnabled = false;
        _IK.SetBipedLeftHandIK(false);
    }

    private void OnCastLure()
    {
        // Setting the state runs PlayerFSMState_OnValueChanged; baitFlies has no branch there, so
        // the only change is clearing the boolean of the state being left.
        playerFSMState.Value = State.baitFlies;
        SFXGameManagement.PlaySound("Cast Fishing Rod",gameObject.transform);
    }

    private void OnBailUnnarm()
    {
        // Continues only while the throw button is still held.
        if (IsThrowButtonPressed.Value == false)
            return;
        // ThrowFar stays true through casting; the state handler clears it only when casting is
        // the state being left, or when idle, move, vehicle or vehicleFishing is entered.
        _Animator.SetBool(ThrowFar, true);
        playerFSMState.Value = State.casting;
        
        OnBailOpen?.Invoke();
    }

    private void OnFishingSetEquiped_OnRaised(FishingSetController set)
    {
        _isTorsoLayerEnabled = true;
        _IK.SetBipedLeftHandIK(false,set.AttachedReel.FingersIKAnchor);
    }

    private void PlayAnimation(string state, string layer)
    {
        // The CrossFade duration is in normalized time, so 0.3 is a fraction of the target state's
        // length, not seconds.
        _Animator.CrossFade(state, 0.3f, _Animator.GetLayerIndex(layer));
    }

    public void PlayPreciseCastAnimation()
    {
        // PreciseIdle is cleared first, then the cast trigger is fired.
        _Animator.SetBool(PreciseIdle, false);
        _Animator.SetTrigger(PreciseCast);
    }

    public void SetLayerWeight(string layer, float weight)
    {
        _Animator.SetLayerWeight(_Animator.GetLayerIndex(layer), weight);
    }

    private void PlayerFSMState_OnValueChanged(State state)
    {
        // This first pass undoes what the state being left turned on. PreviousValue is read while
        // the new value is handled, so it names the state just left.
        switch (playerFSMState.PreviousValue)
        {
            case State.vehicle:
                _IsInVehicle = false;
                _Animator.SetBool(BoatDriving, false);
                break;
            case State.swiming:
                _Animator.SetBool(IsSwiming, false);
                break;
            case State.preciseCastIdle:
                _Animator.SetBool(PreciseIdle, false);
                break;
            case State.prepare:
                _Animator.SetBool(RodArming, false);
                break;
            case State.casting:
                _Animator.SetBool(ThrowFar, false);
                break;
            case State.collectFish:
                // Turns off the MagicBlending overlay that is set to 1 on entering collectFish
                // below.
                _magicBlending.BlendAsset.globalWeight = 0f;
                break;
            case State.throwFish:
                break;
            case State.flyModeDebug:
                break;
            case State.vehicleFishing:
                break;
            default:
                break;
        }

        switch (state)
        {
            // Idle and move reset every rod-related boolean.
            case State.idle:
            case State.move:
                _Animator.SetBool(BaitInWater, false);
                _Animator.SetBool(HeldRod, false);
                _Animator.SetBool(ThrowFar, false);
                _Animator.SetBool(RodArming, false);
                break;
            case State.prepare:
                _Animator.SetBool(RodArming, true);
                _Animator.SetBool(HeldRod, true);
                break;
            case State.fishing:
                _Animator.SetBool(HeldRod, true);
                _Animator.SetBool(BaitInWater, true);
                break;
            case State.vehicle:
                _Animator.SetBool(BaitInWater, false);
                _Animator.SetBool(HeldRod, false);
                _Animator.SetBool(ThrowFar, false);
                _Animator.SetBool(RodArming, false);
                _Animator.SetBool(BoatDriving, true);
                // Entering the vehicle also sets BoatDriving and changes left-hand IK, unlike
                // vehicleFishing below.
                _IK.SetBipedLeftHandIK(true,false);
                _IsInVehicle = true;
                break;
            case State.vehicleFishing:
                _Animator.SetBool(BaitInWater, false);
                _Animator.SetBool(HeldRod, false);
                _Animator.SetBool(ThrowFar, false);
                _Animator.SetBool(RodArming, false);
                _IsInVehicle = true;
                break;
            case State.swiming:
                _Animator.SetBool(IsSwiming, true);
                break;
            case State.collectFish:
                _Animator.SetBool(BaitInWater, false);
                // Aim IK is turned off for the catch, and the blend overlay is switched fully on.
                _IK.SetAimIK(false);
                _magicBlending.BlendAsset.globalWeight = 1f;
                break;
            case State.preciseCastIdle:
                _Animator.SetBool(PreciseIdle, true);
                break;
        }
    }

    private void LateUpdate()
    {
        var currentForward = 0f;
        var currentTurn = 0f;
        // Swimming uses slower blending and a smaller divisor: a move speed of 2.5 already maps to
        // Forward 1 in water, while on land it takes 5.
        if (playerFSMState.Value == State.swiming)
        {
            // Lerping from the animator's current value with a factor of deltaTime times 5 closes
            // the gap gradually; at 60 fps each frame covers about 8% of the remaining difference.
            currentForward = Mathf.Lerp(_Animator.GetFloat(Forward), currentMoveSpeed / 2.5f, Time.deltaTime * 5f);
            currentTurn = Mathf.Lerp(_Animator.GetFloat(Turn), RotationSpeed.Value, Time.deltaTime * 5f);
            // The clamps keep Forward within 0..1 and Turn within -1..1, whatever the speed values
            // are.
            _Animator.SetFloat(Forward, Mathf.Clamp01(currentForward));
            _Animator.SetFloat(Turn, Mathf.Clamp(currentTurn, -1f, 1f));
        }
        else
        {
            // On land the factors are 20 and 15, so at 60 fps each frame closes about a third and
            // a quarter of the gap.
            currentForward = Mathf.Lerp(_Animator.GetFloat(Forward), currentMoveSpeed / 5f, Time.deltaTime * 20f);
            currentTurn = Mathf.Lerp(_Animator.GetFloat(Turn), RotationSpeed.Value, Time.deltaTime * 15f);
            _Animator.SetFloat(Forward, Mathf.Clamp01(currentForward));
            _Animator.SetFloat(Turn, Mathf.Clamp(currentTurn, -1f, 1f));
        }

        // In a vehicle the character counts as grounded, regardless of isGrounded.
        _Animator.SetBool(OnGround, _IsInVehicle || isGrounded.Value);
        _Animator.SetFloat(RodRight, rodPosition.Value.x);
        _Animator.SetFloat(RodForward, rodPosition.Value.y);
        // MoveTowards at 3 per second takes the Torso weight from 0 to 1 in about a third of a
        // second, without overshooting.
        var currentWeight = _Animator.GetLayerWeight(_Animator.GetLayerIndex("Torso"));
        SetLayerWeight("Torso", Mathf.MoveTowards(currentWeight, _isTorsoLayerEnabled ? 1 : 0, Time.deltaTime*3));
    }
}
