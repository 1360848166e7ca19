// Stand-in for FishNet networking: each copy of the game in this process has its server and client, and they talk in plain messages
// on the wire (connect, spawn by prefab name, despawn, SyncVar changes, poses, broadcasts); ServerRpcs are plain calls in the owner's copy.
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
using FishNet.Component.Transforming;
using FishNet.Object.Synchronizing;
using InProcess;
using Newtonsoft.Json;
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
        /// <summary>Server side: the address of the client's copy; null for the host's own client.</summary>
        internal string Address;
        internal NetworkConnection(int id) { ClientId = id; }
        public override string ToString() => $"Connection {ClientId}";
    }
}

namespace FishNet.Managing
{
    /// <summary>
    /// The network manager of one copy of the game. Its server takes the clients of other copies over the wire; its
    /// client joins this copy's own server, or the copy at the FishySteamworks address (the lobby owner's Steam id).
    /// Each copy has its own instance of every spawned object.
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
        /// <summary>This copy's instance of each spawned object, by object id.</summary>
        internal readonly Dictionary<int, NetworkObject> Spawned = new Dictionary<int, NetworkObject>();

        private void Awake()
        {
            _instances.Add(this);
            ServerManager = new ServerManager(this);
            ClientManager = new ClientManager(this);
        }

        private void OnDestroy() => _instances.Remove(this);

        /// <summary>An object of this copy joins the spawned ones: owned by the connection, its SyncVars bound.</summary>
        internal void Track(NetworkObject no, int id, NetworkConnection owner)
        {
            no.Manager = this;
            no.ObjectId = id;
            no.Owner = owner;
            no.IsSpawned = true;
            if (owner != null)
            {
                owner.FirstObject ??= no;
                owner.Objects.Add(no);
            }
            Spawned[id] = no;
            no.BindSyncVars();
        }

        /// <summary>This copy's instance is despawned: its client side stops and it is destroyed.</summary>
        internal void Untrack(NetworkObject no)
        {
            Spawned.Remove(no.ObjectId);
            if (!no.IsSpawned) return;
            no.IsSpawned = false;
            if (no.Owner != null)
            {
                no.Owner.Objects.Remove(no);
                if (no.Owner.FirstObject == no) no.Owner.FirstObject = no.Owner.Objects.FirstOrDefault();
            }
            if (!no) return;
            no.StopClient();
            Destroy(no.gameObject);
        }

        /// <summary>A change of an object (SyncVar, pose): the server sends it to its other clients, a client to its server.</summary>
        internal void Send(Packet p, string except = null)
        {
            if (ServerManager.Started) ServerManager.SendAll(p, except);
            else if (ClientManager.Started) ClientManager.SendServer(p);
        }

        /// <summary>A message from another copy.</summary>
        internal static void Receive(Packet p)
        {
            if (_instances.Count == 0) return;
            NetworkManager nm = _instances[0];
            NetworkObject no = nm.Spawned.TryGetValue(p.Id, out NetworkObject found) && found ? found : null;
            switch (p.Kind)
            {
                case "connect": nm.ServerManager.Accept(p.From); break;
                case "disconnect": nm.ServerManager.Drop(p.From); break;
                case "spawn request": nm.ServerManager.SpawnRequested(p); break;
                case "despawn request": if (no && nm.IsServerStarted) no.Despawn(); break;
                case "syncvar":
                case "pose":
                    if (no && p.Kind == "pose") no.GetComponentInChildren<NetworkTransform>()?.Apply(p.Position, p.Rotation);
                    else if (no) no.Apply(p.Name, p.Data);
                    if (nm.IsServerStarted) nm.ServerManager.SendAll(p, p.From);
                    break;
                default: nm.ClientManager.Receive(p, no); break;
            }
        }
    }
}

namespace FishNet.Managing.Server
{
    public class ServerManager
    {
        readonly NetworkManager _nm;
        int _nextClient, _nextObject;
        internal ServerManager(NetworkManager nm) { _nm = nm; }
        public bool Started { get; private set; }
        public Dictionary<int, NetworkConnection> Clients { get; } = new Dictionary<int, NetworkConnection>();
        public event Action<ServerConnectionStateArgs> OnServerConnectionState;

