/*
 * Drives an ECM2 Character from shared Soap variables, with PlayerState acting as a state machine.
 * Each state change first undoes settings from the previous state, then sets the movement mode and
 * capsule collider for the new one. Update enters swimming whenever the swim checker finds water,
 * switches between idle and move from the input direction, and moves the character according to
 * the current state. Movement is camera-relative in TPP and strafing otherwise. When checking is
 * requested, a downward raycast stops movement toward ground lower than a height of -0.977. Jump
 * events lift the character or, while swimming, place it on a found shore point.
 */
using UnityEngine;
using ECM2;
using Obvious.Soap;
using SoapCustomVariable;

namespace UFS3
{
    public class PlayerMovementController : MonoBehaviour
    {
        public CameraViewTypeVariable CameraView;
        public FSMVariable PlayerState;

        public Vector2Variable MovementDirection;
        public BoolVariable IsLeaveWaterPossible;

        public BoolVariable IsRunPressed;
        public BoolVariable IsRightButtonPressed;
        public BoolVariable IsBobberZoomInPressed;

        public FloatVariable MovementSpeed;

        public FloatVariable LineTension;

        public FloatVariable FlySpeed;
        public BoolVariable IsFlyModeEnabled;

        public BoolVariable IsUnderwaterCameraEnabled;

        public BoolVariable isEquiped;

        public ScriptableEventNoParam OnJump;
        public ScriptableEventNoParam OnJumpStop;


        [SerializeField] private Transform _CameraTPPTarget;
        [SerializeField] private float _RotateTPPSpeed = 10f;
        /// <summary>
        /// Found on this GameObject in Awake along with _equipment and _CapsuleCollider, so the
        /// object needs Character, PlayerFishingGearController and CapsuleCollider components.
        /// </summary>
        private Character _Character;
        private PlayerFishingGearController _equipment;
        private CapsuleCollider _CapsuleCollider;

        [SerializeField] private WaterCheckComponent _SwimChecker;
        [SerializeField] private WaterCheckComponent _MidWaterChecker;
        [SerializeField] private Transform _LeaveWaterChecker;
        private Vector3 _LeaveWaterPositon;

        /// <summary>
        /// Read only in the default case of the state handler, where its initial true disables the
        /// collider for states with no case of their own.
        /// </summary>
        private bool _IsInVehicle = true;

        /// <summary>
        /// Both masks cover the Default and Terrain layers and are rebuilt on each access.
        /// </summary>
        private LayerMask _LeaveWaterLayerMask => LayerMask.GetMask("Default", "Terrain");

        private LayerMask _groundMask => LayerMask.GetMask("Terrain", "Default");


        private void Awake()
        {
            _equipment = GetComponent<PlayerFishingGearController>();
            _Character = GetComponent<Character>();

            _CapsuleCollider = GetComponent<CapsuleCollider>();
        }

        private void OnEnable()
        {
            OnJump.OnRaised += OnJumpOnOnRaised;
            OnJumpStop.OnRaised += OnJumpStopOnOnRaised;
            PlayerState.OnValueChanged += PlayerStateOnOnValueChanged;
            IsFlyModeEnabled.OnValueChanged += FlyModeEnable;
        }

        private void OnDisable()
        {
            OnJump.OnRaised -= OnJumpOnOnRaised;
            OnJumpStop.OnRaised -= OnJumpStopOnOnRaised;
            PlayerState.OnValueChanged -= PlayerStateOnOnValueChanged;
            IsFlyModeEnabled.OnValueChanged -= FlyModeEnable;
        }

        /// <summary>
        /// Turning fly mode off always sets idle, whatever state the player was in before.
        /// </summary>
        private void FlyModeEnable(bool value)
        {
            PlayerState.Value = value ? State.flyModeDebug : State.idle;
        }

        private void PlayerStateOnOnValueChanged(State state)
        {
            // Settings from the previous state are undone first. Leaving a vehicle state restores
            // the collider and ground constraint, and leaving swimming clears the leave-water
            // flag.
            switch (PlayerState.PreviousValue)
            {
                case State.vehicle:
                case State.vehicleFishing:
                    _CapsuleCollider.enabled = true;
                    _Character.EnableGroundConstraint(true);
                    break;
                case State.swiming:
                    IsLeaveWaterPossible.Value = false;
                    break;
            }

            // Example: going from vehicle to idle enables the collider and ground constraint, then
            // switches to walking mode.
            switch (state)
            {
                case State.idle:
                case State.move:
                    _Character.SetMovementMode(Character.MovementMode.Walking);
                    _CapsuleCollider.enabled = true;
                    break;
                case State.flyModeDebug:
                    _Character.SetMovementMode(Character.MovementMode.Flying);
                    break;
                case State.vehicleFishing:
                    _CapsuleCollider.enabled = false;
                    _Character.SetMovementMode(Character.MovementMode.None);
                    break;
                case State.swiming:
                    _Character.SetMovementMode(Character.MovementMode.Swimming);
                    break;
                case State.vehicle:
                    _Character.SetMovementMode(Character.MovementMode.None);
                    _CapsuleCollider.enabled = false;
                    break;
                default:
                    if (_IsInVehicle)
                    {
                        _CapsuleCollider.enabled = false;
                    }

                    break;
            }
        }

