/*
 * Builds the main menu's multiplayer side at run time. Build first makes sure the kept Network
 * object exists, then adds a Multiplayer page to the given PanelManager, with an opener on the
 * home node and a Back button to Home. Inside that page, a nested PanelManager switches between
 * the Browse and Create pages, while a separate, hidden Room manager and button row serve a joined
 * lobby. Each control is hooked to a UI_MultiplayerPanel handler or a Soap event and stored on the
 * panel under a field name. The lobby row and player row templates are built under the canvas's
 * Templates node.
 */
using FishNet.Managing;
using Heathen.SteamworksIntegration;
using Michsky.UI.Heat;
using Obvious.Soap;
using TMPro;
using UnityEngine;
using static GameHost.ProjectAssets;

namespace GameHost
{
    /// <summary>
    /// The main menu's multiplayer part: the kept "Network" object (FishNet's NetworkManager with its
    /// transports and player prefab, Heathen's LobbyManager with the LobbyObserver, the MultiplayerManager)
    /// and the Multiplayer panel (browse, create, the room) with its templates.
    /// </summary>
    public static class MainMenuMultiplayer
    {
        public static void Build(PanelManager panels, Transform home)
        {
            // Runs before any control is wired. On a later Build the early return in Network skips
            // all of it, and the object built the first time is reused.
            Network();
            // The canvas is the parent of the panels' transform. Its Templates and Notices
            // children are found by name, so the caller must have created both before calling
            // Build.
            Transform c = panels.transform.parent;
            Transform templates = c.Find("Templates");
            // Created inactive and registered as "Multiplayer", the same string the home button
            // passes to open it.
            GameObject p = Ui.Node("Multiplayer", panels.transform, false);
            panels.panels.Add(new PanelManager.PanelItem { panelName = "Multiplayer", panelObject = p });
            Ui.Open("Multiplayer", home, panels, "Multiplayer");
            Ui.Open("Back", p.transform, panels, "Home");
            var panel = Ui.Add<UI_MultiplayerPanel>(p);
            // One LocalizationSettings instance, made in memory, is shared by the panel and by the
            // lobby row template that LobbyItem builds.
            var localization = ScriptableObject.CreateInstance<LocalizationSettings>();
            Set(panel, "localizationSettings", localization);
            Set(panel, "playerAvatar", Ui.Add<UnityEngine.UI.Image>("Avatar", p.transform));
            Set(panel, "playerName", Ui.Button("PlayerName", p.transform, ""));
            Set(panel, "loadingPleaseWait", Ui.Text("PleaseWait", p.transform, "Please wait...").gameObject);

            // Browse and create, two pages of one PanelManager; the room has its own.
            var content = Ui.Add<PanelManager>("Content", p.transform);
            // Browse starts active and Create inactive, so Browse is the page shown first.
            GameObject browse = Ui.Node("Browse", content.transform), create = Ui.Node("Create", content.transform, false);
            content.panels.Add(new PanelManager.PanelItem { panelName = "Browse", panelObject = browse });
            content.panels.Add(new PanelManager.PanelItem { panelName = "Create", panelObject = create });
            // Every page change of the content manager reaches the panel's
            // PanelContentPanelChanged handler.
            Ui.On(content.onPanelChanged, panel.PanelContentPanelChanged);
            Set(panel, "panelContent", content);
            GameObject keys = Ui.Node("Tabs", p.transform);
            Ui.Open("BrowseTab", keys.transform, content, "Browse");
            Ui.Open("CreateTab", keys.transform, content, "Create");
            Set(panel, "hotkeysForPanelContent", keys);

            Ui.Button("Refresh", browse.transform, "Refresh", panel.LobbyListRefreshClick);
            Ui.Button("QuickJoin", browse.transform, "Quick Join", panel.LobbyListQuickJoinClick);
            // The join-failure notice goes under the canvas's Notices node and is tied to the
            // OnLobbyJoinFail event name.
            Ui.Notice(c.Find("Notices"), "LobbyJoinFailed", "No lobby could be joined.", "OnLobbyJoinFail");
            var code = Ui.Add<TMP_InputField>("Code", browse.transform);
            Ui.On(code.onSubmit, panel.LobbyListCodeOnSubmit);
            var sort = Ui.Add<Dropdown>("Sort", browse.transform);
            // Items are added in this order, so item 0 is Name, 1 is fewest players and 2 is most
            // players.
            foreach (string s in new[] { "Name", "Players (fewest)", "Players (most)" }) sort.CreateNewItem(s);
            Ui.On(sort.onValueChanged, panel.LobbyListSortOnValueChanged);
            Set(panel, "lobbyList", Ui.Node("Lobbies", browse.transform));
            Set(panel, "noLobbiesFound", Ui.Text("NoLobbies", browse.transform, "No lobbies found.").gameObject);
            Set(panel, "lobbyListItemTemplate", LobbyItem(templates, localization));

            var name = Ui.Add<TMP_InputField>("Name", create.transform);
            // The handler takes no argument, so the typed text is dropped and only the fact of a
            // change is passed on.
            Ui.On(name.onValueChanged, _ => panel.InputFieldLobbyNameValueChanged());
            Set(panel, "inputFieldLobbyName", name);
            var priv = Ui.Add<SwitchManager>("Private", create.transform);
            priv.isOn = false;
            // The switch starts off. Toggling it calls PanelContentPanelChanged with 1, which is
            // the index of Create in the content list, the page the switch sits on.
            Ui.On(priv.onValueChanged, _ => panel.PanelContentPanelChanged(1));
            Set(panel, "switchPrivate", priv);
            // The password field sits inside its own PasswordRow node, not directly on the Create
            // page.
            var password = Ui.Add<TMP_InputField>("Password", Ui.Node("PasswordRow", create.transform).transform);
            Ui.On(password.onValueChanged, _ => panel.InputFieldLobbyPasswordValueChanged());
            Set(panel, "inputFieldLobbyPassword", password);
            Set(panel, "locationDropdown", Ui.Add<Dropdown>("Map", create.transform));
            Ui.Button("CreateLobby", create.transform, "Create", panel.CreateLobbyClick);
            // The scene shows each error text when its Soap event is raised.
            var errors = Ui.Add<EventListenerNoParam>("Errors", create.transform);
            // Each tuple holds the panel field that receives the error text, the name of the Soap
            // event that reveals it, and the text itself.
            foreach (var (field, evt, text) in new[] {
                ("lobbyErrorIncorrectName", "OnLobbyErrorIncorrectName", "The name needs 6 to 30 letters, digits or spaces."),
                ("lobbyErrorDuplicateName", "OnLobbyErrorDuplicateName", "A lobby with this name exists."),
                ("lobbyErrorIncorrectPassword", "OnLobbyErrorIncorrectPassword", "The password needs 6 to 30 letters or digits.") })
            {
                // t is declared inside the loop body, so each lambda below captures its own text,
                // not the last one built.
                TextMeshProUGUI t = Ui.Text(field, errors.transform, text);
                Set(panel, field, t);
                errors.AddResponse(Get<ScriptableEventNoParam>(evt), Ui.Call(() => t.gameObject.SetActive(true)));
            }

            // The room: its name, members, and Leave/Ready or Leave server.
            var room = Ui.Add<PanelManager>("Room", p.transform, false);
            // The room starts inactive and has a single page, Members, which holds the player
            // list.
            GameObject members = Ui.Node("Members", room.transform);
            room.panels.Add(new PanelManager.PanelItem { panelName = "Members", panelObject = members });
            Set(panel, "panelContentInLobby", room);
            Set(panel, "lobbyName", Ui.Text("LobbyName", room.transform));
            Set(panel, "lobbyPlayerList", Ui.Node("Players", members.transform));
            Set(panel, "lobbyPlayerListItemTemplate", PlayerItem(templates));
            // The room's buttons sit beside the room manager, not inside it, and start hidden like
            // it.
            GameObject roomKeys = Ui.Node("RoomButtons", p.transform, false);
            Set(panel, "hotkeysForPanelContentInLobby", roomKeys);
            Set(panel, "leaveLobbyButton", Ui.Button("Leave", roomKeys.transform, "Leave", panel.OnLeaveLobbyClick));
            // Ready and Leave server do not call the panel; they only raise the onLobbyReadyClick
            // and onServerDisconnectClick events.
            Set(panel, "readyButton", Ui.Button("Ready", roomKeys.transform, "Ready", Get<ScriptableEventNoParam>("onLobbyReadyClick").Raise));
            Set(panel, "leaveServerButton", Ui.Button("LeaveServer", roomKeys.transform, "Leave server", Get<ScriptableEventNoParam>("onServerDisconnectClick").Raise));
        }

