/*
 * Entities registry with an empty prefab list and no query blobs; GetSystemAttributes answers only
 * for FishSpawnerSystem and throws ArgumentException for any other type.
 */
using System;

using Unity.Entities;
using Unity.Entities.Serialization;
using UnityEngine.Scripting;

namespace Unity.Entities.CodeGeneratedRegistry
{
    [Preserve]
    public class AssemblyTypeRegistry
    {
        public static readonly TypeRegistry TypeRegistry = new TypeRegistry
{
    ReflectionData = default,
    Prefabs = new Entity[]
    {
    },
    EntityQueryDescBlobs = Array.Empty<BlobAssetReference<EntityQueryDescBlob>>(),
};
        public static Attribute[] GetSystemAttributes(Type systemType)
        {
            if (systemType == typeof(global::FishSpawnerSystem))
                return new Attribute[1];

            throw new ArgumentException($"FATAL: GetSystemAttributes asked to create an unknown Type.");
        }
    }
}
