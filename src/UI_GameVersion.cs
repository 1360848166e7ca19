/*
 * Shows the application version, prefixed with "v", in the text on the same object.
 */
using TMPro;
using UnityEngine;

public class UI_GameVersion : MonoBehaviour
{
    private TextMeshProUGUI _TextMesh;
    
    private void Awake()
    {
        _TextMesh = GetComponent<TextMeshProUGUI>();
        _TextMesh.text = $"v{Application.version}";
    }
}