        /// <summary>
        /// Ignored while the underwater camera is on.
        /// </summary>
        private void OnJumpOnOnRaised()
        {
            if (IsUnderwaterCameraEnabled.Value)
            {
                return;
            }


            switch (PlayerState.Value)
            {
                case State.idle:
                case State.move:
                case State.flyModeDebug:
                    // Jumping needs no equipped item. In fly mode this uses the same Jump call as
                    // walking.
                    if (!isEquiped.Value) _Character.Jump();
                    return;

                case State.swiming:
                    // _LeaveWaterPositon was stored by CheckLeaveWater. Setting idle runs the
                    // state handler, which clears IsLeaveWaterPossible because the previous state
                    // was swimming.
                    if (IsLeaveWaterPossible.Value)
                    {
                        transform.position = _LeaveWaterPositon;
                        PlayerState.Value = State.idle;
                    }

                    return;
            }
        }

        /// <summary>
        /// Called for every jump release in any state, with no state or camera check.
        /// </summary>
        private void OnJumpStopOnOnRaised()
        {
           _Character.StopJumping();
        }

        private void Update()
        {
            // Runs in every non-swimming state, vehicle and fly mode included, and the switch
            // below then acts on the new state in the same frame.
            if (PlayerState.Value != State.swiming)
            {
                if (_SwimChecker.IsInWater())
                {
                    PlayerState.Value = State.swiming;
                }
            }

            switch (PlayerState.Value)
            {
                case State.idle:
                    // Switching to move leaves the character still this frame; movement begins on
                    // the next Update.
                    if (MovementDirection.Value != Vector2.zero)
                    {
                        PlayerState.Value = State.move;
                    }
                    else
                    {
                        _Character.SetMovementDirection(Vector3.zero);
                    }

                    break;

                case State.move:
                    // MovementHandler still runs after switching to idle, and with a zero
                    // direction it sets a zero move direction.
                    if (MovementDirection.Value == Vector2.zero)
                    {
                        PlayerState.Value = State.idle;
                    }

                    // The water-bound raycast is used only while an item is equipped.
                    MovementHandler(isEquiped.Value);
                    break;

                case State.swiming:
                    UpdatePlayerBuoyancy();
                    MovementHandler(false);

                    // Runs after the movement update and may end swimming or mark a shore point
                    // for jumping out.
                    CheckLeaveWater();

                    break;

                case State.fishing:
                case State.fight:
                    if (IsBobberZoomInPressed.Value)
                    {
                        if (_equipment.EquipedFishingSet.attachedBobber != null)
                        {
                            // The bobber position is flattened to the player's height so the
                            // character turns only around its up axis.
                            Vector3 dirToBobber =
                                _equipment.EquipedFishingSet.attachedBobber.transform.position;
                            dirToBobber.y = transform.position.y;

                            _Character.RotateTowards(dirToBobber - transform.position, (Time.deltaTime * 1f),
                                true);
                        }
                    }


                    // Walking, with the water-bound check, is allowed only when neither the right
                    // button nor bobber zoom is held; otherwise the character stands still.
                    if (!IsRightButtonPressed.Value && !IsBobberZoomInPressed.Value)
                    {
                        MovementHandler();
                    }
                    else
                    {
                        _Character.SetMovementDirection(Vector3.zero);
                    }

                    break;

                case State.vehicle:
                    // Nothing is set here because entering the vehicle state already switched the
                    // movement mode to None.
                    break;

                case State.vehicleFishing:
                default:
                    _Character.SetMovementDirection(Vector3.zero);
                    break;

                case State.flyModeDebug:
                    MovementHandler(false);

                    // These replace the horizontal direction set just above for that frame. If
                    // both keys are held, C wins because it is applied last.
                    if (Input.GetKey(KeyCode.Space))
                    {
                        _Character.SetMovementDirection(Vector3.up * 10f * FlySpeed.Value * Time.deltaTime);
                    }

                    if (Input.GetKey(KeyCode.C))
                    {
                        _Character.SetMovementDirection(Vector3.down * 10f * FlySpeed.Value * Time.deltaTime);
                    }

                    break;
            }
        }

        private void CheckLeaveWater()
        {
            // With both checkers out of water, swimming ends straight away.
            if (!_MidWaterChecker.IsInWater() && !_SwimChecker.IsInWater())
            {
                PlayerState.Value = State.idle;
                return;
            }

            bool hitted = false;
            // Probes 1 unit down from _LeaveWaterChecker. A hit stores the ground point for the
            // jump handler, and a miss clears the flag.
            if (Physics.Raycast(_LeaveWaterChecker.position, Vector3.down, out RaycastHit hit, 1f,
                _LeaveWaterLayerMask))
            {
                {
                    hitted = true;
                    _LeaveWaterPositon = hit.point;
                }
            }

            IsLeaveWaterPossible.Value = hitted;
        }

