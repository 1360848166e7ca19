// Stand-in for UnityEngine.Object and ScriptableObject: Unity's null semantics, Instantiate copies, Destroy, Find*.
using System;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum FindObjectsInactive { Exclude, Include }
    public enum FindObjectsSortMode { None, InstanceID }

    public class Object
    {
        static int _nextId;
        readonly int _id = ++_nextId;
        string _name = "";
        internal bool _destroyed;
        internal bool _pendingDestroy;

        public virtual string name { get => _name; set => _name = value ?? ""; }
        public int GetInstanceID() => _id;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => _id;
        public override string ToString() => $"{name} ({GetType().FullName})";

        // ---- Instantiate ----
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, true, position, rotation);
        public static T Instantiate<T>(T original, Scene scene) where T : Object
        {
            var clone = (T)Cloner.Clone(original, null, false, null, null);
            GameObject go = clone as GameObject ?? (clone as Component)?.gameObject;
            if (go != null) SceneManager.MoveGameObjectToScene(go, scene);
            return clone;
        }

        // ---- Destroy ----
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
            Engine.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        /// <summary>
        /// allowDestroyingAssets is ignored, so anything is destroyed, while Unity refuses to
        /// destroy assets unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            Engine.DestroyNow(obj);
        }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            SceneManager.MoveGameObjectToScene(go.transform.root.gameObject, SceneManager.DontDestroyOnLoadScene);
        }

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object => FindObjectOfType<T>(false);
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => Engine.FindObjects<T>(includeInactive).FirstOrDefault();
        public static T FindFirstObjectByType<T>() where T : Object => FindObjectOfType<T>(false);
        public static T FindFirstObjectByType<T>(FindObjectsInactive inactive) where T : Object => FindObjectOfType<T>(inactive == FindObjectsInactive.Include);
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindObjects<T>(false).ToArray();
        /// <summary>
        /// sortMode is ignored, so the results are never sorted, while Unity sorts them by instance
        /// ID for FindObjectsSortMode.InstanceID.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object => Engine.FindObjects<T>(false).ToArray();
        public static T[] FindObjectsByType<T>(FindObjectsInactive inactive, FindObjectsSortMode sortMode) where T : Object
            => Engine.FindObjects<T>(inactive == FindObjectsInactive.Include).ToArray();
    }

    /// <summary>A data asset; CreateInstance runs Awake then OnEnable as Unity does.</summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Cloner.InitSerializedDefaults(so);
            so.Created();
            return so;
        }

        internal void Created()
        {
            Messages.Call(this, "Awake");
            Messages.Call(this, "OnEnable");
        }

        internal void Destroyed()
        {
            Messages.Call(this, "OnDisable");
            Messages.Call(this, "OnDestroy");
        }
    }
}
