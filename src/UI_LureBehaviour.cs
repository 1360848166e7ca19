/*
 * Drives the lure indicator from two shared variables: the lure state id sets the Animator's
 * "state" integer and the visibility, and the player state hides everything outside fishing or
 * fight.
 */
using Obvious.Soap;
using UnityEngine;

public class UI_LureBehaviour : MonoBehaviour
{
    public SoapCustomVariable.FSMVariable playerState;
    public IntVariable lureStateId;

    private static readonly int StateHash = Animator.StringToHash("state");
    private Animator _animator;
    private CanvasGroup _canvasGroup;

    private void Awake()
    {
        _canvasGroup = GetComponent<CanvasGroup>();
        _animator = GetComponent<Animator>();
    }

    private void OnEnable()
    {
        // Applying both current values before subscribing syncs the display. The player-state call
        // runs second, so it can hide the lure and reset the id.
        LureStateIdOnOnValueChanged(lureStateId.Value);
        PlayerStateOnOnValueChanged(playerState.Value);
        
        lureStateId.OnValueChanged += LureStateIdOnOnValueChanged;
        playerState.OnValueChanged += PlayerStateOnOnValueChanged;
    }

    

    private void OnDisable()
    {
        lureStateId.OnValueChanged -= LureStateIdOnOnValueChanged;
        playerState.OnValueChanged -= PlayerStateOnOnValueChanged;
    }

    private void PlayerStateOnOnValueChanged(SoapCustomVariable.State state)
    {
        if (state == SoapCustomVariable.State.fishing || state == SoapCustomVariable.State.fight)
        {
            _canvasGroup.alpha = lureStateId.Value > -1 ? 1 : 0;
        }
        else
        {
            _canvasGroup.alpha = 0;
            // Outside fishing or fight the id is reset to -1, which marks that no lure is shown.
            lureStateId.Value = -1;
        }
    }

    private void LureStateIdOnOnValueChanged(int value)
    {
        // An id of -1 or below makes the lure invisible, and 0 or above makes it visible.
        _canvasGroup.alpha = lureStateId.Value > -1 ? 1 : 0;
        _animator.SetInteger(StateHash, value);
    }
}
