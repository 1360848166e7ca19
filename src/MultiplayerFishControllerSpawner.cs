/*
 * Keeps one networked copy of the fish the local player is fighting, alive only while the fight
 * lasts. A spawn request is raised at the fish's pose when the shared current-fight-fish variable
 * gets a value or a session starts. The spawned controller comes back through
 * MultiplayerFishController.OnStartLocal and is bound to the local FishController with Init.
 * Clearing the fish, leaving the fish-holding player states or collecting the fish calls Deinit at
 * once; a throw calls it with a delay.
 */
using com.heathen.steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using FishNet;
using FishNet.Object;
using FishNet.Transporting;
using FishNet.Managing.Scened;
using Obvious.Soap;
using SoapCustomVariable;

public class MultiplayerFishControllerSpawner : MonoBehaviour
{
    /// <summary>
    /// Spawning is asynchronous: raising this returns nothing, and the new controller arrives later
    /// in MultiplayerFishController_OnStartLocal.
    /// </summary>
    [SerializeField] private ScriptableEventNetworkObjectSpawn OnNetworkObjectSpawn;
   
    [SerializeField] private GameObjectVariable currentFightFishObject;
    /// <summary>
    /// Seconds handed to Deinit after a throw, so the networked fish stays visible for about 4
    /// seconds by default.
    /// </summary>
    [SerializeField] private float despawnDelayAfterThrow = 4f;
    [SerializeField] private ScriptableEventFishData OnFishCollect;
    [SerializeField] private ScriptableEventFishData OnFishThrow;
    
    [SerializeField] private FSMVariable playerState;
    
    /// <summary>
    /// Set to null on every despawn, so Deinit runs at most once for each bound controller.
    /// </summary>
    private MultiplayerFishController networkedFishInFight = null;

    private void CurrentFightFishObject_OnValueChanged(GameObject fish)
    {
        if (fish)
        {
            SpawnNetworkedFishInFight();
        }
        else
        {
            DespawnNetworkedFishInFight();
        }
    }
    
    private void PlayerState_OnValueChanged(State state)
    {
        // Moving from fight to any state outside the four in IsPlayerStateWithFish tears the
        // networked fish down.
        if (!IsPlayerStateWithFish(state))
        {
            DespawnNetworkedFishInFight();
        }
    }

    private void MultiplayerManager_OnInSession()
    {
        // A fight already running when the session starts gets its networked fish here.
        SpawnNetworkedFishInFight();
    }

    private void MultiplayerFishController_OnStartLocal(MultiplayerFishController multiplayerFishController)
    {
        // Any controller bound earlier is released first, so two are never bound together.
        DespawnNetworkedFishInFight();
    
        networkedFishInFight = multiplayerFishController;
        
        if (currentFightFishObject.Value != null && currentFightFishObject.Value.TryGetComponent<FishController>(
                out FishController fishController))
        {
            networkedFishInFight.Init(fishController);
        }
        else
        {
            // The fish was cleared while the spawn was pending, so the controller that just
            // arrived is released straight away.
            DespawnNetworkedFishInFight();
        }
    }

    private void OnFishThrow_OnRaised(FishData fishData)
    {
        DespawnNetworkedFishInFight(despawnDelayAfterThrow);
    }

    private void OnFishCollect_OnRaised(FishData fishData)
    {
        DespawnNetworkedFishInFight();
    }

    private void OnEnable()
    {
        currentFightFishObject.OnValueChanged += CurrentFightFishObject_OnValueChanged;
        playerState.OnValueChanged += PlayerState_OnValueChanged;
        MultiplayerManager.OnInSession += MultiplayerManager_OnInSession;
        MultiplayerFishController.OnStartLocal += MultiplayerFishController_OnStartLocal;
        OnFishCollect.OnRaised += OnFishCollect_OnRaised;
        OnFishThrow.OnRaised += OnFishThrow_OnRaised;
    }

    private void OnDisable()
    {
        // Mirrors OnEnable exactly, so a disabled spawner reacts to none of these events.
        currentFightFishObject.OnValueChanged -= CurrentFightFishObject_OnValueChanged;
        playerState.OnValueChanged -= PlayerState_OnValueChanged;
        MultiplayerManager.OnInSession -= MultiplayerManager_OnInSession;
        MultiplayerFishController.OnStartLocal -= MultiplayerFishController_OnStartLocal;
        OnFishCollect.OnRaised -= OnFishCollect_OnRaised;
        OnFishThrow.OnRaised -= OnFishThrow_OnRaised;
    }

    #region MultiplayerSpawning

    /// <summary>
    /// The default of 0 releases at once; only the throw path passes a longer delay.
    /// </summary>
    private void DespawnNetworkedFishInFight(float delay = 0f)
    {
        if (networkedFishInFight)
        {
            networkedFishInFight.Deinit(delay);
            networkedFishInFight = null;
        }
    }

    private void SpawnNetworkedFishInFight()
    {
        // Releases the current controller before asking for a new one.
        DespawnNetworkedFishInFight();

        if (currentFightFishObject.Value != null)
        {
            OnNetworkObjectSpawn.Raise(new NetworkObjectSpawn("MultiplayerFishController",
                currentFightFishObject.Value.transform.position, currentFightFishObject.Value.transform.rotation
            ));
        }
    }

    #endregion

    /// <summary>
    /// Counts fight, fishView, collectFish and throwFish as states in which the player still holds
    /// the fish.
    /// </summary>
    private bool IsPlayerStateWithFish(State state)
    {
        return state == State.fight || state == State.fishView || state == State.collectFish ||
               state == State.throwFish;
    }
}