        /// <summary>The kept network object; built once per run, signed in to Steam as this copy's user.</summary>
        static void Network()
        {
            // The object is kept across scene loads, so without this check a second menu build
            // would add another NetworkManager and LobbyManager. Sign-in is skipped too on that
            // path.
            if (GameObject.Find("Network")) return;
            SteamBackend.SignIn(Peer.SteamName);
            // Built inactive so that no component wakes before the transports, the player prefab
            // and the managers are all attached. SetActive(true) at the end starts them together.
            GameObject n = Ui.Node("Network", null, false);
            Object.DontDestroyOnLoad(n);
            var nm = Ui.Add<NetworkManager>(n);
            // Both the Tugboat and the FishySteamworks transports are added to the one
            // NetworkManager.
            Ui.Add<FishNet.Transporting.Tugboat.Tugboat>(n);
            Ui.Add<FishySteamworks.FishySteamworks>(n);
            // Resources.Load returns null if no FishNetSpawnerProxy resource exists, leaving the
            // player prefab unset.
            nm.PlayerPrefab = Resources.Load<GameObject>("FishNetSpawnerProxy");
            Ui.Add<LobbyManager>(n);
            Ui.Add<LobbyObserver>(n);
            Ui.Add<MultiplayerManager>(n);
            n.SetActive(true);
        }

        /// <summary>
        /// The row is built under Templates, which the menu scene creates inactive, so the template
        /// itself never shows.
        /// </summary>
        static UI_LobbyListItem LobbyItem(Transform templates, LocalizationSettings localization)
        {
            GameObject go = Ui.Node("Lobby", templates);
            var item = Ui.Add<UI_LobbyListItem>(go);
            Set(item, "shopButtonManager", Ui.Add<ShopButtonManager>("Name", go.transform));
            Set(item, "joinButton", Ui.Button("Join", go.transform, "Join", item.JoinOnClick));
            // Each text is named after the field it is stored in: map, ping, country and
            // playerCount.
            foreach (string f in new[] { "map", "ping", "country", "playerCount" }) Set(item, f, Ui.Text(f, go.transform));
            Set(item, "localizationSettings", localization);
            return item;
        }

        /// <summary>
        /// InLobby starts shown and InGame hidden; these are the two state markers of a member row.
        /// </summary>
        static UI_LobbyPlayerListItem PlayerItem(Transform templates)
        {
            GameObject go = Ui.Node("Player", templates);
            var item = Ui.Add<UI_LobbyPlayerListItem>(go);
            Set(item, "shopButtonManager", Ui.Add<ShopButtonManager>("Name", go.transform));
            Set(item, "stateInLobby", Ui.Node("InLobby", go.transform));
            Set(item, "stateInGame", Ui.Node("InGame", go.transform, false));
            return item;
        }
    }
}
