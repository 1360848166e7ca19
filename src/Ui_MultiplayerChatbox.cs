/*
 * Runs an in-game chat panel. It shows typed messages, lobby chat from other Steam members, system
 * notices for lobby joins and leaves and for FishNet connection changes, and fish-catch
 * announcements. Outgoing chat and catches are written to the local box, then serialized as
 * ChatMessageData JSON and sent through LobbyManager. Incoming lobby messages are parsed back, and
 * our own are skipped because they were already shown locally. A chat button fades the panel in
 * and out; while it is hidden, incoming chat appears as rising, fading copies of a template text,
 * and OnDisable removes every handler that OnEnable adds.
 */
using DG.Tweening;
using FishNet.Connection;
using FishNet.Managing;
using FishNet.Transporting;
using Heathen.SteamworksIntegration;
using Obvious.Soap;
using System;
using System.Collections;
using System.Linq;
using System.Text;
using TankAndHealerStudioAssets;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_MultiplayerChatbox : MonoBehaviour
{
    // Networking
    [Serializable]
    public struct ChatMessageData
    {
        /// <summary>
        /// The receiver shows the lobby sender's name rather than this value, and uses it only to
        /// reject payloads with an empty username.
        /// </summary>
        public string username;
        public string message;
        /// <summary>
        /// The style is sent as an int because JsonUtility writes public fields; 0 is bold, 1 is
        /// error and 2 is green.
        /// </summary>
        public int styleIndex;


        public ChatMessageData(string username, string message, UltimateChatBox.ChatStyle chatStyle)
        {
            this.username = username;
            this.message = message;
            this.styleIndex = GetStyleIndex(chatStyle);
        }
        /// <summary>
        /// Any index outside 0..2 falls back to bold; for example, a payload with styleIndex 7 is
        /// shown in bold.
        /// </summary>
        public UltimateChatBox.ChatStyle GetStyle()
        {
            switch (styleIndex)
            {
                case 0: return UltimateChatBoxStyles.boldUsername;
                case 1: return UltimateChatBoxStyles.errorUsername;
                case 2: return UltimateChatBoxStyles.greenUsername;
                default: return UltimateChatBoxStyles.boldUsername;
            }
        }

        /// <summary>
        /// A style matching none of the three maps to 0, so after a round trip over the network it
        /// arrives as bold.
        /// </summary>
        public static int GetStyleIndex(UltimateChatBox.ChatStyle chatStyle)
        {
            if (chatStyle.Equals(UltimateChatBoxStyles.boldUsername)) return 0;
            if (chatStyle.Equals(UltimateChatBoxStyles.errorUsername)) return 1;
            if (chatStyle.Equals(UltimateChatBoxStyles.greenUsername)) return 2;

            return 0;
        }
    }

    private LobbyManager lobbyManager;
    /// <summary>
    /// The first access searches the scene, and later accesses reuse the cached reference.
    /// </summary>
    private LobbyManager LobbyManager => lobbyManager = lobbyManager ?? FindFirstObjectByType<LobbyManager>();

    [SerializeField]
    private ScriptableLobbyDataVariable scriptable_variable_LobbyData;

    /// <summary>
    /// Returns the first registered NetworkManager, or null when none exists.
    /// </summary>
    private NetworkManager NetworkManager => NetworkManager.Instances.Count > 0 ? NetworkManager.Instances[0] : null;

    // Tools
    [SerializeField]
    private UltimateChatBox ultimateChatBox;

    [SerializeField]
    private CanvasGroup chatCanvasGroup;

    [SerializeField]
    private BoolVariable isChatButtonPressed;

    [SerializeField]
    private BoolVariable isChatCancelButtonPressed;

    [SerializeField]
    private ScriptableEventFishData onFishCatch;

    [SerializeField]
    private BoolVariable IsChatboxActive; // This is to see if the player's chatbox is active

    /// <summary>
    /// Records whether the panel has been faded in. It decides whether incoming chat also gets a
    /// fading copy and whether the input field may stay enabled.
    /// </summary>
    private bool chatIsVisible = false;


    // Fading Messsages
    [SerializeField]
    private Transform fadingMessageParent;
    /// <summary>
    /// Clones of this template become the fading messages, and ClearFadingMessages never destroys
    /// the template itself.
    /// </summary>
    [SerializeField]
    private TMP_Text fadingMessage;




    // SteamworkIntegration
    #region Events



    private void OnUserJoinedLobby(UserData user)
    {
        ultimateChatBox.RegisterChat("System", $"{user.Name} has joined the lobby.", UltimateChatBoxStyles.errorUsername);
    }

    private void OnUserLeftLobby(UserLobbyLeaveData leaveData)
    {
        ultimateChatBox.RegisterChat("System", $"{leaveData.user.Name} has left the lobby.", UltimateChatBoxStyles.errorUsername);
    }

    private void OnChatMsgReceived(LobbyChatMsg msg)
    {
        // Get our own Steam ID only once
        Steamworks.CSteamID ourSteamID = SteamSettings.Initialized ? UserData.Me.id : default;

        // Skip if the message is from us
        if (msg.sender.id == ourSteamID) return;

        try
        {
            // The payload bytes are decoded as UTF-8 JSON; malformed data throws, the catch below
            // logs it, and the message is dropped.
            string json = Encoding.UTF8.GetString(msg.data);
            ChatMessageData chatMsg = JsonUtility.FromJson<ChatMessageData>(json);

            // The displayed name always comes from the lobby member who sent the message
            string senderName = msg.sender.Name;
            if (string.IsNullOrWhiteSpace(senderName)) senderName = "Unknown Player";

            // Check for null or empty to ensure we only process valid messages
            if (!string.IsNullOrWhiteSpace(chatMsg.username) && !string.IsNullOrWhiteSpace(chatMsg.message))
            {
                // The style comes from the sender's payload, so an unknown index shows as bold.
                ultimateChatBox.RegisterChat(senderName, chatMsg.message, chatMsg.GetStyle());

                // If chat is not visible, show it as a fading message
                if (!chatIsVisible)
                {
                    AddFadingMessage(senderName, chatMsg.message, chatMsg.GetStyle());
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogWarning($"Failed to parse chat message: {ex.Message}");
        }
    }

    #endregion

    // Fishnet Integration
    #region Events
    private void ClientManager_OnRemoteConnectionState(RemoteConnectionStateArgs remoteConnection)
    {
        // A coroutine is used because the remote player's Steam ID may not be set yet when the
        // connection event fires.
        StartCoroutine(WaitForSteamIDInitalization(remoteConnection));
    }
    private IEnumerator WaitForSteamIDInitalization(RemoteConnectionStateArgs remoteConnection)
    {
        ulong steamID = 0;
        // The loop polls every 0.2 seconds until the timer passes 3, which is about 15 checks over
        // roughly 3 seconds.
        float timeoutDuration = 3;
        float timer = 0;
        float waitTime = 0.2f;

        // If the connection id is unknown, the loop is skipped, steamID stays 0, and no notice is
        // posted.
        if (NetworkManager.ClientManager.Clients.TryGetValue(remoteConnection.ConnectionId, out NetworkConnection connection))
        {
            while (timer < timeoutDuration)
            {
                // A SteamID of 0 on the proxy means it has not been assigned yet, so polling
                // continues.
                FishNetSpawnerProxy spawnerObject = connection.Objects.FirstOrDefault(obj =>
                        obj.GetComponent<FishNetSpawnerProxy>() != null)?.GetComponent<FishNetSpawnerProxy>();

                // Check if the player object was found
                if (spawnerObject != null)
                {
                    if (spawnerObject.SteamID > 0)
                    {
                        steamID = spawnerObject.SteamID;
                        break;
                    }
                }

                timer += waitTime;
                yield return new WaitForSeconds(waitTime);
            }
        }

        if (steamID > 0)
        {
            LobbyMemberData member = scriptable_variable_LobbyData.Value.Members.FirstOrDefault(x => x.user.id.m_SteamID == steamID);

            // A notice is posted only when a lobby member with this Steam ID and a non-empty name
            // is found.
            if (!string.IsNullOrEmpty(member.user.Name))
            {
                // Started reads as connected, and every other connection state is reported as
                // leaving.
                if (remoteConnection.ConnectionState == RemoteConnectionState.Started)
                {
                    ultimateChatBox.RegisterChat("System", $"{member.user.Name} has connected to server.", UltimateChatBoxStyles.errorUsername);
                }
                else
                {
                    ultimateChatBox.RegisterChat("System", $"{member.user.Name} has left the server.", UltimateChatBoxStyles.errorUsername);
                }
            }
        }
    }

    /// <summary>
    /// Announces the local player's own session start, using the placeholder name when Steam is not
    /// initialized.
    /// </summary>
    private void MultiplayerManager_OnInSession()
    {
        string username = "Unknown Player";

        if (SteamSettings.Initialized) username = UserData.Me.Name;

        ultimateChatBox.RegisterChat("System", $"{username} has connected to server.", UltimateChatBoxStyles.errorUsername);
    }

    /// <summary>
    /// Mirrors the session-start notice for the local player leaving.
    /// </summary>
    private void MultiplayerManager_OnLeaveingSession()
    {
        string username = "Unknown Player";

        if (SteamSettings.Initialized) username = UserData.Me.Name;

        ultimateChatBox.RegisterChat("System", $"{username} has left the server.", UltimateChatBoxStyles.errorUsername);
    }

    private void MultiplayerManager_OnHostChange()
    {
        ultimateChatBox.RegisterChat("System", $"Lobby owner left, starting host migration.", UltimateChatBoxStyles.errorUsername);
    }
    #endregion

    private void OnFishCatch_OnRaised(FishData fishData)
    {
        // This will only work with steamworks
        string username = "Unknown Player";

        if (SteamSettings.Initialized) username = UserData.Me.Name;

        // F2 rounds the weight to two decimals, so 3.456 becomes "3.46 kg".
        string message = $"Caught a {fishData.FishName}, weighing {fishData.Weight:F2} kg";

        ultimateChatBox.RegisterChat(username, message, UltimateChatBoxStyles.greenUsername);

        // The catch is always shown locally, but it is broadcast only while a lobby exists.
        if (LobbyManager.HasLobby)
        {
            string json = JsonUtility.ToJson(new ChatMessageData(username, message, UltimateChatBoxStyles.greenUsername));
            LobbyManager.SendChatMessage(json);
        }
    }


    // Monobehaviour
    private void Start()
    {
        // The panel starts hidden with input disabled, which matches chatIsVisible starting false.
        ultimateChatBox.DisableInputField();
        chatCanvasGroup.alpha = 0;
    }

    private void OnEnable()
    {
        // Technical
        isChatButtonPressed.OnValueChanged += IsChatButtonPressed_OnValueChanged;
        isChatCancelButtonPressed.OnValueChanged += IsChatCancelButtonPressed_OnValueChanged;

        // Chat Box
        ultimateChatBox.OnInputFieldSubmitted += UltimateChatBox_OnInputFieldSubmitted;
        ultimateChatBox.OnInputFieldEnabled += UltimateChatBox_OnInputFieldEnabled;
        ultimateChatBox.OnInputFieldDisabled += UltimateChatBox_OnInputFieldDisabled;

        // On Steam
        LobbyManager.evtUserJoined.AddListener(OnUserJoinedLobby);
        LobbyManager.evtUserLeft.AddListener(OnUserLeftLobby);
        LobbyManager.evtChatMsgReceived.AddListener(OnChatMsgReceived);

        // On Server
        if (NetworkManager) NetworkManager.ClientManager.OnRemoteConnectionState += ClientManager_OnRemoteConnectionState;
        MultiplayerManager.OnInSession += MultiplayerManager_OnInSession;
        MultiplayerManager.OnLeaveingSession += MultiplayerManager_OnLeaveingSession;
        MultiplayerManager.OnHostChange += MultiplayerManager_OnHostChange;



        // Events
        onFishCatch.OnRaised += OnFishCatch_OnRaised;
    }

    private void OnDisable()
    {
        // Technical
        isChatButtonPressed.OnValueChanged -= IsChatButtonPressed_OnValueChanged;
        isChatCancelButtonPressed.OnValueChanged -= IsChatCancelButtonPressed_OnValueChanged;

        // Chat Box
        ultimateChatBox.OnInputFieldSubmitted -= UltimateChatBox_OnInputFieldSubmitted;
        ultimateChatBox.OnInputFieldEnabled -= UltimateChatBox_OnInputFieldEnabled;
        ultimateChatBox.OnInputFieldDisabled -= UltimateChatBox_OnInputFieldDisabled;

        // On Steam
        LobbyManager.evtUserJoined.RemoveListener(OnUserJoinedLobby);
        LobbyManager.evtUserLeft.RemoveListener(OnUserLeftLobby);
        LobbyManager.evtChatMsgReceived.RemoveListener(OnChatMsgReceived);

        // On Server
        if (NetworkManager) NetworkManager.ClientManager.OnRemoteConnectionState -= ClientManager_OnRemoteConnectionState;
        MultiplayerManager.OnInSession -= MultiplayerManager_OnInSession;
        MultiplayerManager.OnLeaveingSession -= MultiplayerManager_OnLeaveingSession;
        MultiplayerManager.OnHostChange -= MultiplayerManager_OnHostChange;

        // Events
        onFishCatch.OnRaised -= OnFishCatch_OnRaised;

    }

    /// <summary>
    /// Only a press (true) toggles the panel, and a release is ignored. Both branches disable the
    /// input field, so opening the panel does not start typing. Opening also clears the fading
    /// copies, because the full history is now visible.
    /// </summary>
    private void IsChatButtonPressed_OnValueChanged(bool isPressed)
    {
        if (isPressed)
        {
            // Technical
            if (chatIsVisible)
            {
                chatIsVisible = false;
                ultimateChatBox.DisableInputField();
                // Animation
                DOTween.Kill(chatCanvasGroup);
                chatCanvasGroup.DOFade(0, 0.5f);
            }

            else
            {
                chatIsVisible = true;
                ultimateChatBox.DisableInputField();
                // Animation
                DOTween.Kill(chatCanvasGroup);
                chatCanvasGroup.DOFade(1, 0.5f);


                ClearFadingMessages();
            }
        }
    }


    private void IsChatCancelButtonPressed_OnValueChanged(bool isPressed)
    {
        // A cancel press is ignored unless the input field is currently active.
        if (!IsChatboxActive.Value) return;

        // Removes any pending cancel sequence (its target is this component), so repeated presses
        // leave at most one.
        DOTween.Kill(this);

        // The disable runs after a delay of roughly one frame, so code that reads IsChatboxActive
        // in the same frame as the cancel press still sees true.
        DOTween.Sequence()
            .AppendInterval(Time.deltaTime)
            .AppendCallback(() =>
            {
                ultimateChatBox.DisableInputField();
                IsChatboxActive.Value = false;
            })
            .SetTarget(this);
    }

    private void UltimateChatBox_OnInputFieldSubmitted(string text)
    {
        // max length
        if (text.Length > 50)
        {
            // Text over 50 characters is cut and marked; a 60-character message becomes its first
            // 50 characters plus "...", 53 in total, while exactly 50 is kept as is.
            text = text.Substring(0, 50) + "...";
        }

        string username = "Unknown Player";

        // If, for somereason, steamworks failed to initalize, display the unknown player name.
        if (SteamSettings.Initialized)
        {
            UserData me = UserData.Me;

            username = me.Name;
        }

        // The message is shown locally right away, and receivers skip their own sender id, so it
        // does not appear twice.
        ultimateChatBox.RegisterChat(username, text, UltimateChatBoxStyles.boldUsername);

        if (LobbyManager.HasLobby)
        {
            // Serialize using JsonUtlity.
            string json = JsonUtility.ToJson(new ChatMessageData(username, text, UltimateChatBoxStyles.boldUsername));
            LobbyManager.SendChatMessage(json);
        }
    }

    private void UltimateChatBox_OnInputFieldEnabled()
    {
        // The input field cannot stay enabled while the panel is hidden, and the shared flag is
        // left untouched.
        if (!chatIsVisible)
        {
            ultimateChatBox.DisableInputField();
            return;
        }

        // Other systems read this shared flag to know the player is typing.
        IsChatboxActive.Value = true;
    }

    private void UltimateChatBox_OnInputFieldDisabled()
    {
        // Keeps the shared flag in step with the field, whatever disabled it.
        IsChatboxActive.Value = false;
    }


    #region Fading Menu
    private void ClearFadingMessages()
    {
        // Children are walked from last to first. Tweens targeted at each clone's GameObject are
        // killed before it is destroyed, so no sequence keeps animating a destroyed object.
        for (int i = fadingMessageParent.childCount - 1; i >= 0; i--)
        {
            Transform child = fadingMessageParent.GetChild(i);

            if (child == fadingMessage.transform) continue;

            DOTween.Kill(child.gameObject);
            Destroy(child.gameObject);
        }
    }

    private void AddFadingMessage(string username, string message, UltimateChatBox.ChatStyle style)
    {
        // The clone is activated explicitly, since the template may sit inactive.
        TMP_Text newMsg = Instantiate(fadingMessage, fadingMessageParent);
        newMsg.gameObject.SetActive(true);
        newMsg.text = $"{username}: {message}";

        // The start height is read from the template, so every clone rises from the same spot, 400
        // units over 6 seconds at constant speed.
        Vector3 originalPosition = fadingMessage.transform.localPosition;
        float distance = 400f;
        float duration = 6f; // Speed

        Sequence seq = DOTween.Sequence();
        seq.SetTarget(newMsg.gameObject);
        seq.Append(newMsg.transform.DOLocalMoveY(originalPosition.y + distance, duration).SetEase(Ease.Linear));
        // The fade waits 1.2 seconds (0.2 × 6) and runs 4.8 seconds, so it ends together with the
        // move at 6 seconds, and then the clone is destroyed.
        seq.Join(newMsg.DOFade(0, duration * 0.8f).SetDelay(duration * 0.2f));
        seq.OnComplete(() => Destroy(newMsg.gameObject));
    }

    /// <summary>
    /// Spawns a fading message with fixed text, whatever the panel's visibility.
    /// </summary>
    public void Debug_AddFadingMessage()
    {
        AddFadingMessage("Debugger", "This is a test fading message.", UltimateChatBoxStyles.boldUsername);
    }
    #endregion
}
