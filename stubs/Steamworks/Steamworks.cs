// Stand-in for Steamworks.NET and Heathen Steamworks: lobbies, members, metadata and chat shared by the copies of the game in this process, each signed in as its own user.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using InProcess;

namespace Steamworks
{
    public struct CSteamID : IEquatable<CSteamID>
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public bool Equals(CSteamID o) => m_SteamID == o.m_SteamID;
        public override bool Equals(object o) => o is CSteamID c && Equals(c);
        public override int GetHashCode() => m_SteamID.GetHashCode();
        public static bool operator ==(CSteamID a, CSteamID b) => a.m_SteamID == b.m_SteamID;
        public static bool operator !=(CSteamID a, CSteamID b) => a.m_SteamID != b.m_SteamID;
        public override string ToString() => m_SteamID.ToString();
    }

    public enum EResult { k_EResultOK = 1, k_EResultFail = 2 }
    public enum ELobbyType { k_ELobbyTypePrivate = 0, k_ELobbyTypePublic = 2 }
    public enum EChatRoomEnterResponse { k_EChatRoomEnterResponseSuccess = 1, k_EChatRoomEnterResponseDoesntExist = 2, k_EChatRoomEnterResponseFull = 4 }
}

namespace Heathen.Steamworks { internal static class Placeholder { } }
namespace com.heathen.steamworks { internal static class Placeholder { } }

namespace Heathen.SteamworksIntegration
{
    using global::Steamworks;

    public static class SteamSettings
    {
        /// <summary>The stand-in is always signed in (as the host's user).</summary>
        public static bool Initialized => true;
    }

    /// <summary>A Steam user: this copy's own (Me) or another player's.</summary>
    public struct UserData : IEquatable<UserData>
    {
        public CSteamID id;
        public UserData(ulong steamId) { id = new CSteamID(steamId); }
        public static UserData Me => SteamBackend.Me;
        public ulong SteamId => id.m_SteamID;
        /// <summary>
        /// Reads the name stored when that user signed in through SteamBackend, and gives "" for
        /// any other id; in Steamworks the name comes from Steam's persona data.
        /// </summary>
        public string Name => SteamBackend.Record("user:" + SteamId) ?? "";
        public string Nickname => Name;
        /// <summary>
        /// Calls back at once with a blank 32×32 texture, never the user's avatar image as the real
        /// call gives.
        /// </summary>
        public void LoadAvatar(Action<Texture2D> callback) => callback?.Invoke(new Texture2D(32, 32));
        public bool Equals(UserData o) => id == o.id;
        public override bool Equals(object o) => o is UserData u && Equals(u);
        public override int GetHashCode() => id.GetHashCode();
        public static bool operator ==(UserData a, UserData b) => a.id == b.id;
        public static bool operator !=(UserData a, UserData b) => a.id != b.id;
    }

    public struct LobbyMemberData : System.IEquatable<LobbyMemberData>
    {
        public LobbyData lobby;
        public UserData user;

        public bool Equals(LobbyMemberData other) => lobby.Equals(other.lobby) && user.Equals(other.user);
        public override bool Equals(object obj) => obj is LobbyMemberData other && Equals(other);
        public override int GetHashCode() => System.HashCode.Combine(lobby, user);
        public static bool operator ==(LobbyMemberData a, LobbyMemberData b) => a.Equals(b);
        public static bool operator !=(LobbyMemberData a, LobbyMemberData b) => !a.Equals(b);
    }

    public struct MetadataTemplate
    {
        public string key;
        public string value;
    }

    public struct LobbyChatMsg
    {
        public LobbyData lobby;
        public UserData sender;
        public byte[] data;
    }

    public struct UserLobbyLeaveData
    {
        public UserData user;
    }

    /// <summary>A lobby by id; valid while it exists in Steam.</summary>
    public struct LobbyData : IEquatable<LobbyData>
    {
        public CSteamID id;
        public LobbyData(ulong lobbyId) { id = new CSteamID(lobbyId); }
        internal SteamBackend.Lobby Record => SteamBackend.Find(id.m_SteamID);
        public bool IsValid => Record != null;
        public string Name => Record?.Name ?? "";
        public int MemberCount => Record?.Members.Count ?? 0;
        public int MaxMembers => Record?.Slots ?? 0;
        public LobbyMemberData Owner => Record is SteamBackend.Lobby l ? new LobbyMemberData { lobby = this, user = new UserData(l.Members[0]) } : default;
        public bool IsOwner => Record is SteamBackend.Lobby l && l.Members[0] == UserData.Me.SteamId;
        public LobbyMemberData[] Members
        {
            get { LobbyData self = this; return Record?.Members.Select(u => new LobbyMemberData { lobby = self, user = new UserData(u) }).ToArray() ?? new LobbyMemberData[0]; }
        }
        public Dictionary<string, string> GetMetadata() => Record?.Metadata ?? new Dictionary<string, string>();
        /// <summary>The local user leaves this lobby.</summary>
        public void Leave() => SteamBackend.Leave(this);
        public bool Equals(LobbyData o) => id == o.id;
        public override bool Equals(object o) => o is LobbyData l && Equals(l);
        public override int GetHashCode() => id.GetHashCode();
        public static bool operator ==(LobbyData a, LobbyData b) => a.id == b.id;
        public static bool operator !=(LobbyData a, LobbyData b) => a.id != b.id;
    }

