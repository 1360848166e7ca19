/*
 * The owning client reads its local fishing set every frame and pushes equipment IDs, tackle
 * poses, rod bend weight and reel speed to the server through server RPCs, which store them in
 * synchronized variables. Every other client reads those variables in Update. It places this
 * object at the owner's avatar rod mount, builds rod, reel and tackle from the item database once
 * the needed IDs have arrived, eases the tackle toward the synced poses, and draws the line
 * through the rod guides. Spawned lures and hooks are added to a shared scriptable list and
 * removed again on cleanup. The owner must receive its local controller through Init before
 * anything is sent.
 */
using System;
using System.Linq;
using FishNet.Connection;
using FishNet.Managing;
using FishNet.Managing.Logging;
using FishNet.Object;
using FishNet.Object.Synchronizing;
using FishNet.Transporting;
using Obvious.Soap;
using Sirenix.Utilities;
using UFS3;
using UnityEngine;
using static UnityEngine.Debug;

/// <summary>
/// Sync fishing equipment in multiplayer game
/// </summary>
public class MultiplayerFishingSetControler : NetworkBehaviour
{
    /// <summary>
    /// Cached scene object resolved lazily by NetworkObjectParent; remote lures, bobbers, hooks and
    /// baits are spawned under it rather than under the rod, so they are positioned in world space
    /// from synced values.
    /// </summary>
    private GameObject networkObjectParent;
    [SerializeField] private ItemDatabase itemDatabase;
    [SerializeField] private LineRenderer lineRenderer;
    /// <summary>
    /// Applied to the line renderer's start and end width only when its position count changes, so
    /// edits at runtime show after the next count change.
    /// </summary>
    [SerializeField] private float lineThickness = 0.0007f;

    /// <summary>
    /// Used as a lerp factor multiplied by Time.deltaTime: at 5 and 60 fps the factor is about
    /// 0.083, so each frame covers roughly 8% of the remaining distance to the synced pose.
    /// </summary>
    [Range(0.5f, 30)]
    [Tooltip("Low value => more smoothing, High value => less delay")]
    [SerializeField] private float posRotLerpSpeed = 5;

    /// <summary>
    /// Shared list that receives each remote lure or hook object when spawned and loses it again in
    /// CleanupRemoteEquipment.
    /// </summary>
    [SerializeField] private ScriptableListGameObject distanceSourceObjects;

    // fishing set server states
    public readonly SyncVar<FishingMethodType> fishingMethodType = new();

    /// <summary>
    /// An ID of -1 marks an empty slot; remote clients wait until the IDs required by the current
    /// fishing method are not -1 before spawning anything.
    /// </summary>
    public readonly SyncVar<int> rodID = new(-1);
    public readonly SyncVar<int> reelID = new(-1);
    public readonly SyncVar<int> lineID = new(-1);
    public readonly SyncVar<int> bobberID = new(-1);
    public readonly SyncVar<int> hookID = new(-1);
    public readonly SyncVar<int> lureID = new(-1);
    public readonly SyncVar<int> baitID = new(-1);
    /// <summary>
    /// For spinning sets the owner sends Vector3.zero and identity here, since only the lure pose
    /// travels in the bait fields.
    /// </summary>
    public readonly SyncVar<Vector3> bobberPosition = new();
    public readonly SyncVar<Quaternion> bobberRotation = new();
    public readonly SyncVar<Vector3> baitPosition = new();
    public readonly SyncVar<Quaternion> baitRotation = new();
    /// <summary>
    /// Owner sends tension divided by rod power, for example tension 3 with rod power 6 gives 0.5.
    /// </summary>
    public readonly SyncVar<float> ikWeight = new();
    /// <summary>
    /// Per-frame line length change clamped to zero or below, so only shortening of the line drives
    /// remote reel spin.
    /// </summary>
    public readonly SyncVar<float> reelSpeed = new();

    private FishingSetController fishingSetController;
    private MultiplayerAvatarControler multiplayerAvatarControler;

    #region Local client only members

    /// <summary>
    /// Starts at 0, so on the first frame the change is the full line length, which the clamp to
    /// zero or below then discards.
    /// </summary>
    private float lineLengthPrevious;

    #endregion

    #region Remotes only members

    private Rod spawnedRod;
    private Reel spawnedReel;
    private GameObject spawnedBobber;
    private Hook spawnedHook;
    private GameObject spawnedLure;
    private GameObject spawnedBait;

