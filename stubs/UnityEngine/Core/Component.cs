// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: lifecycle messages, enabled, coroutines.
using System;
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Component forwards tag and component lookups to its GameObject; Behaviour's enabled setter
    /// sends OnEnable or OnDisable through Messages only once the object is awoken and active in
    /// the hierarchy; MonoBehaviour hands coroutines to Engine.
    /// </summary>
    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;
        public override string name { get => _gameObject?.name ?? base.name; set { if (_gameObject != null) _gameObject.name = value; else base.name = value; } }
        public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }
        public bool CompareTag(string t) => _gameObject.CompareTag(t);

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => _gameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => _gameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => _gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => _gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();
        public T GetComponentInParent<T>(bool includeInactive) => _gameObject.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => _gameObject.GetComponentsInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        internal bool _awoken, _onEnabled, _started;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (_gameObject == null || !_gameObject.activeInHierarchy || !_awoken) return;
                if (value && !_onEnabled) { _onEnabled = true; Messages.Call(this, "OnEnable"); }
                else if (!value && _onEnabled) { _onEnabled = false; Messages.Call(this, "OnDisable"); }
            }
        }
        /// <summary>
        /// Changes the flag without sending OnEnable or OnDisable, unlike the enabled setter.
        /// </summary>
        internal void SetEnabledSilently(bool value) => _enabled = value;
        public bool isActiveAndEnabled => _enabled && _onEnabled && _gameObject != null && _gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (_gameObject == null || !_gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutine(this, routine);
        public void StopAllCoroutines() => Engine.StopAllCoroutines(this);
    }
}
