/*
 * Handles the player getting into, moving around and leaving a boat. FixedUpdate raycasts for a
 * boat while on foot or swimming and keeps the found BoatController; Update checks for boat spawn
 * points, and while a boat is known, holding E drives the enter/exit hold action and, in a vehicle
 * state, holding Q drives the seat-change action. Completed holds change PlayerState and parent
 * and reposition the player; the state change handler then sets hand IK on the steering wheel and
 * boat input. Leaving places the player at the spawn object and unparents it.
 */
using Obvious.Soap;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using UnityEngine.Rendering.HighDefinition;

public class PlayerVehicleController : MonoBehaviour
{
    public BoolVariable IsBoatInRange;
    public BoolVariable IsBoatSpawnInRange;
    public BoolVariable IsEquiped;
    public BoolVariable IsFishingInVehicle;
    public BoolVariable IsPlayerInVehicle;
    public SoapCustomVariable.FSMVariable PlayerState;
    public GameObjectVariable PlayerSpawn;

    public Transform RayCheckTarget;
    public float RayDistance = 2f;

    public ScriptableEventBool OnVehicleEnter;

    [SerializeField] private PlayerIK _IK;

    private BoatController _boatController;
    private CapsuleCollider _capsuleCollider;

    [SerializeField] private HoldAction _ExitBoatAction;
    [SerializeField] private HoldAction _ChangeSetAction;
    [SerializeField] private LayerMask interactionMask;
    [SerializeField] private LayerMask boatInteractionMask;
    private RaycastHit hit;

    private void Awake()
    {
        _ExitBoatAction.OnComplete += ExitBoatActionOnOnComplete;
        _ChangeSetAction.OnComplete += ChangeSetActionOnOnComplete;
    }

    private void ChangeSetActionOnOnComplete()
    {
        // Toggles between the seat and the fishing spot; in any other state only the hold is
        // reset.
        if (PlayerState.Value == SoapCustomVariable.State.vehicleFishing)
        {
            transform.parent = _boatController.transform;
            transform.position = _boatController.SeatTarget.position;
            transform.rotation = _boatController.SeatTarget.rotation;

            PlayerState.Value = SoapCustomVariable.State.vehicle;
            IsFishingInVehicle.Value = false;
        }
        else if (PlayerState.Value == SoapCustomVariable.State.vehicle)
        {
            transform.parent = _boatController.transform;
            transform.position = _boatController.FishingTarget.position;
            transform.rotation = _boatController.FishingTarget.rotation;

            PlayerState.Value = SoapCustomVariable.State.vehicleFishing;
            IsFishingInVehicle.Value = true;
        }

        _ChangeSetAction.ResetHold();
    }

    private void ExitBoatActionOnOnComplete()
    {
        // Reset first so the hold starts over whichever branch runs below.
        _ExitBoatAction.ResetHold();
        if (_boatController != null)
        {
            // The same E hold enters when a boat is known and the player is on foot or swimming,
            // and exits from a vehicle state; the return stops the new vehicle state from exiting
            // straight away.
            if (PlayerState.Value == SoapCustomVariable.State.idle ||
                PlayerState.Value == SoapCustomVariable.State.move ||
                PlayerState.Value == SoapCustomVariable.State.swiming)
            {
                EnterToVehicle();
                return;
            }
        }

        if (PlayerState.Value == SoapCustomVariable.State.vehicle ||
            PlayerState.Value == SoapCustomVariable.State.vehicleFishing)
        {
            ExitFromVehicle();
        }
    }

    private void OnEnable()
    {
        PlayerState.OnValueChanged += PlayerStateOnOnValueChanged;
    }

    private void OnDisable()
    {
        PlayerState.OnValueChanged -= PlayerStateOnOnValueChanged;
    }

    private void PlayerStateOnOnValueChanged(SoapCustomVariable.State newState)
    {
        // PreviousValue is the state being left; leaving either vehicle state clears both hand IK
        // targets and aim IK before the new state sets its own.
        var currentState = PlayerState.PreviousValue;
        if (currentState == SoapCustomVariable.State.vehicle ||
            currentState == SoapCustomVariable.State.vehicleFishing)
        {
            _IK.SetBipedLeftHandIK(false);
            _IK.SetBipedRightHandIK(false);
            _IK.SetAimIK(false);
        }

        if (newState == SoapCustomVariable.State.vehicle)
        {
            // No null check here, so entering the vehicle state needs a boat controller assigned.
            _IK.SetBipedLeftHandIK(true, _boatController.SteeringWheelLeftHand.transform);
            _IK.SetBipedRightHandIK(true, _boatController.SteeringWheelRightHand.transform);
            _IK.SetAimIK(false);
            _boatController?.AutoSetInput(true);
        }
        else if (newState == SoapCustomVariable.State.vehicleFishing)
        {
            // Switching to fishing hands input off and zeroes steering, throttle and bow thrusters
            // so the boat is no longer driven.
            _boatController?.AutoSetInput(false);
            _boatController?.InputSterring(0);
            _boatController?.InputThrottle(0);
            _boatController?.BowThrusters(0);
        }
    }

