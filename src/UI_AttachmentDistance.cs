/*
 * Fades a screen-space marker in while the player state is fishing or fight and hides it in any
 * other state. While shown, the marker is kept above a shared world position every frame. The
 * state subscription follows OnEnable and OnDisable, and Start caches the CanvasGroup and hides
 * the marker.
 */
using DG.Tweening;
using Obvious.Soap;
using SoapCustomVariable;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class UI_AttachmentDistance : MonoBehaviour
{
    [SerializeField]
    private FloatVariable attachmentDistance;

    [SerializeField]
    private Vector3Variable attachmentPosition;

    [SerializeField]
    private FSMVariable playerState;

    private Camera mainCam;
    private CanvasGroup canvasGroup;

    private bool isEnabled = false;

    private void Start()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        SetEnabled(false);
    }

    private void OnEnable()
    {
        playerState.OnValueChanged += PlayerState_OnValueChanged;
    }

    private void OnDisable()
    {
        playerState.OnValueChanged -= PlayerState_OnValueChanged;
    }

    private void PlayerState_OnValueChanged(State state)
    {
        if (state == State.fishing || state == State.fight)
        {
            SetEnabled(true);
        }
        else
        {
            SetEnabled(false);
        }
    }

    private void SetEnabled(bool value)
    {
        if (value)
        {
            canvasGroup.DOFade(1f, 0.5f).SetEase(Ease.Linear);
        }
        else
        {
            // Kills any running fade-in first so it cannot raise the alpha again after the hide.
            canvasGroup.DOKill();
            canvasGroup.alpha = 0f;
        }

        isEnabled = value;
    }

    private void Update()
    {
        if (!isEnabled) return;

        if (mainCam == null)
        {
            // The camera is looked up on first use and again only if the cached one is gone.
            mainCam = Camera.main;
        }

        Vector3 pos = mainCam.WorldToScreenPoint(attachmentPosition);
        // Converts the world position to screen space and lifts it 35 pixels so the marker sits
        // above the point.
        transform.position = pos + Vector3.up * 35;
    }
}
