/*
 * Draws debug labels over each fish while a shared flag is on, caching the flag on enable and on
 * each change. OnGUI projects the fish to screen space. A fighting fish shows stamina, target,
 * speed, state and name lines, other fish show only their name, and while any fish fights the rest
 * draw nothing.
 */
using Obvious.Soap;
using UnityEngine;

public class FishDebug : MonoBehaviour
{
    public BoolVariable ISeeFishDebug;
    private bool _isDebugEnabled;
    private FishController _fishController;
    private FishAI _fishAI;


    private void OnEnable()
    {
        _fishController = GetComponent<FishController>();
        _fishAI = GetComponent<FishAI>();
        // Seeds the cached flag before subscribing.
        SeeFishDebugOnOnValueChanged(ISeeFishDebug);
        ISeeFishDebug.OnValueChanged += SeeFishDebugOnOnValueChanged;
    }

    private void OnDisable()
    {
        ISeeFishDebug.OnValueChanged -= SeeFishDebugOnOnValueChanged;
    }

    private void SeeFishDebugOnOnValueChanged(bool isEnabled)
    {
        _isDebugEnabled = isEnabled;
    }

    private void OnGUI()
    {
        if (!_isDebugEnabled) return;

        var cam = Camera.main;
        if (cam == null) return;

        var pos = cam.WorldToScreenPoint(transform.position);
        var x = pos.x;
        // GUI y grows downward while screen y grows upward, so y is flipped; e.g. height 1080 and
        // pos.y 300 give 1080 − 300 − 40 = 740.
        var y = Screen.height - pos.y - 40;

        // pos.z above 0 rejects points behind the camera.
        if (pos.z > 0 && pos.x > 0 && pos.x < Screen.width && pos.y > 0 && pos.y < Screen.height)
        {
            // Skip if this is not the currently fighting fish (when another is fighting)
            if (_fishController.currentFightFishObject.Value != null &&
                _fishController.currentFightFishObject.Value != gameObject)
                return;

            GUI.DrawTexture(new Rect(x - 20, y + 25, 10, 10), Texture2D.whiteTexture);

            string[] lines;

            if (_fishController.fishState.Value != SoapCustomVariable.FishState.fight)
            {
                var text = _fishController.name.Replace("(Clone)", string.Empty);
                GUI.Label(new Rect(x, y + 20, 300, 20), text);
            }
            else
            {
                lines = new[]
                {
                    $"stamina: {_fishController.stamina}",
                    $"reach: {_fishAI.isTargetReached}",
                    $"{_fishController.moveSpeed} m/s",
                    _fishController.fishState.Value.ToString(),
                    _fishController.name.Replace("(Clone)", string.Empty)
                };

                for (var i = 0; i < lines.Length; i++)
                {
                    // Line i sits 20 pixels above line i − 1, so the name, last in the array, ends
                    // up on top at y − 80.
                    GUI.Label(new Rect(x, y - i * 20, 300, 20), lines[i]);
                }
            }

        }
    }
}
