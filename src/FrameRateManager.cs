using UnityEngine;

public class FrameRateManager : MonoBehaviour
{
    public int FrameRate = 60;

    // Update is called once per frame
    void Update()
    {
        // The limit is reapplied each frame, so changes to FrameRate made in the inspector take
        // effect at once.
        Application.targetFrameRate = FrameRate;
    }
}
