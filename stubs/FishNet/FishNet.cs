// Stand-in for FishNet networking: one in-process server and clients; spawns instantiate, ServerRpcs are plain calls, SyncVars are shared cells.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FishNet.Connection;
using FishNet.Managing.Client;
using FishNet.Managing.Server;
using FishNet.Managing.Transporting;
using FishNet.Object;
using FishNet.Serializing;
using FishNet.Transporting;
using UnityEngine;

namespace FishNet { internal static class Placeholder { } }
namespace FishNet.Documenting { internal static class Placeholder { } }
namespace FishNet.Managing.Logging { internal static class Placeholder { } }
namespace FishNet.Managing.Scened { internal static class Placeholder { } }
namespace FishNet.Broadcast { public interface IBroadcast { } }

namespace FishNet.Transporting
{
    public enum LocalConnectionState { Stopped, Starting, Started, Stopping, StoppedError }
    public enum RemoteConnectionState { Stopped, Started }
    public enum Channel { Reliable, Unreliable }
    public struct ServerConnectionStateArgs { public LocalConnectionState ConnectionState; }
    public struct ClientConnectionStateArgs { public LocalConnectionState ConnectionState; }
    public struct RemoteConnectionStateArgs
    {
        public RemoteConnectionState ConnectionState;
        public int ConnectionId;
        public RemoteConnectionStateArgs(RemoteConnectionState state, int id) { ConnectionState = state; ConnectionId = id; }
    }
    /// <summary>A transport component; in-process all transports reach the same server.</summary>
    public abstract class Transport : MonoBehaviour { }
}

namespace FishNet.Transporting.Tugboat { public class Tugboat : Transport { } }

namespace FishySteamworks
{
    /// <summary>Steam transport: the client address is the host's Steam id.</summary>
    public class FishySteamworks : FishNet.Transporting.Transport
    {
        public string ClientAddress { get; private set; }
        public void SetClientAddress(string address) => ClientAddress = address;
    }
}

namespace FishNet.Managing.Transporting
{
    public class TransportManager { public Transport Transport; }
}

namespace FishNet.Connection
{
    /// <summary>One client's connection as the server and every client know it.</summary>
    public class NetworkConnection
    {
        public int ClientId { get; }
        public bool IsValid { get; internal set; } = true;
        public HashSet<NetworkObject> Objects { get; } = new HashSet<NetworkObject>();
        public NetworkObject FirstObject { get; internal set; }
        public NetworkConnection(int id) { ClientId = id; }
        public override string ToString() => $"Connection {ClientId}";
    }
}

namespace FishNet.Managing
{
    /// <summary>
    /// The network manager. Host-facing: a second player of this process ("the peer") joins with
    /// ConnectPeer when this side hosts, or hosts with PeerStartServer so this side joins it as a client.
    /// The peer's view of every object spawned for another owner is a non-owner copy, so what it sees runs too.
    /// </summary>
    public class NetworkManager : MonoBehaviour
    {
        static readonly List<NetworkManager> _instances = new List<NetworkManager>();
        public static IReadOnlyList<NetworkManager> Instances => _instances;

        public ServerManager ServerManager { get; private set; }
        public ClientManager ClientManager { get; private set; }
        public TransportManager TransportManager { get; } = new TransportManager();
        public bool IsServerStarted => ServerManager.Started;
        public bool IsClientStarted => ClientManager.Started;

        /// <summary>Host-facing: the prefab spawned for each client connection (FishNet's PlayerSpawner).</summary>
        public GameObject PlayerPrefab;
        /// <summary>Host-facing: network prefabs by name, for spawns requested by name.</summary>
        public readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();

        internal bool ServerRunning => ServerManager.Started || PeerHosts;
        /// <summary>Host-facing: true while the peer runs the server.</summary>
        public bool PeerHosts { get; private set; }
        /// <summary>Host-facing: the peer's connection, while it is connected.</summary>
        public NetworkConnection Peer { get; internal set; }
        /// <summary>Host-facing: every broadcast the peer received, decoded.</summary>
        public readonly List<object> PeerBroadcasts = new List<object>();
        internal readonly List<NetworkObject> Spawned = new List<NetworkObject>();
        int _nextId;

        private void Awake()
        {
            _instances.Add(this);
            ServerManager = new ServerManager(this);
            ClientManager = new ClientManager(this);
        }

        private void OnDestroy() => _instances.Remove(this);

        internal NetworkConnection NewConnection() => new NetworkConnection(_nextId++);

        /// <summary>Host-facing: the peer connects to this side's server (this side must host).</summary>
        public NetworkConnection ConnectPeer()
        {
            if (!ServerManager.Started || Peer != null) return null;
            Peer = NewConnection();
            AddClient(Peer);
            return Peer;
        }

