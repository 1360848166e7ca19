/*
 * Runs the player's side of landing a fish. When the catch event arrives, it stores the hooked
 * fish and switches the state to collectFish. Entering that state moves the left hand to the catch
 * target, starts the fish's collect routine and shortens the line, while Update steers an arm rig
 * target from mouse input. One of two bar events then ends the catch, either keeping the fish
 * (adding it to the profile and paying money) or throwing it away. Both return the state to
 * vehicleFishing or idle, depending on the last vehicle state.
 */
using System;
using Cinemachine;
using ECM2;
using Obvious.Soap;
using SoapCustomVariable;
using UnityEngine;

public class PlayerFishCatchController : MonoBehaviour
{
    /// <summary>
    /// Offset added to the rig's default local position. Update accumulates it from mouse input,
    /// and nothing here resets it, so the next catch starts from the last offset.
    /// </summary>
    public Vector3 ArmPosition = Vector3.zero;
    public Vector3 ArmMinVec = Vector3.zero;
    public Vector3 ArmMaxVec = Vector3.zero;
    public Vector3 CatchFishAdditiveVec = Vector3.zero;
    [SerializeField] private Transform _HandCatchTarget;
    [SerializeField] private Transform _RigTarget;
    [SerializeField] private Transform _FishTarget;
    [SerializeField] private PlayerIK _PlayerIK;

    public PlayerProfile PlayerProfile;
    public FSMVariable PlayerState;

    public ScriptableEventFishData OnFishCatched;
    public ScriptableEventFishData OnFishCollect;
    public ScriptableEventFishData OnFishThrow;

    public Vector2Variable MouseInput;

    public ScriptableEventNoParam OnFishBarThrowApply;
    public ScriptableEventNoParam OnFishBarCollectApply;
    public FloatVariable Money;

    private PlayerFishingGearController _PlayerGear;
    /// <summary>
    /// Captured in Awake so that ArmPosition is always applied relative to the rig's starting pose.
    /// </summary>
    private Vector3 _RigDefaultPosition;

    public Waga waga;
    /// <summary>
    /// Set by vehicle and vehicleFishing and cleared only by idle; move leaves it unchanged.
    /// </summary>
    private bool _IsInVehicle;
    private FishController _FishOnHook;

    private void Awake()
    {
        _PlayerGear = GetComponent<PlayerFishingGearController>();
        _RigDefaultPosition = _RigTarget.localPosition;
    }

    private void OnEnable()
    {
        PlayerState.OnValueChanged += PlayerStateOnOnValueChanged;
        OnFishCatched.OnRaised += OnFishCatchedOnOnRaised;
        OnFishBarThrowApply.OnRaised += OnFishBarThrowApplyOnOnRaised;
        OnFishBarCollectApply.OnRaised += OnFishBarCollectApplyOnOnRaised;
    }

    private void OnDisable()
    {
        PlayerState.OnValueChanged -= PlayerStateOnOnValueChanged;
        OnFishCatched.OnRaised -= OnFishCatchedOnOnRaised;
        OnFishBarThrowApply.OnRaised -= OnFishBarThrowApplyOnOnRaised;
        OnFishBarCollectApply.OnRaised -= OnFishBarCollectApplyOnOnRaised;
    }

    /// <summary>
    /// The fish lets go of the lure and is destroyed, which only takes effect at the end of the
    /// frame, so its mass is still readable here.
    /// </summary>
    private void OnFishBarCollectApplyOnOnRaised()
    {
        OnFishCollect.Raise(_FishOnHook.FishData);
        PlayerProfile.AddFish(_FishOnHook.FishData);
        _PlayerGear.EquipedFishingSet.AttachedLure.SetKinematic(false);
        _PlayerGear.EquipedFishingSet.UnwindLine(-1000f);
        _FishOnHook.FishDestroy();
        // The sale value is ten times the mass, rounded to two decimals: a mass of 0.4567 gives
        // 4.567, stored as 4.57.
        PlayerProfile.Money += (float)Math.Round(10 * _FishOnHook.Mass, 2);
        // Cleared before the state change, which then runs the leave-collectFish steps in
        // PlayerStateOnOnValueChanged.
        _FishOnHook = null;
        PlayerState.Value = _IsInVehicle ? State.vehicleFishing : State.idle;
    }

