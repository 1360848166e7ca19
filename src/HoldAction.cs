using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A hold-to-confirm action: each frame Hold() is called the value rises by the frame time over
/// holdDuration; frames without Hold() let it fall back at the same rate. OnComplete fires once when
/// the value reaches 1; ResetHold starts again from 0. A disabled action does not fill.
/// </summary>
public class HoldAction : MonoBehaviour
{
    public float holdDuration = 1f;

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

    public bool IsZero()
    {
        return CurrentValue <= 0f;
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
    }
}
