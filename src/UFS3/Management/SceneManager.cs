/*
 * Loads scenes asynchronously through a coroutine that runs on a component created on first use,
 * and unloads scenes by name after checking that they are loaded. The class shares its name with
 * Unity's scene manager, so every engine call is written fully qualified.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UFS3.Management {
    public class SceneManager : MonoBehaviour {
        public static SceneManager Instance;

        /// <summary>
        /// Coroutines need a live MonoBehaviour, so the first call builds a host GameObject.
        /// Instance is assigned only here.
        /// </summary>
        public static void LoadAsync(string sceneName, LoadSceneMode mode) {
            if (Instance == null) {
                var go = new GameObject("SceneManager");
                Instance = go.AddComponent<SceneManager>();
            }

            Instance.StartCoroutine(Instance.LoadGameScene(sceneName, mode));
        }

        // Метод для выгрузки сцены
        public static void UnloadScene(string sceneName) {
            // Проверка, загружена ли сцена
            if (!UnityEngine.SceneManagement.SceneManager.GetSceneByName(sceneName).isLoaded) {
                Debug.LogWarning($"Scene '{sceneName}' is not currently loaded.");
                return;
            }

            // Выгрузка сцены
            UnityEngine.SceneManagement.SceneManager.UnloadScene(sceneName);
            Debug.Log($"Scene '{sceneName}' unloaded successfully.");
        }

        private IEnumerator LoadGameScene(string sceneName, LoadSceneMode mode) {
            var loadOperation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName, mode);

            while (!loadOperation.isDone) {
                yield return null;
            }
        }
    }
}
