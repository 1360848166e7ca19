/*
 * Drives the player's hands, rod and fishing gear from the shared PlayerState variable and the
 * button and stat variables around it. OnEnable subscribes to state, drag-input and right-button
 * changes. Each state change first runs the exit actions for PlayerState.PreviousValue and then
 * the enter actions for the new state. Every frame, Update runs the logic for the current state.
 * In the rest states a left press starts a cast, casting charges ThrowDistance, fishing and fight
 * move the rod and reel in line, preciseCastIdle holds the lure in the hand and then throws it
 * with a DOTween jump, and collectFish raises the rod. Update does nothing while no fishing set is
 * equipped, and every path below assumes one exists.
 */
using System;
using System.Linq;
using DG.Tweening;
using ECM2.Examples.FirstPerson;
using Obvious.Soap;
using UnityEngine;
using UnityEngine.Serialization;

public class PlayerHandsController : MonoBehaviour
{
    [Header("Player")]
    public SoapCustomVariable.FSMVariable PlayerState;
    public BoolVariable IsLeftButtonPressed;
    public BoolVariable IsRightButtonPressed;
    public BoolVariable IsRunButtonPressed;
    /// <summary>
    /// Only y is used while fishing: 0 is the rod at rest and 1 is fully raised, and it feeds
    /// aimTarget.Pull and rodPullValue.
    /// </summary>
    public Vector2Variable RodPosition;
    
    [Header("Stats")]
    public FloatVariable LineTension;
    public FloatVariable ReelSpeed;
    public FloatVariable PlayerArmsStrength;
    public FloatVariable ThrowDistance;
    /// <summary>
    /// Upper bound of ThrowDistance while the cast is charging in the casting state.
    /// </summary>
    public FloatVariable CastPower;
    /// <summary>
    /// Its new value itself, not a difference from the previous value, is scaled by 0.015 and
    /// applied in DragSettingInputOnOnValueChanged.
    /// </summary>
    public FloatVariable DragSettingInput;


    /// <summary>
    /// Awake raises this with true when a set is equipped and with false when it is unequipped.
    /// </summary>
    [FormerlySerializedAs("OnGearUnequip")] public ScriptableEventBool OnFishingSetEquiped;
    /// <summary>
    /// Shown only in collectFish, where the hooked fish hangs from its hookRbody. It is hidden
    /// again on leaving that state.
    /// </summary>
    public Waga waga;
    public float PullUpRodSpeed;
    public float pullDownRodSpeed;
    
    private PlayerFishingGearController _Equipment;
    private bool _IsHandsControllsEnabled = false;
    
    /// <summary>
    /// Scales reeling speed in UnwindFishingLine. With speed 1, ratio 1 and 60 fps, the line
    /// changes by about -1/60*1*5 = -0.083 per frame before the resistance factor.
    /// </summary>
    [SerializeField] private float _LineRollSpeedMultiplier = 5f;
    
    

    [SerializeField] private HoldAction _HoldAction;
    private PlayerIK _IK;

    public Transform HandPreciseThrowTarget;
    
    public Rigidbody PrecisePickBone;
    private TrajectoryThrow _TrajectoryThrow;
    
    public AnimationCurve PreciseThrowCurve;
    
    private PlayerAnimator _playerAnimator;
    private CharacterLook _characterLook;
    
    /// <summary>
    /// Lerp clamps its t, so any tension at or above 30 keeps the ratio at minReelRatio. Tension 15
    /// gives Lerp(1, 0.125, 0.5) = 0.5625.
    /// </summary>
    private float handReelingStrength = 30f;  // Siła, przy której rolka powoduje maksymalne odwijanie
    private float minReelRatio = 0.125f;       // Minimalny współczynnik odwijania
    
    private string sfxReelingName = "Reeling 2";
    
    /// <summary>
    /// Tension at which the rod-raise speed bottoms out at minPullingStrength. Tension 12.5 gives
    /// Lerp(1.75, 0.125, 0.5) = 0.9375 units per second.
    /// </summary>
    private float pullingStrength = 25f;
    private float minPullingStrength = 0.125f;
    
    [SerializeField] private Vector2 _RodDefaultPosition = Vector2.zero;
    [SerializeField] private Vector2 _RodNeutralPosition = Vector2.zero;
    /// <summary>
    /// The Vector2 (0,1) becomes (0,1,0): the raised-rod pose that collectFish moves RodPosition
    /// toward.
    /// </summary>
    [SerializeField] private Vector3 _RodCatchPosition => new Vector2(0,1);
    