        /// <summary>Starts this copy's server.</summary>
        public bool StartConnection()
        {
            if (Started) return false;
            OnServerConnectionState?.Invoke(new ServerConnectionStateArgs { ConnectionState = LocalConnectionState.Starting });
            Started = true;
            OnServerConnectionState?.Invoke(new ServerConnectionStateArgs { ConnectionState = LocalConnectionState.Started });
            return true;
        }

        /// <summary>Stops the server: every client is dropped (the other copies' are told) and every object despawned.</summary>
        public bool StopConnection(bool sendDisconnectMessage)
        {
            if (!Started) return false;
            foreach (NetworkConnection c in Clients.Values.ToList())
                if (c.Address != null)
                {
                    Wire.Send(c.Address, new Packet { Kind = "stop" });
                    Drop(c);
                }
            foreach (NetworkObject no in _nm.Spawned.Values.ToList()) _nm.Untrack(no);
            Started = false;
            if (_nm.ClientManager.Started) _nm.ClientManager.StopConnection();
            Clients.Clear();
            OnServerConnectionState?.Invoke(new ServerConnectionStateArgs { ConnectionState = LocalConnectionState.Stopped });
            return true;
        }

        internal NetworkConnection NewConnection() => new NetworkConnection(_nextClient++);

        /// <summary>Sends to every client in another copy but the one at the given address.</summary>
        internal void SendAll(Packet p, string except = null)
        {
            foreach (NetworkConnection c in Clients.Values.ToList())
                if (c.Address != null && c.Address != except) Wire.Send(c.Address, p);
        }

        /// <summary>Another copy's client connects: it gets the clients and objects there are, then its player object.</summary>
        internal void Accept(string address)
        {
            if (!Started)
            {
                Wire.Send(address, new Packet { Kind = "refused" });
                return;
            }
            NetworkConnection c = NewConnection();
            c.Address = address;
            var items = Clients.Keys.Select(id => new Packet { Kind = "client", Id = id }).Concat(_nm.Spawned.Values.Where(no => no).Select(Describe));
            Wire.Send(address, new Packet { Kind = "welcome", Id = c.ClientId, Items = items.ToList() });
            AddClient(c);
        }

        internal void AddClient(NetworkConnection c)
        {
            SendAll(new Packet { Kind = "connected", Id = c.ClientId }, c.Address);
            Clients[c.ClientId] = c;
            ClientManager client = _nm.ClientManager;
            if (client.Started)
            {
                client.Clients[c.ClientId] = c;
                if (c != client.Connection) client.RaiseRemote(RemoteConnectionState.Started, c.ClientId);
            }
            if (_nm.PlayerPrefab != null) Spawn(UnityEngine.Object.Instantiate(_nm.PlayerPrefab), c);
        }

        internal void Drop(string address) { if (Clients.Values.FirstOrDefault(c => c.Address == address) is NetworkConnection c) Drop(c); }

        /// <summary>A client leaves: its objects are despawned and the other clients told.</summary>
        internal void Drop(NetworkConnection c)
        {
            foreach (NetworkObject no in c.Objects.ToList()) Despawn(no);
            c.IsValid = false;
            Clients.Remove(c.ClientId);
            SendAll(new Packet { Kind = "disconnected", Id = c.ClientId });
            ClientManager client = _nm.ClientManager;
            if (client.Started && client.Clients.Remove(c.ClientId) && c != client.Connection)
                client.RaiseRemote(RemoteConnectionState.Stopped, c.ClientId);
        }

        /// <summary>Every client receives the message through the registered writer and reader.</summary>
        public void Broadcast<T>(T message, bool requireAuthenticated = true, Channel channel = Channel.Reliable)
        {
            if (!Started) return;
            var w = new Writer();
            w.Write(message);
            if (_nm.ClientManager.Started) _nm.ClientManager.Receive(new Reader(w.GetBuffer()).Read<T>());
            SendAll(new Packet { Kind = "broadcast", Name = typeof(T).FullName, Data = Convert.ToBase64String(w.GetBuffer()) });
        }

