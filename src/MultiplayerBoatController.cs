/*
 * Keeps a networked boat in step with the local boat on the owning client, and shows that boat to
 * the other clients. On the owner it follows the local BoatController, hides its own model and
 * colliders, and sends the lights state to the server, which stores it in a SyncVar. On other
 * clients it shows the model, mirrors the lights and spins the propeller. It also sets engine
 * pitch and volume from a velocity it measures in FixedUpdate. Those remote copies switch their
 * solid collider off after they spawn, after a take-boat event, or after a large jump, and switch
 * it back on only once the overlap box is clear. Static events report start and stop, split by
 * owner and non-owner.
 */
using System.Collections;
using FishNet.Object;
using FishNet.Object.Synchronizing;
using Obvious.Soap;
using UnityEngine;

public class MultiplayerBoatController : NetworkBehaviour
{
    [SerializeField] Transform model;
    [SerializeField] CapsuleCollider collisionCollider;
    [SerializeField] BoxCollider overlapCollider;
    [SerializeField] ScriptableEventGameObject OnTakeBoatEvent;
    [SerializeField] LayerMask collisionDetectLayer;
    [SerializeField] Transform boatLights;
    [SerializeField] Transform propeller;
    [SerializeField] AudioSource audioSource;

    /// <summary>
    /// Set only on the owner by Init; while it is null, UpdateLocal does nothing and the networked
    /// boat stays where it spawned.
    /// </summary>
    BoatController boatController;
    /// <summary>
    /// Position at the previous physics step on non-owners. It starts at the origin, so the first
    /// step after spawn is measured from there.
    /// </summary>
    Vector3 lastPosition;
    Vector3 velocity;
    Transform boatLightsLocal;

    /// <summary>
    /// Written on the server by UpdateSyncVars from the owner's local lights state; non-owners read
    /// it to show or hide their own boat lights.
    /// </summary>
    public readonly SyncVar<bool> isLightsOn = new SyncVar<bool>();

    public static event System.Action<MultiplayerBoatController> OnStartLocal;
    public static event System.Action<MultiplayerBoatController> OnStartRemote;
    public static event System.Action<MultiplayerBoatController> OnStopLocal;
    public static event System.Action<MultiplayerBoatController> OnStopRemote;


    public override void OnStartClient()
    {
        base.OnStartClient();

        if (base.IsOwner)
        {
            OnStartLocal?.Invoke(this);
        }
        else
        {
            // The handler ignores which boat was taken, so any raised take-boat event restarts the
            // collision grace period on this remote copy; OnStopClient removes the subscription.
            OnTakeBoatEvent.OnRaised += OnTakeBoatEvent_OnRaised;
            StartCoroutine(DisableCollisionCoroutine());

            OnStartRemote?.Invoke(this);
        }
    }

    public override void OnStopClient()
    {
        base.OnStopClient();

        if (base.IsOwner)
        {
            OnStopLocal?.Invoke(this);
        }
        else
        {
            OnTakeBoatEvent.OnRaised -= OnTakeBoatEvent_OnRaised;

            OnStopRemote?.Invoke(this);
        }
    }

    void OnTakeBoatEvent_OnRaised(GameObject boat)
    {
        if (base.IsOwner) return;

        // Stopping the running coroutine first keeps only one grace period alive; otherwise an
        // older one could switch the collider back on early.
        StopAllCoroutines();
        StartCoroutine(DisableCollisionCoroutine());
    }

    public void Init(BoatController boatController)
    {
        if (!base.IsOwner) return;

        this.boatController = boatController;

        // The owner already sees and collides with its local BoatController, so the networked
        // copy's model and both colliders are hidden.
        model.gameObject.SetActive(false);
        collisionCollider.gameObject.SetActive(false);
        overlapCollider.gameObject.SetActive(false);

        // This can be null if that child does not exist, and UpdateLocal then reports the lights
        // as off.
        boatLightsLocal = boatController.transform.Find("boat lights root");
    }

    public void Deinit()
    {
        if (!base.IsOwner) return;

        DespawnRPC();
    }

    private void FixedUpdate()
    {
        DetectLargePerStepMovement();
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
        if (boatController == null) return;

        transform.SetPositionAndRotation(boatController.transform.position, boatController.transform.rotation);

        // The assignment sets the owner's copy at once and passes the same bool to the server RPC.
        // That RPC is sent every frame.
        UpdateSyncVars(
           isLightsOn.Value = boatLightsLocal != null ? boatLightsLocal.gameObject.activeSelf : false
        );
    }

    void UpdateRemote()
    {
        model.gameObject.SetActive(true);

        boatLights.gameObject.SetActive(isLightsOn.Value);

        float rotationSpeed = 800f;
        propeller.Rotate(Vector3.forward, rotationSpeed * Time.deltaTime, Space.Self);

        UpdateRemoteSounds();
    }

    void UpdateRemoteSounds()
    {
        audioSource.gameObject.SetActive(true);

        // Get the magnitude of the velocity vector
        float speed = velocity.magnitude;

        // Define min and max values for normalization
        float minSpeed = 0f; // Minimum speed
        float maxSpeed = 10f; // Maximum speed
        float minPitch = 0.5f; // Minimum pitch multiplier
        float maxPitch = 1f; // Maximum pitch multiplier

        // Normalize speed between 0 and 1
        float normalizedSpeed = Mathf.Clamp01((speed - minSpeed) / (maxSpeed - minSpeed));

        // Map the normalized speed to the desired pitch range
        audioSource.pitch = Mathf.Lerp(minPitch, maxPitch, normalizedSpeed);
        audioSource.volume = Mathf.Lerp(0.5f, 1f, normalizedSpeed);
    }

