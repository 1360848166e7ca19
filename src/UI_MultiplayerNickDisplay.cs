/*
 * Draws floating name labels on screen for other connected players and for boats spawned by other
 * players. Static boat start and stop events fill the boat list, while the player list is pruned
 * and refilled every frame from the network manager's client table. Each frame, every entry's
 * label is cloned from a hidden template when needed, filled with the owner's proxy profile name,
 * and moved to the screen point above the avatar or boat. Player labels also show a crown when the
 * lobby owner's Steam ID matches. Once no client is running, all labels are destroyed and both
 * lists are emptied.
 */
using System.Collections.Generic;
using System.Linq;
using FishNet.Connection;
using FishNet.Managing;
using FishNet.Object;
using Heathen.SteamworksIntegration;
using Obvious.Soap;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_MultiplayerNickDisplay : MonoBehaviour
{
    /// <summary>
    /// One entry per remote client that has a label. It is dropped once its client, proxy or avatar
    /// goes away.
    /// </summary>
    private class RemotePlayerInfo
    {
        public int clientID;
        public FishNetSpawnerProxy proxy;
        public MultiplayerAvatarControler avatar;
        public TMP_Text text;
        public Image crown;
    }

    /// <summary>
    /// Boat entry. Proxy, avatar, text and crown start null and are filled lazily in
    /// UpdateRemoteBoatsNicks.
    /// </summary>
    private class RemoteBoatInfo
    {
        public NetworkConnection owner;
        public FishNetSpawnerProxy proxy;
        public MultiplayerAvatarControler avatar;
        public MultiplayerBoatController boat;
        public TMP_Text text;
        public Image crown;
    }

    /// <summary>
    /// Every player and boat label is cloned from this hidden label, under the same parent, and is
    /// then positioned with screen-point coordinates.
    /// </summary>
    [SerializeField]
    private TMP_Text textTemplate;

    [SerializeField]
    private ScriptableLobbyDataVariable scriptable_variable_LobbyData;

    private List<RemotePlayerInfo> remotePlayers = new List<RemotePlayerInfo>();

    private List<RemoteBoatInfo> remoteBoats = new List<RemoteBoatInfo>();

    /// <summary>
    /// First registered network manager, or null when none exist. Update checks this before any
    /// list work.
    /// </summary>
    private NetworkManager NetworkManager
    {
        get
        {
            if (NetworkManager.Instances.Count <= 0)
            {
                return null;
            }
            return NetworkManager.Instances[0];
        }
    }

    /// <summary>
    /// Subscribed only while the component is enabled, so a boat that starts while it is disabled
    /// gets no entry.
    /// </summary>
    private void MultiplayerBoatController_OnStartRemote(MultiplayerBoatController multiplayerBoatController)
    {
        remoteBoats.Add(new RemoteBoatInfo
        {
            owner = multiplayerBoatController.Owner,
            proxy = null,
            avatar = null,
            boat = multiplayerBoatController,
            text = null
        });
    }

    /// <summary>
    /// Destroys the boat's label if one was made. A boat with no entry is ignored.
    /// </summary>
    private void MultiplayerBoatController_OnStopRemote(MultiplayerBoatController multiplayerBoatController)
    {
        RemoteBoatInfo remoteBoatInfo = remoteBoats.FirstOrDefault(element => element.boat == multiplayerBoatController);
        if (remoteBoatInfo != null)
        {
            if (remoteBoatInfo.text != null)
            {
                Object.Destroy(remoteBoatInfo.text.gameObject);
            }
            remoteBoats.Remove(remoteBoatInfo);
        }
    }

    private void Start()
    {
        // Hiding the template keeps it off screen. Each clone is activated explicitly instead.
        textTemplate.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        // Paired with OnDisable so that the static events don't keep calling a disabled or
        // destroyed component.
        MultiplayerBoatController.OnStartRemote += MultiplayerBoatController_OnStartRemote;
        MultiplayerBoatController.OnStopRemote += MultiplayerBoatController_OnStopRemote;
    }

    private void OnDisable()
    {
        MultiplayerBoatController.OnStartRemote -= MultiplayerBoatController_OnStartRemote;
        MultiplayerBoatController.OnStopRemote -= MultiplayerBoatController_OnStopRemote;
    }

    private void Update()
    {
        // Unity's bool conversion also treats a destroyed manager as absent, so stopping the
        // client or losing the manager clears every label.
        if (!NetworkManager || !NetworkManager.IsClientStarted)
        {
            if (remotePlayers != null)
            {
                foreach (RemotePlayerInfo remotePlayer in remotePlayers)
                {
                    if (remotePlayer?.text != null)
                    {
                        Object.Destroy(remotePlayer.text.gameObject);
                    }
                }
                remotePlayers.Clear();
            }
            if (remoteBoats != null)
            {
                foreach (RemoteBoatInfo remoteBoat in remoteBoats)
                {
                    if (remoteBoat?.text != null)
                    {
                        Object.Destroy(remoteBoat.text.gameObject);
                    }
                }
                remoteBoats.Clear();
            }
        }
        else
        {
            // Pruning and refilling come before the nick updates, because UpdateRemotePlayersNicks
            // reads proxy, avatar, text and crown without null checks.
            UpdateRemotePlayersList();
            UpdateRemotePlayersNicks();
            UpdateRemoteBoatsNicks();
        }
    }

    private void UpdateRemotePlayersList()
    {
        // Removals are gathered first because the list can't be changed while it is being
        // enumerated.
        List<RemotePlayerInfo> playersToRemove = new List<RemotePlayerInfo>();
        foreach (RemotePlayerInfo remotePlayer in remotePlayers)
        {
            // An entry is dropped if its id has left the client table, its connection is invalid,
            // or its proxy or avatar was destroyed.
            if (!NetworkManager.ClientManager.Clients.ContainsKey(remotePlayer.clientID) || !NetworkManager.ClientManager.Clients[remotePlayer.clientID].IsValid || remotePlayer.proxy == null || remotePlayer.avatar == null)
            {
                playersToRemove.Add(remotePlayer);
            }
        }
        foreach (RemotePlayerInfo item in playersToRemove)
        {
            if (item.text != null)
            {
                Object.Destroy(item.text.gameObject);
            }
            remotePlayers.Remove(item);
        }

        (NetworkManager.IsServerStarted ? NetworkManager.ServerManager.Clients : NetworkManager.ClientManager.Clients).ToList().ForEach(element =>
        {
            // The host reads the server's table and a pure client reads its own. The local
            // connection is skipped by matching its client id.
            if (element.Value.IsValid && element.Value.ClientId != NetworkManager.ClientManager.Connection.ClientId)
            {
                int clientId = element.Key;
                if (!remotePlayers.Any(p => p.clientID == clientId))
                {
                    // A client gets a label only once both components are among its owned objects.
                    // For example, a client whose avatar isn't spawned yet stays unlisted and is
                    // checked again next frame.
                    FishNetSpawnerProxy proxy = element.Value.Objects.FirstOrDefault(networkObject => networkObject.GetComponent<FishNetSpawnerProxy>() != null)?.GetComponent<FishNetSpawnerProxy>();
                    MultiplayerAvatarControler avatar = element.Value.Objects.FirstOrDefault(networkObject => networkObject.GetComponent<MultiplayerAvatarControler>() != null)?.GetComponent<MultiplayerAvatarControler>();
                    if (proxy != null && avatar != null)
                    {
                        // The crown is the first Image found in the activated clone's children.
                        TMP_Text label = Object.Instantiate(textTemplate, textTemplate.transform.parent);
                        label.gameObject.SetActive(true);
                        remotePlayers.Add(new RemotePlayerInfo
                        {
                            clientID = clientId,
                            proxy = proxy,
                            avatar = avatar,
                            text = label,
                            crown = label.GetComponentInChildren<Image>()
                        });
                    }
                }
            }
        });
    }

    private void UpdateRemotePlayersNicks()
    {
        foreach (RemotePlayerInfo remotePlayer in remotePlayers)
        {
            // This runs every frame, so profile name and lobby owner changes show at once.
            remotePlayer.text.text = remotePlayer.proxy.ProfileName;
            remotePlayer.crown.gameObject.SetActive(IsLobbyOwner(remotePlayer.proxy.SteamID));
            PlaceTextAboveObject(remotePlayer.text, remotePlayer.avatar.gameObject);
        }
    }

    private void UpdateRemoteBoatsNicks()
    {
        foreach (RemoteBoatInfo remoteBoat in remoteBoats)
        {
            // A boat that fails these checks keeps its last label state. Only OnStopRemote or a
            // stopped client removes it.
            if (remoteBoat.owner != null && remoteBoat.owner.IsValid && remoteBoat != null && remoteBoat.boat != null && remoteBoat.boat.IsSpawned)
            {
                // Proxy and avatar may not be spawned yet when the boat starts, or may be destroyed
                // and spawned again, so the lookup is retried each frame until both are found and
                // then cached.
                remoteBoat.proxy = remoteBoat.proxy != null ? remoteBoat.proxy : remoteBoat.owner.Objects.FirstOrDefault(networkObject => networkObject.GetComponent<FishNetSpawnerProxy>() != null)?.GetComponent<FishNetSpawnerProxy>();
                remoteBoat.avatar = remoteBoat.avatar != null ? remoteBoat.avatar : remoteBoat.owner.Objects.FirstOrDefault(networkObject => networkObject.GetComponent<MultiplayerAvatarControler>() != null)?.GetComponent<MultiplayerAvatarControler>();
                if (remoteBoat.proxy != null && remoteBoat.avatar != null)
                {
                    if (remoteBoat.text == null)
                    {
                        remoteBoat.text = Object.Instantiate(textTemplate, textTemplate.transform.parent);
                        // Shown before the crown lookup, which skips an inactive copy of the hidden template.
                        remoteBoat.text.gameObject.SetActive(true);
                        remoteBoat.crown = remoteBoat.text.GetComponentInChildren<Image>();
                    }
                    remoteBoat.text.text = "Property of " + remoteBoat.proxy.ProfileName;
                    // Boat labels never show the crown.
                    remoteBoat.crown.gameObject.SetActive(false);
                    PlaceTextAboveObject(remoteBoat.text, remoteBoat.boat.gameObject);
                    // The label is hidden after placement while the owner's avatar is in the
                    // vehicle or vehicleFishing state. PlaceTextAboveObject reactivates it next
                    // frame before this check runs again.
                    if (remoteBoat.avatar.State == SoapCustomVariable.State.vehicle || remoteBoat.avatar.State == SoapCustomVariable.State.vehicleFishing)
                    {
                        remoteBoat.text.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the Nickname of the first lobby member whose Steam ID matches, or "PlayerUnknown"
    /// when there is no match or the lobby data is invalid.
    /// </summary>
    private string GetPlayerName(ulong SteamID)
    {
        string result = "PlayerUnknown";
        if (scriptable_variable_LobbyData.Value.IsValid)
        {
            foreach (LobbyMemberData member in scriptable_variable_LobbyData.Value.Members)
            {
                LobbyMemberData current = member;
                if (current.user.SteamId == SteamID)
                {
                    result = current.user.Nickname;
                    break;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns false for invalid lobby data, so no crown is shown outside a valid lobby.
    /// </summary>
    private bool IsLobbyOwner(ulong SteamID)
    {
        if (scriptable_variable_LobbyData.Value.IsValid)
        {
            return scriptable_variable_LobbyData.Value.Owner.user.SteamId == SteamID;
        }
        return false;
    }

    /// <summary>
    /// Hides the label when there is no main camera, when the target is beyond viewRange, or when
    /// it is behind the camera. Otherwise it projects and scales the label.
    /// </summary>
    private void PlaceTextAboveObject(TMP_Text text, GameObject gameObject, float verticalOffset = 2f, float viewRange = 50f)
    {
        if (Camera.main == null)
        {
            text.gameObject.SetActive(false);
            return;
        }
        float distance = Vector3.Distance(Camera.main.transform.position, gameObject.transform.position);
        if (distance > viewRange)
        {
            text.gameObject.SetActive(false);
            return;
        }
        text.gameObject.SetActive(true);
        Vector3 direction = (gameObject.transform.position - Camera.main.transform.position).normalized;
        // The dot of the camera's forward vector with a unit direction is the cosine of the angle
        // between them. A negative value means the target is more than 90 degrees off the view
        // direction, where the projected point would not sit over the object.
        float facing = Vector3.Dot(Camera.main.transform.forward, direction);
        if (facing < 0f)
        {
            text.gameObject.SetActive(false);
            return;
        }
        // Projects a point verticalOffset units above the object's pivot to screen space.
        text.transform.position = Camera.main.WorldToScreenPoint(gameObject.transform.position + Vector3.up * verticalOffset);
        // Scale shrinks linearly with distance. For example, 0 m gives 1, 25 m gives 0.75 and 50 m
        // gives 0.5, since the distance here never exceeds viewRange.
        text.transform.localScale = Vector3.Lerp(Vector3.one, new Vector3(0.5f, 0.5f, 0.5f), distance / viewRange);
    }
}