    /// <summary>
    /// Set only by the state handler. Together with isInVehicle it picks which rest state
    /// ResetToIdle and the equipment callbacks return to.
    /// </summary>
    private bool isFishingSeat;
    private bool isInVehicle;
    
    /// <summary>
    /// While true, the casting state keeps growing the hold value and ThrowDistance. Entering
    /// casting sets it, and releasing the button past the 0.1 hold threshold clears it.
    /// </summary>
    private bool isThrowLoad;
    private bool isPreciseCast;
    /// <summary>
    /// While true, Update pins the lure to PrecisePickBone every frame. The throw's OnStart and
    /// leaving preciseCastIdle clear it.
    /// </summary>
    private bool lureInHand;
    
    private Vector3 lastPosition;

    public AimTarget aimTarget;

    /// <summary>
    /// Needs CharacterLook and PlayerFishingGearController on the same GameObject, and
    /// PlayerAnimator, TrajectoryThrow and PlayerIK on it or its children. Missing ones leave null
    /// references that later calls dereference.
    /// </summary>
    private void Awake()
    {
        _characterLook = GetComponent<CharacterLook>();
        _playerAnimator = GetComponentInChildren<PlayerAnimator>();
        _TrajectoryThrow = GetComponentInChildren<TrajectoryThrow>();
        
        _IK = GetComponentInChildren<PlayerIK>();
        _Equipment = GetComponent<PlayerFishingGearController>();
        _Equipment.OnFishingSetEquiped += _ => OnFishingSetEquiped.Raise(true);
        _Equipment.OnFishingSetUnequip += () => OnFishingSetEquiped.Raise(false);
        // Gear destruction and a pulled line both return the player to a rest state. The priority
        // matches ResetToIdle: fishing seat first, then vehicle, then idle.
        _Equipment.OnGearDestroyed += () =>
        {
            if (isFishingSeat)
                PlayerState.Value = SoapCustomVariable.State.vehicleFishing;
            else if (isInVehicle && !isFishingSeat)
                PlayerState.Value = SoapCustomVariable.State.vehicle;
            else
                PlayerState.Value = SoapCustomVariable.State.idle;
        };
        _Equipment.OnLinePulled += () =>
        {
            if (isFishingSeat)
                PlayerState.Value = SoapCustomVariable.State.vehicleFishing;
            else if (isInVehicle && !isFishingSeat)
                PlayerState.Value = SoapCustomVariable.State.vehicle;
            else
                PlayerState.Value = SoapCustomVariable.State.idle;
        };

       
    }

    /// <summary>
    /// Mirrored in OnDisable, so a disabled component no longer reacts to the shared variables.
    /// </summary>
    private void OnEnable()
    {
        PlayerState.OnValueChanged += PlayerStateOnOnValueChanged;
        DragSettingInput.OnValueChanged += DragSettingInputOnOnValueChanged;
        IsRightButtonPressed.OnValueChanged += OnPreciseCast_ButtonPressed;
    }

    private void OnDisable()
    {
        PlayerState.OnValueChanged -= PlayerStateOnOnValueChanged;
        DragSettingInput.OnValueChanged -= DragSettingInputOnOnValueChanged;
        IsRightButtonPressed.OnValueChanged -= OnPreciseCast_ButtonPressed;
    }

    private void ResetToIdle()
    {
        // isFishingSeat overrides isInVehicle: both true gives vehicleFishing, only isInVehicle
        // gives vehicle, neither gives idle.
        var pState = isInVehicle ? SoapCustomVariable.State.vehicle : SoapCustomVariable.State.idle;
        pState = isFishingSeat ? SoapCustomVariable.State.vehicleFishing : pState;
        
        PlayerState.Value = pState;
    }

    /// <summary>
    /// Acts only on presses, so releases are ignored. From a rest state with a set equipped it
    /// enters precise-cast mode. A second press cancels it, but only before the throw has started.
    /// In fishing and fight the right button is instead polled by RodControllClassicMethod.
    /// </summary>
    private void OnPreciseCast_ButtonPressed(bool isPressed)
    {
        var state = PlayerState.Value;
        
        if (state is SoapCustomVariable.State.idle or SoapCustomVariable.State.move or SoapCustomVariable.State.vehicleFishing)
        {
            if (isPressed && _Equipment.EquipedFishingSet)
            {
                isPreciseCast = true;

                PlayerState.Value = SoapCustomVariable.State.preciseCastIdle;
            }
        }
        //pressed again while still in precise cast mode - reset
        else if (state == SoapCustomVariable.State.preciseCastIdle && isPressed && !isPreciseCastingInProgress)
        {
            ResetToIdle();
        }
    }