        /// <summary>Host-facing: the peer starts the server; this side may then join it as a client.</summary>
        public void PeerStartServer()
        {
            if (ServerRunning) return;
            PeerHosts = true;
            Peer = NewConnection();
            AddClient(Peer);
        }

        /// <summary>Host-facing: the peer leaves (and stops its server if it hosted).</summary>
        public void DisconnectPeer()
        {
            if (Peer == null) return;
            NetworkConnection p = Peer;
            RemoveClient(p);
            Peer = null;
            if (PeerHosts)
            {
                PeerHosts = false;
                foreach (NetworkConnection c in ServerManager.Clients.Values.ToList()) RemoveClient(c);
                if (ClientManager.Started) ClientManager.StopConnection();
            }
        }

        /// <summary>Host-facing: the peer's server broadcasts to this side's client.</summary>
        public void PeerBroadcast<T>(T message) => ClientManager.Receive(Writer.Roundtrip(message));

        internal void AddClient(NetworkConnection c)
        {
            ServerManager.Clients[c.ClientId] = c;
            ClientManager.Clients[c.ClientId] = c;
            if (c != ClientManager.Connection && ClientManager.Started)
                ClientManager.RaiseRemote(new RemoteConnectionStateArgs(RemoteConnectionState.Started, c.ClientId));
            if (PlayerPrefab != null) Spawn(Instantiate(PlayerPrefab), c);
            if (c == Peer)
                foreach (NetworkObject no in Spawned.ToList()) MakePeerView(no);
        }

        internal void RemoveClient(NetworkConnection c)
        {
            foreach (NetworkObject no in c.Objects.ToList()) no.Despawn();
            c.IsValid = false;
            ServerManager.Clients.Remove(c.ClientId);
            ClientManager.Clients.Remove(c.ClientId);
            if (c != ClientManager.Connection && ClientManager.Started)
                ClientManager.RaiseRemote(new RemoteConnectionStateArgs(RemoteConnectionState.Stopped, c.ClientId));
        }

        /// <summary>Spawns an instantiated object for its owner on every started client.</summary>
        internal void Spawn(GameObject go, NetworkConnection owner)
        {
            NetworkObject no = go.GetComponent<NetworkObject>() ?? go.AddComponent<NetworkObject>();
            if (no.IsSpawned || !ServerRunning) return;
            no.Manager = this;
            no.Owner = owner;
            no.IsSpawned = true;
            if (owner != null)
            {
                owner.FirstObject ??= no;
                owner.Objects.Add(no);
            }
            Spawned.Add(no);
            if (Peer != null && owner != Peer) MakePeerView(no);
            if (ClientManager.Started) no.StartClient();
        }

        /// <summary>The peer's copy of an object: not owned, sharing the original's SyncVars and pose.</summary>
        void MakePeerView(NetworkObject original)
        {
            if (original.Owner == Peer || original.PeerView != null || original.IsPeerView) return;
            GameObject copy = Instantiate(original.gameObject);
            copy.name = original.gameObject.name + " (peer view)";
            NetworkObject view = copy.GetComponent<NetworkObject>();
            view.Manager = this;
            view.Owner = original.Owner;
            view.IsSpawned = true;
            view.IsPeerView = true;
            view.Original = original;
            original.PeerView = view;
            NetworkBehaviour[] a = original.GetComponentsInChildren<NetworkBehaviour>(true);
            NetworkBehaviour[] b = copy.GetComponentsInChildren<NetworkBehaviour>(true);
            for (int i = 0; i < a.Length && i < b.Length; i++) SyncVarLink.Link(a[i], b[i]);
            view.StartClient();
        }

        internal void Despawn(NetworkObject no)
        {
            if (!no.IsSpawned) return;
            no.IsSpawned = false;
            Spawned.Remove(no);
            if (no.Owner != null)
            {
                no.Owner.Objects.Remove(no);
                if (no.Owner.FirstObject == no) no.Owner.FirstObject = no.Owner.Objects.FirstOrDefault();
            }
            if (no.PeerView != null) { no.PeerView.IsSpawned = false; no.PeerView.StopClient(); Destroy(no.PeerView.gameObject); }
            no.StopClient();
            Destroy(no.gameObject);
        }

        /// <summary>Every started client receives the message through the writer and reader.</summary>
        internal void Broadcast<T>(T message)
        {
            if (ClientManager.Started) ClientManager.Receive(Writer.Roundtrip(message));
            if (Peer != null && !PeerHosts) PeerBroadcasts.Add(Writer.Roundtrip(message));
        }
    }

