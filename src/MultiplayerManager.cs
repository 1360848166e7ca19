using Coffee.UIEffects;
using DG.Tweening;
using FishNet.Component.Spawning;
using FishNet.Connection;
using FishNet.Managing;
using FishNet.Object;
using FishNet.Transporting;
using Heathen.Steamworks;
using Michsky.UI.Heat;
using Unity.Mathematics;
using UnityEngine;
using Obvious.Soap;
using System.Linq;
using Michsky.LSS;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static FishNet.Managing.NetworkManager;

/// <summary>
/// State machine advanced from Update. Each ChangeState raises the matching static event. The path
/// runs Offline, then EnteringMap on lobby ready, then EnteringSession once the map loads, then
/// InSession when the local spawner proxy starts. A dropped client moves InSession to HostChange.
/// Timeouts or losing the map or lobby lead to LeavingSession, then Offline.
/// </summary>
public class MultiplayerManager : MonoBehaviour
{
    /// <summary>
    /// These events are static and outlive any instance, so subscribers must remove their own
    /// handlers.
    /// </summary>
    public static event System.Action OnOffline;
    public static event System.Action OnEnteringMap;
    public static event System.Action OnEnteringSession;
    public static event System.Action OnInSession;
    public static event System.Action OnHostChange;
    public static event System.Action OnLeaveingSession;

    public enum State
    {
        Offline,
        EnteringMap,
        EnteringSession,
        InSession,
        HostChange,
        LeavingSession,
    }

    /// <summary>
    /// With the defaults of 10 and 15, a stalled connection warns at 10 s and leaves at 15 s. A
    /// kick time below this value leaves without the warning.
    /// </summary>
    [Tooltip("Time (in seconds) allowed for connection attempts before showing a warning popup")]
    [SerializeField] private float connectAttemptWarning = 10;

    [Tooltip("Time (in seconds) allowed for connection attempts before closing multiplayer and kicking the player")]
    [SerializeField] private float connectAttemptKick = 15;

    // Scriptable variables and events
    [SerializeField] private ScriptableLobbyDataVariable scriptable_variable_LobbyData;
    [SerializeField] private ScriptableEventNoParam onLobbyReadyClick;
    [SerializeField] private ScriptableEventNoParam onServerDisconnectClick;
    [SerializeField] private ScriptableEventNoParam OnConnectionLost;
    [SerializeField] private ScriptableEventNoParam OnConnectionTimeout;
    [SerializeField] private ScriptableEventNoParam OnLeavingServer;

    private State state = State.Offline;

    /// <summary>
    /// Always uses the first NetworkManager instance.
    /// </summary>
    private NetworkManager NetworkManager => NetworkManager.Instances[0];

    /// <summary>
    /// Cached from FishNet callbacks so the "fully" checks can tell Stopping from Stopped.
    /// </summary>
    private LocalConnectionState serverConnectionState = LocalConnectionState.Stopped;
    private LocalConnectionState clientConnectionState = LocalConnectionState.Stopped;

    private float connectAttemptTimer;
    private bool connectAttemptWarningDisplayed;

    //These variable are used to start the host or the client from the inspector
    private bool isDebugHostRunning = false;
    /// <summary>
    /// Set only by StartHost or StartClient. These sessions have no lobby and are exempt from
    /// IsLobbyInvalid.
    /// </summary>
    private bool isDebugClientRunning = false;

    // **************************
    // Events
    // **************************

    private void OnLobbyReadyClick_OnRaised()
    {
        // Only change scene if we're already in a lobby.
        if (state != State.Offline) return;

        // Needs a valid lobby whose "Map" metadata is non-empty. Otherwise nothing happens and the
        // state stays Offline.
        if (scriptable_variable_LobbyData.Value.IsValid)
        {
            // Inactive objects are searched as well.
            ChapterManager chapterManager = FindFirstObjectByType<ChapterManager>(FindObjectsInactive.Include);

            if (chapterManager)
            {
                if (scriptable_variable_LobbyData.Value.GetMetadata().TryGetValue("Map", out string mapname))
                {
                    if (!string.IsNullOrEmpty(mapname))
                    {
                        //Set the manager's state and wait for the map scene to finish loading
                        ChangeState(State.EnteringMap);

                        //Trigger chapter loading from ChapterManager
                        ChapterManager.ChapterItem chapterItem = chapterManager.chapters.FirstOrDefault(c => c.chapterID == mapname);
                        // ChangeState runs before onPlay, so listeners see EnteringMap before the
                        // chapter load starts. If no chapterID matches, no load is triggered.
                        chapterItem?.onPlay?.Invoke();
                    }
                }
            }
        }
    }

