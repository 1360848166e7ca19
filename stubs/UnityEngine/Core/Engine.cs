// Stand-in for Unity's player loop: the host-facing frame step (fixed steps, Start, Update, coroutines,
// tweens, LateUpdate, destroys) with a fixed frame time, plus the registry of live objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Game seconds per frame; one fixed step per frame, so runs are repeatable.</summary>
        public static float FrameTime = 0.02f;
        /// <summary>Exceptions thrown by engine-called messages, logged as Unity does and kept here.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>Runs each frame after LateUpdate (the host hooks its per-frame work here).</summary>
        public static event Action FrameEnded;
        /// <summary>Raised first by Reset (the host ends what it runs beside the engine).</summary>
        public static event Action Resetting;

        static readonly List<GameObject> _all = new List<GameObject>();
        static readonly List<GameObject> _roots = new List<GameObject>();
        static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        static bool _orderDirty;
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> _destroys = new List<(Object, float)>();

        // ---------------- frame ----------------
        public static void Step()
        {
            SceneManager.ProcessPending();
            Time.Advance(FrameTime);

            foreach (MonoBehaviour mb in Snapshot())
                if (!mb._started && !mb._destroyed && mb.isActiveAndEnabled)
                {
                    mb._started = true;
                    object r = Messages.Call(mb, "Start");
                    if (r is IEnumerator e) StartCoroutine(mb, e);
                }

            Time.inFixedStep = true;
            // Physics steps before FixedUpdate here, while Unity runs FixedUpdate first and then
            // simulates, so forces added in FixedUpdate are simulated only on the next frame's
            // step.
            Physics.Simulate(Time.fixedDeltaTime);
            foreach (MonoBehaviour mb in Snapshot()) if (Live(mb)) Messages.Call(mb, "FixedUpdate");
            ResumeCoroutines(y => y is WaitForFixedUpdate);
            Time.inFixedStep = false;

            foreach (MonoBehaviour mb in Snapshot()) if (Live(mb)) Messages.Call(mb, "Update");
            Animator.FireClipEvents();
            ResumeCoroutines(y => !(y is WaitForFixedUpdate) && !(y is WaitForEndOfFrame));
            DG.Tweening.DOTween.ManualUpdate(Time.deltaTime, Time.unscaledDeltaTime);
            foreach (MonoBehaviour mb in Snapshot()) if (Live(mb)) Messages.Call(mb, "LateUpdate");
            GUI.Labels.Clear();
            // OnGUI runs once a frame here; Unity calls it at least twice a frame, for the layout
            // and repaint events, and again for each input event.
            foreach (MonoBehaviour mb in Snapshot()) if (Live(mb)) Messages.Call(mb, "OnGUI");
            ResumeCoroutines(y => y is WaitForEndOfFrame);
            FrameEnded?.Invoke();
            Input.EndFrame();
            ProcessDestroys();
        }

        /// <summary>Runs whole frames until at least the given game time has passed.</summary>
        public static void Run(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.CeilToInt(seconds / FrameTime - 1e-4f));
            for (int i = 0; i < frames; i++) Step();
        }

        public static void RunFrames(int count) { for (int i = 0; i < count; i++) Step(); }

        /// <summary>Destroys every object and scene and rewinds time: a fresh engine for the next run.</summary>
        public static void Reset()
        {
            Resetting?.Invoke();
            foreach (GameObject go in _roots.ToList()) if (!go._destroyed) DestroyNow(go);
            _all.Clear(); _roots.Clear(); _behaviours.Clear(); _coroutines.Clear(); _destroys.Clear();
            Exceptions.Clear();
            DG.Tweening.DOTween.KillAll();
            SceneManager.ResetAll();
            Time.ResetAll();
            // Each reset seeds Random with zero, so every run draws the same numbers, while
            // Unity's player starts from a different seed on each launch.
            Random.InitState(0);
            Input.ResetAll();
            Physics.ResetAll();
            Resources.ResetCache();
        }

        /// <summary>
        /// Host-facing: a GameObject kept as a prefab asset, as one in the project would be: never active, never
        /// found by the Find calls, kept across scene loads; Instantiate makes live copies of it.
        /// </summary>
        public static GameObject NewPrefab(string name, params Type[] components)
        {
            var go = new GameObject(name);
            go._sceneHandle = SceneManager.PrefabHandle;
            foreach (Type t in components) go.AddComponent(t);
            return go;
        }

        static bool Live(MonoBehaviour mb) => mb._started && !mb._destroyed && mb.isActiveAndEnabled;

        static List<MonoBehaviour> Snapshot()
        {
            if (_orderDirty)
            {
                var sorted = _behaviours.OrderBy(Order).ToList();
                _behaviours.Clear(); _behaviours.AddRange(sorted);
                _orderDirty = false;
            }
            return new List<MonoBehaviour>(_behaviours);
        }

        static int Order(MonoBehaviour mb)
            => mb.GetType().GetCustomAttributes(typeof(DefaultExecutionOrder), true).FirstOrDefault() is DefaultExecutionOrder o ? o.order : 0;

        /// <summary>Logs an exception thrown into the engine's or the host's call, as Unity does, and keeps it.</summary>
        public static void LogException(Exception e)
        {
            if (e is System.Reflection.TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        // ---------------- registry ----------------
        internal static void Register(GameObject go) { _all.Add(go); _roots.Add(go); }
        internal static IEnumerable<GameObject> AllGameObjects() => _all.Where(g => !g._destroyed).ToList();
        internal static IEnumerable<GameObject> Roots(int sceneHandle) => _roots.Where(g => !g._destroyed && g._sceneHandle == sceneHandle).ToList();
        internal static void RootRemoved(GameObject go) => _roots.Remove(go);
        internal static void RootAdded(GameObject go) { if (!_roots.Contains(go)) _roots.Add(go); }
        internal static int RootIndex(GameObject go) => Roots(go._sceneHandle).ToList().IndexOf(go);
        internal static void SetRootIndex(GameObject go, int index)
        {
            var same = Roots(go._sceneHandle).ToList();
            index = Mathf.Clamp(index, 0, same.Count - 1);
            _roots.Remove(go);
            same.Remove(go);
            int at = index >= same.Count ? (same.Count == 0 ? _roots.Count : _roots.IndexOf(same[same.Count - 1]) + 1) : _roots.IndexOf(same[index]);
            _roots.Insert(at, go);
        }

        internal static IEnumerable<GameObject> Subtree(GameObject go, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) yield break;
            yield return go;
            foreach (Transform c in go.transform._children.ToList())
                foreach (GameObject g in Subtree(c.gameObject, includeInactive)) yield return g;
        }

        internal static IEnumerable<T> FindObjects<T>(bool includeInactive) => FindObjects(typeof(T), includeInactive).Cast<T>();
        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (GameObject root in _roots.Where(r => r._sceneHandle != SceneManager.PrefabHandle).ToList())
                foreach (GameObject go in Subtree(root, true))
                {
                    if (go._destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                    if (type.IsInstanceOfType(go)) yield return go;
                    foreach (Component c in go._components.ToList())
                        if (!c._destroyed && type.IsInstanceOfType(c)) yield return c;
                }
        }

        // ---------------- lifecycle ----------------
        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                _behaviours.Add(mb);
                if (mb.GetType().IsDefined(typeof(DefaultExecutionOrder), true)) _orderDirty = true;
            }
            if (c is Behaviour b && c.gameObject.activeInHierarchy) Activate(b);
        }

        internal static void RegisterClone(Component c)
        {
            if (c is MonoBehaviour mb) { _behaviours.Add(mb); if (mb.GetType().IsDefined(typeof(DefaultExecutionOrder), true)) _orderDirty = true; }
        }

        static void Activate(Behaviour b)
        {
            if (!b._awoken)
            {
                b._awoken = true;
                if (b is MonoBehaviour) Messages.Call(b, "Awake");
            }
            if (b.enabled && !b._onEnabled && !b._destroyed && b.gameObject.activeInHierarchy)
            {
                b._onEnabled = true;
                if (b is MonoBehaviour) Messages.Call(b, "OnEnable");
            }
        }

        static void Deactivate(Behaviour b)
        {
            if (b._onEnabled)
            {
                b._onEnabled = false;
                if (b is MonoBehaviour) Messages.Call(b, "OnDisable");
            }
            if (b is MonoBehaviour mb) StopAllCoroutines(mb);
        }

        /// <summary>Walks the subtree as it stands before any handler runs, so one that moves or deactivates children cannot hide them.</summary>
        internal static void PropagateActive(GameObject go, bool active)
        {
            foreach (GameObject g in Subtree(go, true).ToList())
                foreach (Component c in g._components.ToList())
                    if (c is Behaviour b && !b._destroyed)
                    {
                        if (active) { if (g.activeInHierarchy) Activate(b); }
                        else Deactivate(b);
                    }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj._pendingDestroy && delay <= 0f) return;
            if (delay <= 0f) obj._pendingDestroy = true;
            _destroys.Add((obj, Time.time + delay));
        }

        static void ProcessDestroys()
        {
            var due = _destroys.Where(d => d.at <= Time.time + 1e-6f).ToList();
            foreach (var d in due) _destroys.Remove(d);
            foreach (var d in due) if (!d.obj._destroyed) DestroyNow(d.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject go:
                    if (go.activeInHierarchy) PropagateActive(go, false);
                    DestroyTree(go);
                    if (go.transform._parent != null) go.transform._parent._children.Remove(go.transform);
                    _roots.Remove(go);
                    break;
                case Component c:
                    if (c is Behaviour b) Deactivate(b);
                    if (c is MonoBehaviour mb && mb._awoken) Messages.Call(mb, "OnDestroy");
                    c._gameObject?._components.Remove(c);
                    if (c is MonoBehaviour m) _behaviours.Remove(m);
                    c._destroyed = true;
                    break;
                case ScriptableObject so:
                    so.Destroyed();
                    so._destroyed = true;
                    break;
                default:
                    obj._destroyed = true;
                    break;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform._children.ToList()) DestroyTree(child.gameObject);
            foreach (Component c in go._components.ToList())
            {
                if (c is MonoBehaviour mb)
                {
                    Deactivate(mb);
                    if (mb._awoken) Messages.Call(mb, "OnDestroy");
                    _behaviours.Remove(mb);
                }
                c._destroyed = true;
            }
            go._destroyed = true;
            _all.Remove(go);
        }

        // ---------------- coroutines ----------------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, root = routine };
            co.stack.Push(routine);
            _coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            co.waiting = null;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { LogException(e); Finish(co); return; }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waiting = y;
                co.resumeAt = y is WaitForSeconds w ? Time.time + w.m_Seconds : 0f;
                co.yieldedFrame = Time.frameCount;
                return;
            }
        }

        static void Finish(Coroutine co) { co.done = true; _coroutines.Remove(co); }

        static bool Ready(Coroutine co)
        {
            switch (co.waiting)
            {
                case null: return co.yieldedFrame < Time.frameCount;
                case WaitForSeconds _: return Time.time >= co.resumeAt - 1e-5f;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case AsyncOperation op: return op.isDone;
                case Coroutine other: return other.done;
                case WaitForEndOfFrame _: return true;
                case WaitForFixedUpdate _: return true;
                default: return co.yieldedFrame < Time.frameCount;
            }
        }

        static void ResumeCoroutines(Func<object, bool> phase)
        {
            foreach (Coroutine co in _coroutines.ToList())
            {
                if (co.done || !phase(co.waiting)) continue;
                if (co.owner == null || co.owner._destroyed || !co.owner.gameObject.activeInHierarchy) continue;
                if (Ready(co)) Advance(co);
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in _coroutines.Where(c => c.owner == owner && c.root == routine).ToList()) Finish(c);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in _coroutines.Where(c => c.owner == owner).ToList()) Finish(c);
        }
    }
}