    bool IsColliderOverlapping()
    {
        // The local center and size are carried through the collider's rotation and scale, so the
        // box matches the collider however the boat lies on the water.
        Vector3 center = overlapCollider.transform.TransformPoint(overlapCollider.center);
        // BoxCollider.size is a full size in local units, so it is multiplied by the world scale
        // and halved to get the half extents.
        Vector3 halfExtents = Vector3.Scale(overlapCollider.size, overlapCollider.transform.lossyScale) * 0.5f;
        Quaternion orientation = overlapCollider.transform.rotation;
        // Trigger colliders are ignored, so only solid colliders on collisionDetectLayer keep the
        // grace period going.
        Collider[] hitColliders = Physics.OverlapBox(center, halfExtents, orientation, collisionDetectLayer, QueryTriggerInteraction.Ignore);

        return hitColliders.Length > 0;
    }

    void DrawBoxDebugLines(Vector3 center, Vector3 halfExtents, Quaternion rotation, Color color)
    {
        Vector3[] corners = new Vector3[8];

        // Define the local corner positions
        Vector3 xAxis = rotation * Vector3.right * halfExtents.x;
        Vector3 yAxis = rotation * Vector3.up * halfExtents.y;
        Vector3 zAxis = rotation * Vector3.forward * halfExtents.z;

        corners[0] = center + xAxis + yAxis + zAxis; // Top-Right-Forward
        corners[1] = center + xAxis + yAxis - zAxis; // Top-Right-Backward
        corners[2] = center + xAxis - yAxis + zAxis; // Bottom-Right-Forward
        corners[3] = center + xAxis - yAxis - zAxis; // Bottom-Right-Backward
        corners[4] = center - xAxis + yAxis + zAxis; // Top-Left-Forward
        corners[5] = center - xAxis + yAxis - zAxis; // Top-Left-Backward
        corners[6] = center - xAxis - yAxis + zAxis; // Bottom-Left-Forward
        corners[7] = center - xAxis - yAxis - zAxis; // Bottom-Left-Backward

        // Draw lines between corners
        Debug.DrawLine(corners[0], corners[1], color, 10f); // Right face - edge 1
        Debug.DrawLine(corners[1], corners[3], color, 10f); // Right face - edge 2
        Debug.DrawLine(corners[3], corners[2], color, 10f); // Right face - edge 3
        Debug.DrawLine(corners[2], corners[0], color, 10f); // Right face - edge 4

        Debug.DrawLine(corners[4], corners[5], color, 10f); // Left face - edge 1
        Debug.DrawLine(corners[5], corners[7], color, 10f); // Left face - edge 2
        Debug.DrawLine(corners[7], corners[6], color, 10f); // Left face - edge 3
        Debug.DrawLine(corners[6], corners[4], color, 10f); // Left face - edge 4

        Debug.DrawLine(corners[0], corners[4], color, 10f); // Top face - edge 1
        Debug.DrawLine(corners[1], corners[5], color, 10f); // Top face - edge 2
        Debug.DrawLine(corners[2], corners[6], color, 10f); // Bottom face - edge 1
        Debug.DrawLine(corners[3], corners[7], color, 10f); // Bottom face - edge 2
    }

    void DetectLargePerStepMovement()
    {
        if (base.IsOwner) return;

        // Get the current position
        Vector3 currentPosition = this.transform.position;

        // Calculate the displacement
        Vector3 displacement = currentPosition - lastPosition;
        float distance = displacement.magnitude; // Calculate the Euclidean distance

        // Update the last position for the next step detection
        lastPosition = currentPosition;

        // Check if the distance exceeds the threshold
        if (distance > 2f)
        {
            StopAllCoroutines();
            StartCoroutine(DisableCollisionCoroutine());
        }

        float deltaTime = Time.fixedDeltaTime;
        // Velocity is the displacement divided by the fixed step: 0.1 units in 0.02 seconds gives
        // 5 units per second. The guard skips the division when the step is zero.
        if (deltaTime > 0)
            velocity = displacement / deltaTime;
    }

    /// <summary>
    /// Switches the solid collider off and waits 5 seconds. It then checks the overlap box every 2
    /// seconds and switches the collider back on only when nothing solid overlaps it. The overlap
    /// collider stays active afterwards.
    /// </summary>
    IEnumerator DisableCollisionCoroutine()
    {
        collisionCollider.gameObject.SetActive(false);

        overlapCollider.gameObject.SetActive(true);
        yield return new WaitForSeconds(5f);

        while (IsColliderOverlapping())
            yield return new WaitForSeconds(2f);

        collisionCollider.gameObject.SetActive(true);
    }

    /// <summary>
    /// The owner calls this through Deinit, and the server then despawns the object on the network.
    /// </summary>
    [ServerRpc]
    public void DespawnRPC()
    {
        Despawn();
    }

    [ServerRpc]
    void UpdateSyncVars(bool isLightsOn)
    {
        this.isLightsOn.Value = isLightsOn;
    }
}
