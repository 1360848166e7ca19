// Stand-in for Loading Screen Studio (Michsky.LSS): LoadScene shows a loading screen, loads the scene by name in Single mode, and the screen goes away once the scene has loaded.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Michsky.LSS
{
    public class LSS_Manager : MonoBehaviour
    {
        /// <summary>
        /// Creates the loading screen (kept across the load, LSS_LoadingScreen.instance set while it
        /// exists) and loads sceneName through SceneManager.LoadScene in Single mode.
        /// </summary>
        public void LoadScene(string sceneName, Sprite sceneImage)
        {
            if (LSS_LoadingScreen.instance != null)
            {
                Debug.LogWarning("[LSS] A scene is already loading.");
                return;
            }
            var screenObject = new GameObject("LSS Loading Screen");
            DontDestroyOnLoad(screenObject);
            LSS_LoadingScreen screen = screenObject.AddComponent<LSS_LoadingScreen>();
            screen.Begin(sceneName, sceneImage);
            SceneManager.LoadScene(sceneName, LoadSceneMode.Single);
        }
    }

    /// <summary>The loading screen shown while a scene loads; it destroys itself after the load.</summary>
    public class LSS_LoadingScreen : MonoBehaviour
    {
        /// <summary>The screen of the load in progress; null when no scene is loading.</summary>
        public static LSS_LoadingScreen instance;

        public string sceneName;
        public Sprite background;

        private bool _loaded;

        internal void Begin(string scene, Sprite image)
        {
            instance = this;
            sceneName = scene;
            background = image;
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (scene.name == sceneName)
                _loaded = true;
        }

        /// <summary>The screen is removed on the first frame after the scene has loaded.</summary>
        private void Update()
        {
            if (_loaded)
                Destroy(gameObject);
        }

        private void OnDestroy()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            if (instance == this)
                instance = null;
        }
    }
}
