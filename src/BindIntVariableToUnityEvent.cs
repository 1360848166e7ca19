/*
 * Forwards a shared int to an inspector event, listening only while enabled.
 */
using Obvious.Soap;
using UnityEngine;
using UnityEngine.Events;

public class BindIntVariableToUnityEvent : MonoBehaviour
{
    [SerializeField] IntVariable _IntToCheck;

    [SerializeField] bool _CheckOnAwake;

    [SerializeField] UnityEvent<int> OnValueChanged;


    private void OnEnable()
    {
        // Read in OnEnable, so the current value is sent again on every enable, not just the
        // first.
        if (_CheckOnAwake)
        {
            OnValueChanged?.Invoke(_IntToCheck.Value);
        }
        _IntToCheck.OnValueChanged += CheckValue;
    }

    private void OnDisable()
    {
        _IntToCheck.OnValueChanged -= CheckValue;
    }


    void CheckValue(int value)
    {
        OnValueChanged?.Invoke(value);
    }
}