        /// <summary>
        /// Spawns an instantiated object with the given owner for every client. A client's copy (where the game's
        /// ServerRpc ran) asks the server instead; the object comes back to it spawned.
        /// </summary>
        public void Spawn(GameObject go, NetworkConnection ownerConnection = null)
        {
            NetworkObject no = go.GetComponent<NetworkObject>() ?? go.AddComponent<NetworkObject>();
            if (no.IsSpawned) return;
            if (!Started)
            {
                _nm.ClientManager.SendServer(new Packet { Kind = "spawn request", Name = go.name.Replace("(Clone)", ""), Owner = ownerConnection?.ClientId ?? -1,
                    Position = go.transform.position, Rotation = go.transform.rotation });
                UnityEngine.Object.Destroy(go);
                return;
            }
            _nm.Track(no, _nextObject++, ownerConnection);
            SendAll(Describe(no));
            if (_nm.ClientManager.Started) no.StartClient();
        }

        internal void SpawnRequested(Packet p)
        {
            if (Started && Resources.Load<GameObject>(p.Name) is GameObject prefab)
                Spawn(UnityEngine.Object.Instantiate(prefab, p.Position, p.Rotation), Clients.TryGetValue(p.Owner, out NetworkConnection owner) ? owner : null);
        }

        internal void Despawn(NetworkObject no)
        {
            SendAll(new Packet { Kind = "despawn", Id = no.ObjectId });
            _nm.Untrack(no);
        }

        static Packet Describe(NetworkObject no) => new Packet
        {
            Kind = "spawn", Id = no.ObjectId, Owner = no.Owner?.ClientId ?? -1, Name = no.name.Replace("(Clone)", ""),
            Position = no.transform.position, Rotation = no.transform.rotation, Items = no.SyncVarValues(),
        };
    }
}

namespace FishNet.Managing.Client
{
    public class ClientManager
    {
        readonly NetworkManager _nm;
        readonly Dictionary<Type, List<Delegate>> _handlers = new Dictionary<Type, List<Delegate>>();
        /// <summary>The address of the other copy whose server this client joins or joined.</summary>
        string _server;
        internal ClientManager(NetworkManager nm) { _nm = nm; }
        public bool Started { get; private set; }
        public NetworkConnection Connection { get; private set; } = new NetworkConnection(-1) { IsValid = false };
        public Dictionary<int, NetworkConnection> Clients { get; } = new Dictionary<int, NetworkConnection>();
        public event Action<ClientConnectionStateArgs> OnClientConnectionState;
        public event Action<RemoteConnectionStateArgs> OnRemoteConnectionState;

        /// <summary>
        /// Connects to this copy's server when it runs and the address is its own, else to the copy at the address (the
        /// answer comes on a later frame); fails at once when no copy listens there.
        /// </summary>
        public bool StartConnection()
        {
            if (Started || _server != null) return false;
            Raise(LocalConnectionState.Starting);
            string address = _nm.GetComponent<FishySteamworks.FishySteamworks>()?.ClientAddress;
            if (_nm.ServerManager.Started && (address == null || address == Wire.Address))
            {
                Started = true;
                Connection = _nm.ServerManager.NewConnection();
                foreach (var kv in _nm.ServerManager.Clients) Clients[kv.Key] = kv.Value;
                Raise(LocalConnectionState.Started);
                foreach (int id in Clients.Keys.ToList()) RaiseRemote(RemoteConnectionState.Started, id);
                foreach (NetworkObject no in _nm.Spawned.Values.ToList()) no.StartClient();
                _nm.ServerManager.AddClient(Connection);
                return true;
            }
            if (address == Wire.Address || !Wire.Reaches(address))
            {
                Raise(LocalConnectionState.StoppedError);
                return false;
            }
            _server = address;
            SendServer(new Packet { Kind = "connect" });
            return true;
        }