    private void DragSettingInputOnOnValueChanged(float value)
    {
        // Outside these states (prepare, casting, baitFlies, preciseCastIdle, collectFish) drag
        // input is ignored, and it is also ignored when nothing is equipped.
        switch (PlayerState.Value)
        {
            case SoapCustomVariable.State.idle:
            case SoapCustomVariable.State.move:
            case SoapCustomVariable.State.fishing:
            case SoapCustomVariable.State.fight:
            case SoapCustomVariable.State.vehicle:
            case SoapCustomVariable.State.vehicleFishing:
                if (_Equipment.IsEquipped.Value)
                {
                    // With run held, the input changes ReelSpeed instead of the drag. A value of
                    // 10 adds 0.15.
                    if (IsRunButtonPressed.Value)
                    {
                        //max speed
                        ReelSpeed.Value += (value * 0.015f);
                        
                        return;
                    }

                    _Equipment.EquipedFishingSet?.AddDrag(value * 0.015f);
                }

                break;
        }
    }

    private float undwindLineOnPrecise => (_Equipment.EquipedFishingSet.AttachedRod.Length);
    /// <summary>
    /// Exit actions for the previous state run before enter actions for the new one. The order
    /// matters: going from vehicle to vehicleFishing, the exit clears isInVehicle and the enter
    /// sets it again.
    /// </summary>
    private void PlayerStateOnOnValueChanged(SoapCustomVariable.State state)
    {
        switch (PlayerState.PreviousValue)
        {
            case SoapCustomVariable.State.baitFlies:
                _HoldAction.ResetHold();
                break;
            case SoapCustomVariable.State.fishing:
                // Leaving fishing clears the charged distance, releases left-hand and aim IK and
                // stops the reel sound.
                ThrowDistance.Value = 0;
                _IK.SetBipedLeftHandIK(false);
                _IK.SetAimIK(false);
                if(SFXGameManagement.IsSoundPlaying(sfxReelingName))
                    SFXGameManagement.StopSound(sfxReelingName);
                break;  
            case SoapCustomVariable.State.fight:
                if(SFXGameManagement.IsSoundPlaying(sfxReelingName))
                    SFXGameManagement.StopSound(sfxReelingName);
                _IK.SetAimIK(false);
                break;  
            case SoapCustomVariable.State.vehicleFishing:
                isInVehicle = false;
                break;
            case SoapCustomVariable.State.vehicle:
                isInVehicle = false;
                break;
            // Leaving precise cast hangs the lure back on the rod tip with physics and collisions
            // on, and clears isPreciseCastingInProgress so a later precise cast can start.
            case SoapCustomVariable.State.preciseCastIdle:
                isPreciseCast = false;
                _TrajectoryThrow.targetCylinderEnabled = false;

                // When the throw ended in fishing, the line length set by the tween or by the
                // collision is kept. Any other exit shortens the line to 0.5.
                if(state != SoapCustomVariable.State.fishing)
                    _Equipment.EquipedFishingSet.SetLineLength(0.5f);
                
                _Equipment.EquipedFishingSet.AttachedLure.SetJoint(_Equipment.EquipedFishingSet.AttachedRod.RodTipBone);
                _Equipment.EquipedFishingSet.AttachedLure.EnableCollision(true);
                _Equipment.EquipedFishingSet.AttachedLure.SetKinematic(false);
                _Equipment.EquipedFishingSet.attachedBobber?.SetDetectCollisionEnabled(true);
                
                _IK.SetFishingLeftArm(false, _Equipment.EquipedFishingSet.AttachedReel.FingersIKAnchor);
                
                isPreciseCastingInProgress = false;
                lureInHand = false;
                break;
            case SoapCustomVariable.State.collectFish:
                // Leaving collectFish shows the lure again, hides waga and turns collisions back
                // on.
                _Equipment.EquipedFishingSet?.AttachedLure?.SetRenderersVisbile(true);
                waga.gameObject.SetActive(false);
                _Equipment.EquipedFishingSet.AttachedLure.EnableCollision(true);
                _Equipment.EquipedFishingSet.attachedBobber?.SetDetectCollisionEnabled(true);
                break;
        }
        
        switch (state)
        {
            //main idle state
            case SoapCustomVariable.State.idle:
                // Full rest: clears the vehicle and seat flags, tension, rod pose and all hand,
                // arm and aim IK flags.
                isInVehicle = false;
                if(SFXGameManagement.IsSoundPlaying(sfxReelingName))
                    SFXGameManagement.StopSound(sfxReelingName);
                
                isFishingSeat = false;
                LineTension.Value = 0;
                RodPosition.Value = Vector3.zero;
                _IK.SetAimIK(false);
                _IK.SetBipedLeftHandIK(false);
                _IK.SetFishingLeftArm(false);
                break;
            
            case SoapCustomVariable.State.vehicle:
                isInVehicle = true;
                isFishingSeat = false;
                break;
            
            case SoapCustomVariable.State.prepare:
                if(SFXGameManagement.IsSoundPlaying(sfxReelingName))
                    SFXGameManagement.StopSound(sfxReelingName);
                break; 
            
            case SoapCustomVariable.State.vehicleFishing:
                if(SFXGameManagement.IsSoundPlaying(sfxReelingName)) 
                    SFXGameManagement.StopSound(sfxReelingName);
                isFishingSeat = true;
                isInVehicle = true;
                _IK.SetFishingLeftArm(false);
                break;
            
            // Shows the throw target and sizes the line so the lure reaches the hand. It also
            // turns off lure and bobber collisions, so the lure pinned to PrecisePickBone by
            // Update does not collide.
            case SoapCustomVariable.State.preciseCastIdle:
                _TrajectoryThrow.targetCylinderEnabled = true;
                // A null literal resolves to the Transform overload, so this also clears the
                // right-hand effector target.
                _IK.SetBipedRightHandIK(false, null);
                
                _Equipment.EquipedFishingSet.SetLineLength(GetLineLengthBasedOnGround());
                _Equipment.EquipedFishingSet.AttachedLure.EnableCollision(false);
                _Equipment.EquipedFishingSet.attachedBobber?.SetDetectCollisionEnabled(false);
                
                lureInHand = true;
                
                break;
            
            //fishing state
            case SoapCustomVariable.State.fishing:
            case SoapCustomVariable.State.fight:
                
                _IK.SetBipedRightHandIK(false, null);
                // The left arm's ArmIK target becomes the reel's finger anchor, and aim IK fades
                // in.
                _IK.SetFishingLeftArm(true, _Equipment.EquipedFishingSet.AttachedReel.FingersIKAnchor);
               
                _IK.SetAimIK(true);
                
                break;
            
            case SoapCustomVariable.State.casting:
                //single cast
                isThrowLoad = true;
				// Starts a single cast: Update charges ThrowDistance while isThrowLoad is true.
				_Equipment.EquipedFishingSet.OpenBail();
                break;

            case SoapCustomVariable.State.baitFlies:
                // The fishing set performs the cast, with the player's transform passed in.
                _Equipment.EquipedFishingSet.Cast(transform);
                break;
            
            case SoapCustomVariable.State.collectFish:
                waga.gameObject.SetActive(true);
                // waga is given the hooked fish's mass and becomes the fish's joint anchor.
                waga.SetText(_Equipment.EquipedFishingSet.HookedFish.Mass);
                _Equipment.EquipedFishingSet.HookedFish.SetJoint(waga.hookRbody);
                _Equipment.EquipedFishingSet.AttachedLure.EnableCollision(false);
                _Equipment.EquipedFishingSet.attachedBobber?.SetDetectCollisionEnabled(false);
                break;
        }
    }

