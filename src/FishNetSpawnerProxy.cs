using FishNet.Object;
using FishNet.Object.Synchronizing;
using Heathen.SteamworksIntegration;
using UnityEngine;

/// <summary>
/// The player object each connection gets. The owner syncs its Steam ID and profile name, and spawns
/// the network prefabs that the spawners request through the spawn event, owned by this connection.
/// </summary>
public class FishNetSpawnerProxy : NetworkBehaviour
{
    [SerializeField] private ScriptableEventNetworkObjectSpawn OnNetworkObjectSpawn;
    [SerializeField] private PlayerProfile playerProfile;

    public readonly SyncVar<ulong> steamID = new();
    public readonly SyncVar<string> profileName = new("");

    public bool ClientStarted { get; private set; }
    public ulong SteamID => steamID.Value;
    public string ProfileName => profileName.Value;

    public override void OnStartClient()
    {
        base.OnStartClient();
        ClientStarted = true;
        if (!IsOwner) return;

        OnNetworkObjectSpawn.OnRaised += OnNetworkObjectSpawn_OnRaised;
        SetIdentity(SteamSettings.Initialized ? UserData.Me.SteamId : 0, playerProfile ? playerProfile.Name : "");
    }

    public override void OnStopClient()
    {
        base.OnStopClient();
        ClientStarted = false;
        OnNetworkObjectSpawn.OnRaised -= OnNetworkObjectSpawn_OnRaised;
    }

    private void OnDestroy()
    {
        if (OnNetworkObjectSpawn) OnNetworkObjectSpawn.OnRaised -= OnNetworkObjectSpawn_OnRaised;
    }

    private void OnNetworkObjectSpawn_OnRaised(NetworkObjectSpawn request)
    {
        SpawnRPC(request.prefabName, request.position, request.rotation);
    }

    [ServerRpc]
    private void SetIdentity(ulong steamID, string profileName)
    {
        this.steamID.Value = steamID;
        this.profileName.Value = profileName;
    }

    /// <summary>
    /// Runs on the server: instantiates the named network prefab at the pose, owned by this proxy's owner.
    /// </summary>
    [ServerRpc]
    private void SpawnRPC(string prefabName, Vector3 position, Quaternion rotation)
    {
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogWarning($"(FishNetSpawnerProxy) No network prefab named '{prefabName}'.");
            return;
        }
        Spawn(Instantiate(prefab, position, rotation), Owner);
    }
}