    private void OnServerDisconnectClick_OnRaised()
    {
        // Ignored when offline or already leaving, so Leave and OnLeavingServer run once per exit.
        if (state == State.Offline || state == State.LeavingSession) return;

        if (scriptable_variable_LobbyData.Value.IsValid)
        {
            scriptable_variable_LobbyData.Value.Leave();
        }

        OnLeavingServer.Raise();

        // The actual shutdown happens at the start of the next Update, in TransitionTo_Offline.
        ChangeState(State.LeavingSession);
    }

    /// <summary>
    /// The parameter hides the state field. Only the connection state is read here.
    /// </summary>
    private void ServerManager_OnServerConnectionState(ServerConnectionStateArgs state)
    {
        serverConnectionState = state.ConnectionState;
    }

    private void ClientManager_OnClientConnectionState(ClientConnectionStateArgs state)
    {
        clientConnectionState = state.ConnectionState;
    }

    // **************************
    // MonoBehaviour functions
    // **************************

    private void OnEnable()
    {
        onLobbyReadyClick.OnRaised += OnLobbyReadyClick_OnRaised;
        onServerDisconnectClick.OnRaised += OnServerDisconnectClick_OnRaised;

        NetworkManager.ServerManager.OnServerConnectionState += ServerManager_OnServerConnectionState;
        NetworkManager.ClientManager.OnClientConnectionState += ClientManager_OnClientConnectionState;
    }

    private void OnDisable()
    {
        onLobbyReadyClick.OnRaised -= OnLobbyReadyClick_OnRaised;
        onServerDisconnectClick.OnRaised -= OnServerDisconnectClick_OnRaised;

        NetworkManager.ServerManager.OnServerConnectionState -= ServerManager_OnServerConnectionState;
        NetworkManager.ClientManager.OnClientConnectionState -= ClientManager_OnClientConnectionState;
    }

    private void Update()
    {
        // Order matters. A LeavingSession set at the end of one frame is shut down at the start of
        // the next, and connections are started before InSession is checked.
        TransitionTo_Offline();
        TransitionTo_EnteringSession();
        SetHostAndClientConnection();
        TransitionTo_InSession();
        TransitionTo_HostChange();
        TransitionTo_LeavingSession();
    }

    // **************************
    // Public functions
    // **************************

    public void StartHost()
    {
        // Starts a direct Tugboat host without a Steam lobby. Allowed only from Offline, with the
        // map loaded and both sides fully stopped.
        if (state != State.Offline) return;
        if (!IsMapSceneLoaded()) return;
        if (!IsServerFullyDisconnected()) return;
        if (!IsClientFullyDisconnected()) return;

        if (isDebugHostRunning == true || isDebugClientRunning == true) return;
        isDebugHostRunning = true;

        FishySteamworks.FishySteamworks steamworksTransport = NetworkManager.GetComponent<FishySteamworks.FishySteamworks>();
        FishNet.Transporting.Tugboat.Tugboat tugboatTransport = NetworkManager.GetComponent<FishNet.Transporting.Tugboat.Tugboat>();

        // Only Tugboat stays enabled, and it becomes the active transport.
        steamworksTransport.enabled = false;
        tugboatTransport.enabled = true;

        NetworkManager.TransportManager.Transport = tugboatTransport;

        NetworkManager.ServerManager.StartConnection();
        NetworkManager.ClientManager.StartConnection();

        // The debug flag keeps the missing lobby from kicking this session. TransitionTo_InSession
        // completes the entry.
        ChangeState(State.EnteringSession);
    }

    public void StartClient()
    {
        if (state != State.Offline) return;
        if (!IsMapSceneLoaded()) return;
        if (!IsServerFullyDisconnected()) return;
        if (!IsClientFullyDisconnected()) return;

        if (isDebugHostRunning == true || isDebugClientRunning == true) return;
        isDebugClientRunning = true;

        FishySteamworks.FishySteamworks steamworksTransport = NetworkManager.GetComponent<FishySteamworks.FishySteamworks>();
        FishNet.Transporting.Tugboat.Tugboat tugboatTransport = NetworkManager.GetComponent<FishNet.Transporting.Tugboat.Tugboat>();

        steamworksTransport.enabled = false;
        tugboatTransport.enabled = true;

        NetworkManager.TransportManager.Transport = tugboatTransport;

        NetworkManager.ClientManager.StartConnection();

        ChangeState(State.EnteringSession);
    }

