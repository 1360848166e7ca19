using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using UnityEngine;

namespace GameHost
{
    /// <summary>
    /// The second player, "Bob": a second copy of the game (host, Game, stand-ins) loaded again in its own
    /// AssemblyLoadContext, so its statics (scenes, physics, Soap assets, time, Steam user, save folder) are
    /// its own. The copies step frame by frame in lockstep and reach each other only through the stand-ins'
    /// plain messages. `peer COMMAND` runs a host command in his copy; it boots on first use.
    /// </summary>
    public static class Peer
    {
        /// <summary>This copy's Steam user: "Angler", or "Bob" in his copy.</summary>
        public static string SteamName { get; private set; } = "Angler";

        static AssemblyLoadContext _context;
        /// <summary>Runs a command in Bob's copy; null while it is not running.</summary>
        static Func<string, string> _run;
        /// <summary>Ends Bob's copy; steps the other copy one frame.</summary>
        static Action _end, _partner;
        /// <summary>Shared by the two copies: true while one steps the other.</summary>
        static StrongBox<bool> _stepping;

        /// <summary>The "peer" command: runs a host command in Bob's copy and returns what it prints.</summary>
        public static string Run(string command)
        {
            if (SteamName == "Bob") return "this is Bob's copy";
            if (_run == null) Boot();
            return _run(command);
        }

        static void Boot()
        {
            _context ??= new Copy();
            Type peer = _context.LoadFromAssemblyName(new AssemblyName("Host")).GetType(typeof(Peer).FullName);
            (_run, _partner, _end) = ((Func<string, string>, Action, Action))peer.GetMethod(nameof(Start)).Invoke(null, new object[] {
                Path.Combine(Application.persistentDataPath, "Bob"), (Action<int, string>)Log, (Action)Engine.Step, _stepping = new StrongBox<bool>() });
        }

        /// <summary>Bob's log lines, marked; his exceptions count as this copy's.</summary>
        static void Log(int type, string message)
        {
            Debug.Sink?.Invoke((LogType)type, "[Bob] " + message);
            if ((LogType)type == LogType.Exception) Engine.Exceptions.Add(new Exception("[Bob] " + message));
        }

        /// <summary>In Bob's copy: boots his game in his own save folder, with his own random numbers, and links his frames to the other copy's.</summary>
        public static (Func<string, string>, Action, Action) Start(string folder, Action<int, string> log, Action partner, StrongBox<bool> stepping)
        {
            SteamName = "Bob";
            Application.DataFolder = folder;
            Debug.Sink = (type, message) => log((int)type, message);
            Game.Boot();
            UnityEngine.Random.InitState(2);
            _partner = partner;
            _stepping = stepping;
            return (Commands.Execute, Engine.Step, () => { _partner = null; Engine.Reset(); });
        }

        /// <summary>At each frame's end the other copy steps once too, unless it is the one stepping this copy.</summary>
        internal static void StepPartner()
        {
            if (_partner == null || _stepping.Value) return;
            _stepping.Value = true;
            try { _partner(); }
            finally { _stepping.Value = false; }
        }

        /// <summary>On a reset of this (the first) copy: Bob's copy ends and the network between the copies is cleared.</summary>
        internal static void End()
        {
            if (SteamName == "Bob") return;
            Action end = _end;
            _run = null; _end = _partner = null;
            end?.Invoke();
            InProcess.Wire.Reset();
        }

        /// <summary>Loads Host, Game and the stand-ins again from the program's folder; everything else is shared.</summary>
        sealed class Copy : AssemblyLoadContext
        {
            public Copy() : base("Bob") { }

            protected override Assembly Load(AssemblyName name) => name.Name is "Host" or "Game" or "Stubs"
                ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
        }
    }
}
