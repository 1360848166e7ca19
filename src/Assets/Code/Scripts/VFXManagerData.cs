/*
 * A ScriptableObject asset holding the editable mapping from VFXPrefab names to VisualEffect
 * prefabs, plus two arrays hidden from the inspector that VFXManager reads. Per spawn point,
 * InstanceData and PrefabMap line up index by index.
 */
using UnityEngine;
using System;
using UnityEngine.VFX;

namespace Assets.Code.Scripts
{
    [CreateAssetMenu(fileName = "VFXManagerData", menuName = "Scriptable Objects/VFXManagerData")]
    public class VFXManagerData : ScriptableObject
    {
        public VFXPrefabMapping[] Prefabs;

        [HideInInspector]
        public VFXInstanceData[] InstanceData;
        [HideInInspector]
        public PrefabMap[] PrefabMap;

        /// <summary>
        /// Equality and the hash both use only Name, so entries with the same name are one key.
        /// </summary>
        [Serializable]
        public struct VFXPrefabMapping
        {
            /// <summary>
            /// The name is the lookup key. VFXManager casts it to int to key its prefab and pool
            /// dictionaries.
            /// </summary>
            public VFXPrefab Name;
            public VisualEffect Prefab;

            public override bool Equals(object obj)
            {
                if (obj is VFXPrefabMapping)
                {
                    VFXPrefabMapping entry = (VFXPrefabMapping)obj;
                    return Name == entry.Name;
                }

                return false;
            }

            public override int GetHashCode()
            {
                return HashCode.Combine(Name);
            }
        }
    }
}
