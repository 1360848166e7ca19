using Unity.Entities;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GameHost
{
    /// <summary>
    /// The fish spawn test ("Fish Spawn Test", opened by the start argument): a sub-scene, baked into the default
    /// entity world, whose FishSpawnerAuthoring gives FishSpawnerSystem a spawner of fish entities at the origin, and a
    /// FishSpawnTest that instantiates its fish as GameObjects in a grid beside them. Both use one fish prefab.
    /// </summary>
    public static class SpawnTestScene
    {
        public const string Name = "Fish Spawn Test";

        public static void Build(Scene scene)
        {
            GameObject fish = Engine.NewPrefab("SpawnedFish", typeof(MeshRenderer), typeof(FishAuthoring));

            // The sub-scene's content stays out of the loaded scene: Unity loads only the entities baked from it.
            GameObject spawner = Engine.NewPrefab("FishSpawner");
            Ui.Add<FishSpawnerAuthoring>(spawner).fishPrefabGO = fish;
            World.DefaultGameObjectInjectionWorld.BakeSubScene(spawner);

            var test = Ui.Add<FishSpawnTest>(new GameObject("FishSpawnTest"));
            test.fishPrefab = fish;
            test.fishCount = 64;
            test.area = new Vector3(10f, 0f, 0f);
        }
    }
}
