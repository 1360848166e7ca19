/*
 * Gives each component type T one instance that survives scene loads. The getter finds an existing
 * T or creates a GameObject named after the type, and marks only that newly created object
 * persistent. Awake destroys duplicates and marks the surviving object persistent. The static
 * field exists once per closed generic type, so Singleton<A> and Singleton<B> keep separate
 * instances.
 */
using UnityEngine;

namespace UFS3.Management {
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
        private static T _instance;
        private static readonly object _lock = new object();

        public static T Instance {
            get {
                if (_instance == null) {
                    lock (_lock) {
                        if (_instance == null) {
                            _instance = FindObjectOfType<T>();

                            if (_instance == null) {
                                var singletonObject = new GameObject(typeof(T).Name);
                                _instance = singletonObject.AddComponent<T>();
                                DontDestroyOnLoad(singletonObject);
                            }
                        }
                    }
                }

                return _instance;
            }
        }

        protected virtual void Awake() {
            if (_instance != null && _instance != this) {
                Debug.Log("Copy of Singleton Instance already exists, destroying new one.");
                Destroy(gameObject);
                return;
            }

            _instance = this as T;
            DontDestroyOnLoad(gameObject);
        }
    }
}
