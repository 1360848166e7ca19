/*
 * Mirrors a shared bool onto a UI switch, listening only while enabled and optionally syncing once
 * on enable.
 */
using UnityEngine;
using Michsky.UI.Heat;
using Obvious.Soap;

public class BindBoolVariableToSwitch : MonoBehaviour
{
    [SerializeField] BoolVariable _BoolToCheck;
    [SerializeField] bool _CheckOnEnable;
    [SerializeField] SwitchManager _Switch;

    private void OnEnable()
    {
        if (_CheckOnEnable)
        {
            UpdateSwitch();
        }
        _BoolToCheck.OnValueChanged += CheckValue;
    }

    void OnDisable()
    {
        _BoolToCheck.OnValueChanged -= CheckValue;
    }


    void CheckValue(bool value)
    {
        UpdateSwitch();
    }

    void UpdateSwitch()
    {
        // Acts only on a mismatch, so a switch already showing the value is left alone; an
        // unassigned switch is skipped.
        if (_Switch && _Switch.isOn != _BoolToCheck.Value)
        {
            if (_BoolToCheck.Value)
            {
                _Switch.SetOn();
            }
            else
            {
                _Switch.SetOff();
            }
        }
    }
}
