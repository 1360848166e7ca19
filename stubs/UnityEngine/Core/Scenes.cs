// Stand-in for UnityEngine.SceneManagement: scenes are names; a load takes effect at the start of the next frame,
// Single mode destroys what DontDestroyOnLoad did not keep, and sceneLoaded is where the host builds the content.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public event Action<AsyncOperation> completed;
        internal void Complete() { isDone = true; completed?.Invoke(this); }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        readonly int _handle;
        internal Scene(int handle) { _handle = handle; }
        public int handle => _handle;
        public string name => SceneManager.Info(_handle)?.name;
        public bool isLoaded => SceneManager.Info(_handle)?.loaded ?? false;
        public bool Equals(Scene other) => _handle == other._handle;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => _handle;
    }

    public static class SceneManager
    {
        internal class SceneInfo { public int handle; public string name; public bool loaded; }

        static readonly List<SceneInfo> _scenes = new List<SceneInfo>();
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> _pending = new List<(string, LoadSceneMode, AsyncOperation)>();
        static int _nextHandle = 1;
        static int _active;
        const int DdolHandle = -1;
        internal const int PrefabHandle = -2;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        internal static SceneInfo Info(int handle)
        {
            if (handle == DdolHandle) return new SceneInfo { handle = DdolHandle, name = "DontDestroyOnLoad", loaded = true };
            if (handle == PrefabHandle) return new SceneInfo { handle = PrefabHandle, name = "Prefabs", loaded = true };
            return _scenes.FirstOrDefault(s => s.handle == handle);
        }
        internal static Scene DontDestroyOnLoadScene => new Scene(DdolHandle);

        public static Scene GetActiveScene()
        {
            if (_active == 0) _active = NewScene("Untitled").handle;
            return new Scene(_active);
        }
        public static Scene GetSceneByName(string name) => new Scene(_scenes.LastOrDefault(s => s.loaded && s.name == name)?.handle ?? 0);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName, mode);
        /// <summary>
        /// Any name is accepted and gives an empty new scene with that name, while Unity reports an
        /// error for a scene that isn't in the build.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            _pending.Add((sceneName, mode, op));
            return op;
        }

        /// <summary>
        /// This always returns true, even when no loaded scene has that name, while Unity's
        /// UnloadScene returns whether the unload succeeded.
        /// </summary>
        public static bool UnloadScene(string sceneName) { UnloadNow(GetSceneByName(sceneName)); return true; }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go.transform.parent != null) { Debug.LogError("Only root GameObjects can be moved to a scene."); return; }
            go._sceneHandle = scene.handle;
        }

        static SceneInfo NewScene(string name)
        {
            var info = new SceneInfo { handle = _nextHandle++, name = name, loaded = true };
            _scenes.Add(info);
            return info;
        }

        static void UnloadNow(Scene scene)
        {
            SceneInfo info = Info(scene.handle);
            if (info == null || !info.loaded || info.handle == DdolHandle) return;
            foreach (GameObject root in Engine.Roots(info.handle)) Engine.DestroyNow(root);
            info.loaded = false;
            _scenes.Remove(info);
            if (_active == info.handle) _active = _scenes.FirstOrDefault(s => s.loaded)?.handle ?? 0;
            sceneUnloaded?.Invoke(scene);
        }

        /// <summary>Carries out the loads asked for since the last frame (called by the frame step).</summary>
        internal static void ProcessPending()
        {
            while (_pending.Count > 0)
            {
                var (name, mode, op) = _pending[0];
                _pending.RemoveAt(0);
                if (mode == LoadSceneMode.Single)
                    foreach (SceneInfo s in _scenes.Where(s => s.loaded).ToList()) UnloadNow(new Scene(s.handle));
                SceneInfo info = NewScene(name);
                if (mode == LoadSceneMode.Single || _active == 0)
                {
                    Scene old = new Scene(_active);
                    _active = info.handle;
                    activeSceneChanged?.Invoke(old, new Scene(info.handle));
                }
                // What the host builds in sceneLoaded belongs to the new scene.
                int before = _active;
                _active = info.handle;
                sceneLoaded?.Invoke(new Scene(info.handle), mode);
                if (mode == LoadSceneMode.Additive && _active == info.handle) _active = before;
                op.Complete();
            }
        }

        internal static void ResetAll()
        {
            _scenes.Clear(); _pending.Clear(); _active = 0;
        }
    }
}
