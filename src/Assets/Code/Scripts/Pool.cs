/*
 * Keeps a stack of inactive copies of one prefab component under a dedicated parent transform, so
 * callers can take a copy with GetInstance and hand it back with Reclaim instead of creating and
 * destroying objects. CreateInstance builds that parent GameObject and passes its transform to the
 * constructor, which fills the stack through Init. GetInstance pops a stored copy, or instantiates
 * a new one under the parent once the stack is empty. Reclaim deactivates the object and pushes it
 * back, so the same objects cycle between callers and the stack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.Scripts
{
    public class Pool<T> : UnityEngine.Object where T : UnityEngine.Component
    {
        private T _prefab;
        private Transform _parent;
        private int _startingSize;
        private Stack<T> _instances;

        public static Pool<T> CreateInstance(T prefab, int startingSize, Transform parent = null, string name = null)
        {
            //Create parent gameobject for this pool
            string parentName = string.IsNullOrEmpty(name) ? typeof(T).Name + " pool" : name ?? "";
            GameObject newPool = new GameObject(parentName);
            // A null parent leaves the pool object at the scene root. The local position, rotation
            // and scale are reset afterwards either way.
            newPool.transform.parent = parent;
            newPool.transform.localPosition = Vector3.zero;
            newPool.transform.localRotation = Quaternion.identity;
            newPool.transform.localScale = Vector3.one;

            return new Pool<T>(prefab, newPool.transform, startingSize);
        }

        public Pool(T prefab, Transform parent, int startingSize)
        {
            _prefab = prefab;
            _parent = parent;
            _startingSize = startingSize;
            Init();
        }

        private void Init()
        {
            _instances = new Stack<T>(_startingSize);
            T instance;

            for (int i = 0; i < _startingSize; i++)
            {
                // A missing prefab is only reported when at least one copy is requested. Init then
                // stops with an empty stack, so each later GetInstance logs again and returns
                // null.
                if (_prefab == null)
                {
                    Debug.LogError($"No prefab assigned to {_parent.gameObject.name}");
                    return;
                }
                else
                {
                    instance = Instantiate(_prefab, _parent);
                }

                _instances.Push(instance);
                instance.transform.parent = _parent;
                // Stored copies stay inactive until a caller takes them and activates them.
                instance.gameObject.SetActive(false);
            }
        }

        public T GetInstance()
        {
            T instance;

            // A popped copy is returned still inactive, so the caller must call SetActive(true)
            // itself.
            if (_instances.Count > 0)
            {
                instance = _instances.Pop();
            }
            else
            {
                if (_prefab == null)
                {
                    Debug.LogError($"No prefab assigned to {_parent.gameObject.name} pool.", _parent.gameObject);
                    // Callers receive null here and have to handle it.
                    return null;
                }
                else
                {
                    instance = Instantiate(_prefab, _parent);
                }
            }

            return instance;
        }

        public void Reclaim(T objectToReclaim)
        {
            // If the stack was never built, Init first creates _startingSize fresh copies, and the
            // reclaimed object is pushed on top of them.
            if (_instances == null)
                Init();

            objectToReclaim.gameObject.SetActive(false);
            // Nothing checks for duplicates. An object reclaimed twice sits on the stack twice and
            // can be handed out twice.
            _instances.Push(objectToReclaim);
        }
    }
}