    private void OnFishBarThrowApplyOnOnRaised()
    {
        OnFishThrow.Raise(_FishOnHook.FishData);
        _PlayerGear.EquipedFishingSet.AttachedLure.SetKinematic(false);
        _PlayerGear.EquipedFishingSet.UnwindLine(-1000f);
        // The fish is thrown along the player's forward direction with a vector of length 15.
        _FishOnHook.Throw(transform.forward * 15f);
        _FishOnHook = null;
        PlayerState.Value = _IsInVehicle ? State.vehicleFishing : State.idle;
    }

    private void PlayerStateOnOnValueChanged(State newState)
    {
        // Leaving collectFish returns the left hand to the reel's finger anchor. For bobber sets
        // it also passes -3 to UnwindLine and re-enables the bobber collisions that were switched
        // off on entry.
        if (PlayerState.PreviousValue == State.collectFish)
        {
            _PlayerIK.SetBipedLeftHandIK(false,_PlayerGear.EquipedFishingSet.AttachedReel.FingersIKAnchor);
            if (_PlayerGear.EquipedFishingSet.attachedBobber)
            {
                _PlayerGear.EquipedFishingSet.UnwindLine(-3f);
                _PlayerGear.EquipedFishingSet.attachedBobber.SetDetectCollisionEnabled(true);
            }
        }

        switch (newState)
        {
            case State.idle:
                _IsInVehicle = false;
                break;
            case State.vehicle:
            case State.vehicleFishing:
                _IsInVehicle = true;
                break;
            case State.collectFish:
                if ( _PlayerGear.EquipedFishingSet.attachedBobber)
                {
                    _PlayerGear.EquipedFishingSet.attachedBobber.SetDetectCollisionEnabled(false);
                }

                _PlayerIK.SetFishingLeftArm(false);
                _PlayerIK.SetBipedLeftHandIK(true,_HandCatchTarget);
                _PlayerGear.EquipedFishingSet.HookedFish.CollectFish();

                _PlayerGear.EquipedFishingSet.SetLineLength(0.5f, true);
                break;
        }
    }

    private void OnFishCatchedOnOnRaised(FishData fishData)
    {
        PlayerProfile.CheckFishRecord(fishData);
        // Cached before the state change, because the collect and throw handlers read only this
        // field.
        _FishOnHook = _PlayerGear.EquipedFishingSet.HookedFish;
        PlayerState.Value = State.collectFish;
    }

    private void Update()
    {
        if (PlayerState.Value != State.collectFish)
            return;

        var mouse = MouseInput.Value;
        // Mouse input is limited to length 0.1 per frame: an input of (0.3, 0.4), length 0.5,
        // becomes (0.06, 0.08).
        mouse = Vector2.ClampMagnitude(mouse, 0.1f);
        var clamped = new Vector3(mouse.x, mouse.y, 0);
        // Slerp with a factor of deltaTime times 10 moves only part of the way toward the pushed
        // position each frame, which smooths the motion.
        clamped = Vector3.Slerp(ArmPosition, ArmPosition + clamped, Time.deltaTime * 10f);
        ArmPosition = clamped;
        // Each axis is then clamped between the min and max vectors, so ArmMinVec must not exceed
        // ArmMaxVec on any axis.
        ArmPosition.x = Mathf.Clamp(clamped.x, ArmMinVec.x, ArmMaxVec.x);
        ArmPosition.y = Mathf.Clamp(clamped.y, ArmMinVec.y, ArmMaxVec.y);
        ArmPosition.z = Mathf.Clamp(clamped.z, ArmMinVec.z, ArmMaxVec.z);
        _RigTarget.localPosition = _RigDefaultPosition + ArmPosition;
    }
}
