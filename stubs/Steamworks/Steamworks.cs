// Stand-in for Steamworks.NET and Heathen Steamworks: this process's lobbies, members, metadata and chat, with one local user.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Events;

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
        /// <summary>The stand-in is always signed in with its one local user.</summary>
        public static bool Initialized => true;
    }

    /// <summary>A Steam user: this process's own (Me) or another player added by the host.</summary>
    public struct UserData : IEquatable<UserData>
    {
        public CSteamID id;
        public UserData(ulong steamId) { id = new CSteamID(steamId); }
        public static UserData Me => SteamBackend.Me;
        public ulong SteamId => id.m_SteamID;
        public string Name => SteamBackend.Names.TryGetValue(id.m_SteamID, out string n) ? n : "";
        public string Nickname => Name;
        public bool IsValid => SteamBackend.Names.ContainsKey(id.m_SteamID);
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
        public string Message => Encoding.UTF8.GetString(data);
    }

    public struct UserLobbyLeaveData
    {
        public UserData user;
    }

    /// <summary>A lobby by id; valid while it exists in this process's Steam.</summary>
    public struct LobbyData : IEquatable<LobbyData>
    {
        public CSteamID id;
        public LobbyData(ulong lobbyId) { id = new CSteamID(lobbyId); }
        internal SteamBackend.Lobby Record => SteamBackend.Lobbies.TryGetValue(id.m_SteamID, out var l) ? l : null;
        public bool IsValid => Record != null;
        public string Name => Record?.Name ?? "";
        public int MemberCount => Record?.Members.Count ?? 0;
        public int MaxMembers => Record?.Slots ?? 0;
        public LobbyMemberData Owner => Record == null ? default : new LobbyMemberData { lobby = this, user = Record.Members[0] };
        public bool IsOwner => Record != null && Record.Members[0] == UserData.Me;
        public LobbyMemberData[] Members
        {
            get { LobbyData self = this; return Record?.Members.Select(u => new LobbyMemberData { lobby = self, user = u }).ToArray() ?? new LobbyMemberData[0]; }
        }
        public Dictionary<string, string> GetMetadata() => Record == null ? new Dictionary<string, string>() : new Dictionary<string, string>(Record.Metadata);
        /// <summary>The local user leaves this lobby.</summary>
        public void Leave() => SteamBackend.Leave(UserData.Me, this);
        public bool Equals(LobbyData o) => id == o.id;
        public override bool Equals(object o) => o is LobbyData l && Equals(l);
        public override int GetHashCode() => id.GetHashCode();
        public static bool operator ==(LobbyData a, LobbyData b) => a.id == b.id;
        public static bool operator !=(LobbyData a, LobbyData b) => a.id != b.id;
    }

    /// <summary>
    /// This process's Steam: users, lobbies, members, metadata and chat. Host-facing: AddUser, Create, Join,
    /// Leave and SendChat act for other players of the process; Chat keeps every lobby message sent.
    /// </summary>
    public static class SteamBackend
    {
        internal class Lobby
        {
            public string Name;
            public int Slots;
            public ELobbyType Type;
            public readonly List<UserData> Members = new List<UserData>();
            public readonly Dictionary<string, string> Metadata = new Dictionary<string, string>();
        }

        internal static readonly Dictionary<ulong, string> Names = new Dictionary<ulong, string>();
        internal static readonly Dictionary<ulong, Lobby> Lobbies = new Dictionary<ulong, Lobby>();
        public static readonly List<LobbyChatMsg> Chat = new List<LobbyChatMsg>();
        static ulong _nextUser = 76561198000000001, _nextLobby = 109775240000000001;
        public static UserData Me { get; private set; }

        /// <summary>Events to the lobby managers of this process.</summary>
        internal static event Action<LobbyData, UserData> Joined, Left;
        internal static event Action<LobbyChatMsg> ChatReceived;

        static SteamBackend() => Reset();

        /// <summary>Host-facing: forgets every lobby and user; the local user is named as given.</summary>
        public static void Reset(string myName = "Angler")
        {
            Names.Clear(); Lobbies.Clear(); Chat.Clear();
            Me = AddUser(myName);
        }

        public static UserData AddUser(string name)
        {
            var u = new UserData(_nextUser++);
            Names[u.SteamId] = name;
            return u;
        }

        public static LobbyData Create(UserData owner, string name, ELobbyType type, int slots, IEnumerable<MetadataTemplate> metadata)
        {
            var l = new Lobby { Name = name, Type = type, Slots = slots };
            foreach (MetadataTemplate m in metadata) l.Metadata[m.key] = m.value;
            l.Metadata["name"] = name;
            l.Members.Add(owner);
            var data = new LobbyData(_nextLobby++);
            Lobbies[data.id.m_SteamID] = l;
            return data;
        }

        public static EChatRoomEnterResponse Join(UserData user, LobbyData lobby)
        {
            Lobby l = lobby.Record;
            if (l == null) return EChatRoomEnterResponse.k_EChatRoomEnterResponseDoesntExist;
            if (l.Members.Contains(user)) return EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess;
            if (l.Members.Count >= l.Slots) return EChatRoomEnterResponse.k_EChatRoomEnterResponseFull;
            l.Members.Add(user);
            Joined?.Invoke(lobby, user);
            return EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess;
        }

        /// <summary>A member leaves; the next member becomes owner; an empty lobby is gone.</summary>
        public static void Leave(UserData user, LobbyData lobby)
        {
            Lobby l = lobby.Record;
            if (l == null || !l.Members.Remove(user)) return;
            if (l.Members.Count == 0) Lobbies.Remove(lobby.id.m_SteamID);
            Left?.Invoke(lobby, user);
        }

        public static void SendChat(UserData user, LobbyData lobby, string text)
        {
            if (lobby.Record == null || !lobby.Record.Members.Contains(user)) return;
            var msg = new LobbyChatMsg { lobby = lobby, sender = user, data = Encoding.UTF8.GetBytes(text) };
            Chat.Add(msg);
            ChatReceived?.Invoke(msg);
        }

        /// <summary>Public lobbies, fewest first up to max, as a search returns them.</summary>
        public static LobbyData[] Search(int max) =>
            Lobbies.Where(kv => kv.Value.Type == ELobbyType.k_ELobbyTypePublic).Take(max).Select(kv => new LobbyData(kv.Key)).ToArray();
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
        public bool HasLobby => Lobby.IsValid && Lobby.Record.Members.Contains(UserData.Me);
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

        /// <summary>Creates a lobby from createArguments with the local user as owner, and enters it.</summary>
        /// <summary>Steam answers on a later frame, as the real calls do.</summary>
        void Later(Action action) => StartCoroutine(Next(action));

        static System.Collections.IEnumerator Next(Action action)
        {
            yield return null;
            action();
        }

        public void Create(Action<EResult, LobbyData, bool> callback = null)
        {
            if (HasLobby) Leave();
            LobbyData lobby = SteamBackend.Create(UserData.Me, createArguments.name, createArguments.type, createArguments.slots, createArguments.metadata);
            Later(() =>
            {
                Lobby = lobby;
                callback?.Invoke(EResult.k_EResultOK, lobby, false);
                evtCreated.Invoke(lobby);
                evtEnterSuccess.Invoke(lobby);
            });
        }

        public void Search(int maxResults) => Later(() => evtFound.Invoke(SteamBackend.Search(maxResults)));

        public void Join(LobbyData lobby)
        {
            if (HasLobby && lobby != Lobby) Leave();
            Later(() =>
            {
                EChatRoomEnterResponse r = SteamBackend.Join(UserData.Me, lobby);
                if (r != EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess) { evtEnterFailed.Invoke(r); return; }
                Lobby = lobby;
                evtEnterSuccess.Invoke(lobby);
            });
        }

        public void Leave() { if (Lobby.IsValid) Lobby.Leave(); else { Lobby = default; evtLeave.Invoke(); } }

        public void SendChatMessage(string message) { if (HasLobby) SteamBackend.SendChat(UserData.Me, Lobby, message); }
    }
}
