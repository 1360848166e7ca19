// Stand-in for Lean Pool (Lean.Pool): spawns clones of a prefab and reuses the despawned ones.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Lean.Pool
{
    /// <summary>
    /// One pool per prefab. Spawn reuses a despawned clone when there is one, else instantiates a new
    /// one; either way the clone is active when it is returned. Despawn deactivates the clone and
    /// parks it under the pool's holder object until it is spawned again.
    /// </summary>
    public static class LeanPool
    {
        private class Pool
        {
            public GameObject prefab;
            public string name;
            public GameObject holder;
            public readonly List<GameObject> despawned = new List<GameObject>();
        }

        private static readonly Dictionary<GameObject, Pool> s_Pools =
            new Dictionary<GameObject, Pool>(ReferenceEqualityComparer.Instance);

        private static readonly Dictionary<GameObject, Pool> s_Links =
            new Dictionary<GameObject, Pool>(ReferenceEqualityComparer.Instance);

        public static T Spawn<T>(T prefab, Transform parent, bool worldPositionStays = false) where T : Component
        {
            if (prefab == null)
            {
                Debug.LogError("Attempting to spawn a null prefab.");
                return null;
            }
            GameObject clone = Spawn(prefab.gameObject, parent, worldPositionStays);
            return clone.GetComponent<T>();
        }

        public static void Despawn(Component clone)
        {
            if (clone == null)
                return;
            GameObject go = clone.gameObject;
            if (!s_Links.TryGetValue(go, out Pool pool))
            {
                Debug.LogWarning($"{go.name} wasn't spawned from a pool; it is destroyed.");
                Object.Destroy(go);
                return;
            }
            if (pool.despawned.Contains(go))
                return;
            go.SetActive(false);
            // In this stub the holder is a plain GameObject with no pool component, and it is made
            // only at the first despawn, unlike Lean Pool, which makes a LeanGameObjectPool object
            // when a prefab without a pool is first spawned.
            if (pool.holder == null)
                pool.holder = new GameObject("LeanPool (" + pool.name + ")");
            go.transform.SetParent(pool.holder.transform, false);
            pool.despawned.Add(go);
        }

        private static GameObject Spawn(GameObject prefab, Transform parent, bool worldPositionStays)
        {
            Prune();
            if (!s_Pools.TryGetValue(prefab, out Pool pool))
            {
                pool = new Pool { prefab = prefab, name = prefab.name };
                s_Pools.Add(prefab, pool);
            }

            GameObject clone = pool.despawned.LastOrDefault();
            if (clone != null)
            {
                pool.despawned.RemoveAt(pool.despawned.Count - 1);
                Transform t = clone.transform;
                Transform p = prefab.transform;
                t.SetParent(parent, false);
                if (worldPositionStays)
                {
                    t.SetPositionAndRotation(p.position, p.rotation);
                }
                else
                {
                    t.localPosition = p.localPosition;
                    t.localRotation = p.localRotation;
                }
                t.localScale = p.localScale;
            }
            else
            {
                clone = Object.Instantiate(prefab, parent, worldPositionStays);
                s_Links[clone] = pool;
            }

            clone.SetActive(true);
            return clone;
        }

        /// <summary>Forgets destroyed clones and the pools of destroyed prefabs.</summary>
        private static void Prune()
        {
            foreach (Pool pool in s_Pools.Values)
                pool.despawned.RemoveAll(c => c == null);
            foreach (GameObject clone in s_Links.Keys.Where(c => c == null).ToList())
                s_Links.Remove(clone);
            foreach (GameObject prefab in s_Pools.Keys.Where(p => p == null).ToList())
                s_Pools.Remove(prefab);
        }
    }
}