    /// <summary>
    /// Looks the parent up by name once, creates it if the scene has none, and reuses the cached
    /// object afterwards.
    /// </summary>
    public Transform NetworkObjectParent
    {
        get
        {
            if (networkObjectParent == null)
            {
                networkObjectParent = GameObject.Find("NetworkObjectParent");
                if (networkObjectParent is null)
                {
                    networkObjectParent = new GameObject("NetworkObjectParent");
                }
            }

            return networkObjectParent.transform;
        }
    }

    /// <summary>
    /// Taken from the spawned rod prefab; set together with spawnedRod, so code that checks
    /// spawnedRod first can use it.
    /// </summary>
    private RodIK rodIK;

    public Reel SpawnedReel => spawnedReel;

    #endregion

    /// <summary>
    /// Raised only for the instance owned by this client, giving listeners the local controller.
    /// </summary>
    public static event Action<MultiplayerFishingSetControler> OnStartLocal;

    /// <summary>
    /// Non-owners return before the base call and before the event is raised.
    /// </summary>
    public override void OnStartClient()
    {
        if (!IsOwner)
        {
            return;
        }

        base.OnStartClient();
        OnStartLocal?.Invoke(this);
    }

    /// <summary>
    /// Runs on every client; on the owner all spawned fields stay null, so nothing is destroyed
    /// there.
    /// </summary>
    public override void OnStopClient()
    {
        base.OnStopClient();
        CleanupRemoteEquipment();
    }

    /// <summary>
    /// Ignored on non-owners; until this is called on the owner, UpdateLocal returns early and
    /// nothing is sent to the server.
    /// </summary>
    public void Init(FishingSetController fishingSetController)
    {
        if (!IsOwner)
        {
            return;
        }

        this.fishingSetController = fishingSetController;
    }

    /// <summary>
    /// Asks the server to despawn this object; non-owners are ignored.
    /// </summary>
    public void Deinit()
    {
        if (!IsOwner)
        {
            return;
        }

        DespawnRPC();
    }

    private void Update()
    {
        if (IsOwner)
        {
            UpdateLocal();
        }
        else
        {
            UpdateRemote();
        }
    }

    private void UpdateLocal()
    {
        if (fishingSetController == null)
        {
            return;
        }

        FishingSetData activeFishingSetData = fishingSetController.FishingSetData;
        if (activeFishingSetData == null)
        {
            return;
        }

        // Each ID falls back to -1 for an empty slot. The RPC is sent every frame whether or not
        // anything changed.
        UpdateEquipmentSyncVars(
            activeFishingSetData.SetType,
            activeFishingSetData.Rod != null ? activeFishingSetData.Rod.ID : -1,
            activeFishingSetData.Reel != null ? activeFishingSetData.Reel.ID : -1,
            activeFishingSetData.Line != null ? activeFishingSetData.Line.ID : -1,
            activeFishingSetData.Bobber != null ? activeFishingSetData.Bobber.ID : -1,
            activeFishingSetData.Hook != null ? activeFishingSetData.Hook.ID : -1,
            activeFishingSetData.Lure != null ? activeFishingSetData.Lure.ID : -1,
            activeFishingSetData.Bait != null ? activeFishingSetData.Bait.ID : -1
        );

        // Spinning sends the lure pose as bait; float sends the bobber pose plus the hook pose as
        // bait. Any other method sends no poses.
        if (activeFishingSetData.SetType == FishingMethodType.Spinning)
        {
            UpdateBobberAndBaitSyncVars(
                Vector3.zero,
                Quaternion.identity,
                fishingSetController.AttachedLure.transform.position,
                fishingSetController.AttachedLure.transform.rotation
            );
        }
        else if (activeFishingSetData.SetType == FishingMethodType.Float)
        {
            UpdateBobberAndBaitSyncVars(
                fishingSetController.attachedBobber.transform.position,
                fishingSetController.attachedBobber.transform.rotation,
                fishingSetController.AttachedHook.transform.position,
                fishingSetController.AttachedHook.transform.rotation
            );
        }

        // Example: length 12.0 last frame and 11.7 now gives -0.3, kept as reel speed; paying out
        // from 11.7 to 12.0 gives +0.3, which the clamp turns into 0.
        float lineLengthChange = fishingSetController.AttachedLine.LineLength - lineLengthPrevious;
        lineLengthPrevious = fishingSetController.AttachedLine.LineLength;
        lineLengthChange = Math.Min(lineLengthChange, 0);
        UpdateRodAndReelSyncVars(
            fishingSetController.Tension / fishingSetController.AttachedRod.RodPower,
            lineLengthChange
        );
    }

