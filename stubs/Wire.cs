// Stand-in for the internet between the players' machines: plain messages (JSON) between the copies of the game in this process.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine;

namespace InProcess
{
    /// <summary>One message between the copies: its kind and the values that kind carries.</summary>
    [Serializable]
    public class Packet
    {
        public string Kind, From, Name, Data;
        public int Id, Owner = -1;
        public ulong Lobby, User;
        public Vector3 Position;
        public Quaternion Rotation = Quaternion.identity;
        public List<Packet> Items;
    }

    /// <summary>
    /// The wire: each copy's inbox by its address (its Steam user id) and the shared records (Steam's users and
    /// lobbies), kept in the process's AppDomain data as framework types, so that the copies in other load
    /// contexts reach the same ones. At each frame's end a copy reads what reached its inbox.
    /// </summary>
    public static class Wire
    {
        static ConcurrentDictionary<string, ConcurrentQueue<string>> Inboxes => Shared<ConcurrentQueue<string>>("InProcess.Inboxes");
        internal static ConcurrentDictionary<string, string> Records => Shared<string>("InProcess.Records");
        internal static string Address { get; private set; }

        static Wire() => Engine.FrameEnded += Deliver;

        static ConcurrentDictionary<string, T> Shared<T>(string key)
        {
            if (!(AppDomain.CurrentDomain.GetData(key) is ConcurrentDictionary<string, T> d))
                AppDomain.CurrentDomain.SetData(key, d = new ConcurrentDictionary<string, T>());
            return d;
        }

        /// <summary>This copy listens at the address.</summary>
        internal static void Open(string address)
        {
            Address = address;
            Inboxes[address] = new ConcurrentQueue<string>();
        }

        internal static bool Reaches(string address) => address != null && Inboxes.ContainsKey(address);

        internal static void Send(string to, Packet p)
        {
            p.From = Address;
            if (to != null && Inboxes.TryGetValue(to, out var inbox)) inbox.Enqueue(JsonUtility.ToJson(p));
        }

        /// <summary>Host-facing: forgets every inbox and record (a fresh network for the next run).</summary>
        public static void Reset()
        {
            Inboxes.Clear();
            Records.Clear();
        }

        /// <summary>Hands what arrived before this frame's end to Steam or FishNet.</summary>
        static void Deliver()
        {
            if (Address == null || !Inboxes.TryGetValue(Address, out var inbox)) return;
            for (int n = inbox.Count; n > 0 && inbox.TryDequeue(out string json); n--)
            {
                Packet p = JsonUtility.FromJson<Packet>(json);
                try
                {
                    if (p.Kind.StartsWith("steam")) Heathen.SteamworksIntegration.SteamBackend.Receive(p);
                    else FishNet.Managing.NetworkManager.Receive(p);
                }
                catch (Exception e) { Engine.LogException(e); }
            }
        }
    }
}
