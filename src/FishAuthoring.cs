/*
 * Converts fish and spawner GameObjects into ECS entities and spawns a cubic grid of fish once.
 * FishBaker tags fish entities with the empty FishTag. FishSpawnerBaker stores the converted
 * prefab, the count, the area size and the spawner's position in a FishSpawner component.
 * FishSpawnerSystem reads every FishSpawner when it starts running, instantiates the prefab in
 * bulk and places the copies one unit apart.
 */
using UnityEngine;
using Unity.Entities;
using Unity.Transforms;
using Unity.Mathematics;
using Unity.Collections;
using Unity.Jobs;

// === // AUTHORING

public class FishAuthoring : MonoBehaviour {}

public class FishBaker : Baker<FishAuthoring>
{
    public override void Bake(FishAuthoring authoring)
    {
        var entity = GetEntity(TransformUsageFlags.Dynamic);

        AddComponent(entity, new FishTag
        {
        });
    }
}

///////////

// === // COMPONENT

public struct FishTag : IComponentData
{
    
}

////////

// === // AUTHORING

public class FishSpawnerAuthoring : MonoBehaviour
{
    [Header("Prefab (GameObject)")]
    public GameObject fishPrefabGO;

    [Header("Spawn Settings")]
    public int spawnCount = 100;
    public Vector3 areaSize = new Vector3(100, 20, 100);
}

// === // BAKER

public class FishSpawnerBaker : Baker<FishSpawnerAuthoring>
{
    public override void Bake(FishSpawnerAuthoring authoring)
    {
        // The prefab needs a dynamic transform so that each copy can be moved. The spawner itself
        // needs no transform because its position is copied into the component.
        var prefab = GetEntity(authoring.fishPrefabGO, TransformUsageFlags.Dynamic);

        var entity = GetEntity(TransformUsageFlags.None);
        AddComponent(entity, new FishSpawner
        {
            prefab = prefab,
            spawnCount = authoring.spawnCount,
            areaSize = authoring.areaSize,
            position = authoring.transform.position,
        });
    }
}

///////////

public partial class FishSpawnerSystem : SystemBase
{
    private bool spawned;

    protected override void OnStartRunning()
    {
        base.OnStartRunning();

        // OnStartRunning can run again after the system stops and restarts, and this flag keeps
        // the fish from being spawned a second time. It is set only after every spawner has been
        // handled.
        if (!spawned)
        {
            Entities
                .WithAll<FishSpawner>()
                .ForEach((in FishSpawner spawner) =>
                {
                    SpawnEntities(spawner.prefab, spawner.spawnCount, 1, spawner.position);
                })
                .WithoutBurst()
                .WithStructuralChanges()
                .Run();
            spawned = true;
        
        }
    }

    protected override void OnUpdate()
    {
        // Nie potrzebujemy aktywnoœci w OnUpdate
    }

    private void SpawnEntities(Entity prefab, int count, float spacing, float3 startPosition)
    {
        var em = World.DefaultGameObjectInjectionWorld.EntityManager;

        // U¿ywamy NativeArray bez Persistent
        using (var entities = new NativeArray<Entity>(count, Allocator.Temp))
        {
            em.Instantiate(prefab, entities);

            // The side of the cube is the cube root of the count, rounded up. A count of 100 gives
            // a side of 5, so 125 slots, of which the first 100 are filled with z changing
            // fastest. The grid starts at the spawner position and extends in the positive
            // direction only.
            int gridSize = Mathf.CeilToInt(Mathf.Pow(count, 1f / 3f));
            for (int i = 0, x = 0; x < gridSize && i < count; x++)
            {
                for (int y = 0; y < gridSize && i < count; y++)
                {
                    for (int z = 0; z < gridSize && i < count; z++, i++)
                    {
                        float3 position = startPosition + new float3(x * spacing, y * spacing, z * spacing);
                        // Copies without a LocalTransform keep the prefab's placement.
                        if (em.HasComponent<LocalTransform>(entities[i]))
                        {
                            em.SetComponentData(entities[i], LocalTransform.FromPositionRotationScale(position, quaternion.identity, 1));
                        }
                    }
                }
            }
        }
    }
}