    public void StopHostClient()
    {
        // Only an InSession session started by StartHost or StartClient can be stopped here.
        if (state != State.InSession) return;

        if (isDebugHostRunning == false && isDebugClientRunning == false) return;
        isDebugHostRunning = false;
        isDebugClientRunning = false;

        if (NetworkManager.IsServerStarted)
        {
            // True sends a disconnect message to connected clients.
            NetworkManager.ServerManager.StopConnection(true);
        }

        if (NetworkManager.IsClientStarted)
        {
            NetworkManager.ClientManager.StopConnection();
        }

        // Goes straight to Offline, skipping LeavingSession, so OnLeaveingSession is not raised.
        ChangeState(State.Offline);
    }

    // **************************
    // FSM transitions and checks
    // **************************

    private void TransitionTo_Offline()
    {
        //Exiting multiplayer from InSession state
        if (state == State.LeavingSession)
        {
            //Stop transport connection
            StopFishNet();

            // The lobby may already have been left by OnServerDisconnectClick_OnRaised. IsValid
            // guards the second call.
            if (scriptable_variable_LobbyData.Value.IsValid)
            {
                scriptable_variable_LobbyData.Value.Leave();
            }

            // Reset so the next attempt gets a full timeout and can show the warning again, and
            // so a debug session that ended here neither blocks StartHost/StartClient nor exempts a
            // later lobby session from IsLobbyInvalid.
            connectAttemptTimer = 0;
            connectAttemptWarningDisplayed = false;
            isDebugHostRunning = false;
            isDebugClientRunning = false;

            ChangeState(State.Offline);
        }
    }

    private void TransitionTo_EnteringSession()
    {
        //Exiting the Menu scene, proceed to enter a multiplay session
        if (state == State.EnteringMap && IsMapSceneLoaded())
        {
            ChangeState(State.EnteringSession);
        }
    }

    private void SetHostAndClientConnection()
    {
        //Idle and waiting for connection until InSession
        if (state == State.EnteringSession || state == State.HostChange)
        {
            //Start host or client when the map scene has loaded
            if (IsMapSceneLoaded())
            {
                //Only attempt outgoing connections when we have previously left a session
                if (scriptable_variable_LobbyData.Value.IsValid && IsServerFullyDisconnected() && IsClientFullyDisconnected())
                {
                    //Connecting to host (Retry attempt every frame until we time out/succeed)
                    FishySteamworks.FishySteamworks steamworksTransport = NetworkManager.GetComponent<FishySteamworks.FishySteamworks>();
                    // A debug session may have left Tugboat active; lobby sessions connect over Steam.
                    steamworksTransport.enabled = true;
                    NetworkManager.TransportManager.Transport = steamworksTransport;
                    // The Steam client address is the lobby owner's user ID. It is set even when
                    // this machine is the owner.
                    steamworksTransport.SetClientAddress(scriptable_variable_LobbyData.Value.Owner.user.id.ToString());
                    Debug.Log("(MultiplayerManager) Starting connection to host ID: " + scriptable_variable_LobbyData.Value.Owner.user.id.ToString());

                    // In HostChange this also picks the new host: whoever the lobby reports as
                    // owner starts the server.
                    if (scriptable_variable_LobbyData.Value.IsOwner)
                    {
                        //Start server & client
                        NetworkManager.ServerManager.StartConnection();
                        NetworkManager.ClientManager.StartConnection();
                    }
                    else
                    {
                        //Start client
                        NetworkManager.ClientManager.StartConnection();
                    }
                }
            }
        }
    }

    private void TransitionTo_InSession()
    {
        //Make sure we're in an appropriate state
        if (state == State.EnteringSession || state == State.HostChange)
        {
            //Make sure map scene is loaded
            if (IsMapSceneLoaded())
            {
                //Check for active and ready ClientManager and ServerManager connections
                //Client connection must be always valid, server connection must be
                //valid only if the server is already hosted and not if this conneciton
                //is a new attempt to host a new match.
                bool isClientValid = NetworkManager.IsClientStarted && IsClientFullyConnected();
                bool isServerValid = NetworkManager.IsServerStarted ? IsServerFullyConnected() : true;

                if (isClientValid && isServerValid)
                {
                    //Check our client connection to make sure we are compleltly done
                    //connecting to the server/host and are ready to interact.
                    NetworkConnection clientConnection = NetworkManager.ClientManager.Connection;
                    // InSession also needs this connection's first object to carry a
                    // FishNetSpawnerProxy that has started.
                    NetworkObject clientFirstObject = clientConnection.FirstObject;

                    FishNetSpawnerProxy spawnerProxy;
                    if (clientFirstObject != null && clientFirstObject.TryGetComponent(out spawnerProxy))
                    {
                        if (spawnerProxy.ClientStarted)
                        {
                            ChangeState(State.InSession);
                        }
                    }
                }
            }
        }
    }

