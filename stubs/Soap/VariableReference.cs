// Stand-in for Obvious Soap's VariableReference<TVariable, T>: a shared variable asset or a local value.
using System;
using System.Collections.Generic;

namespace Obvious.Soap
{
    /// <summary>
    /// With UseLocal the value lives here (its own change event and PreviousValue, same rules as a
    /// variable); otherwise Value, OnValueChanged and PreviousValue go to the Variable asset.
    /// </summary>
    [Serializable]
    public class VariableReference<V, T> where V : ScriptableVariable<T>
    {
        public bool UseLocal;
        public T LocalValue;
        public V Variable;

        [NonSerialized] private T _localPreviousValue;
        [NonSerialized] private Action<T> _onLocalValueChanged;

        public T Value
        {
            get => UseLocal ? LocalValue : Variable.Value;
            set
            {
                if (!UseLocal)
                {
                    Variable.Value = value;
                    return;
                }
                if (EqualityComparer<T>.Default.Equals(LocalValue, value))
                {
                    return;
                }
                _localPreviousValue = LocalValue;
                LocalValue = value;
                _onLocalValueChanged?.Invoke(value);
            }
        }

        /// <summary>
        /// The value being left while the OnValueChanged handlers of the latest change run.
        /// </summary>
        public T PreviousValue => UseLocal ? _localPreviousValue : Variable.PreviousValue;

        public event Action<T> OnValueChanged
        {
            add
            {
                if (UseLocal)
                {
                    _onLocalValueChanged += value;
                }
                else
                {
                    Variable.OnValueChanged += value;
                }
            }
            remove
            {
                if (UseLocal)
                {
                    _onLocalValueChanged -= value;
                }
                else
                {
                    Variable.OnValueChanged -= value;
                }
            }
        }
    }
}
