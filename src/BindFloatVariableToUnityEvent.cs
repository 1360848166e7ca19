/*
 * Forwards a shared float to an inspector event, listening only while enabled.
 */
using Obvious.Soap;
using UnityEngine;
using UnityEngine.Events;

public class BindFloatVariableToUnityEvent : MonoBehaviour
{
    [SerializeField] FloatVariable _FloatToCheck;

    [SerializeField] bool _CheckOnAwake;

    [SerializeField] UnityEvent<float> OnValueChanged;

    private void OnEnable()
    {
        // The flag is read in OnEnable, so the current value is sent again on every enable, not
        // once.
        if (_CheckOnAwake)
        {
            OnValueChanged?.Invoke(_FloatToCheck.Value);
        }
        _FloatToCheck.OnValueChanged += CheckValue;
    }

    void OnDisable()
    {
        _FloatToCheck.OnValueChanged -= CheckValue;
    }


    void CheckValue(float value)
    {
        OnValueChanged?.Invoke(value);
    }
}
