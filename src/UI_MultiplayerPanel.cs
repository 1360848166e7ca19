/*
 * Drives the Steam lobby menu: it searches for and lists lobbies, checks and creates new ones,
 * joins them, and shows the member list once inside. Button handlers and LobbyManager callbacks
 * only change the private state and the shared fields (foundLobbies, lobbyCode, lobbyListSorting)
 * and then call Refresh. Refresh settles the state against LobbyManager.HasLobby and the selected
 * tab, then rebuilds whichever panel that state selects. Listeners are added in OnEnable and
 * removed in OnDisable, and a coroutine repeats the search every five seconds. Password, start map
 * and country travel as lobby metadata and are read back for the list filter and the in-lobby
 * title.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DG.Tweening;
using FishNet.Connection;
using FishNet.Managing;
using FishNet.Managing.Transporting;
using Heathen.SteamworksIntegration;
using Michsky.UI.Heat;
using Steamworks;
using TMPro;
using UnityEngine;

public class UI_MultiplayerPanel : MonoBehaviour
{
    /// <summary>
    /// Screen the panel is in. JoiningLobby and LeavingLobby are left only by a callback, while
    /// DetermineState may switch between the other states.
    /// </summary>
    public enum State
    {
        LobbySearch,
        LobbyCreate,
        JoiningLobby,
        InLobby,
        LeavingLobby,
        EnteringLocation
    }

    private State state = State.LobbySearch;

    /// <summary>
    /// x is the minimum and y the maximum length, in characters, for both the lobby name and the
    /// password (6 to 30 by default).
    /// </summary>
    [SerializeField] private Vector2Int lobbyNameLength = new Vector2Int(6, 30);

    private LobbyManager lobbyManager;
    /// <summary>
    /// Upper limit passed to every LobbyManager.Search call.
    /// </summary>
    private int maxLobbiesSearchCount = 32;

    [SerializeField] private LocalizationSettings localizationSettings;

    #region Events

    [SerializeField] private Obvious.Soap.ScriptableEventNoParam OnLobbyJoinFail;
    [SerializeField] private Obvious.Soap.ScriptableEventNoParam OnLobbyErrorIncorrectName;
    [SerializeField] private Obvious.Soap.ScriptableEventNoParam OnLobbyErrorDuplicateName;
    [SerializeField] private Obvious.Soap.ScriptableEventNoParam OnLobbyErrorIncorrectPassword;

    #endregion

    #region UI Elements

    [SerializeField] private UnityEngine.UI.Image playerAvatar;
    [SerializeField] private ButtonManager playerName;
    [SerializeField] private PanelManager panelContent;
    [SerializeField] private PanelManager panelContentInLobby;
    [SerializeField] private GameObject hotkeysForPanelContent;
    [SerializeField] private GameObject hotkeysForPanelContentInLobby;
    [SerializeField] private GameObject loadingPleaseWait;

    [Header("LOBBY LIST")] [SerializeField]
    private GameObject lobbyList;

    [SerializeField] private UI_LobbyListItem lobbyListItemTemplate;
    [SerializeField] private GameObject noLobbiesFound;
    [SerializeField] private TMP_InputField inputFieldLobbyName;
    [SerializeField] private TMP_InputField inputFieldLobbyPassword;

    [SerializeField] private SwitchManager switchPrivate;
    [SerializeField] private Dropdown locationDropdown;

    [SerializeField] private TMP_Text lobbyErrorIncorrectName;
    [SerializeField] private TMP_Text lobbyErrorDuplicateName;
    [SerializeField] private TMP_Text lobbyErrorIncorrectPassword;

    [SerializeField] private TMP_Text lobbyName;
    [SerializeField] private GameObject lobbyPlayerList;
    [SerializeField] private UI_LobbyPlayerListItem lobbyPlayerListItemTemplate;
    [SerializeField] private ButtonManager leaveLobbyButton;
    [SerializeField] private ButtonManager readyButton;

    [SerializeField] private ButtonManager leaveServerButton;
    private List<LobbyData> foundLobbies = new List<LobbyData>();

    private int lobbyListSorting = 0; // 0 - Name, 1 - Player Count(asc), 2 - Player Count(desc)
    /// <summary>
    /// Code typed into the search box. It filters the list to lobbies with that password, and it
    /// must match a lobby's password for a join click to go through.
    /// </summary>
    private string lobbyCode = null;

    #endregion

    #region Accessors

    /// <summary>
    /// Looked up on first use and cached, so the handlers in OnEnable can reach it before any other
    /// code has set it.
    /// </summary>
    private LobbyManager LobbyManager
    {
        get
        {
            lobbyManager ??= FindFirstObjectByType<LobbyManager>();
            return lobbyManager;
        }
    }

    /// <summary>
    /// The first FishNet NetworkManager registered, which is read only to learn whether the client
    /// has started.
    /// </summary>
    private NetworkManager NetworkManager => NetworkManager.Instances[0];

    #endregion

    #region UI Elements Functions

    /// <summary>
    /// A tab switch calls Refresh so that DetermineState re-reads panelContent.currentPanelIndex
    /// and moves between LobbySearch and LobbyCreate.
    /// </summary>
    public void PanelContentPanelChanged(int index)
    {
        if (state == State.LobbySearch || state == State.LobbyCreate)
        {
            Refresh();
        }
    }

    /// <summary>
    /// Editing the fields clears the shown errors, and text beyond lobbyNameLength.y is cut off at
    /// once, so a 35-character paste keeps only its first 30.
    /// </summary>
    public void InputFieldLobbyNameValueChanged()
    {
        if (state == State.LobbyCreate)
        {
            HideCreateLobbyErrors();
        }

        if (inputFieldLobbyName.text.Length > lobbyNameLength.y)
        {
            inputFieldLobbyName.text = inputFieldLobbyName.text.Substring(0, lobbyNameLength.y);
        }
    }

    public void InputFieldLobbyPasswordValueChanged()
    {
        if (state == State.LobbyCreate)
        {
            HideCreateLobbyErrors();
        }

        // The password field is capped by the same maximum as the name.
        if (inputFieldLobbyPassword.text.Length > lobbyNameLength.y)
        {
            inputFieldLobbyPassword.text = inputFieldLobbyPassword.text.Substring(0, lobbyNameLength.y);
        }
    }

    /// <summary>
    /// Runs only on the create tab, and only when ShowCreateLobbyErrors finds nothing. It then
    /// fills LobbyManager.createArguments, starts creation and shows the loading state until
    /// LobbyCreationResult reports back.
    /// </summary>
    public void CreateLobbyClick()
    {
        if (state != State.LobbyCreate)
        {
            return;
        }

        if (ShowCreateLobbyErrors())
        {
            return;
        }

        // Set lobby name
        LobbyManager.createArguments.name = inputFieldLobbyName.text;

        // Set lobby type
        LobbyManager.createArguments.type = ELobbyType.k_ELobbyTypePublic;

        // Set lobby player slots
        LobbyManager.createArguments.slots = 10;

        // Clear existing metadata
        LobbyManager.createArguments.metadata.Clear();

        // Set country metadata
        if (LocalizationManager.instance && LocalizationManager.instance.currentLanguageAsset)
        {
            // The country value is the position of the current language in
            // localizationSettings.languages, sent as a string. List.FindIndex yields "-1" when
            // the language is not in that list.
            LobbyManager.createArguments.metadata.Add(new MetadataTemplate()
            {
                key = "Country",
                value = localizationSettings.languages.FindIndex((element) =>
                {
                    return element.languageID == LocalizationManager.instance.currentLanguageAsset.languageID;
                }).ToString()
            });
        }

        // Set password metadata
        if (switchPrivate.isOn)
        {
            // A private lobby is still created as a public Steam lobby. What marks it is this
            // Password entry, which the list filter and the join check look for.
            LobbyManager.createArguments.metadata.Add(new MetadataTemplate()
            {
                key = "Password",
                value = inputFieldLobbyPassword.text
            });
        }

        // Set start location metadata
        ChapterManager chapterManager = FindFirstObjectByType<ChapterManager>(FindObjectsInactive.Include);
        if (chapterManager != null)
        {
            // The dropdown lists only the chapters that are not locked, so its index counts those.
            ChapterManager.ChapterItem chapter = chapterManager.chapters.Where((element) => element.defaultState != ChapterManager.ChapterState.Locked).ElementAt(locationDropdown.index);
            // Stores the chapterID, which RefreshInLobbyPanel later shows beside the lobby name.
            LobbyManager.createArguments.metadata.Add(new MetadataTemplate()
            {
                key = "Map",
                value = chapter.chapterID,
            });
        }

        // The state is set after Create is called and before Refresh, so DetermineState leaves
        // JoiningLobby in place until LobbyCreationResult runs.
        LobbyManager.Create(LobbyCreationResult);
        state = State.JoiningLobby;
        Refresh();
    }

    public void SwitchPrivateValueChanged(bool value)
    {
        if (state == State.LobbyCreate)
        {
            Refresh();
        }
    }

    /// <summary>
    /// A manual refresh only sends the search. The list is redrawn when evtFound calls
    /// LobbyFoundResult.
    /// </summary>
    public void LobbyListRefreshClick()
    {
        if (state != State.LobbySearch)
        {
            return;
        }

        if (SteamSettings.Initialized)
        {
            LobbyManager.Search(maxLobbiesSearchCount);
        }
    }

    /// <summary>
    /// Joins the first lobby, in search-result order, that has a free slot and no Password entry.
    /// If no lobby qualifies, it raises OnLobbyJoinFail instead.
    /// </summary>
    public void LobbyListQuickJoinClick()
    {
        if (state != State.LobbySearch)
        {
            return;
        }

        foreach (LobbyData foundLobby in foundLobbies)
        {
            if (foundLobby.MemberCount < foundLobby.MaxMembers
                && !foundLobby.GetMetadata().TryGetValue("Password", out _))
            {
                LobbyManager.Join(foundLobby);
                state = State.JoiningLobby;
                Refresh();
                return;
            }
        }

        OnLobbyJoinFail.Raise();
    }

    public void LobbyListSortOnValueChanged(int value)
    {
        if (state != State.LobbySearch)
        {
            return;
        }

        lobbyListSorting = value;
        Refresh();
    }

    /// <summary>
    /// Stores the submitted code and redraws the list, which now shows only lobbies whose password
    /// equals it.
    /// </summary>
    public void LobbyListCodeOnSubmit(string value)
    {
        if (state != State.LobbySearch)
        {
            return;
        }

        lobbyCode = value;
        Refresh();
    }

    /// <summary>
    /// Fired by any lobby list item. Full lobbies are refused, and a lobby with a Password entry
    /// needs lobbyCode to be exactly equal to it, so with no code submitted every private lobby is
    /// refused.
    /// </summary>
    private void UI_LobbyListItem_OnJoinLobbyClick(LobbyData lobbyData)
    {
        if (state != State.LobbySearch)
        {
            return;
        }

        if (lobbyData.MemberCount >= lobbyData.MaxMembers)
        {
            Debug.LogWarning("Lobby '" + lobbyData.Name + "' is full.");
            return;
        }

        if (lobbyData.GetMetadata().TryGetValue("Password", out string password))
        {
            if (!string.Equals(lobbyCode, password))
            {
                Debug.LogWarning("Incorrect password for lobby.");
                return;
            }
        }

        LobbyManager.Join(lobbyData);
        state = State.JoiningLobby;
        Refresh();
    }

    /// <summary>
    /// Only asks LobbyManager to leave. The state changes to LobbySearch when evtLeave calls
    /// OnLobbyLeave.
    /// </summary>
    public void OnLeaveLobbyClick()
    {
        if (state != State.InLobby)
        {
            return;
        }

        if (!LobbyManager.HasLobby)
        {
            return;
        }

        LobbyManager.Leave();
    }

    #endregion

    #region CallBacks

    /// <summary>
    /// Success needs both EResult OK and no IO error. Any other outcome raises OnLobbyJoinFail and
    /// returns to the create tab, keeping the form contents for another try.
    /// </summary>
    private void LobbyCreationResult(EResult resultCode, LobbyData lobby, bool ioError)
    {
        if (resultCode == EResult.k_EResultOK && !ioError)
        {
            state = State.InLobby;
        }
        else
        {
            OnLobbyJoinFail.Raise();
            state = State.LobbyCreate;
        }

        Refresh();
    }

    /// <summary>
    /// Replaces the whole cached list. ShowCreateLobbyErrors also uses it for its duplicate-name
    /// check, so that check only knows the lobbies from the latest search.
    /// </summary>
    private void LobbyFoundResult(LobbyData[] lobbies)
    {
        foundLobbies = lobbies.ToList();

        Refresh();
    }

    private void LobbyEnterSuccess(LobbyData lobbyData)
    {
        state = State.InLobby;
        Refresh();
    }

    /// <summary>
    /// A failed join always lands on LobbySearch, which DetermineState then adjusts to whichever
    /// tab is selected.
    /// </summary>
    private void LobbyEnterFailed(EChatRoomEnterResponse response)
    {
        OnLobbyJoinFail.Raise();
        state = State.LobbySearch;
        Refresh();
    }

    private void OtherUserJoinLobby(UserData userData)
    {
        if (state != State.InLobby)
        {
            return;
        }

        Refresh();
    }

    private void OtherUserLeaveLobby(UserLobbyLeaveData userLobbyLeaveData)
    {
        if (state != State.InLobby)
        {
            return;
        }

        Refresh();
    }

    /// <summary>
    /// After leaving, DetermineState sees no lobby and picks the search or create state from the
    /// selected tab.
    /// </summary>
    private void OnLobbyLeave()
    {
        state = State.LobbySearch;
        Refresh();
    }

    #endregion

    /// <summary>
    /// The first search goes out at once, then one follows every 5 seconds. Each pass is skipped
    /// while Steam is not initialized.
    /// </summary>
    private IEnumerator SearchLobbiesCoroutine()
    {
        while (true)
        {
            if (SteamSettings.Initialized)
            {
                LobbyManager.Search(maxLobbiesSearchCount);
            }

            yield return new WaitForSeconds(5f);
        }
    }

    /// <summary>
    /// Subscribes before the first Refresh, so results from the first search of the coroutine are
    /// caught.
    /// </summary>
    private void OnEnable()
    {
        LobbyManager.evtFound.AddListener(LobbyFoundResult);
        LobbyManager.evtEnterSuccess.AddListener(LobbyEnterSuccess);
        LobbyManager.evtEnterFailed.AddListener(LobbyEnterFailed);
        LobbyManager.evtUserJoined.AddListener(OtherUserJoinLobby);
        LobbyManager.evtUserLeft.AddListener(OtherUserLeaveLobby);
        LobbyManager.evtLeave.AddListener(OnLobbyLeave);

        UI_LobbyListItem.OnJoinLobbyClick += UI_LobbyListItem_OnJoinLobbyClick;

        StartCoroutine(SearchLobbiesCoroutine());
        Refresh();
    }

    private void OnDisable()
    {
        LobbyManager.evtFound.RemoveListener(LobbyFoundResult);
        LobbyManager.evtEnterSuccess.RemoveListener(LobbyEnterSuccess);
        LobbyManager.evtEnterFailed.RemoveListener(LobbyEnterFailed);
        LobbyManager.evtUserJoined.RemoveListener(OtherUserJoinLobby);
        LobbyManager.evtUserLeft.RemoveListener(OtherUserLeaveLobby);
        LobbyManager.evtLeave.RemoveListener(OnLobbyLeave);

        UI_LobbyListItem.OnJoinLobbyClick -= UI_LobbyListItem_OnJoinLobbyClick;
    }

    /// <summary>
    /// DetermineState must run first, because every Refresh step below reads the state it settles.
    /// </summary>
    private void Refresh()
    {
        DetermineState();

        RefreshPlayerName();
        RefreshPanelContent();

        RefreshLoadingPleaseWait();

        RefreshCreateLobbyPanel();
        RefreshInLobbyPanel();
        RefreshJoinPanel();
    }

    /// <summary>
    /// Puts the state in line with the lobby connection and the selected tab. For example, with
    /// state InLobby, HasLobby false and tab 1 selected, it becomes LobbySearch and then
    /// LobbyCreate.
    /// </summary>
    private void DetermineState()
    {
        // While a join or a leave is pending, only the callbacks may change the state, so a search
        // refresh cannot cancel the loading screen.
        if (state == State.JoiningLobby || state == State.LeavingLobby)
        {
            return;
        }

        if (state == State.LobbySearch || state == State.LobbyCreate)
        {
            if (LobbyManager.HasLobby)
            {
                state = State.InLobby;
            }
        }

        if (state == State.InLobby && !(LobbyManager.HasLobby))
        {
            state = State.LobbySearch;
        }

        // Tab 0 of panelContent is the lobby list, and any other index counts as the create form.
        if (state == State.LobbySearch || state == State.LobbyCreate)
        {
            if (panelContent.currentPanelIndex == 0)
            {
                state = State.LobbySearch;
                return;
            }

            state = State.LobbyCreate;
            return;
        }
    }

    private void RefreshPlayerName()
    {
        if (SteamSettings.Initialized)
        {
            UserData playerInfo = UserData.Me;
            playerName.SetText(UserData.Me.Name);
            // The avatar is requested again on every Refresh. When the texture arrives, a sprite
            // covering the whole image with a centred pivot replaces the current one.
            UserData.Me.LoadAvatar((avatarTex) =>
            {
                if (avatarTex != null)
                {
                    playerAvatar.sprite = Sprite.Create(avatarTex, new Rect(0, 0, avatarTex.width, avatarTex.height),
                        new Vector2(0.5f, 0.5f));
                }
            });
        }
        else
        {
            playerName.SetText("Unknown Player");
        }
    }

    private void RefreshPanelContent()
    {
        if (state == State.LobbySearch || state == State.LobbyCreate)
        {
            panelContent.gameObject.SetActive(true);
            hotkeysForPanelContent.gameObject.SetActive(true);
            panelContentInLobby.gameObject.SetActive(false);
            hotkeysForPanelContentInLobby.gameObject.SetActive(false);
        }
        else if (state == State.InLobby)
        {
            panelContent.gameObject.SetActive(false);
            hotkeysForPanelContent.gameObject.SetActive(false);
            panelContentInLobby.gameObject.SetActive(true);
            hotkeysForPanelContentInLobby.gameObject.SetActive(true);
        }
        else
        {
            panelContent.gameObject.SetActive(false);
            hotkeysForPanelContent.gameObject.SetActive(false);
            panelContentInLobby.gameObject.SetActive(false);
            hotkeysForPanelContentInLobby.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The loading overlay is shown exactly in the states that wait on a callback or a location
    /// change.
    /// </summary>
    private void RefreshLoadingPleaseWait()
    {
        loadingPleaseWait.SetActive(false);
        if (state == State.JoiningLobby || state == State.EnteringLocation || state == State.LeavingLobby)
        {
            loadingPleaseWait.SetActive(true);
        }
    }

    private void HideCreateLobbyErrors()
    {
        lobbyErrorIncorrectName.gameObject.SetActive(false);
        lobbyErrorDuplicateName.gameObject.SetActive(false);
        lobbyErrorIncorrectPassword.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns true when the form is invalid. The name is trimmed and must be 6 to 30 characters of
    /// letters (any alphabet), digits or spaces, and it must not equal a found lobby's name. A
    /// private password must be 6 to 30 ASCII letters or digits. Only the first failure raises its
    /// event: a 3-letter name with a bad password raises OnLobbyErrorIncorrectName alone.
    /// </summary>
    private bool ShowCreateLobbyErrors()
    {
        bool isErrorOccurred = false;
        HideCreateLobbyErrors();

        Regex regexLobbyName =
            new Regex(@"^[\p{L}0-9 ]+$"); // Use Unicode \p{L} for any kind of alphabet letter
        Regex regexLobbyPassword = new Regex(@"^[A-Za-z0-9]+$");

        string lobbyNameText = inputFieldLobbyName.text.Trim();
        if (string.IsNullOrEmpty(lobbyNameText) || lobbyNameText.Length < lobbyNameLength.x ||
            lobbyNameText.Length > lobbyNameLength.y || !regexLobbyName.IsMatch(lobbyNameText))
        {
            if (!isErrorOccurred)
            {
                OnLobbyErrorIncorrectName.Raise();
            }

            isErrorOccurred = true;
        }
        else if (foundLobbies.Exists((lobby) => { return lobby.Name == lobbyNameText; }))
        {
            if (!isErrorOccurred)
            {
                OnLobbyErrorDuplicateName.Raise();
            }

            isErrorOccurred = true;
        }

        // The password is checked only when the private switch is on, so a public lobby ignores
        // whatever is in that field.
        if (switchPrivate.isOn)
        {
            var inputLobbyPasswordText = inputFieldLobbyPassword.text.Trim();
            if (string.IsNullOrEmpty(inputLobbyPasswordText) || inputLobbyPasswordText.Length < lobbyNameLength.x ||
                inputLobbyPasswordText.Length > lobbyNameLength.y ||
                !regexLobbyPassword.IsMatch(inputLobbyPasswordText))
            {
                if (!isErrorOccurred)
                {
                    OnLobbyErrorIncorrectPassword.Raise();
                }

                isErrorOccurred = true;
            }
        }

        return isErrorOccurred;
    }

    /// <summary>
    /// Runs on every Refresh while creating, so any shown error is hidden again, and the chapter
    /// list is rebuilt from scratch each time.
    /// </summary>
    private void RefreshCreateLobbyPanel()
    {
        if (state != State.LobbyCreate)
        {
            return;
        }

        HideCreateLobbyErrors();

        // Toggle password input field visibility
        inputFieldLobbyPassword.transform.parent.gameObject.SetActive(switchPrivate.isOn);

        // Get available start locations
        ChapterManager chapterManager = FindFirstObjectByType<ChapterManager>(FindObjectsInactive.Include);
        if (chapterManager != null)
        {
            // This skips locked chapters with the same test as CreateLobbyClick, so a dropdown
            // index picks the same chapter there.
            locationDropdown.items.Clear();
            foreach (ChapterManager.ChapterItem chapterItem in chapterManager.chapters)
            {
                if (chapterItem.defaultState == ChapterManager.ChapterState.Locked)
                {
                    continue;
                }

                locationDropdown.CreateNewItem(chapterItem.chapterID);
            }
        }
    }

    private void RefreshInLobbyPanel()
    {
        if (state != State.InLobby)
        {
            return;
        }

        // Title built with TextMeshPro rich text. For a name "Trip", map "Lake" and password
        // "abc123", the result is "Trip <size=70%>(Lake)</size> <size=70%>(Code: abc123)</size>".
        LobbyData lobbyData = LobbyManager.Lobby;

        // Update lobby name
        string newLobbyName = lobbyData.Name;
        if (lobbyData.GetMetadata().TryGetValue("Map", out string mapMetadata))
        {
            if (!string.IsNullOrEmpty(mapMetadata))
            {
                newLobbyName += " <size=70%>(" + mapMetadata + ")</size>";
            }
        }

        if (lobbyData.GetMetadata().TryGetValue("Password", out string password))
        {
            newLobbyName += " <size=70%>(Code: " + password + ")</size>";
        }
        lobbyName.text = newLobbyName;

        // Update players
        // Delete old items
        foreach (Transform child in lobbyPlayerList.transform)
        {
            // Unity's Destroy takes effect at the end of the frame, so the old rows still exist
            // while the new ones are added below them.
            Destroy(child.gameObject);
        }

        // Create new items
        foreach (LobbyMemberData member in LobbyManager.Members)
        {
            UI_LobbyPlayerListItem item = Instantiate(lobbyPlayerListItemTemplate, lobbyPlayerList.transform);
            item.Initialize(member);
        }

        // Once the FishNet client has started, the leave-lobby and ready buttons are hidden and
        // the leave-server button takes their place.
        bool isClientStarted = NetworkManager.IsClientStarted;
        leaveLobbyButton.gameObject.SetActive(!isClientStarted);
        readyButton.gameObject.SetActive(!isClientStarted);
        leaveServerButton.gameObject.SetActive(isClientStarted);
    }

    private void RefreshJoinPanel()
    {
        if (state != State.LobbySearch)
        {
            return;
        }

        // Delete old items
        foreach (Transform child in lobbyList.transform)
        {
            Destroy(child.gameObject);
        }

        // Create new items
        List<UI_LobbyListItem> createdLobbyItems = new List<UI_LobbyListItem>();
        // Rows are built in search order and then reordered by sibling index. The old rows, still
        // present until the frame ends, end up after every new row.
        foreach (LobbyData lobby in foundLobbies)
        {
            UI_LobbyListItem lobbyItem = Instantiate(lobbyListItemTemplate, lobbyList.transform);
            lobbyItem.Initialize(lobbyData: lobby);
            createdLobbyItems.Add(lobbyItem);
        }

        //LobbyListSort
        switch (lobbyListSorting)
        {
            // Sort 0 is by name, 1 by member count ascending and 2 by member count descending. Any
            // other value keeps search order. OrderBy is stable, so lobbies with equal counts keep
            // their search order.
            case 0:
            {
                createdLobbyItems = createdLobbyItems.OrderBy(item => item.LobbyData.Name).ToList();
                break;
            }
            case 1:
            {
                createdLobbyItems = createdLobbyItems.OrderBy(item => item.LobbyData.MemberCount).ToList();
                break;
            }
            case 2:
            {
                createdLobbyItems = createdLobbyItems.OrderByDescending(item => item.LobbyData.MemberCount).ToList();
                break;
            }
        }

        for (int i = 0; i < createdLobbyItems.Count; i++)
        {
            createdLobbyItems[i].transform.SetSiblingIndex(i);
        }

        // LobbyCode Filter
        bool isFilterItemActive = false;
        // With a code, only lobbies whose password equals it are shown. Without a code, only
        // lobbies with no Password entry are shown, so private lobbies are reachable only by code.
        if (!string.IsNullOrEmpty(lobbyCode))
        {
            foreach (UI_LobbyListItem lobbyItem in createdLobbyItems)
            {
                bool foundToggle = lobbyItem.LobbyData.GetMetadata().TryGetValue("Password", out string password) &&
                                   password == lobbyCode;
                lobbyItem.gameObject.SetActive(foundToggle);
                if (foundToggle)
                {
                    isFilterItemActive = true;
                }
            }
        }
        else
        {
            foreach (UI_LobbyListItem lobbyItem in createdLobbyItems)
            {
                bool containsPassword = lobbyItem.LobbyData.GetMetadata().ContainsKey("Password");
                lobbyItem.gameObject.SetActive(!containsPassword);
                if (!containsPassword)
                {
                    isFilterItemActive = true;
                }
            }
        }

        // The "no lobbies" note depends on the visible rows, so it still appears when every found
        // lobby was filtered out.
        noLobbiesFound.SetActive(!isFilterItemActive);
    }
}
