using System.Linq;
using FishNet.Connection;
using FishNet.Managing;
using GameHost;
using Heathen.SteamworksIntegration;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>N1–N5: lobbies, the session, mirrored players, fish sync and chat, with a second player ("Bob") of this process.</summary>
    public class MultiplayerTests : TestGame
    {
        const string Panel = "Canvas/Panels/Multiplayer";
        static NetworkManager Net => NetworkManager.Instances[0];
        static LobbyManager Lobbies => Object.FindFirstObjectByType<LobbyManager>();

        void OpenPanel()
        {
            Start();
            CreateProfile("Host");
            Do("click Canvas/Panels/Home/Multiplayer");
        }

        void CreateLobby(string name, string password = null)
        {
            Do($"click {Panel}/Tabs/CreateTab", $"type {Panel}/Content/Create/Name {name}");
            if (password != null) Do($"click {Panel}/Content/Create/Private", $"type {Panel}/Content/Create/PasswordRow/Password {password}");
            Do($"click {Panel}/Content/Create/CreateLobby", "wait 0.1");
        }

        static LobbyData BobsLobby(UserData bob, string name, string password = null)
        {
            var meta = new System.Collections.Generic.List<MetadataTemplate> { new MetadataTemplate { key = "Map", value = MapScene.ChapterID } };
            if (password != null) meta.Add(new MetadataTemplate { key = "Password", value = password });
            return SteamBackend.Create(bob, name, ELobbyType.k_ELobbyTypePublic, 10, meta);
        }

        /// <summary>Hosts a session from a new lobby, with Bob in the lobby and connected.</summary>
        NetworkConnection HostWithBob(out UserData bob)
        {
            OpenPanel();
            CreateLobby("Sunday Anglers");
            bob = SteamBackend.AddUser("Bob");
            SteamBackend.Join(bob, Lobbies.Lobby);
            FishingSetData set = Profile.FishingSets[0];
            set.Rod = Item<UFS3.RodData>();
            set.Reel = Item<UFS3.ReelData>();
            set.Line = Item<UFS3.LineData>();
            set.Lure = Item<UFS3.LureData>();
            set.SetType = FishingMethodType.Spinning;
            Do($"click {Panel}/RoomButtons/Ready", "wait 2");
            NetworkConnection peer = Net.ConnectPeer();
            var proxy = peer.FirstObject.GetComponent<FishNetSpawnerProxy>();
            proxy.steamID.Value = bob.SteamId;
            proxy.profileName.Value = "Bob";
            return peer;
        }

        static T SpawnFor<T>(NetworkConnection owner, string prefab, Vector3 at) where T : Component
        {
            GameObject go = Object.Instantiate(Resources.Load<GameObject>(prefab), at, Quaternion.identity);
            Net.ServerManager.Spawn(go, owner);
            return go.GetComponent<T>();
        }

        [Fact]
        public void N1_LobbiesCreateBrowseJoinLeave()
        {
            OpenPanel();
            CreateLobby("Bad!");
            Assert.Contains("lobbyErrorIncorrectName: The name needs", Show());
            CreateLobby("Sunday Anglers", "abc");
            Assert.Contains("lobbyErrorIncorrectPassword", Show());
            Assert.False(Lobbies.HasLobby);

            Do($"click {Panel}/Content/Create/Private");
            CreateLobby("Sunday Anglers");
            UserData bob = SteamBackend.AddUser("Bob");
            Assert.Equal(EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess, SteamBackend.Join(bob, Lobbies.Lobby));
            Do("wait 0.1");
            string room = Show();
            Assert.Contains("Room/LobbyName: Sunday Anglers", room);
            Assert.Contains("Players/Player(Clone)/Name [item]: Angler", room);
            Assert.Contains("Players/Player(Clone)/Name [item]: Bob", room);
            Do($"click {Panel}/RoomButtons/Leave", "wait 0.1");
            Assert.False(Lobbies.HasLobby);

            // Bob's lobbies: the open one is listed and joined; the one with a password only with its code.
            LobbyData open = BobsLobby(bob, "Bobs Open Lake");
            BobsLobby(bob, "Bobs Secret Lake", "secret42");
            Do($"click {Panel}/Tabs/BrowseTab", $"click {Panel}/Content/Browse/Refresh", "wait 0.1");
            string list = Show();
            Assert.Contains("Lobby(Clone)/Name [item]: Bobs Open Lake", list);
            Assert.DoesNotContain("Bobs Secret Lake", list);
            Assert.Contains("Lobby(Clone)/playerCount: 1/10", list);
            Do($"click {Panel}/Content/Browse/Lobbies/Lobby(Clone)/Join", "wait 0.1");
            Assert.True(Lobbies.HasLobby);
            Assert.Equal(open, Lobbies.Lobby);
            Assert.Contains("Players/Player(Clone)/Name [item]: Bob", Show());
        }

        [Fact]
        public void N2_ReadyHostsInTheMapAndLeaveReturns()
        {
            NetworkConnection peer = HostWithBob(out _);
            Assert.Equal(MapScene.Name, SceneManager.GetActiveScene().name);
            Assert.True(Net.IsServerStarted && Net.IsClientStarted);
            Assert.True(Net.ClientManager.Connection.FirstObject.GetComponent<FishNetSpawnerProxy>().ClientStarted);
            Assert.Equal("Host", Net.ClientManager.Connection.FirstObject.GetComponent<FishNetSpawnerProxy>().ProfileName);
            Assert.Equal(2, Net.ServerManager.Clients.Count);

            Do("click Map/Multiplayer/LeaveServer", "wait 0.5");
            Assert.False(Net.IsServerStarted || Net.IsClientStarted);
            Assert.False(Lobbies.HasLobby);
            Assert.Equal("Main Menu", SceneManager.GetActiveScene().name);
        }

        /// <summary>We join Bob's lobby; he hosts, we are his client.</summary>
        void JoinBobAsClient(out UserData bob, out LobbyData lobby)
        {
            OpenPanel();
            bob = SteamBackend.AddUser("Bob");
            lobby = BobsLobby(bob, "Bobs Open Lake");
            Do($"click {Panel}/Content/Browse/Refresh", "wait 0.1", $"click {Panel}/Content/Browse/Lobbies/Lobby(Clone)/Join", "wait 0.1");
            Net.PeerStartServer();
            Do($"click {Panel}/RoomButtons/Ready", "wait 2");
        }

        [Fact]
        public void N2_AClientOfBobBecomesHostWhenHeLeaves()
        {
            JoinBobAsClient(out UserData bob, out LobbyData lobby);
            Assert.Equal(MapScene.Name, SceneManager.GetActiveScene().name);
            Assert.True(Net.IsClientStarted && !Net.IsServerStarted);
            Assert.True(Net.ClientManager.Connection.FirstObject.GetComponent<FishNetSpawnerProxy>().IsOwner);

            SteamBackend.Leave(bob, lobby);
            Net.DisconnectPeer();
            Do("wait 1");
            Assert.True(lobby.IsOwner);
            Assert.True(Net.IsServerStarted && Net.IsClientStarted);
            Assert.Equal(MapScene.Name, SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void N3_EachSeesTheOthersAvatarSetBoatAndFish()
        {
            NetworkConnection peer = HostWithBob(out _);
            Do("key Alpha1", "wait 0.5");
            // What Bob sees of us: copies that are not ours, rebuilt from the synced values.
            var ours = Net.ClientManager.Connection.Objects;
            var myAvatar = ours.Select(o => o.GetComponent<MultiplayerAvatarControler>()).Single(a => a != null);
            Assert.True(myAvatar.IsOwner);
            MapScene.Player.transform.position = new Vector3(2f, 0.2f, -3f);
            Do("wait 0.2");
            Assert.True(Vector3.Distance(MapScene.Player.transform.position, GameObject.Find("MultiplayerAvatarControler(Clone) (peer view)").transform.position) < 0.01f);
            var mySetSeen = Object.FindObjectsByType<MultiplayerFishingSetControler>(FindObjectsSortMode.None).Single(s => !s.IsOwner);
            Assert.Equal(Profile.FishingSets[0].Rod.ID, mySetSeen.rodID.Value);
            Assert.NotNull(mySetSeen.SpawnedReel);

            Object.FindFirstObjectByType<BoatController>(FindObjectsInactive.Include).gameObject.SetActive(true);
            Do("wait 0.2");
            Assert.Contains(Object.FindObjectsByType<MultiplayerBoatController>(FindObjectsSortMode.None), b => !b.IsOwner);
            FishController hooked = Object.FindFirstObjectByType<FishController>();
            ProjectAssets.Get<SoapCustomVariable.FSMVariable>("PlayerState").Value = SoapCustomVariable.State.fight;
            ProjectAssets.Get<Obvious.Soap.GameObjectVariable>("currentFightFishObject").Value = hooked.gameObject;
            Do("wait 0.3");
            var fishSeen = Object.FindObjectsByType<MultiplayerFishController>(FindObjectsSortMode.None).Single(f => !f.IsOwner);
            Assert.Equal(hooked.FishData.ID, fishSeen.fishID.Value);
            Assert.True(fishSeen.transform.childCount > 0);

            // What we see of Bob: his avatar in the boat with his set, a fish on his line.
            var avatar = SpawnFor<MultiplayerAvatarControler>(peer, "MultiplayerAvatarControler", new Vector3(3f, 0f, 5f));
            avatar.state.Value = SoapCustomVariable.State.fight;
            var set = SpawnFor<MultiplayerFishingSetControler>(peer, "MultiplayerFishingSetControler", new Vector3(3f, 1f, 5f));
            set.rodID.Value = Profile.FishingSets[0].Rod.ID;
            set.reelID.Value = Profile.FishingSets[0].Reel.ID;
            set.lineID.Value = Profile.FishingSets[0].Line.ID;
            set.lureID.Value = Profile.FishingSets[0].Lure.ID;
            set.fishingMethodType.Value = FishingMethodType.Spinning;
            var boat = SpawnFor<MultiplayerBoatController>(peer, "MultiplayerBoatController", new Vector3(3f, 0f, 6f));
            var fish = SpawnFor<MultiplayerFishController>(peer, "MultiplayerFishController", new Vector3(3f, -1f, 9f));
            fish.fishID.Value = 0;
            fish.fishWeight.Value = 2.5f;
            Do("wait 0.5");
            Assert.False(avatar.IsOwner || set.IsOwner || boat.IsOwner || fish.IsOwner);
            Assert.NotNull(set.SpawnedReel);
            Assert.True(fish.transform.childCount > 0);
        }

        [Fact]
        public void N4_TheHostSendsItsFishToClients()
        {
            HostWithBob(out _);
            Do("wait 1");
            var zone = Net.PeerBroadcasts.OfType<MultiplayerFishManager.FishZoneSyncData>().Last();
            var fish = Object.FindFirstObjectByType<FishSystemManager>().transform.GetChild(zone.childIndex).GetComponent<FishZoneObject>().FishControllers;
            Assert.Equal(fish.Count, zone.fishSyncDatas.Count);
            Assert.Equal(fish[0].FishData.ID, zone.fishSyncDatas[0].ID);
            Assert.Equal(fish[0].Mass, zone.fishSyncDatas[0].weight);
        }

        [Fact]
        public void N4_AClientTakesTheHostsFish()
        {
            JoinBobAsClient(out _, out _);
            var fish = Object.FindFirstObjectByType<FishSystemManager>().transform.GetChild(0).GetComponent<FishZoneObject>().FishControllers;
            var sent = new MultiplayerFishManager.FishSyncData { ID = fish[0].FishData.ID, weight = 3.25f, position = new Vector3(1f, -2f, 8f) };
            Net.PeerBroadcast(new MultiplayerFishManager.FishZoneSyncData { childIndex = 0, fishSyncDatas = new System.Collections.Generic.List<MultiplayerFishManager.FishSyncData> { sent } });
            Assert.Equal(3.25f, fish[0].Mass);
            Assert.Equal(sent.position, fish[0].followPosition);
        }

        [Fact]
        public void N5_ChatBothWaysCatchLineAndNameLabels()
        {
            NetworkConnection peer = HostWithBob(out UserData bob);
            SpawnFor<MultiplayerAvatarControler>(peer, "MultiplayerAvatarControler", new Vector3(0f, 0f, 5f));
            Do("key Tab", "key Return", "type Map/Chat/Input Nice weather today", "wait 0.1");
            Assert.Contains(SteamBackend.Chat, m => m.sender == UserData.Me && m.Message.Contains("Nice weather today"));
            SteamBackend.SendChat(bob, Lobbies.Lobby, JsonUtility.ToJson(new UI_MultiplayerChatbox.ChatMessageData("Bob", "Hello there", TankAndHealerStudioAssets.UltimateChatBoxStyles.boldUsername)));
            var chat = Object.FindFirstObjectByType<UI_MultiplayerChatbox>();
            typeof(UI_MultiplayerChatbox).GetMethod("OnFishCatch_OnRaised", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(chat, new object[] { Profile.FishDatabase.GetNewInstanceByID(0) });
            Do("wait 0.5");
            var log = Object.FindFirstObjectByType<TankAndHealerStudioAssets.UltimateChatBox>().ChatInformations;
            Assert.Contains(log, c => c.username == "Bob" && c.message == "Hello there");
            Assert.Contains(SteamBackend.Chat, m => m.Message.Contains("Caught a"));
            Assert.Contains("NameLabels/Label(Clone): Bob", Show());
        }
    }
}