        public bool StopConnection()
        {
            if (!Started && _server == null) return false;
            if (_server != null) SendServer(new Packet { Kind = "disconnect" });
            else _nm.ServerManager.Drop(Connection);
            Close(LocalConnectionState.Stopped);
            return true;
        }

        /// <summary>This client stops: the objects of another copy's server are gone from this one; this copy's own stop their client side.</summary>
        void Close(LocalConnectionState state)
        {
            bool remote = _server != null;
            Started = false;
            _server = null;
            foreach (NetworkObject no in _nm.Spawned.Values.ToList())
                if (remote) _nm.Untrack(no);
                else if (no) no.StopClient();
            Connection.IsValid = false;
            Clients.Clear();
            Raise(state);
        }

        internal void SendServer(Packet p) => Wire.Send(_server, p);

        void Raise(LocalConnectionState state) => OnClientConnectionState?.Invoke(new ClientConnectionStateArgs { ConnectionState = state });

        internal void RaiseRemote(RemoteConnectionState state, int id) => OnRemoteConnectionState?.Invoke(new RemoteConnectionStateArgs(state, id));

        NetworkConnection Conn(int id) => id < 0 ? null : Clients.TryGetValue(id, out NetworkConnection c) ? c : Clients[id] = new NetworkConnection(id);

        /// <summary>A message from the server's copy.</summary>
        internal void Receive(Packet p, NetworkObject no)
        {
            if (p.From != _server) return;
            switch (p.Kind)
            {
                case "refused": _server = null; Raise(LocalConnectionState.StoppedError); break;
                case "stop": Close(LocalConnectionState.Stopped); break;
                case "welcome":
                    Started = true;
                    Connection = Conn(p.Id);
                    foreach (Packet c in p.Items.Where(i => i.Kind == "client")) Conn(c.Id);
                    Raise(LocalConnectionState.Started);
                    foreach (int id in Clients.Keys.ToList()) if (id != p.Id) RaiseRemote(RemoteConnectionState.Started, id);
                    foreach (Packet o in p.Items.Where(i => i.Kind == "spawn")) Spawn(o);
                    break;
                case "connected": Conn(p.Id); RaiseRemote(RemoteConnectionState.Started, p.Id); break;
                case "disconnected":
                    if (Clients.Remove(p.Id, out NetworkConnection gone)) gone.IsValid = false;
                    RaiseRemote(RemoteConnectionState.Stopped, p.Id);
                    break;
                case "spawn": Spawn(p); break;
                case "despawn": if (no) _nm.Untrack(no); break;
                case "broadcast":
                    Type t = _handlers.Keys.FirstOrDefault(k => k.FullName == p.Name);
                    if (t != null) GetType().GetMethod(nameof(Read), BindingFlags.Instance | BindingFlags.NonPublic).MakeGenericMethod(t).Invoke(this, new object[] { Convert.FromBase64String(p.Data) });
                    break;
            }
        }

        /// <summary>This copy's instance of an object the server spawned, with the server's SyncVar values.</summary>
        void Spawn(Packet p)
        {
            if (!Started || _nm.Spawned.ContainsKey(p.Id)) return;
            NetworkObject no = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(p.Name), p.Position, p.Rotation).GetComponent<NetworkObject>();
            _nm.Track(no, p.Id, Conn(p.Owner));
            foreach (Packet v in p.Items) no.Apply(v.Name, v.Data);
            no.StartClient();
        }

        void Read<T>(byte[] data) => Receive(new Reader(data).Read<T>());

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

    /// <summary>Marks a GameObject as networked: its owner and spawned state, and the SyncVars of its networked scripts.</summary>
    public class NetworkObject : MonoBehaviour
    {
        [NonSerialized] internal FishNet.Managing.NetworkManager Manager;
        [NonSerialized] internal int ObjectId;
        [NonSerialized] internal bool ClientStarted;
        [NonSerialized] readonly Dictionary<string, ISyncVar> _syncVars = new Dictionary<string, ISyncVar>();
        [field: NonSerialized] public NetworkConnection Owner { get; internal set; }
        [field: NonSerialized] public bool IsSpawned { get; internal set; }
        /// <summary>Owned by this copy's client.</summary>
        public bool IsOwner => Owner != null && Manager != null && Manager.ClientManager.Started && Owner == Manager.ClientManager.Connection;

