/*
 * Returns the player to a registered point after they stay outside an allowed area too long. The
 * register event stores the current position and facing; the enter event starts a timer coroutine
 * and the exit event stops it. When the timer ends, the player, or the boat through the vehicle
 * controller, is moved back and the exit event is raised.
 */
using System.Collections;
using Obvious.Soap;
using UnityEngine;

public class PlayerLeaveAreaTeleporter : MonoBehaviour
{
    public float LeavingTimeCounter = 5f;
    public BoolVariable IsInVehicle;
    public ScriptableEventNoParam OnLeavingAreaEnter, OnLeavingAreaExit, OnLeavingPositionRegister;
    public SoapCustomVariable.FSMVariable PlayerState;

    private Vector3 _EnterPosition, _EnterFWDDir;

    void Awake()
    {
    }

    void OnEnable()
    {
        OnLeavingAreaEnter.OnRaised += OnLeavingAreaEnterOnOnRaised;
        OnLeavingAreaExit.OnRaised += OnLeavingAreaExitOnOnRaised;
        OnLeavingPositionRegister.OnRaised += OnLeavingPositionRegisterOnOnRaised;
    }

    private void OnLeavingPositionRegisterOnOnRaised()
    {
        _EnterPosition = transform.position;
        _EnterFWDDir = transform.forward;
    }

    void OnDisable()
    {
        OnLeavingAreaEnter.OnRaised -= OnLeavingAreaEnterOnOnRaised;
        OnLeavingAreaExit.OnRaised -= OnLeavingAreaExitOnOnRaised;
        OnLeavingPositionRegister.OnRaised -= OnLeavingPositionRegisterOnOnRaised;
    }

    void OnLeavingAreaEnterOnOnRaised()
    {
        StartCoroutine(WaitToTeleport());
    }

    void OnLeavingAreaExitOnOnRaised()
    {
        // Stops every coroutine on this component, so repeated enter events that started several
        // timers are all cancelled.
        StopAllCoroutines();
    }

    IEnumerator WaitToTeleport()
    {
        yield return new WaitForSeconds(LeavingTimeCounter);
        Teleport();
    }

    void Teleport()
    {
        if (IsInVehicle.Value)
        {
            // Needs a PlayerVehicleController on the same object; the boat is moved to the stored
            // point instead of the player.
            GetComponent<PlayerVehicleController>().Teleport(_EnterPosition, _EnterFWDDir);
        }
        else
        {
            transform.position = _EnterPosition;
            // The player is turned to face opposite the direction stored at registration.
            transform.rotation = Quaternion.LookRotation(-_EnterFWDDir);
        }

        // Raising exit also runs this component's own exit handler, cancelling any other pending
        // timer.
        OnLeavingAreaExit.Raise();
    }
}