    /// <summary>
    /// Distance from rod tip to hand bone minus the ground setting, clamped to 0.51..50. Distance
    /// 2.0 with setting 0.5 gives 1.5. Distance 0.8 with setting 0.5 gives 0.3, which is raised to
    /// 0.51.
    /// </summary>
    private float GetLineLengthBasedOnGround()
    {
        var groundSetting = _Equipment.EquipedFishingSet.groundSetting.Value;
        
        var bonePosition = _Equipment.EquipedFishingSet.AttachedRod.RodTipBone.position;
        var handBonePosition = PrecisePickBone.position;
        
        var lineLength = Mathf.Clamp(Vector3.Distance(bonePosition, handBonePosition) - groundSetting, 0.51f, 50f);
        
        return lineLength;
    }

    /// <summary>
    /// Set when the left press launches the throw. It blocks a second launch and the right-button
    /// cancel, and is cleared on leaving preciseCastIdle.
    /// </summary>
    private bool isPreciseCastingInProgress;
    
    [SerializeField] private Vector2 _RangeMin, _RangeMax;
    private void Update()
    {
        if (!_Equipment.EquipedFishingSet)
        {
            return;
        }
        float castPower = CastPower.Value;
        
        switch (PlayerState.Value)
        {
            case SoapCustomVariable.State.idle:
            case SoapCustomVariable.State.move:
            case SoapCustomVariable.State.vehicleFishing:

                // A cast can begin only once _HoldAction is back at zero. That reset happens when
                // leaving baitFlies.
                if (IsLeftButtonPressed.Value && _HoldAction.IsZero())
                { 
                    isPreciseCast = false; 
                    PlayerState.Value = SoapCustomVariable.State.prepare;
                }

                break;
            
            case SoapCustomVariable.State.prepare:

                // Releasing the button in prepare returns to rest unless precise casting. The move
                // on to casting happens outside this method.
                if (!IsLeftButtonPressed.Value)
                {
                    if (!isPreciseCast)
                    {
                        ResetToIdle();
                        break;
                    }
                }
                
                break; 
            
            case SoapCustomVariable.State.casting:
                if (isThrowLoad)
                {
                    _HoldAction.Hold();
                    // Lerp clamps t, so full CastPower is reached at hold ≈ 0.74. With CastPower
                    // 20 and hold 0.5, t is 0.675 and the distance is 13.5.
                    ThrowDistance.Value = Mathf.Lerp(0,CastPower.Value, _HoldAction.CurrentValue * 1.35f);
                }

                
                if (!IsLeftButtonPressed.Value)
                {
                    // A release before hold passes 0.1 leaves charging on until it does, so even a
                    // quick tap charges just past 0.1.
                    if(_HoldAction.CurrentValue > 0.1f)
                        isThrowLoad = false;
                }

                break;
            
            case SoapCustomVariable.State.fishing:
            case SoapCustomVariable.State.fight:
                
                
                // Rod pose and tension-based pulling are updated before reeling in the same frame.
                RodControllClassicMethod();
                
                UnwindFishingLine();
                
                break;
            
            
                case SoapCustomVariable.State.preciseCastIdle:
                    
                //if clicked -> throw line
                 float tweenTime = 0.95f;
                 
                 var lure = _Equipment.EquipedFishingSet.AttachedLure;
                 var bobber = _Equipment.EquipedFishingSet.attachedBobber;
                 var bonePosition = _Equipment.EquipedFishingSet.AttachedRod.RodTipBone.position;
                 
                 lastPosition = lure.transform.position;
                 var distance = 0f;
                 
                 // With a bobber, every line length below is shortened by the ground setting, so
                 // the lure hangs at that depth.
                 var lineMinus = bobber != null ? -_Equipment.EquipedFishingSet.groundSetting.Value : 0;
                 
                 //check if player still not cast
                 if (!isPreciseCastingInProgress)
                 {
                     // Before the throw, the line keeps following the hand so the lure in hand
                     // stays slack-free.
                     _Equipment.EquipedFishingSet.SetLineLength(GetLineLengthBasedOnGround());
                 }
                 else
                 {
                 //if the lure hit something while the cast is in progress - set fishing state
                 
                    if (_Equipment.EquipedFishingSet.AttachedLure.IsCollide())
                    {
                        // On a mid-flight hit the tween is killed without completing, so its
                        // OnComplete does not run. The line is fitted to the actual rod-tip
                        // distance plus 0.5 slack, and the state moves to fishing.
                        lure.transform.DOKill();
                        
                        var lineLength = (_Equipment.EquipedFishingSet.AttachedRod.RodTipBone.position -
                                          lure.transform.position).magnitude;

                        lure.RBody.detectCollisions = true;
                        lure.RBody.freezeRotation = false;
                        lure.RBody.linearVelocity = Vector3.zero;
                        lure.SetKinematic(false);

                        if (bobber)
                        {
                            bobber.transform.position = lure.transform.position;
                            bobber.SetVelocity(Vector3.zero);
                        }
                        
                        _Equipment.EquipedFishingSet.SetLineLength(lineLength + lineMinus + 0.5f);
                        _Equipment.EquipedFishingSet.AttachedLine.SetObiRopeStretch(lineLength + lineMinus + 0.5f);

                        PlayerState.Value = SoapCustomVariable.State.fishing;
                    }
                }
                
                
                if (IsLeftButtonPressed.Value)
                {
                    //precise cast button pressed
                    if (!isPreciseCastingInProgress)
                    {
                        // Launches only once per precise cast. Camera look is frozen during the
                        // wind-up animation and restored in OnStart.
                        isPreciseCastingInProgress = true;
                        _characterLook.isLookingEnabled = false;
                        _playerAnimator.PlayPreciseCastAnimation();
                        
                        // Jumps to the target cylinder (height 1, one jump, 1 s). The callbacks
                        // below begin after the 0.95 s delay that lets the throw animation play.
                        lure.transform.DOJump(_TrajectoryThrow.cylinderPosition, 1f, 1, 1)
                            .OnStart(() =>
                            {
                                lure.SetJoint(_Equipment.EquipedFishingSet.AttachedRod.RodTipBone);
                                lure.RBody.freezeRotation = true;
                                // Clearing lureInHand here stops the per-frame pinning block so
                                // the tween can move the lure.
                                lureInHand = false;
                                
                                _characterLook.isLookingEnabled = true;
                                _TrajectoryThrow.targetCylinderEnabled = false;
                                
                                SFXGameManagement.PlaySound("hand throw", transform);
                                
                            })
                            .SetDelay(tweenTime)
                            .OnUpdate(() =>
                            {
                                // During flight the line length tracks the rod-tip-to-lure
                                // distance each step, with stretch 0.
                                distance = Vector3.Distance(lure.transform.position, lastPosition);
                                lastPosition = lure.transform.position;
                                
                                var lineLength = (_Equipment.EquipedFishingSet.AttachedRod.RodTipBone.position -
                                                  lure.transform.position).magnitude + lineMinus;
                                
                                _Equipment.EquipedFishingSet.SetLineLength(lineLength);
                                _Equipment.EquipedFishingSet.AttachedLine.SetObiRopeStretch(0);
                            })
                            .OnComplete(() =>
                            {
                                // A normal landing repeats the collision path's setup without the
                                // 0.5 slack and with stretch set to the full length.
                                var lineLength = (_Equipment.EquipedFishingSet.AttachedRod.RodTipBone.position -
                                                  lure.transform.position).magnitude + lineMinus;

                                _Equipment.EquipedFishingSet.SetLineLength(lineLength);
                                _Equipment.EquipedFishingSet.AttachedLine.SetObiRopeStretch(lineLength);
                                
                                lure.RBody.detectCollisions = true;
                                lure.RBody.freezeRotation = false;
                                lure.RBody.linearVelocity = Vector3.zero;
                                
                                lure.SetKinematic(false);

                                if(bobber)
                                {
                                    bobber.transform.position = lure.transform.position;
                                    bobber.SetVelocity(Vector3.zero);
                                }

                                PlayerState.Value = SoapCustomVariable.State.fishing;
                            });
                    }
                }

                if (lureInHand)
                {
                    lure.transform.position = PrecisePickBone.transform.position;

                    // With a bobber the lure is made kinematic and copied onto the bone pose. The
                    // return ends Update for this frame.
                    if (bobber)
                    {
                        lure.RBody.isKinematic = true;
                        lure.RBody.detectCollisions = false;

                        lure.transform.position = PrecisePickBone.transform.position;
                        lure.transform.rotation = PrecisePickBone.transform.rotation;

                        return;
                    }

                    //set joint to pick bone
                    if (lure.Joint.connectedBody != PrecisePickBone)
                    {
                        lure.SetJoint(PrecisePickBone);
                        lure.SetLureJointDistance(0);
                        lure.RBody.linearVelocity = Vector3.zero;
                    }
                }

                break;
            
            case SoapCustomVariable.State.collectFish:
                
                //rotate waga to pick bone
                var currentWagaEuler = waga.transform.eulerAngles;
            
                // Raises the rod at 1 unit per second. waga's yaw follows the pick bone while its
                // x and z angles are kept.
                RodPosition.Value = Vector3.MoveTowards(RodPosition.Value, _RodCatchPosition, Time.deltaTime);
                waga.transform.eulerAngles = new Vector3(currentWagaEuler.x, PrecisePickBone.transform.eulerAngles.y, currentWagaEuler.z);

                break;
        }
    }

