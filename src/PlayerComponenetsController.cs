/*
 * Caches the CharacterLook component from the same GameObject and, while enabled, listens to the
 * shared player state variable, passing each new state into a switch over the fishing states.
 */
using System;
using ECM2.Examples.FirstPerson;
using SoapCustomVariable;
using UnityEngine;

public class PlayerComponenetsController : MonoBehaviour
{
    public FSMVariable PlayerState;

    private CharacterLook _FPPLook;

    private void Awake()
    {
        _FPPLook = GetComponent<CharacterLook>();
    }

    private void OnEnable()
    {
        // Subscribed in OnEnable and removed in OnDisable, so a disabled object receives no state
        // changes.
        PlayerState.OnValueChanged += PlayerStateOnOnValueChanged;
    }

    private void OnDisable()
    {
        PlayerState.OnValueChanged -= PlayerStateOnOnValueChanged;
    }

    private void PlayerStateOnOnValueChanged(State state)
    {
        switch (state)
        {
            case State.idle:
                break;
            case State.move:
                break;
            case State.prepare:
                break;
            case State.casting:
                break;
            case State.fishing:
                break;        
            case State.baitFlies:
                break;
            case State.fight:
                break;
            case State.collectFish:
                break;
            case State.throwFish:
                break;
            default:
                break;
        }
    }
}
