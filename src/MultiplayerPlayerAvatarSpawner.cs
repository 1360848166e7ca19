/*
 * Spawns and links the local player's networked avatar. On entering a session, it raises a spawn
 * request for an avatar controller at the player object's current position and rotation. When an
 * avatar controller reports its local start, it is initialised with the player's first-person
 * character, provided the player object exists and carries that component.
 */
using FishNet.Managing;
using FishNet.Object;
using Obvious.Soap;
using UnityEngine;

public class MultiplayerPlayerAvatarSpawner : MonoBehaviour
{
    [SerializeField] private ScriptableEventNetworkObjectSpawn OnNetworkObjectSpawn;
    [SerializeField] private GameObjectVariable playerGameObject;

    private void MultiplayerManager_OnInSession()
    {
        Debug.Log("(MultiplayerPlayerAvatarSpawner) Spawning player avatar");
        OnNetworkObjectSpawn.Raise(new NetworkObjectSpawn("MultiplayerAvatarControler", playerGameObject.Value.transform.position, playerGameObject.Value.transform.rotation));
    }

    private void MultiplayerAvatarControler_OnStartLocal(MultiplayerAvatarControler multiplayerAvatarControler)
    {
        // If either check fails, the handler returns without calling Init, so the avatar
        // controller is left uninitialised.
        if (playerGameObject.Value != null)
        {
            if (playerGameObject.Value.TryGetComponent(out ECM2.Examples.FirstPerson.FirstPersonCharacter playerAvatar))
            {
                Debug.Log("(MultiplayerPlayerAvatarSpawner) Initializing player avatar");
                multiplayerAvatarControler.Init(playerAvatar);
            }
        }
    }

    private void OnEnable()
    {
        MultiplayerManager.OnInSession += MultiplayerManager_OnInSession;
        MultiplayerAvatarControler.OnStartLocal += MultiplayerAvatarControler_OnStartLocal;
    }

    private void OnDisable()
    {
        MultiplayerManager.OnInSession -= MultiplayerManager_OnInSession;
        MultiplayerAvatarControler.OnStartLocal -= MultiplayerAvatarControler_OnStartLocal;
    }
}
