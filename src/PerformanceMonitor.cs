using TMPro;
using UnityEngine;

/// <summary>
/// Performance monitoring settings
/// </summary>
public class PerformanceMonitor : MonoBehaviour
{
    public TextMeshProUGUI performanceText;

    private float _deltaTime;
    /// <summary>
    /// Starts false, so nothing is measured until EnableFPSCounter(true).
    /// </summary>
    private bool _isEnabled;

    [QFSW.QC.Command]
    void EnableFPSCounter(bool set)
    {
        _isEnabled = set;
        performanceText.gameObject.SetActive(set);
    }

    private void Update()
    {
        if(!_isEnabled)
            return;
        if (performanceText == null)
            return;

        // Exponential average with factor 0.1. From 0.020 s, a 0.030 s frame gives 0.021 s. Early
        // readings run high because the average starts at 0.
        _deltaTime += (Time.unscaledDeltaTime - _deltaTime) * 0.1f;

        // Frames per second
        float fps = 1 / _deltaTime;

        // Approximate GPU frame time in ms
        float gpuTimeMS = Time.deltaTime * 1000f;

        // Approximate CPU frame time in ms
        float cpuTimeMS = _deltaTime * 1000f;

        // Display stats
        performanceText.text =
            $"FPS: {fps:F1}\n" +
            $"GPU ms (approx): {gpuTimeMS:F2} ms\n" +
            $"CPU ms (approx): {cpuTimeMS:F2} ms\n";
    }
}