    /// <summary>
    /// Steam, shared by the copies of the game in this process: users and lobbies are records on the wire, and
    /// the members hear of joins, leaves and chat through their copies' inboxes. Each copy is signed in as its own user.
    /// </summary>
    public static class SteamBackend
    {
        [Serializable]
        internal class Lobby
        {
            public string Name;
            public int Slots;
            public ELobbyType Type;
            public List<ulong> Members = new List<ulong>();
            public Dictionary<string, string> Metadata = new Dictionary<string, string>();
        }

        internal static UserData Me { get; private set; }

        /// <summary>Events to the lobby managers of this copy.</summary>
        internal static event Action<LobbyData, UserData> Joined, Left;
        internal static event Action<LobbyChatMsg> ChatReceived;

        /// <summary>Host-facing: this copy signs in as a new user of the given name.</summary>
        public static void SignIn(string name)
        {
            Me = new UserData(NextId("next user", 76561198000000001));
            Wire.Records["user:" + Me.SteamId] = name;
            Wire.Open(Me.SteamId.ToString());
        }

        internal static string Record(string key) => Wire.Records.TryGetValue(key, out string value) ? value : null;

        static ulong NextId(string key, ulong first)
        {
            ulong id = ulong.TryParse(Record(key), out ulong n) ? n : first;
            Wire.Records[key] = (id + 1).ToString();
            return id;
        }

        internal static Lobby Find(ulong id) => Record("lobby:" + id) is string json ? JsonUtility.FromJson<Lobby>(json) : null;

        static void Save(LobbyData lobby, Lobby l)
        {
            if (l.Members.Count > 0) Wire.Records["lobby:" + lobby.id.m_SteamID] = JsonUtility.ToJson(l);
            else Wire.Records.TryRemove("lobby:" + lobby.id.m_SteamID, out _);
        }

        internal static LobbyData Create(string name, ELobbyType type, int slots, IEnumerable<MetadataTemplate> metadata)
        {
            var l = new Lobby { Name = name, Type = type, Slots = slots, Members = { Me.SteamId } };
            foreach (MetadataTemplate m in metadata) l.Metadata[m.key] = m.value;
            l.Metadata["name"] = name;
            var data = new LobbyData(NextId("next lobby", 109775240000000001));
            Save(data, l);
            return data;
        }

        internal static EChatRoomEnterResponse Join(LobbyData lobby)
        {
            Lobby l = lobby.Record;
            if (l == null) return EChatRoomEnterResponse.k_EChatRoomEnterResponseDoesntExist;
            if (l.Members.Contains(Me.SteamId)) return EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess;
            if (l.Members.Count >= l.Slots) return EChatRoomEnterResponse.k_EChatRoomEnterResponseFull;
            Tell(l, new Packet { Kind = "steam joined", Lobby = lobby.id.m_SteamID, User = Me.SteamId });
            l.Members.Add(Me.SteamId);
            Save(lobby, l);
            return EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess;
        }

        /// <summary>The local user leaves; the next member becomes owner; an empty lobby is gone.</summary>
        internal static void Leave(LobbyData lobby)
        {
            Lobby l = lobby.Record;
            if (l == null || !l.Members.Remove(Me.SteamId)) return;
            Save(lobby, l);
            Left?.Invoke(lobby, Me);
            Tell(l, new Packet { Kind = "steam left", Lobby = lobby.id.m_SteamID, User = Me.SteamId });
        }

        /// <summary>Every member, the sender too, receives the message on its next frame.</summary>
        internal static void SendChat(LobbyData lobby, string text)
        {
            if (lobby.Record is Lobby l && l.Members.Contains(Me.SteamId))
                Tell(l, new Packet { Kind = "steam chat", Lobby = lobby.id.m_SteamID, User = Me.SteamId, Data = text });
        }

        static void Tell(Lobby l, Packet p)
        {
            foreach (ulong member in l.Members) Wire.Send(member.ToString(), p);
        }

        internal static void Receive(Packet p)
        {
            var lobby = new LobbyData(p.Lobby);
            var user = new UserData(p.User);
            if (p.Kind == "steam joined") Joined?.Invoke(lobby, user);
            else if (p.Kind == "steam left") Left?.Invoke(lobby, user);
            else ChatReceived?.Invoke(new LobbyChatMsg { lobby = lobby, sender = user, data = Encoding.UTF8.GetBytes(p.Data) });
        }

