/*
 * Forwards play and stop requests by sound name to SFXGameManagement, so they can be wired from
 * UnityEvents.
 */
using UnityEngine;

public class MasterAudioPlayer : MonoBehaviour
{
    public string soundName;



    public void PlaySound(string soundName)
    {
        SFXGameManagement.PlaySound(soundName);
    }

    public void StopSound(string soundName)
    {
        SFXGameManagement.StopSound(soundName);
    }


    /// <summary>
    /// Uses the serialized soundName field, not a parameter, and passes the given transform with
    /// it.
    /// </summary>
    public void PlaySound(Transform transform)
    {
        SFXGameManagement.PlaySound(this.soundName, transform );
    }
    
    


}