    /// <summary>
    /// Runs on the server; other clients see the values through the SyncVars rather than through
    /// this call.
    /// </summary>
    [ServerRpc]
    public void UpdateEquipmentSyncVars(
        FishingMethodType fishingMethodType,
        int rodID,
        int reelID,
        int lineID,
        int bobberID,
        int hookID,
        int lureID,
        int baitID
    )
    {
        this.fishingMethodType.Value = fishingMethodType;
        this.rodID.Value = rodID;
        this.reelID.Value = reelID;
        this.lineID.Value = lineID;
        this.bobberID.Value = bobberID;
        this.hookID.Value = hookID;
        this.lureID.Value = lureID;
        this.baitID.Value = baitID;
    }

    [ServerRpc]
    public void UpdateBobberAndBaitSyncVars(
        Vector3 bobberPosition,
        Quaternion bobberRotation,
        Vector3 baitPosition,
        Quaternion baitRotation)
    {
        this.bobberPosition.Value = bobberPosition;
        this.bobberRotation.Value = bobberRotation;
        this.baitPosition.Value = baitPosition;
        this.baitRotation.Value = baitRotation;
    }

    [ServerRpc]
    public void UpdateRodAndReelSyncVars(float ikWeight, float reelSpeed)
    {
        this.ikWeight.Value = ikWeight;
        this.reelSpeed.Value = reelSpeed;
    }

    /// <summary>
    /// Order matters: the rod mount is positioned first, equipment is built next, and the remaining
    /// steps return early while no rod has been spawned.
    /// </summary>
    private void UpdateRemote()
    {
        UpdateRemoteRodPosition();
        UpdateRemoteEquipment();
        UpdateRemoteBaitPosition();
        UpdateRemoteRodBending();
        UpdateRemoteReelSpeed();
        UpdateRemoteFishingLine();
    }

    private void UpdateRemoteRodPosition()
    {
        if (multiplayerAvatarControler == null)
        {
            // This searches for the owner's object carrying the avatar component, and searches
            // again on later frames while none is found or the found one was destroyed.
            multiplayerAvatarControler = Owner.Objects.FirstOrDefault(element =>
                    element.GetComponent<MultiplayerAvatarControler>() != null
                )
                ?.GetComponent<MultiplayerAvatarControler>();
        }

        if (multiplayerAvatarControler == null)
        {
            return;
        }

        // Moves this whole object; the rod is its child at local zero, so the rod follows the
        // avatar's rod mount.
        transform.SetPositionAndRotation(
            multiplayerAvatarControler.RodParent.transform.position,
            multiplayerAvatarControler.RodParent.transform.rotation
        );
    }

    /// <summary>
    /// Eases the remote tackle toward the last synced pose each frame, smoothing the steps between
    /// network updates.
    /// </summary>
    private void UpdateRemoteBaitPosition()
    {
        if (fishingMethodType.Value == FishingMethodType.Spinning)
        {
            spawnedLure?.transform.SetPositionAndRotation(
                Vector3.Lerp(spawnedLure.transform.position, baitPosition.Value, Time.deltaTime * posRotLerpSpeed),
                Quaternion.Lerp(spawnedLure.transform.rotation, baitRotation.Value, Time.deltaTime * posRotLerpSpeed)
            );
        }
        else if (fishingMethodType.Value == FishingMethodType.Float)
        {
            spawnedBobber?.transform.SetPositionAndRotation(
                Vector3.Lerp(spawnedBobber.transform.position, bobberPosition.Value, Time.deltaTime * posRotLerpSpeed),
                Quaternion.Lerp(spawnedBobber.transform.rotation, bobberRotation.Value, Time.deltaTime * posRotLerpSpeed)
            );
            spawnedHook?.transform.SetPositionAndRotation(
                Vector3.Lerp(spawnedHook.transform.position, baitPosition.Value, Time.deltaTime * posRotLerpSpeed),
                Quaternion.Lerp(spawnedHook.transform.rotation, baitRotation.Value, Time.deltaTime * posRotLerpSpeed)
            );
        }
    }