        private void UpdatePlayerBuoyancy()
        {
            Vector3 newVelocity = _Character.velocity;

            if (_SwimChecker.IsInWater())
            {
                // Adds 9 per second upward, clamped to ±1; at a 0.0167 s frame that is about 0.15
                // per frame, so going from -1 to 1 takes about 14 frames.
                newVelocity.y = newVelocity.y + 9f * Time.deltaTime;
                newVelocity.y = Mathf.Clamp(newVelocity.y, -1f, 1f);

                // Horizontal speed eases toward zero by 1 unit per second each second.
                newVelocity.x = Mathf.MoveTowards(newVelocity.x, 0f, Time.deltaTime);
                newVelocity.z = Mathf.MoveTowards(newVelocity.z, 0f, Time.deltaTime);

                _Character.SetVelocity(newVelocity);
            }
            else
            {
                // Once the swim checker leaves the water, vertical velocity is scaled by 0.45
                // times the frame time, e.g. 2 becomes about 0.015 at 0.0167 s.
                newVelocity.y = newVelocity.y * 0.45f * Time.deltaTime;
                _Character.SetVelocity(newVelocity);
            }
        }

        private void MovementHandler(bool checkWaterBound = true)
        {
            // With the underwater camera on, the previous move direction is left unchanged.
            if (IsUnderwaterCameraEnabled.Value)
            {
                return;
            }

            if (CameraView.Value == CameraViewType.TPP)
            {
                // Walking is half of MovementSpeed and running is the full value, e.g. 4 gives 2
                // or 4; fly mode then multiplies by FlySpeed.
                float speed = IsRunPressed.Value
                    ? MovementSpeed.Value
                    : MovementSpeed.Value * 0.5f;
                speed = IsFlyModeEnabled ? speed * FlySpeed : speed;

                Vector3 localMoveDir = Vector3.zero;
                localMoveDir += Vector3.right * MovementDirection.Value.x;
                localMoveDir += Vector3.forward * MovementDirection.Value.y;

                // Input axes are turned into a world direction relative to the camera target
                // around the character's up vector; length is at most 1 because PlayerInput clamps
                // it.
                localMoveDir = localMoveDir.relativeTo(_CameraTPPTarget, _Character.GetUpVector());

                _Character.RotateTowards(localMoveDir, Time.deltaTime * _RotateTPPSpeed, true);

                // The character rotates toward the input direction but moves only along its
                // forward vector, scaled by the clamped dot product. Input at 90° or more from
                // facing gives no motion until it turns, and aligned input gives full speed.
                float dot = Vector3.Dot(_Character.GetForwardVector(), localMoveDir);
                Vector3 moveDir = _Character.GetForwardVector() * Mathf.Clamp01(dot) * speed;

                if (checkWaterBound)
                {
                    SetMovementDirectionWithRaycastCheck(moveDir);
                }
                else
                {
                    _Character.SetMovementDirection(moveDir);
                }
            }

            else
            {
                float speed = IsRunPressed.Value ? MovementSpeed.Value : MovementSpeed.Value * 0.5f;
                speed = IsFlyModeEnabled ? speed * FlySpeed : speed;

                // Outside TPP the character strafes relative to its own facing and is not rotated.
                Vector3 moveDir = _Character.GetRightVector() * MovementDirection.Value.x * speed;
                moveDir += _Character.GetForwardVector() * MovementDirection.Value.y * speed;

                if (checkWaterBound)
                {
                    SetMovementDirectionWithRaycastCheck(moveDir);
                }
                else
                {
                    _Character.SetMovementDirection(moveDir);
                }
            }

            // The airborne check below runs only when water-bound checking is on.
            if (!checkWaterBound) return;

            if (_Character.IsJumping() || _Character.IsFalling())
            {
                // The probe point is the current velocity times frame time ahead of the character,
                // plus 1 unit up.
                Vector3 nextFramePosition = _Character.velocity * Time.deltaTime;

                var ray = new Ray(transform.position + Vector3.up + nextFramePosition, Vector3.down);
                bool hitted = Physics.Raycast(ray, out RaycastHit hit, Mathf.Infinity, _groundMask);
                Debug.Log("is jumping" + nextFramePosition);

                // If ground under that point is lower than -0.977, all velocity is zeroed so the
                // jump or fall stops in place.
                if (hitted && hit.point.y < -0.977f)
                {
                    nextFramePosition.x = nextFramePosition.z = 0f;
                    _Character.SetVelocity(Vector3.zero);
                }
            }
        }

        private void SetMovementDirectionWithRaycastCheck(Vector3 moveDir)
        {
            // moveDir already includes speed, so the probe starts that far ahead, e.g. speed 2
            // checks 2 units ahead, from 1 unit above.
            var ray = new Ray(transform.position + Vector3.up + moveDir, Vector3.down);
            bool hitted = Physics.Raycast(ray, out RaycastHit hit, Mathf.Infinity, _groundMask);

            // If the ray hits nothing, the move goes ahead; only a hit lower than -0.977 stops it.
            _Character.SetMovementDirection((hitted && hit.point.y < -0.977f) ? Vector3.zero : moveDir);
        }
    }
}
