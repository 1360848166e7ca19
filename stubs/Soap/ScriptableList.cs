// Stand-in for Obvious Soap's ScriptableList<T> and ScriptableListGameObject.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Obvious.Soap
{
    /// <summary>
    /// A list held in an asset. Add, Remove and RemoveAt raise OnItemCountChanged and then
    /// OnItemAdded / OnItemRemoved; Clear raises only OnCleared.
    /// </summary>
    public abstract class ScriptableList<T> : ScriptableObject, IEnumerable<T>
    {
        [SerializeField] protected List<T> _list = new List<T>();

        [field: NonSerialized] public event Action<T> OnItemAdded;

        [field: NonSerialized] public event Action<T> OnItemRemoved;

        [field: NonSerialized] public event Action OnItemCountChanged;

        [field: NonSerialized] public event Action OnCleared;

        public int Count => _list.Count;

        public T this[int index]
        {
            get => _list[index];
            set => _list[index] = value;
        }

        public void Add(T item)
        {
            _list.Add(item);
            OnItemCountChanged?.Invoke();
            OnItemAdded?.Invoke(item);
        }

        public void Remove(T item)
        {
            if (_list.Remove(item))
            {
                OnItemCountChanged?.Invoke();
                OnItemRemoved?.Invoke(item);
            }
        }

        public void RemoveAt(int index)
        {
            T item = _list[index];
            _list.RemoveAt(index);
            OnItemCountChanged?.Invoke();
            OnItemRemoved?.Invoke(item);
        }

        public void Clear()
        {
            _list.Clear();
            OnCleared?.Invoke();
        }

        public int IndexOf(T item) => _list.IndexOf(item);

        /// <summary>
        /// Calls the action on each item, last first (so the action may remove the current item).
        /// </summary>
        public void ForEach(Action<T> action)
        {
            for (int i = _list.Count - 1; i >= 0; i--)
            {
                action(_list[i]);
            }
        }

        public IEnumerator<T> GetEnumerator() => _list.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ScriptableListGameObject : ScriptableList<GameObject>
    {
    }
}