        /// <summary>Public lobbies, oldest first up to max, as a search returns them.</summary>
        internal static LobbyData[] Search(int max) => Wire.Records.Keys.Where(k => k.StartsWith("lobby:")).Select(k => ulong.Parse(k.Substring(6))).OrderBy(id => id)
            .Where(id => Find(id).Type == ELobbyType.k_ELobbyTypePublic).Take(max).Select(id => new LobbyData(id)).ToArray();
    }

    /// <summary>Heathen's lobby manager: the local user's lobby and its events.</summary>
    public class LobbyManager : MonoBehaviour
    {
        [Serializable]
        public class CreateArguments
        {
            public string name;
            public ELobbyType type;
            public int slots;
            public List<MetadataTemplate> metadata = new List<MetadataTemplate>();
        }

        public CreateArguments createArguments = new CreateArguments();
        public UnityEvent<LobbyData[]> evtFound = new UnityEvent<LobbyData[]>();
        public UnityEvent<LobbyData> evtEnterSuccess = new UnityEvent<LobbyData>();
        public UnityEvent<EChatRoomEnterResponse> evtEnterFailed = new UnityEvent<EChatRoomEnterResponse>();
        public UnityEvent<LobbyData> evtCreated = new UnityEvent<LobbyData>();
        public UnityEvent<EResult> evtCreateFailed = new UnityEvent<EResult>();
        public UnityEvent evtLeave = new UnityEvent();
        public UnityEvent<UserData> evtUserJoined = new UnityEvent<UserData>();
        public UnityEvent<UserLobbyLeaveData> evtUserLeft = new UnityEvent<UserLobbyLeaveData>();
        public UnityEvent<LobbyChatMsg> evtChatMsgReceived = new UnityEvent<LobbyChatMsg>();

        [NonSerialized] public LobbyData Lobby;
        public bool HasLobby => Lobby.Record is SteamBackend.Lobby l && l.Members.Contains(UserData.Me.SteamId);
        public LobbyMemberData[] Members => HasLobby ? Lobby.Members : new LobbyMemberData[0];

        private void Awake()
        {
            SteamBackend.Joined += OnJoined;
            SteamBackend.Left += OnLeft;
            SteamBackend.ChatReceived += OnChat;
        }

        private void OnDestroy()
        {
            SteamBackend.Joined -= OnJoined;
            SteamBackend.Left -= OnLeft;
            SteamBackend.ChatReceived -= OnChat;
        }

        void OnJoined(LobbyData lobby, UserData user) { if (lobby == Lobby && user != UserData.Me) evtUserJoined.Invoke(user); }

        void OnLeft(LobbyData lobby, UserData user)
        {
            if (lobby != Lobby) return;
            if (user == UserData.Me) { Lobby = default; evtLeave.Invoke(); }
            else evtUserLeft.Invoke(new UserLobbyLeaveData { user = user });
        }

        void OnChat(LobbyChatMsg msg) { if (msg.lobby == Lobby && HasLobby) evtChatMsgReceived.Invoke(msg); }

        /// <summary>Steam answers on a later frame, as the real calls do.</summary>
        void Later(Action action) => StartCoroutine(Next(action));

        static System.Collections.IEnumerator Next(Action action)
        {
            yield return null;
            action();
        }

        /// <summary>Creates a lobby from createArguments with the local user as owner, and enters it.</summary>
        public void Create(Action<EResult, LobbyData, bool> callback = null)
        {
            if (HasLobby) Leave();
            LobbyData lobby = SteamBackend.Create(createArguments.name, createArguments.type, createArguments.slots, createArguments.metadata);
            Later(() =>
            {
                Lobby = lobby;
                callback?.Invoke(EResult.k_EResultOK, lobby, false);
                evtCreated.Invoke(lobby);
                evtEnterSuccess.Invoke(lobby);
            });
        }

        /// <summary>
        /// Ignores any search filters and lists every public lobby in this process, up to
        /// maxResults; a Steam lobby search by default keeps to nearby regions.
        /// </summary>
        public void Search(int maxResults) => Later(() => evtFound.Invoke(SteamBackend.Search(maxResults)));

        public void Join(LobbyData lobby)
        {
            if (HasLobby && lobby != Lobby) Leave();
            Later(() =>
            {
                EChatRoomEnterResponse r = SteamBackend.Join(lobby);
                if (r != EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess) { evtEnterFailed.Invoke(r); return; }
                Lobby = lobby;
                evtEnterSuccess.Invoke(lobby);
            });
        }

        public void Leave() { if (Lobby.IsValid) Lobby.Leave(); else { Lobby = default; evtLeave.Invoke(); } }

        public void SendChatMessage(string message) { if (HasLobby) SteamBackend.SendChat(Lobby, message); }
    }
}
