/*
 * Unity ECS component holding a spawn count, prefab entity, position and area size.
 */
using Unity.Entities;
using Unity.Mathematics;

public struct FishSpawner : IComponentData, IQueryTypeParameter
{
    public int spawnCount;
    public float3 areaSize;
    public Entity prefab;
    public float3 position;
}
