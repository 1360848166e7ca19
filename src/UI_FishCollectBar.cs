/*
 * Drives a hold-to-collect bar. While the shared hold flag is set, each frame advances the hold
 * action. On completion it resets and disables the action, clears the flag and raises OnComplete.
 * Enabling the object arms the action again.
 */
using UnityEngine;
using Michsky.UI.Heat;
using Obvious.Soap;

public class UI_FishCollectBar : MonoBehaviour
{
    public float HoldDuration = 2f;
    public BoolVariable HoldButton;
    public ScriptableEventNoParam OnComplete;
    private ProgressBar _StyleManager;
    private HoldAction _HoldAction;

    void Awake()
    {
        _StyleManager = GetComponent<ProgressBar>();
        _StyleManager.SetValue(0f);

        _HoldAction = GetComponent<HoldAction>();

        _HoldAction.OnComplete += () =>
        {
            _HoldAction.ResetHold();
            _HoldAction.enabled = false;
            HoldButton.Value = false;
            OnComplete.Raise();
        };
    }

    private void OnEnable()
    {
        _HoldAction.enabled = true;
        _HoldAction.ResetHold();
    }

    void Update()
    {
        if(HoldButton.Value)
            _HoldAction.Hold();
    }
}
