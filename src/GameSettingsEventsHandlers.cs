using DG.Tweening;
using Obvious.Soap;
using UnityEngine;
using UnityEngine.Audio;

public class GameSettingsEventsHandlers : MonoBehaviour {
    #region Private Variables

    [SerializeField]
    AudioMixer audioMixer;
    [SerializeField] private BoolVariable pleaseWait_IsOpen;
    Tween setQualityLevelTween;

    #endregion Private Variables

    #region Public Methodes

    /// <summary>
    /// Change the settings of the quality level 
    /// Kill the pending change when one is still active
    /// </summary>
    /// <param name="level">Setting level to change</param>
    public void ChangeSettingLevel(int level) {
        // Only the newest request survives, so only the last chosen level is applied.
        if (setQualityLevelTween != null && setQualityLevelTween.IsActive()) {
            setQualityLevelTween.Kill();
        }
        // The overlay opens before the one-second delay and closes only after the level is set.
        pleaseWait_IsOpen.Value = true;
        setQualityLevelTween = DOVirtual.DelayedCall(1, () => {
            QualitySettings.SetQualityLevel(level);
            pleaseWait_IsOpen.Value = false;
        });
    }

    /// <summary>
    /// Change the level of underwater effect in audio mixer
    /// </summary>
    /// <param name="volume">Value between 1-0 reffering to underwater effect level</param>
    public void ChangeAudioUnderwater(float volume) {
        // Converts linear 0–1 to decibels: 1 gives 0 dB, 0.1 gives -20 dB. Nothing happens when no
        // mixer is assigned.
        audioMixer?.SetFloat("Underwater", Mathf.Log10(volume) * 20);
    }

    public void ChangeLODBias(int level) {
        // Levels 0–3 map to bias 0.4, 0.6, 0.8 and 1; any other level leaves the bias unchanged.
        switch (level) {
            case 0:
                QualitySettings.lodBias = 0.4f;
                break;
            case 1:
                QualitySettings.lodBias = 0.6f;
                break;
            case 2:
                QualitySettings.lodBias = 0.8f;
                break;
            case 3:
                QualitySettings.lodBias = 1f;
                break;
            default:
                break;
        }
    }

    #endregion Public Methodes
}
