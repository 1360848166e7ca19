/*
 * Raises one of two inspector events by a shared bool's value: optionally once in Awake for the
 * current value, then on each change.
 */
using Obvious.Soap;
using UnityEngine;
using UnityEngine.Events;

public class BindBoolVariableToUnityEvent : MonoBehaviour
{
    [SerializeField] BoolVariable boolToCheck;

    [SerializeField] bool _CheckOnAwake;

    [SerializeField] UnityEvent onCheckTrue;
    [SerializeField] UnityEvent onCheckFalse;

    private void Awake()
    {
        if(_CheckOnAwake)
        {
            if(boolToCheck.Value)
            {
                onCheckTrue?.Invoke();
            }
            else
            {
                onCheckFalse?.Invoke();
            }
        }
        // Subscribing in Awake and leaving in OnDestroy keeps the events firing while the
        // component is disabled.
        boolToCheck.OnValueChanged += BoolToCheck_OnValueChanged;
    }

    private void OnDestroy()
    {
        boolToCheck.OnValueChanged -= BoolToCheck_OnValueChanged;
    }

    void BoolToCheck_OnValueChanged(bool value)
    {
        if(value)
        {
            onCheckTrue.Invoke();
        }
        else
        {
            onCheckFalse.Invoke();
        }
    }
}
