/*
 * Copies the lobby held by the LobbyManager on the same GameObject into a serialized scriptable
 * lobby variable, so other code can read the current lobby from that asset. Five lobby events
 * (enter success or failure, leave, create success or failure) all lead to one refresh. The
 * listeners are added in OnEnable and removed in OnDisable, which relies on Awake having already
 * fetched the manager.
 */
using Heathen.SteamworksIntegration;
using UnityEngine;

public class LobbyObserver : MonoBehaviour
{
    [SerializeField]
    private ScriptableLobbyDataVariable scriptable_variable_LobbyData;

    private LobbyManager lobbyManager;

    /// <summary>
    /// Each handler ignores its argument and rereads the manager's Lobby, so failures and successes
    /// are handled the same way.
    /// </summary>
    private void LobbyEnterSuccess(LobbyData lobbyData)
    {
        RefreshLobbyData();
    }

    private void LobbyEnterFailed(Steamworks.EChatRoomEnterResponse response)
    {
        RefreshLobbyData();
    }

    private void OnLobbyLeave()
    {
        RefreshLobbyData();
    }

    private void OnLobbyCreated(LobbyData lobbyData)
    {
        RefreshLobbyData();
    }

    private void OnLobbyCreateFailed(Steamworks.EResult result)
    {
        RefreshLobbyData();
    }

    private void Awake()
    {
        // Unity runs Awake before OnEnable, and OnEnable uses the manager stored here.
        lobbyManager = GetComponent<LobbyManager>();
    }

    private void OnEnable()
    {
        lobbyManager.evtEnterSuccess.AddListener(LobbyEnterSuccess);
        lobbyManager.evtEnterFailed.AddListener(LobbyEnterFailed);
        lobbyManager.evtLeave.AddListener(OnLobbyLeave);
        lobbyManager.evtCreated.AddListener(OnLobbyCreated);
        lobbyManager.evtCreateFailed.AddListener(OnLobbyCreateFailed);
    }

    private void OnDisable()
    {
        lobbyManager.evtEnterSuccess.RemoveListener(LobbyEnterSuccess);
        lobbyManager.evtEnterFailed.RemoveListener(LobbyEnterFailed);
        lobbyManager.evtLeave.RemoveListener(OnLobbyLeave);
        lobbyManager.evtCreated.RemoveListener(OnLobbyCreated);
        lobbyManager.evtCreateFailed.RemoveListener(OnLobbyCreateFailed);
    }

    private void RefreshLobbyData()
    {
        // Writes only when the value differs, so an event that leaves the lobby unchanged, such as
        // a failed create, does not reassign the variable.
        if (scriptable_variable_LobbyData.Value != lobbyManager.Lobby)
        {
            scriptable_variable_LobbyData.Value = lobbyManager.Lobby;
        }
    }
}