        /// <summary>The server despawns it; a client asks the server to.</summary>
        public void Despawn()
        {
            if (!IsSpawned || Manager == null) return;
            if (Manager.IsServerStarted) Manager.ServerManager.Despawn(this);
            else Manager.Send(new Packet { Kind = "despawn request", Id = ObjectId });
        }

        /// <summary>Each SyncVar of the networked scripts gets a key: the script's index and the field's name.</summary>
        internal void BindSyncVars()
        {
            NetworkBehaviour[] scripts = GetComponentsInChildren<NetworkBehaviour>(true);
            for (int i = 0; i < scripts.Length; i++)
                for (Type t = scripts[i].GetType(); t != typeof(NetworkBehaviour); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(scripts[i]) is ISyncVar v)
                        {
                            _syncVars[i + "." + f.Name] = v;
                            v.Bind(this, i + "." + f.Name);
                        }
        }

        internal List<Packet> SyncVarValues() => _syncVars.Select(kv => new Packet { Name = kv.Key, Data = kv.Value.Json }).ToList();

        internal void Apply(string key, string json) { if (_syncVars.TryGetValue(key, out ISyncVar v)) v.Apply(json); }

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
        /// <summary>Spawns an instantiated object owned by the given connection (asked of the server from a client).</summary>
        public void Spawn(GameObject go, NetworkConnection ownerConnection = null) => NetworkManager?.ServerManager.Spawn(go, ownerConnection);
    }
}

namespace FishNet.Object.Synchronizing
{
    internal interface ISyncVar
    {
        string Json { get; }
        void Bind(NetworkObject owner, string key);
        void Apply(string json);
    }

    /// <summary>A value of a networked object; a change in one copy (the game's ServerRpcs make them) is sent to the others.</summary>
    public class SyncVar<T> : ISyncVar
    {
        T _value;
        NetworkObject _object;
        string _key;
        public SyncVar() { }
        public SyncVar(T initialValue) { _value = initialValue; }

        public T Value
        {
            get => _value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value)) return;
                _value = value;
                if (_object && _object.IsSpawned) _object.Manager.Send(new Packet { Kind = "syncvar", Id = _object.ObjectId, Name = _key, Data = Json });
            }
        }

        string Json => JsonConvert.SerializeObject(_value, UnityFieldContractResolver.Settings);
        string ISyncVar.Json => Json;
        void ISyncVar.Bind(NetworkObject owner, string key) { _object = owner; _key = key; }
        void ISyncVar.Apply(string json) => _value = JsonConvert.DeserializeObject<T>(json, UnityFieldContractResolver.Settings);
    }
}

namespace FishNet.Component.Spawning { internal static class Placeholder { } }

namespace FishNet.Component.Transforming
{
    /// <summary>The owner's copy sends the object's pose when it moves; the other copies take it while synchronising.</summary>
    public class NetworkTransform : MonoBehaviour
    {
        bool _synchronizePosition = true, _synchronizeRotation = true;
        Vector3 _sentPosition;
        Quaternion _sentRotation;
        public void SetSynchronizePosition(bool value) => _synchronizePosition = value;
        public void SetSynchronizeRotation(bool value) => _synchronizeRotation = value;

        private void LateUpdate()
        {
            NetworkObject no = GetComponentInParent<NetworkObject>();
            if (no == null || !no.IsOwner || (transform.position == _sentPosition && transform.rotation == _sentRotation)) return;
            _sentPosition = transform.position;
            _sentRotation = transform.rotation;
            no.Manager.Send(new Packet { Kind = "pose", Id = no.ObjectId, Position = _sentPosition, Rotation = _sentRotation });
        }

        internal void Apply(Vector3 position, Quaternion rotation)
        {
            if (_synchronizePosition) transform.position = position;
            if (_synchronizeRotation) transform.rotation = rotation;
        }
    }
}
