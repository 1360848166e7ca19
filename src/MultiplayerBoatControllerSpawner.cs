/*
 * Keeps one networked boat tied to the scene's BoatController. When a session starts, it finds the
 * first BoatController, including inactive ones, records whether it is active and asks for a
 * spawn. Update checks for changes in that active state: a change from active to inactive despawns
 * the networked boat, and the reverse asks for a new spawn. When an owned networked boat starts,
 * it replaces the tracked one and is initialised, or it is despawned at once if the local boat is
 * missing or inactive.
 */
using UnityEngine;

public class MultiplayerBoatControllerSpawner : MonoBehaviour
{
    [SerializeField] ScriptableEventNetworkObjectSpawn OnNetworkObjectSpawn;

    BoatController boatController;
    bool boatControllerPreviousActive;
    MultiplayerBoatController networkedBoatController;

    void MultiplayerManager_OnInSession()
    {
        boatController = FindFirstObjectByType<BoatController>(FindObjectsInactive.Include);
        // The state is remembered so that Update reacts only when the active state changes, not to
        // its current value each frame.
        boatControllerPreviousActive = boatController != null ? boatController.gameObject.activeSelf : false;

        SpawnNetworkedBoatController();
    }

    void MultiplayerBoatController_OnStartLocal(MultiplayerBoatController multiplayerBoatController)
    {
        // Any boat already tracked is despawned first. If the local boat is then missing or
        // inactive, the boat that has just started is despawned as well.
        DespawnNetworkedBoatController();
        networkedBoatController = multiplayerBoatController;

        if (boatController != null && boatController.gameObject.activeSelf)
        {
            networkedBoatController.Init(boatController);
        }
        else
        {
            DespawnNetworkedBoatController();
        }
    }

    void OnEnable()
    {
        MultiplayerManager.OnInSession += MultiplayerManager_OnInSession;
        MultiplayerBoatController.OnStartLocal += MultiplayerBoatController_OnStartLocal;
    }

    void OnDisable()
    {
        MultiplayerManager.OnInSession -= MultiplayerManager_OnInSession;
        MultiplayerBoatController.OnStartLocal -= MultiplayerBoatController_OnStartLocal;
    }

    private void Update()
    {
        if (boatController == null) return;

        if (boatControllerPreviousActive)
        {
            if (!boatController.gameObject.activeSelf)
            {
                DespawnNetworkedBoatController();
            }
        }
        else
        {
            if (boatController.gameObject.activeSelf)
            {
                SpawnNetworkedBoatController();
            }
        }

        boatControllerPreviousActive = boatController.gameObject.activeSelf;
    }

    void DespawnNetworkedBoatController()
    {
        if (networkedBoatController)
        {
            networkedBoatController.Deinit();
            networkedBoatController = null;
        }
    }

    void SpawnNetworkedBoatController()
    {
        DespawnNetworkedBoatController();

        if (boatController != null && boatController.gameObject.activeSelf)
        {
            // This only raises a spawn request. networkedBoatController is set later, when
            // MultiplayerBoatController.OnStartLocal reaches this spawner.
            OnNetworkObjectSpawn.Raise(new NetworkObjectSpawn("MultiplayerBoatController", boatController.transform.position, boatController.transform.rotation));
        }
    }
}
