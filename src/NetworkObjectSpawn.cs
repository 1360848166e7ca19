using UnityEngine;

/// <summary>
/// A request to spawn a network prefab by name at a pose, owned by the requesting player.
/// </summary>
public struct NetworkObjectSpawn
{
    public string prefabName;
    public Vector3 position;
    public Quaternion rotation;

    public NetworkObjectSpawn(string prefabName, Vector3 position, Quaternion rotation)
    {
        this.prefabName = prefabName;
        this.position = position;
        this.rotation = rotation;
    }
}
