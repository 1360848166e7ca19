/*
 * Declares two animator event handlers whose bodies are empty.
 */
using UnityEngine;

public class MultiplayerPlayerAvatarAnimatorEvents : MonoBehaviour
{
    private void OnCastLure()
    {

    }

    private void OnBailUnnarm()
    {

    }
}
