using System;
using Obvious.Soap;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A hold-to-confirm action: each frame Hold() is called the value rises by the frame time over
/// holdDuration; frames without Hold() let it fall back at the same rate. OnComplete fires once when
/// the value reaches 1; ResetHold starts again from 0. A disabled action does not fill. With a hold
/// button, the action is back at zero only once the button has been let go.
/// </summary>
public class HoldAction : MonoBehaviour
{
    public float holdDuration = 1f;

    /// <summary>The button that holds this action, if any.</summary>
    public BoolVariable holdButton;

    public event Action OnComplete;

    /// <summary>Hands each new value on, as the fill of the progress bar on the same object.</summary>
    public UnityEvent<float> OnValueChanged = new UnityEvent<float>();

    private float _value;

    public float CurrentValue
    {
        get => _value;
        private set
        {
            _value = value;
            OnValueChanged.Invoke(value);
        }
    }

    private bool _isHeld;
    private bool _wasButtonDown;

    /// <summary>The value has fallen to 0 and the hold button, if any, was up last frame: a button held on does not count as a new hold.</summary>
    public bool IsZero()
    {
        return CurrentValue <= 0f && !_wasButtonDown;
    }

    public void ResetHold()
    {
        CurrentValue = 0f;
    }

    public void Hold()
    {
        if (!enabled || CurrentValue >= 1f)
        {
            return;
        }

        _isHeld = true;
        CurrentValue = Mathf.Min(1f, CurrentValue + Time.deltaTime / holdDuration);

        if (CurrentValue >= 1f)
        {
            OnComplete?.Invoke();
        }
    }

    private void LateUpdate()
    {
        if (!_isHeld && CurrentValue < 1f)
        {
            CurrentValue = Mathf.Max(0f, CurrentValue - Time.deltaTime / holdDuration);
        }

        _isHeld = false;
        _wasButtonDown = holdButton != null && holdButton.Value;
    }
}
