using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sounds by name: each name gets one AudioSource, kept across scene loads, with
/// the clip of that name from Resources "Sounds/". PlaySound moves the source to the given place.
/// </summary>
public static class SFXGameManagement
{
    private static readonly Dictionary<string, AudioSource> _Sources = new Dictionary<string, AudioSource>();

    public static void PlaySound(string soundName, Transform at = null)
    {
        AudioSource source = GetSource(soundName);
        if (at != null)
        {
            source.transform.position = at.position;
        }

        source.Play();
    }

    public static void StopSound(string soundName)
    {
        GetSource(soundName).Stop();
    }

    public static bool IsSoundPlaying(string soundName)
    {
        return GetSource(soundName).isPlaying;
    }

    public static void ChangePitch(string soundName, float pitch)
    {
        GetSource(soundName).pitch = pitch;
    }

    private static AudioSource GetSource(string soundName)
    {
        if (_Sources.TryGetValue(soundName, out AudioSource source) && source != null)
        {
            return source;
        }

        var go = new GameObject("SFX " + soundName);
        Object.DontDestroyOnLoad(go);
        source = go.AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.clip = Resources.Load<AudioClip>("Sounds/" + soundName);
        _Sources[soundName] = source;
        return source;
    }
}
