// Stand-in for Unity's Visual Effect Graph (UnityEngine.VFX): an effect that plays when enabled; no particles are simulated.
namespace UnityEngine.VFX
{
    /// <summary>
    /// Plays its initial event when enabled, as Unity's does. With no particles simulated, its systems count as
    /// awake for a burst of BurstSeconds after that, then sleep. A MonoBehaviour here so that it hears OnEnable.
    /// </summary>
    public class VisualEffect : MonoBehaviour
    {
        const float BurstSeconds = 1f;

        float _playedAt = float.NegativeInfinity;

        void OnEnable() => _playedAt = Time.time;

        public bool HasAnySystemAwake() => isActiveAndEnabled && Time.time - _playedAt < BurstSeconds;
    }
}
