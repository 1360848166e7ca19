using UnityEngine;
using UnityEngine.SceneManagement;

namespace GameHost
{
    /// <summary>The map scene that the chapter's Play loads ("Lake", chapter ID "lake").</summary>
    public static class MapScene
    {
        public const string Name = "Lake";
        public const string ChapterID = "lake";

        public static void Build(Scene scene)
        {
            GameObject map = new GameObject("Map");
            map.SetActive(false);
            map.SetActive(true);
        }
    }
}
