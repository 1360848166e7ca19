using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GameHost
{
    /// <summary>
    /// Plays Unity's part at start: a fresh engine, the project's assets, the start-up methods the
    /// game marks with RuntimeInitializeOnLoadMethod, and the scenes, built in code when one loads.
    /// </summary>
    public static class Game
    {
        /// <summary>Scene name → the code that builds what the scene holds.</summary>
        public static readonly Dictionary<string, Action<Scene>> Scenes = new Dictionary<string, Action<Scene>>
        {
            ["Main Menu"] = MainMenuScene.Build,
            [MapScene.Name] = MapScene.Build,
            [SpawnTestScene.Name] = SpawnTestScene.Build,
        };

        static bool _hooked;

        public static void Boot(string firstScene = "Main Menu")
        {
            Engine.Reset();
            Unity.Entities.World.DisposeAllWorlds();
            ProjectAssets.Reset();
            Prefabs.Register();
            _ = Unity.Entities.World.DefaultGameObjectInjectionWorld; // made at start with the game's systems (loaded by now), as Unity makes it
            ES3Settings.defaultSettings.path = "SaveFile.es3";
            if (!_hooked)
            {
                _hooked = true;
                SceneManager.sceneLoaded += OnSceneLoaded;
                Engine.FrameEnded += Peer.StepPartner;
                Engine.Resetting += Peer.End;
                RunStartupMethods();
            }
            SceneManager.LoadScene(firstScene);
            Engine.Step();
        }

        static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (Scenes.TryGetValue(scene.name, out Action<Scene> build)) build(scene);
            else Debug.LogWarning($"Host: no scene named '{scene.name}'.");
        }

        static void RunStartupMethods()
        {
            foreach (Type t in typeof(PlayerProfile).Assembly.GetTypes())
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute)) && m.GetParameters().Length == 0)
                        m.Invoke(null, null);
        }
    }
}
