using FishNet.Broadcast;
using FishNet.Managing;
using FishNet.Transporting;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The server sends one fish zone per tick, cycling through zones. Pure clients apply the species,
/// weight and follow position of each fish.
/// </summary>
public class MultiplayerFishManager : MonoBehaviour
{
    [Tooltip("Delay in seconds between sending fish synchronization packets to slave clients")]
    [Range(0f, 1f)]
    [SerializeField] private float fishSyncDelay = 0.2f;

    [SerializeField] private FishDatabase fishDatabase;

    private FishSystemManager fishSystemManager;

    /// <summary>
    /// Always uses the first NetworkManager instance.
    /// </summary>
    private NetworkManager NetworkManager => NetworkManager.Instances[0];

    //Events
    //--------------------------------

    private void OnFishZoneSync(FishZoneSyncData fishZoneSyncData, Channel channel)
    {
        // The host is both server and client and owns the fish, so only pure clients apply the
        // broadcast.
        if (!NetworkManager.IsClientStarted || NetworkManager.IsServerStarted) return;

        //Get ref if we don't have one
        if (fishSystemManager == null)
        {
            fishSystemManager = FindFirstObjectByType<FishSystemManager>();
        }

        //Return if fish system manager is missing
        if (fishSystemManager == null)
        {
            return;
        }

        //Get child count of fish system
        int childCount = fishSystemManager.transform.childCount;

        //Sanity check child index value
        if (fishZoneSyncData.childIndex < 0 || fishZoneSyncData.childIndex >= childCount) return;

        //Get child transform
        Transform child = fishSystemManager.transform.GetChild(fishZoneSyncData.childIndex);

        //Sanity check child transform
        if (child == null || child.gameObject.activeSelf == false) return;

        //Sanity check if child has fish zone
        if (!child.TryGetComponent(out FishZoneObject fishZone)) return;

        //Loop through all the instanced fish (spawned from pool)
        for (int i = 0; i < fishZone.FishControllers.Count; i++)
        {
            FishController fishController = fishZone.FishControllers[i];

            //Sanity check fishController
            if (fishController == null) continue;
            // Fish the local player is interacting with keep their local state and are not
            // overwritten.
            if (IsFishInInteractionWithLocalPlayer(fishController)) continue;

            //Pack fish data
            if (fishZoneSyncData.fishSyncDatas.Count > i)
            {
                FishSyncData fishSyncData = fishZoneSyncData.fishSyncDatas[i];

                // Weight is compared exactly. Any difference reinitializes the fish with a fresh
                // FishData copy.
                if (fishController.FishData.ID != fishSyncData.ID || fishController.Mass != fishSyncData.weight)
                {
                    //Re initialize fish
                    fishController.Reinitialize(fishDatabase.GetNewInstanceByID(fishSyncData.ID), fishSyncData.weight);
                }

                // Positive infinity in x is what the server sends for fish busy with its own
                // player. Here it clears the follow target.
                if (fishSyncData.position.x == float.PositiveInfinity)
                {

                    fishController.followPosition = null;
                }
                else
                {
                    fishController.followPosition = fishSyncData.position;
                }
            }
        }
    }

    //MonoBehaviour functions
    //--------------------------------

    private void OnEnable()
    {
        NetworkManager.ClientManager.RegisterBroadcast<FishZoneSyncData>(OnFishZoneSync);
    }

    private void OnDisable()
    {
        NetworkManager.ClientManager.UnregisterBroadcast<FishZoneSyncData>(OnFishZoneSync);
    }

    private void Start()
    {
        StartCoroutine(FishSyncCoroutine());
    }

    //Methods
    //--------------------------------

    private bool IsFishInInteractionWithLocalPlayer(FishController fish)
    {
        return fish.fishState.Value != SoapCustomVariable.FishState.idle
            && fish.fishState.Value != SoapCustomVariable.FishState.patrol;
    }

    //Coroutines
    //--------------------------------

    private IEnumerator FishSyncCoroutine()
    {
        // The delay is read once, so changing fishSyncDelay later does not affect a running loop.
        // With 0.2 s and 5 zones, each zone is sent once per second.
        WaitForSeconds delay = new WaitForSeconds(fishSyncDelay);
        int fishZoneIndex = 0;

        while (true)
        {
            yield return delay;

            //Only allow server to continue
            if (!NetworkManager.IsServerStarted) continue;

            //Lazy init fish system manager ref
            if (fishSystemManager == null)
            {
                fishSystemManager = FindFirstObjectByType<FishSystemManager>();
            }

            //Return if fish system manager is missing
            if (fishSystemManager == null || fishSystemManager.transform.childCount == 0)
            {
                continue;
            }

            //Get current fish zone child index
            if (fishZoneIndex >= fishSystemManager.transform.childCount)
            {
                // Wraps to the first zone after the last one, or when the child count has shrunk.
                fishZoneIndex = 0;
            }

            //Get child fish zone transform
            Transform child = fishSystemManager.transform.GetChild(fishZoneIndex++);

            //Fast forward indexes to a valid fish zone
            while (child.gameObject.activeSelf == false && fishZoneIndex < fishSystemManager.transform.childCount)
            {
                // Skips inactive zones. If it runs off the end, child stays inactive and nothing
                // is sent this tick. For children [active, inactive, inactive] at index 1, ticks
                // check 1 and 2, send nothing, then wrap to 0.
                child = fishSystemManager.transform.GetChild(fishZoneIndex++);
            }

            //If we found a proper fish child zone, proceed to sync
            if (child.gameObject.activeSelf && child.TryGetComponent(out FishZoneObject fishZone))
            {
                List<FishSyncData> fishSyncDatas = new List<FishSyncData>();

                //Loop through all the instanced fish (spawned from pool)
                foreach (FishController fishController in fishZone.FishControllers)
                {
                    //Sanity check fishController
                    if (fishController == null) continue;

                    // On the server, fish follow no received position.
                    fishController.followPosition = null;

                    Vector3 position = fishController.transform.position;

                    if (IsFishInInteractionWithLocalPlayer(fishController))
                    {
                        // Tells clients to clear this fish's follow target instead of moving it.
                        position = Vector3.positiveInfinity;
                    }

                    FishSyncData fishSyncData = new FishSyncData()
                    {
                        ID = fishController.FishData.ID,
                        weight = fishController.Mass,
                        position = position,
                    };

                    fishSyncDatas.Add(fishSyncData);
                }

                //Pack fish zone data with array of fish data
                FishZoneSyncData fishZoneSyncData = new FishZoneSyncData()
                {
                    childIndex = child.GetSiblingIndex(),
                    fishSyncDatas = fishSyncDatas,
                };

                //Broadcast all required data to sync!
                NetworkManager.ServerManager.Broadcast(fishZoneSyncData, true);
            }
        }
    }

    //Structs
    //--------------------------------

    public struct FishSyncData
    {
        public int ID;
        public float weight; //Get mass and re initialize everytime it's different
        public Vector3 position;
    }

    /// <summary>
    /// childIndex points into FishSystemManager's children. The fish in the list are matched by
    /// order.
    /// </summary>
    public struct FishZoneSyncData : IBroadcast
    {
        public int childIndex; //Fish zone child index
        public List<FishSyncData> fishSyncDatas;
    }
}
