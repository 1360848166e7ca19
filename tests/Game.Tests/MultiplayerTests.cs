using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>Lobbies, the session, mirrored players, fish sync and chat, with Bob in his own copy of the game (the peer commands).</summary>
    public class MultiplayerTests : TestGame
    {
        const string Panel = "Canvas/Panels/Multiplayer";

        /// <summary>Runs the commands in Bob's copy; returns what his copy prints.</summary>
        string Bob(params string[] commands) => Do(commands.Select(c => "peer " + c).ToArray());

        /// <summary>We ("Host") and Bob make our profiles (ours with a complete set 1, if asked) and open the multiplayer panel.</summary>
        void BothInPanel(bool withSet = false)
        {
            Start();
            CreateProfile("Host");
            if (withSet) FillSet1();
            Bob("type Canvas/NewProfileWindow/NameInput Bob", "click Canvas/NewProfileWindow/Accept", "wait 1.5", "click Canvas/Panels/Home/Multiplayer");
            Do("click Canvas/Panels/Home/Multiplayer");
        }

        static string[] CreateLobby(string name, string code = null) => new[] { $"click {Panel}/Tabs/CreateTab", $"type {Panel}/Content/Create/Name {name}" }
            .Concat(code == null ? new string[0] : new[] { $"click {Panel}/Content/Create/Private", $"type {Panel}/Content/Create/PasswordRow/Password {code}" })
            .Concat(new[] { $"click {Panel}/Content/Create/CreateLobby", "wait 0.1" }).ToArray();

        static readonly string[] JoinListed = { $"click {Panel}/Content/Browse/Refresh", "wait 0.1", $"click {Panel}/Content/Browse/Lobbies/Lobby(Clone)/Join", "wait 0.1" };

        /// <summary>We host a session from our lobby with a complete set 1; Bob joins it.</summary>
        void HostWithBob()
        {
            BothInPanel(withSet: true);
            Do(CreateLobby("Sunday Anglers"));
            Bob(JoinListed);
            Do($"click {Panel}/RoomButtons/Ready", "wait 2");
            Bob($"click {Panel}/RoomButtons/Ready", "wait 2");
        }

        static string[] Overlay(string screen) => screen.Split('\n').Where(l => l.StartsWith("[gui]")).OrderBy(l => l).ToArray();

        /// <summary>The client's overlay names the host's fish (species and weight); the one view may hold a fish at the screen's edge that the other, a frame behind, does not.</summary>
        static void SameFish(string[] host, string[] client)
        {
            Assert.NotEmpty(client);
            Assert.True(host.Intersect(client).Count() >= System.Math.Max(host.Length, client.Length) - 1, string.Join(", ", host) + " / " + string.Join(", ", client));
        }

        [Fact]
        public void LobbiesCreateBrowseJoinWithTheCodeQuickJoinLeave()
        {
            BothInPanel();
            Do(CreateLobby("Bad!"));
            Assert.Contains("lobbyErrorIncorrectName: The name needs", Show());
            Do(CreateLobby("Sunday Anglers", "abc"));
            Assert.Contains("lobbyErrorIncorrectPassword", Show());
            Do($"click {Panel}/Content/Create/Private", $"click {Panel}/Tabs/BrowseTab", $"click {Panel}/Content/Browse/QuickJoin");
            Assert.Contains("Canvas/Notices/LobbyJoinFailed [window open]", Show());

            // Bob's lobby with a code is listed only with its code; we join it, and both rooms list both players.
            Bob(CreateLobby("Bobs Secret Lake", "secret42"));
            Do("click Canvas/Notices/LobbyJoinFailed/Close", $"click {Panel}/Content/Browse/Refresh", "wait 0.1");
            Assert.Contains($"{Panel}/Content/Browse/NoLobbies: No lobbies found.", Show());
            Do($"type {Panel}/Content/Browse/Code secret42");
            Do(JoinListed.Skip(1).ToArray());
            foreach (string room in new[] { Show(), Bob("show") })
            {
                Assert.Contains($"{Panel}/Room/LobbyName: Bobs Secret Lake <size=70%>(lake)</size> <size=70%>(Code: secret42)</size>", room);
                Assert.Contains("Players/Player(Clone)/Name [item]: Angler", room);
                Assert.Contains("Players/Player(Clone)/Name [item]: Bob", room);
            }

            Do($"click {Panel}/RoomButtons/Leave", "wait 0.1");
            Assert.Contains($"{Panel}/Content [panel]: Browse", Show());
            Assert.DoesNotContain("Name [item]: Angler", Bob("show"));
        }

        [Fact]
        public void BobWaitingForTheHostIsWarned_WhenTheHostLeavesBobTakesOver()
        {
            BothInPanel();
            Do(CreateLobby("Sunday Anglers"));
            Bob(JoinListed);
            Bob($"click {Panel}/RoomButtons/Ready", "wait 10.5");
            Assert.Contains("Map/Multiplayer/ConnectionWarning [window open]", Bob("show"));

            Do($"click {Panel}/RoomButtons/Ready", "wait 2", "key Tab");
            Bob("key Tab");
            Assert.Contains("Map/Chat/Line: System: Bob has connected to server.", Show());
            Assert.Contains("Map/Chat/Line: System: Angler has connected to server.", Bob("show"));

            Do("click Map/Multiplayer/LeaveServer", "wait 1");
            Assert.Contains("Canvas/Panels [panel]: Home", Show());
            string bob = Bob("show");
            Assert.Contains("Map/Chat/Line: System: Lobby owner left, starting host migration.", bob);
            Assert.Equal(2, bob.Split('\n').Count(l => l == "Map/Chat/Line: System: Bob has connected to server."));
        }

        [Fact]
        public void EachSeesTheOthersAvatarSetLightsBoatAndFish_ChatAndCatchLineReachBoth()
        {
            HostWithBob();
            // Each sees the other's flashlight, and Bob our set.
            Bob("key F");
            Do("key Alpha1", "key F", "wait 0.5");
            string bob = Bob("show");
            Assert.Contains("MultiplayerAvatarControler(Clone)/FlashLight [light]", bob);
            Assert.Contains("MultiplayerFishingSetControler(Clone) [line]", bob);
            Assert.Contains("MultiplayerAvatarControler(Clone)/FlashLight [light]", Show());

            // Chat: our line reaches Bob's closed chat as a fading line, his reaches our open chat.
            Do("key Tab", "key Return", "type Map/Chat/Input Nice weather today", "wait 0.1");
            Assert.Contains("Map/ChatFading/FadingMessage(Clone): Angler: Nice weather today", Bob("show"));
            Bob("key Tab", "key Return", "type Map/Chat/Input Hello there", "wait 0.1");
            Assert.Contains("Map/Chat/Line: Bob: Hello there", Show());
            Assert.Contains("Map/Chat/Line: Angler: Nice weather today", Bob("show"));

            // Our landed fish hangs on our scale on Bob's screen, and the catch line reaches his chat.
            FishController fish = Land("wait 0");
            bob = Bob("show");
            Assert.Contains($"MultiplayerAvatarControler(Clone)/Waga/Weight: {fish.Mass:F2} kg", bob);
            Assert.Contains($"Map/Chat/Line: Angler: Caught a {fish.FishData.FishName}, weighing {fish.FishData.Weight:F2} kg", bob);

            // Our boat, called and boarded with Bob in the session, stays ours; Bob sees it with its lights on, and our name over us.
            Do("hold Mouse1 2.5", "key Alpha1", "wait 1", "hold S 0.6", "hold D 2.4", "key E", "wait 0.1", "hold E 1.2", "key F", "wait 0.5");
            string ours = Show();
            Assert.Contains("Map/HUD/Position: (6.00, 0.30, 3.20)", ours);
            Assert.DoesNotContain("Property of", ours);
            bob = Bob("show");
            Assert.Contains("MultiplayerBoatController(Clone)/Model/boat lights root [light]", bob);
            Assert.Contains("Map/NameLabels/Label(Clone): Host", bob);
        }

        [Fact]
        public void WhoeverHostsTheOthersFishTakeTheHostsFish()
        {
            BothInPanel();
            Bob(CreateLobby("Bobs Lake"));
            Do(JoinListed);
            Bob($"click {Panel}/RoomButtons/Ready", "wait 2", "set ISeeFishDebug true");
            Do($"click {Panel}/RoomButtons/Ready", "wait 2", "set ISeeFishDebug true", "wait 1");
            SameFish(Overlay(Bob("show")), Overlay(Show()));

            // Bob leaves and comes back: we host now, and his new fish take ours.
            Bob("click Map/Multiplayer/LeaveServer", "wait 1", "click Canvas/Panels/Home/Multiplayer");
            Bob(JoinListed);
            Bob($"click {Panel}/RoomButtons/Ready", "wait 3");
            SameFish(Overlay(Show()), Overlay(Bob("show")));
        }
    }
}
