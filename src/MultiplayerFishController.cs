/*
 * Mirrors a local fish over the network. Each frame the owner copies the local FishController's
 * pose and sends its ID and weight to the server, which stores them in SyncVars. Other clients
 * build a scaled model once both values are valid. While the owner's avatar is in the collectFish
 * state, they stop transform sync and hang the fish from the avatar's hook with a joint, and they
 * restore both otherwise. Deinit asks the server to despawn the fish, either at once or after a
 * delay tied to this object.
 */
using System.Linq;
using DG.Tweening;
using FishNet.Object;
using FishNet.Object.Synchronizing;
using UnityEngine;

public class MultiplayerFishController : NetworkBehaviour
{
    [SerializeField] FishDatabase fishDatabase;
    [SerializeField] FishNet.Component.Transforming.NetworkTransform networkTransform;
    [SerializeField] Rigidbody rb;
    [SerializeField] ConfigurableJoint joint;

    FishController localFishController;
    GameObject remoteFishModel;
    FishModelBindings remoteFishModelBindings;
    MultiplayerAvatarControler remoteAvatarControler; // This is the owner's avatar, the connected remote one will be found on none owner

    /// <summary>
    /// -1 marks an unset value; non-owners build no model until the ID is non-negative and the
    /// weight is positive.
    /// </summary>
    public readonly SyncVar<int> fishID = new SyncVar<int>(-1);
    public readonly SyncVar<float> fishWeight = new SyncVar<float>(-1f);

    public static event System.Action<MultiplayerFishController> OnStartLocal;

    public override void OnStartClient()
    {
        if (!base.IsOwner) return;

        base.OnStartClient();

        OnStartLocal?.Invoke(this);
    }

    public override void OnStopClient()
    {
        base.OnStopClient();

        CleanupRemoteFishModel();
    }

    public void Init(FishController fishController)
    {
        if (!base.IsOwner) return;

        localFishController = fishController;
    }

    public void Deinit(float delay = 0f)
    {
        if (!base.IsOwner) return;

        // Kills any earlier delayed despawn aimed at this object, so repeated calls do not stack.
        DOTween.Kill(gameObject);

        if (delay <= 0f)
        {
            DespawnRPC();
        }
        else
        {
            DOVirtual.DelayedCall(delay, () =>
            {
                // The delayed call can fire after this component has been destroyed; Unity's null
                // check skips the RPC in that case.
                if (!this) return;

                DespawnRPC();
            })
            .SetTarget(gameObject)
            .SetLink(gameObject);
        }
    }

    private void Update()
    {
        if (base.IsOwner)
        {
            UpdateLocal();
        }
        else
        {
            UpdateRemote();
        }
    }

    void UpdateLocal()
    {
        if (localFishController == null || localFishController.FishData == null) return;

        transform.SetPositionAndRotation(localFishController.transform.position, localFishController.transform.rotation);

        UpdateSyncVars(localFishController.FishData.ID, localFishController.FishData.Weight);
    }

    void UpdateRemote()
    {
        UpdateRemoteFishModel();

        FishCatchState();
    }

    void UpdateRemoteFishModel()
    {
        if (remoteFishModel != null) return;
        if (fishID.Value < 0 || fishWeight.Value <= 0) return;

        // Initialize Transform and Model *****
        FishData localFishData = fishDatabase.GetNewInstanceByID(fishID.Value);

        remoteFishModel = Instantiate(localFishData.GetModel(0), transform);

        // The model's scale is the species' LWR curve at the synced weight, multiplied by 1.73.
        // For example, a curve value of 0.5 gives a uniform scale of 0.865.
        float scaleFactor = localFishData.LWR.Evaluate(fishWeight.Value) * 1.73f;
        remoteFishModel.transform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
        remoteFishModel.transform.localPosition = Vector3.zero;

        // Bindings
        remoteFishModelBindings = remoteFishModel.GetComponent<FishModelBindings>();
        remoteFishModelBindings.TailSetEnable(false);

        // Destroy instance data as we no longer need it
        Destroy(localFishData);
    }

    void FishCatchState()
    {
        // The owner's avatar is looked up among the owner's objects, and looked up again whenever
        // it is missing or no longer spawned.
        if (remoteAvatarControler == null || !remoteAvatarControler.IsSpawned)
            remoteAvatarControler = base.Owner.Objects.FirstOrDefault(element => element.GetComponent<MultiplayerAvatarControler>() != null)?.GetComponent<MultiplayerAvatarControler>();

        if (remoteAvatarControler != null && remoteAvatarControler.IsSpawned && remoteAvatarControler.State == SoapCustomVariable.State.collectFish)
        {
            // While the fish is held, transform sync is off so that the joint and physics place it
            // instead of network updates.
            networkTransform.SetSynchronizePosition(false);
            networkTransform.SetSynchronizeRotation(false);
            remoteAvatarControler.Waga.SetText(fishWeight.Value);

            // isKinematic also serves as the "attached" flag, so the joint is set up once per
            // catch and released once afterwards.
            if (rb.isKinematic)
            {
                rb.isKinematic = false;

                Vector3 anchorData = remoteFishModel.transform.localPosition;
                // The jaw offset is multiplied by the model's uniform scale. With the model at the
                // origin, a jaw at (0, 0, 0.2) and a scale of 0.865 give an anchor of (0, 0,
                // 0.173).
                anchorData += remoteFishModelBindings.Jaw.localPosition * remoteFishModel.transform.localScale.x;
                joint.anchor = anchorData;
                joint.connectedBody = remoteAvatarControler.Waga.hookRbody;
            }
        }
        else
        {
            networkTransform.SetSynchronizePosition(true);
            networkTransform.SetSynchronizeRotation(true);

            if (!rb.isKinematic)
            {
                rb.isKinematic = true;
                joint.connectedBody = null;
            }
        }
    }

    void CleanupRemoteFishModel()
    {
        if (remoteFishModel != null)
        {
            Destroy(remoteFishModel);
            remoteFishModel = null;
        }
    }

    [ServerRpc]
    public void UpdateSyncVars(int fishID, float fishWeight)
    {
        this.fishID.Value = fishID;
        this.fishWeight.Value = fishWeight;
    }

    [ServerRpc]
    public void DespawnRPC()
    {
        Despawn();
    }
}