    /// <summary>
    /// Reels in only while the left button is held, and otherwise stops the reel sound. The speed
    /// is negative, so UnwindLine shortens the line. Run forces speed 1.
    /// </summary>
    private void UnwindFishingLine()
    {
        //check if left button is pressed -> wind in the line
        if (!IsLeftButtonPressed.Value)
        {
            if(SFXGameManagement.IsSoundPlaying(sfxReelingName))
                SFXGameManagement.StopSound(sfxReelingName);
            
            return;
        }
        
        // Stosunek siły do maksymalnej wartości
        var handReelingRatio = Mathf.Lerp(1, minReelRatio, LineTension.Value / handReelingStrength);

        // Zmniejszanie prędkości w zależności od siły rolki, ale nie poniżej wartości minimalnej
        var currentSpeed = IsRunButtonPressed.Value ? 1f : ReelSpeed.Value;       // Obliczanie prędkości zmiany długości linii
        float lineChangeSpeed = -Time.deltaTime * currentSpeed * _LineRollSpeedMultiplier * handReelingRatio;

        var lineLength = _Equipment.EquipedFishingSet.AttachedLine.LineLength;
        var lurePos = _Equipment.EquipedFishingSet.LureDistance;

        // diff is the line length minus the lure distance, clamped to [-0.9, 0]. A slack line
        // (diff ≥ 0) gives factor 1 after Clamp01. A lure 0.5 beyond the line gives 0.5 plus up to
        // 0.1 of random jitter.
        var diff = lineLength - lurePos;
        var clampDiff = Mathf.Clamp(diff * 1, -0.9f, 0);
        var random = UnityEngine.Random.Range(0f, 0.1f);
        
        //residuum i oporność linki
        lineChangeSpeed = lineChangeSpeed * (Mathf.Clamp01(1 + clampDiff + random));
        
        
        _Equipment.EquipedFishingSet.UnwindLine(lineChangeSpeed);
        
        
        // Pitch is clamped by Lerp: -0.004 per frame gives t 0.4 and pitch 0.72. Any step of at
        // least 0.01 plays at 1.2.
        var soundSpeedCorectorToInverseValue = -lineChangeSpeed * 100;
        
        var sfxReelingPitch = Mathf.Lerp(0.4f, 1.2f, soundSpeedCorectorToInverseValue);
        
        if(SFXGameManagement.IsSoundPlaying(sfxReelingName) is false)
            SFXGameManagement.PlaySound(sfxReelingName, transform);
        
        SFXGameManagement.ChangePitch(sfxReelingName, sfxReelingPitch);
    }

