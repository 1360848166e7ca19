/*
 * Gives each component type T one lazily found or created instance within the loaded scenes. The
 * getter first searches for an existing T and creates a GameObject named after the type only when
 * none exists. Awake destroys any later copy, so the registered instance stays. Unlike the
 * persistent variant, nothing here survives a scene load.
 */
using UnityEngine;

namespace UFS3.Management {
    public class SceneSingleton<T> : MonoBehaviour where T : MonoBehaviour {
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
        }
    }
}