    private void TransitionTo_HostChange()
    {
        //Host was closed unexpectedly and client needs to change host
        if (state == State.InSession && !IsClientFullyConnected())
        {
            // Stops both sides so SetHostAndClientConnection can reconnect once they are fully
            // disconnected.
            StopFishNet();

            ChangeState(State.HostChange);
        }
    }

    private void TransitionTo_LeavingSession()
    {
        //When connecting (EnteringSession or HostChange), track the connection timer
        if (state == State.EnteringSession || state == State.HostChange)
        {
            // The timer accumulates across EnteringSession and HostChange. It resets in every
            // other state, so in InSession only the map and lobby checks below can end the
            // session.
            connectAttemptTimer += Time.deltaTime;
        }
        else
        {
            connectAttemptTimer = 0;
        }


        //Here we check disconnection stuff
        if (state == State.EnteringSession || state == State.InSession || state == State.HostChange)
        {
            //Connecting: Connection time out before connection -- display warning popup
            //InSession: Connection warning time out during gameplay -- display warning popup
            if (connectAttemptTimer >= connectAttemptWarning && !connectAttemptWarningDisplayed)
            {
                // The flag resets only in TransitionTo_Offline, so the warning shows at most once
                // per session, including a later HostChange.
                OnConnectionTimeout.Raise();
                connectAttemptWarningDisplayed = true;
            }
            //Connecting: Connnection time out -- return to main menu
            //InSession: Connnection time out -- return to main menu
            else if (connectAttemptTimer >= connectAttemptKick)
            {
                OnConnectionLost.Raise();
                ChangeState(State.LeavingSession);
            }
            //Otherwise we can check other kick cases
            else
            {
                // Losing the map scene or, outside debug sessions, the lobby ends the session. A
                // visible loading screen also counts as the map not loaded.
                if (!IsMapSceneLoaded() || IsLobbyInvalid())
                {
                    OnConnectionLost.Raise();
                    ChangeState(State.LeavingSession);
                }
            }
        }



        //Local functions
        //--------------------------------

        bool IsLobbyInvalid()
        {
            // Debug sessions have no lobby, so they are never treated as invalid here.
            return !scriptable_variable_LobbyData.Value.IsValid && isDebugHostRunning == false && isDebugClientRunning == false;
        }
    }

    // **************************
    // FSM utility functions
    // **************************

    private bool IsMapSceneLoaded()
    {
        Scene scene = SceneManager.GetActiveScene();

        bool res = false;
        // The map counts as loaded only when the active scene is loaded, no loading screen exists
        // and the scene is neither "Main Menu" nor "Gameplay".
        if (LSS_LoadingScreen.instance == null && scene.isLoaded)
        {
            if (!scene.name.Equals("Main Menu") && !scene.name.Equals("Gameplay"))
            {
                res = true;
            }
        }
        return res;
    }

    private bool IsServerFullyDisconnected()
    {
        // IsServerStarted being false is not enough. The cached state must also be Stopped or
        // StoppedError, so Stopping still counts as busy.
        return !NetworkManager.IsServerStarted && (serverConnectionState == LocalConnectionState.Stopped ||
               serverConnectionState == LocalConnectionState.StoppedError);
    }

    private bool IsServerFullyConnected()
    {
        return NetworkManager.IsServerStarted && serverConnectionState == LocalConnectionState.Started;
    }

    private bool IsClientFullyDisconnected()
    {
        return !NetworkManager.IsClientStarted && (clientConnectionState == LocalConnectionState.Stopped || 
               clientConnectionState == LocalConnectionState.StoppedError);
    }

    private bool IsClientFullyConnected()
    {
        return NetworkManager.IsClientStarted && clientConnectionState == LocalConnectionState.Started;
    }

    private void StopFishNet()
    {
        //Connection timeout
        if (NetworkManager.IsClientStarted)
        {
            NetworkManager.ClientManager.StopConnection();
        }

        if (NetworkManager.IsServerStarted)
        {
            NetworkManager.ServerManager.StopConnection(true);
        }
    }

    /// <summary>
    /// Raises the event on every call, even if the state is unchanged. Handlers already see the new
    /// state.
    /// </summary>
    private void ChangeState(State newState)
    {
        Debug.Log($"(MultiplayerManager) Change state to {newState}");

        state = newState;

        switch (state)
        {
            case State.Offline: OnOffline?.Invoke(); break;
            case State.EnteringMap: OnEnteringMap?.Invoke(); break;
            case State.EnteringSession: OnEnteringSession?.Invoke(); break;
            case State.InSession: OnInSession?.Invoke(); break;
            case State.HostChange: OnHostChange?.Invoke(); break;
            case State.LeavingSession: OnLeaveingSession?.Invoke(); break;
        }
    }
}
