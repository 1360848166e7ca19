/*
 * Keeps a networked copy of the local player's equipped fishing set in step with the local gear.
 * When a session starts, it finds the gear controller, subscribes to its equip and unequip events,
 * and raises a spawn request for a set controller at the equipped set's position and rotation.
 * When a set controller reports its local start, it becomes the set in hands and is initialised
 * from the equipped set. If nothing is equipped, it is released instead. Leaving the session drops
 * the gear subscriptions and the reference.
 */
using FishNet.Managing;
using UnityEngine;

public class MultiplayerFishingSetSpawner : MonoBehaviour
{
    [SerializeField] private ScriptableEventNetworkObjectSpawn OnNetworkObjectSpawn;

    /// <summary>
    /// Looked up lazily on session start and cleared on leaving, so each new session finds it
    /// again.
    /// </summary>
    private PlayerFishingGearController playerFishingGearController;

    /// <summary>
    /// At most one set is held at a time; every path that takes or requests a set releases the old
    /// one first.
    /// </summary>
    private MultiplayerFishingSetControler setInHands;


    private void MultiplayerManager_OnInSession()
    {
        // Handlers are added only when the reference is first found, so repeated session starts do
        // not subscribe twice.
        if (playerFishingGearController == null)
        {
            playerFishingGearController = FindFirstObjectByType<PlayerFishingGearController>();
            if (playerFishingGearController)
            {
                playerFishingGearController.OnFishingSetEquiped += PlayerFishingGearController_OnFishingSetEquiped;
                playerFishingGearController.OnFishingSetUnequip += PlayerFishingGearController_OnFishingSetUnequip;
            }
        }

        SpawnSetInPlayerHands();
    }

    private void MultiplayerManager_OnLeaveingSession()
    {
        if (playerFishingGearController)
        {
            playerFishingGearController.OnFishingSetEquiped -= PlayerFishingGearController_OnFishingSetEquiped;
            playerFishingGearController.OnFishingSetUnequip -= PlayerFishingGearController_OnFishingSetUnequip;
            playerFishingGearController = null;
        }
    }

    private void MultiplayerFishingSetControler_OnStartLocal(MultiplayerFishingSetControler multiplayerFishingSetControler)
    {
        // Releases any earlier set before taking this one, so a second start never leaves two sets
        // held.
        DespawnSetInPlayerHands();
        setInHands = multiplayerFishingSetControler;
        if (playerFishingGearController && playerFishingGearController.EquipedFishingSet)
        {
            setInHands.Init(playerFishingGearController.EquipedFishingSet);
        }
        else
        {
            // With no equipped set there is nothing to mirror, so the new controller is
            // deinitialised immediately rather than left uninitialised.
            DespawnSetInPlayerHands();
        }
    }

    private void PlayerFishingGearController_OnFishingSetEquiped(FishingSetController fishingSetController)
    {
        SpawnSetInPlayerHands();
    }

    private void PlayerFishingGearController_OnFishingSetUnequip()
    {
        DespawnSetInPlayerHands();
    }

    private void OnEnable()
    {
        MultiplayerManager.OnInSession += MultiplayerManager_OnInSession;
        MultiplayerManager.OnLeaveingSession += MultiplayerManager_OnLeaveingSession;
        MultiplayerFishingSetControler.OnStartLocal += MultiplayerFishingSetControler_OnStartLocal;
        // Handlers taken off the gear controller in OnDisable during a session are put back.
        if (playerFishingGearController)
        {
            playerFishingGearController.OnFishingSetEquiped += PlayerFishingGearController_OnFishingSetEquiped;
            playerFishingGearController.OnFishingSetUnequip += PlayerFishingGearController_OnFishingSetUnequip;
        }
    }

    private void OnDisable()
    {
        MultiplayerManager.OnInSession -= MultiplayerManager_OnInSession;
        MultiplayerManager.OnLeaveingSession -= MultiplayerManager_OnLeaveingSession;
        MultiplayerFishingSetControler.OnStartLocal -= MultiplayerFishingSetControler_OnStartLocal;
        if (playerFishingGearController)
        {
            playerFishingGearController.OnFishingSetEquiped -= PlayerFishingGearController_OnFishingSetEquiped;
            playerFishingGearController.OnFishingSetUnequip -= PlayerFishingGearController_OnFishingSetUnequip;
        }
    }

    private void DespawnSetInPlayerHands()
    {
        if (setInHands)
        {
            setInHands.Deinit();
            setInHands = null;
        }
    }

    private void SpawnSetInPlayerHands()
    {
        // Releasing first means an equip while already holding a set swaps it instead of stacking
        // a second one.
        DespawnSetInPlayerHands();
        if (playerFishingGearController && playerFishingGearController.EquipedFishingSet)
        {
            OnNetworkObjectSpawn.Raise(new NetworkObjectSpawn("MultiplayerFishingSetControler",
                playerFishingGearController.EquipedFishingSet.transform.position,
                playerFishingGearController.EquipedFishingSet.transform.rotation));

        }
    }
}