    private void UpdateRemoteEquipment()
    {
        /// <summary>
        /// Remove all non multiplayer components since it's not intended for use in online games and may cause unwanted behavior
        /// </summary>
        void RemoveNonMultiplayerComponents(GameObject[] gameObjects)
        {
            // Null or empty input returns without work; null entries are skipped.
            if (gameObjects == null || gameObjects.Length == 0)
            {
                return;
            }

            foreach (GameObject obj in gameObjects)
            {
                if (obj == null)
                {
                    continue;
                }

                // The true argument includes inactive children, so colliders on disabled parts of
                // the prefab are destroyed as well.
                obj.GetComponentsInChildren<Collider>(true).ForEach(element => { Destroy(element); });
            }
        }

        // Equipment built for another fishing method (a lure for a float set, a hook for a
        // spinning set) is torn down, so it is built again below for the new method.
        if (spawnedRod != null && (fishingMethodType.Value == FishingMethodType.Spinning ? spawnedLure == null
                : fishingMethodType.Value == FishingMethodType.Float && spawnedHook == null))
        {
            CleanupRemoteEquipment();
        }

        // Equipment is built when no rod exists yet. Until every required ID has arrived from the
        // server, this runs again each frame and spawns nothing.
        if (spawnedRod == null)
        {
            bool hasRequiredEquipmentIds = false;
            // Rod, reel and line are always required; spinning also needs a lure, float needs
            // bobber, hook and bait. Any other method never spawns.
            if (rodID.Value != -1 && reelID.Value != -1 && lineID.Value != -1)
            {
                if (fishingMethodType.Value == FishingMethodType.Spinning)
                {
                    if (lureID.Value != -1)
                    {
                        hasRequiredEquipmentIds = true;
                    }
                }
                else if (fishingMethodType.Value == FishingMethodType.Float && bobberID.Value != -1 &&
                         hookID.Value != -1 && baitID.Value != -1)
                {
                    hasRequiredEquipmentIds = true;
                }
            }

            if (hasRequiredEquipmentIds)
            {
                RodData rodData = itemDatabase.GetItemById(rodID.Value) as RodData;
                ReelData reelData = itemDatabase.GetItemById(reelID.Value) as ReelData;
                // If either lookup fails or returns another item type, spawnedRod stays null and
                // the whole build is retried next frame.
                if (rodData != null && reelData != null)
                {
                    // Rod and reel are parented to this object, so they follow it as it tracks the
                    // avatar.
                    spawnedRod = Instantiate(rodData.GetPrefab, transform).GetComponent<Rod>();
                    spawnedRod.Initialize(rodData);
                    rodIK = spawnedRod.GetComponent<RodIK>();
                    
                    spawnedReel = Instantiate(reelData.GetPrefab, transform).GetComponent<Reel>();
                    spawnedReel.Initialize(reelData);

                    spawnedRod.transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);

                    spawnedRod.AttachReel(spawnedReel.transform);
                    if (fishingMethodType.Value == FishingMethodType.Spinning)
                    {
                        LureData lureData = itemDatabase.GetItemById(lureID.Value) as LureData;
                        // Placed at the synced pose right away so the first frames don't lerp from
                        // the prefab's origin.
                        spawnedLure = Instantiate(lureData.GetPrefab, NetworkObjectParent);
                        spawnedLure.transform.SetPositionAndRotation(baitPosition.Value, baitRotation.Value);
                        
                        RemoveNonMultiplayerComponents(new GameObject[]
                        {
                            spawnedLure
                        });
                    }
                    else if (fishingMethodType.Value == FishingMethodType.Float)
                    {
                        BobberData bobberData = itemDatabase.GetItemById(bobberID.Value) as BobberData;
                        HookData hookData = itemDatabase.GetItemById(hookID.Value) as HookData;
                        BaitData baitData = itemDatabase.GetItemById(baitID.Value) as BaitData;
                        spawnedBobber = Instantiate(bobberData.GetPrefab, NetworkObjectParent);
                        spawnedBobber.transform.SetPositionAndRotation(bobberPosition.Value, bobberRotation.Value);
                        
                        spawnedHook = Instantiate(hookData.GetPrefab, NetworkObjectParent).GetComponent<Hook>();
                        spawnedHook.transform.SetPositionAndRotation(baitPosition.Value, baitRotation.Value);
                        
                        spawnedBait = Instantiate(baitData.GetPrefab, NetworkObjectParent);
                        // Parenting to the hook's bait place makes the bait follow the hook
                        // without its own synced pose.
                        spawnedBait.transform.SetParent(spawnedHook.baitPlace);
                        spawnedBait.transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);
                        
                        RemoveNonMultiplayerComponents(new []
                        {
                            spawnedBobber,
                            spawnedHook.gameObject,
                            spawnedBait
                        });
                    }
                }

                // Only the lure or hook is registered, not the bobber or bait;
                // CleanupRemoteEquipment removes the same objects.
                if (spawnedLure != null)
                {
                    distanceSourceObjects.Add(spawnedLure);
                }

                if (spawnedHook != null)
                {
                    distanceSourceObjects.Add(spawnedHook.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Bends the rod toward the lure for spinning or the hook for float, weighted by the synced
    /// tension ratio.
    /// </summary>
    private void UpdateRemoteRodBending()
    {
        if (spawnedRod == null)
        {
            return;
        }

        rodIK.SetIkWeight(ikWeight.Value);
        if (fishingMethodType.Value == FishingMethodType.Spinning)
        {
            rodIK.SetIKTarget(spawnedLure.transform);
        }
        else if (fishingMethodType.Value == FishingMethodType.Float)
        {
            rodIK.SetIKTarget(spawnedHook.transform);
        }
    }

    private void UpdateRemoteReelSpeed()
    {
        if (spawnedRod == null)
        {
            return;
        }

        // Spin speed comes from the owner's line length change, which is zero or negative.
        spawnedReel.SpinReel(reelSpeed.Value);
    }

    private void UpdateRemoteFishingLine()
    {
        if (spawnedRod == null)
        {
            return;
        }

        // Example with 5 guides: spinning gives 7 points (lure at 0, guides 1 to 5, reel at 6);
        // float gives 8 (hook 0, bobber 1, guides 2 to 6, reel 7).
        int positionCount = spawnedRod.RodGuides.Guides.Count + (
            fishingMethodType.Value == FishingMethodType.Spinning
                ? 2
                : 3
        );
        // Count and widths are set only when the count changes, which happens on the first frame
        // and when the guide count or method changes.
        if (lineRenderer.positionCount != positionCount)
        {
            lineRenderer.positionCount = positionCount;
            lineRenderer.startWidth = lineThickness;
            lineRenderer.endWidth = lineThickness;
        }

        if (fishingMethodType.Value == FishingMethodType.Spinning)
        {
            lineRenderer.SetPosition(0, spawnedLure.transform.position);
        }
        else if (fishingMethodType.Value == FishingMethodType.Float)
        {
            lineRenderer.SetPosition(0, spawnedHook.transform.position);
            lineRenderer.SetPosition(1, spawnedBobber.transform.position);
        }

        for (int i = 0; i < spawnedRod.RodGuides.Guides.Count; i++)
        {
            lineRenderer.SetPosition(
                i + (fishingMethodType.Value == FishingMethodType.Spinning ? 1 : 2),
                spawnedRod.RodGuides.Guides[i].position
            );
        }

        // The last point is always the reel's line anchor, whatever the method.
        lineRenderer.SetPosition(positionCount - 1, spawnedReel.RopeAnchorOnRoller.position);
    }

    /// <summary>
    /// Objects are removed from the shared list before they are destroyed, while the references are
    /// still set; each field is nulled so the next update can rebuild.
    /// </summary>
    private void CleanupRemoteEquipment()
    {
        if (spawnedLure != null)
        {
            distanceSourceObjects.Remove(spawnedLure);
        }

        if (spawnedHook != null)
        {
            distanceSourceObjects.Remove(spawnedHook.gameObject);
        }

        if (spawnedRod != null)
        {
            Destroy(spawnedRod.gameObject);
            spawnedRod = null;
        }

        if (spawnedReel != null)
        {
            Destroy(spawnedReel.gameObject);
            spawnedReel = null;
        }

        if (spawnedBobber != null)
        {
            Destroy(spawnedBobber.gameObject);
            spawnedBobber = null;
        }

        if (spawnedHook != null)
        {
            Destroy(spawnedHook.gameObject);
            spawnedHook = null;
        }

        if (spawnedLure != null)
        {
            Destroy(spawnedLure.gameObject);
            spawnedLure = null;
        }

        if (spawnedBait != null)
        {
            Destroy(spawnedBait.gameObject);
            spawnedBait = null;
        }
    }

    /// <summary>
    /// Runs on the server; despawning there removes the networked object for all clients, and their
    /// OnStopClient then destroys the remote equipment.
    /// </summary>
    [ServerRpc]
    public void DespawnRPC()
    {
        Despawn();
    }
}
