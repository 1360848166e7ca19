/*
 * While placing, each physics step casts a ray up to 5 units from the eye object along the
 * placement camera's forward against the Terrain layer. On a hit it moves the tent to the hit
 * point, tilts it to the surface normal, reapplies the stored yaw, and tints it green or red
 * depending on the overlap check; on a miss it sits at the eye and turns black. Update turns the
 * yaw with Q and E, and F finalises placement once, raising the item-placed event. While enabled,
 * the teleport event moves the player to spawnerPoint.
 */
using Obvious.Soap;
using UFS3;
using UnityEngine;

public class TentController : MonoBehaviourExtended
{
    [SerializeField] private GameObjectVariable player;
    [SerializeField] private ScriptableEventNoParam OnTeleport;
    [SerializeField] private ScriptableEventItemData OnItemPlaced;
    [SerializeField] private GameObjectVariable eyeObject;
    [SerializeField] private GameObjectVariable placementCamGameObject;
    /// <summary>
    /// Yaw in degrees, kept across frames so it can be reapplied after every normal-based tilt.
    /// </summary>
    [SerializeField] private float eulerY;
    [OwnComponent(ComponentSearchType.ThisGameObject)]
    private Collider collider;
    [OwnComponent(ComponentSearchType.ThisGameObject)]
    private MeshRenderer meshRenderer;
    public Transform spawnerPoint;
    /// <summary>
    /// Starts true; once F clears it, both Update and FixedUpdate return early, so placement ends
    /// only once.
    /// </summary>
    private bool isPlacing = true;
    private BaseItemData itemData;

    /// <summary>
    /// Write-only; the placed event carries whatever was set here, or null if nothing was.
    /// </summary>
    public BaseItemData ItemData
    {
        set => itemData = value;
    }

    private void Start()
    {
        EulerYUpdate(eulerY);
    }

    private void OnEnable()
    {
        OnTeleport.OnRaised += OnTeleport_OnRaised;
    }

    private void OnTeleport_OnRaised()
    {
        // Quaternion.identity also resets the player's rotation, not only its position.
        player.Value.transform.SetPositionAndRotation(spawnerPoint.position, Quaternion.identity);
    }

    private void OnDisable()
    {
        OnTeleport.OnRaised -= OnTeleport_OnRaised;
    }

    private void EulerYUpdate(float yAngle)
    {
        // Only the local y angle is replaced, so the x and z tilt from the surface normal stays.
        Vector3 eulerAngles = transform.localEulerAngles;
        eulerAngles.y = yAngle;
        transform.localEulerAngles = eulerAngles;
    }

    private void Update()
    {
        if (!isPlacing) return;

        // 90 degrees per second; at 60 fps that is 1.5 degrees per frame while a key is held.
        float speed = 90f * Time.deltaTime;

        if (Input.GetKey(KeyCode.Q))
        {
            eulerY += speed;
            EulerYUpdate(eulerY);
        }

        if (Input.GetKey(KeyCode.E))
        {
            eulerY -= speed;
            EulerYUpdate(eulerY);
        }

        // canPutOnGround comes from the last FixedUpdate, so F is ignored while the tent shows red
        // or black.
        if (Input.GetKeyDown(KeyCode.F) && canPutOnGround)
        {
            isPlacing = false;

            // Detaching keeps the tent where it was put instead of following its former parent.
            transform.parent = null;
            // Sets the HDRP surface type to opaque with full white, and ValidateMaterial reapplies
            // the material's keywords after the property change.
            meshRenderer.material.SetFloat("_SurfaceType", 0);
            meshRenderer.material.SetColor("_BaseColor", new Color(1f, 1f, 1f, 1f));
            UnityEngine.Rendering.HighDefinition.HDMaterial.ValidateMaterial(meshRenderer.material);

            OnItemPlaced.Raise(itemData);
        }
    }

    private bool canPutOnGround;

    private void FixedUpdate()
    {
        if (!isPlacing) return;

        Vector3 eyePos = eyeObject.Value.transform.position;
        Vector3 direction = placementCamGameObject.Value.transform.forward;

        // Reset every step so a missed ray or a blocked spot never leaves placement allowed.
        canPutOnGround = false;

        if (Physics.Raycast(eyePos, direction, out RaycastHit hit, 5f, LayerMask.GetMask("Terrain")))
        {
            transform.position = hit.point;
            // Rotates the tent's up axis onto the hit normal, and EulerYUpdate then restores the
            // player's yaw.
            transform.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);

            EulerYUpdate(eulerY);

            // The box sits at the tent and uses half the extents, so the ground it stands on does
            // not count; any other terrain inside it counts as blocked.
            Collider[] result = Physics.OverlapBox(collider.bounds.center, collider.bounds.extents / 2, transform.rotation, LayerMask.GetMask("Terrain"));

            // Any terrain collider in the box blocks placement.
            if (result.Length != 0)
            {
                meshRenderer.material.SetColor("_BaseColor", new Color(1f, 0f, 0f, .5f));
            }
            else
            {
                meshRenderer.material.SetColor("_BaseColor", new Color(0f, 1f, 0f, .5f));
                canPutOnGround = true;
            }
        }
        else
        {
            transform.position = eyePos;
            meshRenderer.material.SetColor("_BaseColor", new Color(0f, 0f, 0f, .5f));
        }
    }
}
