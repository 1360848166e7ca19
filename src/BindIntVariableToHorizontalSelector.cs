/*
 * Drives a HorizontalSelector from a shared int. On enable (if flagged) and on each change, it
 * rebuilds the selector at the variable's value when the two differ, then runs the selector's own
 * callbacks.
 */
using UnityEngine;
using Michsky.UI.Heat;
using Obvious.Soap;

public class BindIntVariableToHorizontalSelector : MonoBehaviour
{
    [SerializeField] IntVariable _IntToCheck;
    [SerializeField] bool _CheckOnEnable;
    [SerializeField] HorizontalSelector _HorizontalSelector;

    private void OnEnable()
    {
        if (_CheckOnEnable)
        {
            UpdateSelector();
        }
        _IntToCheck.OnValueChanged += CheckValue;
    }

    void OnDisable()
    {
        _IntToCheck.OnValueChanged -= CheckValue;
    }


    void CheckValue(int value)
    {
        UpdateSelector();
    }

    void UpdateSelector()
    {
        if (_HorizontalSelector && _HorizontalSelector.index != _IntToCheck.Value)
        {

            if (_HorizontalSelector.saveSelected == true)
            {
                // With saving on, the selector's stored PlayerPrefs entry is deleted before the
                // rebuild from defaultIndex.
                PlayerPrefs.DeleteKey("HorizontalSelector_" + _HorizontalSelector.saveKey);
            }
            _HorizontalSelector.defaultIndex = _IntToCheck.Value;

            _HorizontalSelector.InitializeSelector();
            _HorizontalSelector.UpdateContentLayout();
            // Invokes the item's and the selector's change callbacks so their listeners also see
            // this change.
            _HorizontalSelector.items[_HorizontalSelector.index].onItemSelect.Invoke();
            _HorizontalSelector.onValueChanged.Invoke(_HorizontalSelector.index);

        }
    }
}