    static class SyncVarLink
    {
        internal static void Link(object a, object b)
        {
            for (Type t = a.GetType(); t != null && t != typeof(NetworkBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.GetValue(a) is FishNet.Object.Synchronizing.ISyncVar sa && f.GetValue(b) is FishNet.Object.Synchronizing.ISyncVar sb)
                        sb.ShareWith(sa);
        }
    }
}

namespace FishNet.Managing.Server
{
    public class ServerManager
    {
        readonly NetworkManager _nm;
        internal ServerManager(NetworkManager nm) { _nm = nm; }
        public bool Started { get; private set; }
        public Dictionary<int, NetworkConnection> Clients { get; } = new Dictionary<int, NetworkConnection>();
        public event Action<ServerConnectionStateArgs> OnServerConnectionState;

        /// <summary>Starts this side's server; false while the peer hosts or it already runs.</summary>
        public bool StartConnection()
        {
            if (Started || _nm.PeerHosts) return false;
            OnServerConnectionState?.Invoke(new ServerConnectionStateArgs { ConnectionState = LocalConnectionState.Starting });
            Started = true;
            OnServerConnectionState?.Invoke(new ServerConnectionStateArgs { ConnectionState = LocalConnectionState.Started });
            return true;
        }

        /// <summary>Stops the server: every client is dropped and every object despawned.</summary>
        public bool StopConnection(bool sendDisconnectMessage)
        {
            if (!Started) return false;
            foreach (NetworkConnection c in Clients.Values.ToList())
                if (c != _nm.ClientManager.Connection) _nm.RemoveClient(c);
            _nm.Peer = null;
            foreach (NetworkObject no in _nm.Spawned.ToList()) no.Despawn();
            Started = false;
            if (_nm.ClientManager.Started) _nm.ClientManager.StopConnection();
            Clients.Clear();
            OnServerConnectionState?.Invoke(new ServerConnectionStateArgs { ConnectionState = LocalConnectionState.Stopped });
            return true;
        }

        public void Broadcast<T>(T message, bool requireAuthenticated = true, Channel channel = Channel.Reliable) => _nm.Broadcast(message);

        /// <summary>Spawns an instantiated object with the given owner.</summary>
        public void Spawn(GameObject go, NetworkConnection ownerConnection = null) => _nm.Spawn(go, ownerConnection);
    }
}

namespace FishNet.Managing.Client
{
    public class ClientManager
    {
        readonly NetworkManager _nm;
        readonly Dictionary<Type, List<Delegate>> _handlers = new Dictionary<Type, List<Delegate>>();
        internal ClientManager(NetworkManager nm) { _nm = nm; }
        public bool Started { get; private set; }
        public NetworkConnection Connection { get; private set; } = new NetworkConnection(-1) { IsValid = false };
        public Dictionary<int, NetworkConnection> Clients { get; } = new Dictionary<int, NetworkConnection>();
        public event Action<ClientConnectionStateArgs> OnClientConnectionState;
        public event Action<RemoteConnectionStateArgs> OnRemoteConnectionState;

        /// <summary>Connects to the server of this process (this side's or the peer's); fails when none runs.</summary>
        public bool StartConnection()
        {
            if (Started) return false;
            OnClientConnectionState?.Invoke(new ClientConnectionStateArgs { ConnectionState = LocalConnectionState.Starting });
            if (!_nm.ServerRunning)
            {
                OnClientConnectionState?.Invoke(new ClientConnectionStateArgs { ConnectionState = LocalConnectionState.StoppedError });
                return false;
            }
            Started = true;
            Connection = _nm.NewConnection();
            foreach (var kv in _nm.ServerManager.Clients) Clients[kv.Key] = kv.Value;
            OnClientConnectionState?.Invoke(new ClientConnectionStateArgs { ConnectionState = LocalConnectionState.Started });
            foreach (int id in Clients.Keys.ToList()) RaiseRemote(new RemoteConnectionStateArgs(RemoteConnectionState.Started, id));
            foreach (NetworkObject no in _nm.Spawned.ToList()) no.StartClient();
            _nm.AddClient(Connection);
            return true;
        }

        public bool StopConnection()
        {
            if (!Started) return false;
            NetworkConnection me = Connection;
            foreach (NetworkObject no in me.Objects.ToList()) no.Despawn();
            Started = false;
            foreach (NetworkObject no in _nm.Spawned.ToList()) no.StopClient();
            if (_nm.PeerHosts)
                foreach (NetworkObject no in _nm.Spawned.ToList()) { no.Despawn(); }
            me.IsValid = false;
            _nm.ServerManager.Clients.Remove(me.ClientId);
            Clients.Clear();
            OnClientConnectionState?.Invoke(new ClientConnectionStateArgs { ConnectionState = LocalConnectionState.Stopped });
            return true;
        }

        internal void RaiseRemote(RemoteConnectionStateArgs args) => OnRemoteConnectionState?.Invoke(args);

