// Stand-in for Obvious Soap's ScriptableVariable<T> and the built-in typed variables.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Obvious.Soap
{
    /// <summary>
    /// A value held in an asset. Setting a different value records the one being left in
    /// PreviousValue, stores the new one and raises OnValueChanged; an equal value does nothing.
    /// With reset-on-scene-load set, a scene loaded in Single mode sets the value back to the authored one.
    /// </summary>
    public abstract class ScriptableVariable<T> : ScriptableObject
    {
        [SerializeField] protected T _value;
        [SerializeField] bool _resetOnSceneLoad;
        T _initialValue;

        [field: NonSerialized] public event Action<T> OnValueChanged;

        /// <summary>
        /// The value being left while the OnValueChanged handlers of the latest change run.
        /// </summary>
        [field: NonSerialized] public T PreviousValue { get; private set; }

        public T Value
        {
            get => _value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value))
                {
                    return;
                }
                PreviousValue = _value;
                _value = value;
                OnValueChanged?.Invoke(value);
            }
        }

        void OnEnable()
        {
            _initialValue = _value;
            if (_resetOnSceneLoad) SceneManager.sceneLoaded += OnSceneLoaded;
        }

        void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single) Value = _initialValue;
        }

        public static implicit operator T(ScriptableVariable<T> variable) => variable.Value;

        public override string ToString() => _value == null ? string.Empty : _value.ToString();
    }

    public class BoolVariable : ScriptableVariable<bool>
    {
    }

    public class FloatVariable : ScriptableVariable<float>
    {
    }

    public class IntVariable : ScriptableVariable<int>
    {
    }

    public class StringVariable : ScriptableVariable<string>
    {
    }

    public class Vector2Variable : ScriptableVariable<Vector2>
    {
    }

    public class Vector3Variable : ScriptableVariable<Vector3>
    {
    }

    public class GameObjectVariable : ScriptableVariable<GameObject>
    {
    }
}
