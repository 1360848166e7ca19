using Obvious.Soap;
using UnityEngine;

/// <summary>
/// Obvious Soap event asset that carries a NetworkObjectSpawn request to the local spawner proxy.
/// </summary>
[CreateAssetMenu(fileName = "scriptable_event_NetworkObjectSpawn", menuName = "Soap/ScriptableEvents/" + nameof(NetworkObjectSpawn))]
public class ScriptableEventNetworkObjectSpawn : ScriptableEvent<NetworkObjectSpawn>
{
}
