using TMPro;
using UnityEngine;

/// <summary>
/// F1 switches the label between the short hint and the full help text it held when first enabled.
/// </summary>
public class UI_ControlsHelpHUD : MonoBehaviourExtended
{
    [OwnComponent]
    private TextMeshProUGUI textMesh;
    private string helpText;
    private bool helpTextEnabled;

    private void OnEnable()
    {
        if (textMesh != null)
        {
            // Stores the help text only on the first enable, before it is overwritten; a later
            // enable finds the hint in the label.
            helpText ??= textMesh.text;
            textMesh.text = "F1 - Controls";
        }
    }

    private void Update()
    {
        if (textMesh == null) return;

        if (Input.GetKeyDown(KeyCode.F1))
        {
            if (helpTextEnabled)
                textMesh.text = "F1 - Controls";
            else
                textMesh.text = helpText;

            helpTextEnabled = !helpTextEnabled;
        }
    }
}