        public void RegisterBroadcast<T>(Action<T, Channel> handler)
        {
            if (!_handlers.TryGetValue(typeof(T), out var list)) _handlers[typeof(T)] = list = new List<Delegate>();
            list.Add(handler);
        }

        public void UnregisterBroadcast<T>(Action<T, Channel> handler)
        {
            if (_handlers.TryGetValue(typeof(T), out var list)) list.Remove(handler);
        }

        internal void Receive<T>(T message)
        {
            if (!Started || !_handlers.TryGetValue(typeof(T), out var list)) return;
            foreach (Delegate d in list.ToList()) ((Action<T, Channel>)d)(message, Channel.Reliable);
        }
    }
}

namespace FishNet.Object
{
    [AttributeUsage(AttributeTargets.Method)] public class ServerRpcAttribute : Attribute { }

    /// <summary>Marks a GameObject as networked: its owner and spawned state.</summary>
    public class NetworkObject : MonoBehaviour
    {
        internal FishNet.Managing.NetworkManager Manager;
        internal bool IsPeerView;
        internal NetworkObject Original, PeerView;
        internal bool ClientStarted;
        public NetworkConnection Owner { get; internal set; }
        public bool IsSpawned { get; internal set; }
        /// <summary>Owned by this process's client (the peer's views never are).</summary>
        public bool IsOwner => !IsPeerView && Owner != null && Manager != null && Manager.ClientManager.Started && Owner == Manager.ClientManager.Connection;

        public void Despawn() { if (Manager != null) Manager.Despawn(this); }

        internal void StartClient()
        {
            if (ClientStarted) return;
            ClientStarted = true;
            foreach (NetworkBehaviour nb in GetComponentsInChildren<NetworkBehaviour>(true)) nb.OnStartClient();
        }

        internal void StopClient()
        {
            if (!ClientStarted) return;
            ClientStarted = false;
            foreach (NetworkBehaviour nb in GetComponentsInChildren<NetworkBehaviour>(true)) nb.OnStopClient();
        }
    }

    /// <summary>A networked script on a NetworkObject.</summary>
    public abstract class NetworkBehaviour : MonoBehaviour
    {
        NetworkObject _no;
        public NetworkObject NetworkObject => _no ? _no : (_no = GetComponentInParent<NetworkObject>());
        public bool IsOwner => NetworkObject && NetworkObject.IsOwner;
        public NetworkConnection Owner => NetworkObject ? NetworkObject.Owner : null;
        public bool IsSpawned => NetworkObject && NetworkObject.IsSpawned;
        public FishNet.Managing.NetworkManager NetworkManager => NetworkObject ? NetworkObject.Manager : null;
        public virtual void OnStartClient() { }
        public virtual void OnStopClient() { }
        public void Despawn() { if (NetworkObject) NetworkObject.Despawn(); }
        /// <summary>Server side: spawns an instantiated object owned by the given connection.</summary>
        public void Spawn(GameObject go, NetworkConnection ownerConnection = null) => NetworkManager?.ServerManager.Spawn(go, ownerConnection);
    }
}

namespace FishNet.Object.Synchronizing
{
    internal interface ISyncVar { void ShareWith(ISyncVar other); }

    /// <summary>A value the server writes and every copy of the object reads; OnChange runs on each change.</summary>
    public class SyncVar<T> : ISyncVar
    {
        class Cell { public T Value; public event Action<T, T, bool> Changed; public void Raise(T a, T b) => Changed?.Invoke(a, b, true); }
        Cell _cell = new Cell();
        public event Action<T, T, bool> OnChange { add => _cell.Changed += value; remove => _cell.Changed -= value; }
        public SyncVar() { }
        public SyncVar(T initialValue) { _cell.Value = initialValue; }

        public T Value
        {
            get => _cell.Value;
            set
            {
                T prev = _cell.Value;
                if (EqualityComparer<T>.Default.Equals(prev, value)) return;
                _cell.Value = value;
                _cell.Raise(prev, value);
            }
        }

        void ISyncVar.ShareWith(ISyncVar other) { if (other is SyncVar<T> o) _cell = o._cell; }
    }
}

namespace FishNet.Component.Spawning { internal static class Placeholder { } }

namespace FishNet.Component.Transforming
{
    /// <summary>Copies the owner's pose to the other copies of the object while synchronising.</summary>
    public class NetworkTransform : MonoBehaviour
    {
        bool _position = true, _rotation = true;
        public void SetSynchronizePosition(bool value) => _position = value;
        public void SetSynchronizeRotation(bool value) => _rotation = value;

        private void LateUpdate()
        {
            NetworkObject no = GetComponentInParent<NetworkObject>();
            if (no == null || !no.IsPeerView || no.Original == null) return;
            Transform src = no.Original.transform;
            if (_position) transform.position = src.position;
            if (_rotation) transform.rotation = src.rotation;
        }
    }
}