    private void Update()
    {
        // Spawn point checks run only while no boat is detected; otherwise the spawn flag is
        // cleared.
        if (!_boatController)
        {
            CheckForInteractionObject();
        }
        else
        {
            IsBoatSpawnInRange.Value = false;
        }

        // GetKey is true on every frame the key is held, so Hold is called each frame to advance
        // the hold.
        if (_boatController && Input.GetKey(KeyCode.E))
        {
            _ExitBoatAction.Hold();
        }

        switch (PlayerState.Value)
        {
            case SoapCustomVariable.State.vehicle:
            case SoapCustomVariable.State.vehicleFishing:
            {
                if (_boatController && Input.GetKey(KeyCode.Q))
                {
                    _ChangeSetAction.Hold();
                }
            }
                break;
        }
    }

    private void EnterToVehicle()
    {
        PlayerState.Value = SoapCustomVariable.State.vehicle;
        IsPlayerInVehicle.Value = true;
        transform.parent = _boatController.transform;
        transform.position = _boatController.SeatTarget.position;
        transform.rotation = _boatController.SeatTarget.rotation;
        OnVehicleEnter.Raise(true);
    }

    private void ExitFromVehicle()
    {
        PlayerState.Value = SoapCustomVariable.State.idle;
        IsPlayerInVehicle.Value = false;
        IsFishingInVehicle.Value = false;
        transform.position = PlayerSpawn.Value.transform.position;
        transform.rotation = PlayerSpawn.Value.transform.rotation;
        transform.parent = null;
        OnVehicleEnter.Raise(false);
    }

    public void Teleport(Vector3 position, Vector3 forwardDir)
    {
        _boatController.Teleport(position, forwardDir);
    }


    private void FixedUpdate()
    {
        // While seated, detection is skipped so the boat reference stays fixed; in vehicleFishing
        // detection runs but matches no case, keeping the reference and reporting IsBoatInRange
        // false.
        if (PlayerState.Value == SoapCustomVariable.State.vehicle)
        {
            IsBoatInRange.Value = false;
        }
        else
        {
            DetectAndAssignShipController();
        }
    }

    private void CheckForInteractionObject()
    {
        switch (PlayerState.Value)
        {
            case SoapCustomVariable.State.idle:
            case SoapCustomVariable.State.move:
            {
                // The ray starts at RayCheckTarget and runs RayDistance along its forward axis,
                // hitting only the interaction layers.
                var boatSpawnRange = Physics.Raycast(RayCheckTarget.position, RayCheckTarget.forward, out hit, RayDistance,
                    (int)interactionMask);

                IsBoatSpawnInRange.Value = boatSpawnRange;

                if (boatSpawnRange && Input.GetKeyDown(KeyCode.E))
                {
                    // Fires only on the frame E goes down; the hit object needs an
                    // InteractionObject component.
                    hit.transform.GetComponent<InteractionObject>().Interact();
                }
            }
                break;
            default:
                IsBoatSpawnInRange.Value = false;
                break;
        }
    }

    private void DetectAndAssignShipController()
    {
        var boatFoud = false;
        switch (PlayerState.Value)
        {
            case SoapCustomVariable.State.idle:
            case SoapCustomVariable.State.move:
            case SoapCustomVariable.State.swiming:
            {
                var boatRange = Physics.Raycast(RayCheckTarget.position, RayCheckTarget.forward, out hit, RayDistance,
                    (int)boatInteractionMask);

                if (boatRange)
                {
                    // Searching up the hierarchy lets a collider on a child of the boat find the
                    // controller; a hit with no controller keeps the previous one.
                    var controller = hit.transform.GetComponentInParent<BoatController>();
                    if (controller != null)
                    {
                        _boatController = controller;
                    }

                    boatFoud = _boatController;
                }
                else
                {
                    // Looking away from any boat while on foot drops the reference, which also
                    // turns off the E and Q actions in Update.
                    _boatController = null;
                }
            }
                break;
        }

        IsBoatInRange.Value = boatFoud;
    }
}