    private void RodControllClassicMethod()
    {
        FishController fish = _Equipment.EquipedFishingSet.HookedFish;
        
        float turnForce = 0;

        if (fish)
        {
            // cross.y is the sine of the horizontal angle from the player's forward to the fish,
            // positive when the fish is to the right. For forward (0,0,1) and fish at (1,0,0), it
            // is 1.
            Vector3 fishDir = (fish.transform.position - _Equipment.EquipedFishingSet.transform.position).normalized;

            Vector3 cross = Vector3.Cross(transform.forward, fishDir);

            turnForce = cross.y;

            var verticalDot = cross.y;
        }

        // Rod-raise speed falls with tension: 1.75 per second at zero tension, 0.125 at 25 or
        // more.
        var pullingForceTension = Mathf.Lerp(1.75f, minPullingStrength, LineTension.Value / pullingStrength);

        if (IsRightButtonPressed.Value)
        {
            RodPosition.Value = Vector3.MoveTowards(RodPosition.Value, new Vector3(0,1,0), Time.deltaTime * pullingForceTension);
            var pullValue = Mathf.Lerp(aimTarget.pullPower, 1, Time.deltaTime * pullingForceTension);
            // The turn force is passed only while the line has tension. Otherwise only the rod
            // height reaches aimTarget.
            aimTarget.Pull(RodPosition.Value.y, LineTension.Value > 0 ? turnForce * 1 : 0);
        }
        else
        {
            // Released, the rod drops back toward 0 at 5 units per second.
            RodPosition.Value = Vector3.MoveTowards(RodPosition.Value, new Vector3(0,0,0), Time.deltaTime * 5);
        }

        _Equipment.EquipedFishingSet.rodPullValue = RodPosition.Value.y;
    }


    private void HandsMovementHandler(bool value, bool isFishOnHook = false)
    {
    }
}
