/*
 * Scene entry asset that saves the selected chapter to the player profile when a ChapterManager
 * exists, then passes the scene name and image to LSS_Manager.
 */
using Michsky.LSS;
using UFS3.Management;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace __CORE.Scripts.ScriptableObjects.Management {
    [CreateAssetMenu(fileName = "SceneLoader", menuName = "SO_Objects/SceneLoader", order = 0)]
    public class SO_SceneLoader : ScriptableObject {
        public string SceneName;
        public Sprite SceneImage;
        public PlayerProfile PlayerProfile;


        public void LoadScene() {
            var chaptersManager = FindFirstObjectByType<Michsky.UI.Heat.ChapterManager>();
            if (chaptersManager) {
                var chapterData = chaptersManager.chapters[chaptersManager.currentChapterIndex];
                PlayerProfile.LastLoadedChapterID.Value = chapterData.chapterID;
                PlayerProfile.SaveData();
            }

            // Needs an LSS_Manager in a loaded scene; without one, FindFirstObjectByType returns
            // null and this line throws.
            FindFirstObjectByType<LSS_Manager>().LoadScene(SceneName, SceneImage);
        }
    }
}
