// Stand-in for Obvious Soap's BindTextMeshPro: writes a variable's value into the TMP text on the same object.
using System.Globalization;
using TMPro;
using UnityEngine;

namespace Obvious.Soap
{
    /// <summary>
    /// Writes prefix + value + suffix into the TMP_Text of this GameObject on enable and on every
    /// change of the bound variable (set one of the four). Int values get Increment added; int and
    /// float values use Format when it is set (invariant culture).
    /// </summary>
    public class BindTextMeshPro : MonoBehaviour
    {
        public BoolVariable boolVariable;
        public IntVariable intVariable;
        public FloatVariable floatVariable;
        public StringVariable stringVariable;
        public string prefix = string.Empty;
        public string suffix = string.Empty;
        public int increment;
        public string format = string.Empty;

        private TMP_Text _textComponent;

        protected virtual void OnEnable()
        {
            if (boolVariable != null)
            {
                boolVariable.OnValueChanged += OnBoolChanged;
            }
            if (intVariable != null)
            {
                intVariable.OnValueChanged += OnIntChanged;
            }
            if (floatVariable != null)
            {
                floatVariable.OnValueChanged += OnFloatChanged;
            }
            if (stringVariable != null)
            {
                stringVariable.OnValueChanged += OnStringChanged;
            }
            Refresh();
        }

        protected virtual void OnDisable()
        {
            if (boolVariable != null)
            {
                boolVariable.OnValueChanged -= OnBoolChanged;
            }
            if (intVariable != null)
            {
                intVariable.OnValueChanged -= OnIntChanged;
            }
            if (floatVariable != null)
            {
                floatVariable.OnValueChanged -= OnFloatChanged;
            }
            if (stringVariable != null)
            {
                stringVariable.OnValueChanged -= OnStringChanged;
            }
        }

        /// <summary>
        /// Writes the bound variable's current value into the text.
        /// </summary>
        public void Refresh()
        {
            if (boolVariable != null)
            {
                Write(boolVariable.Value.ToString());
            }
            else if (intVariable != null)
            {
                Write((intVariable.Value + increment).ToString(format, CultureInfo.InvariantCulture));
            }
            else if (floatVariable != null)
            {
                Write(floatVariable.Value.ToString(format, CultureInfo.InvariantCulture));
            }
            else if (stringVariable != null)
            {
                Write(stringVariable.Value);
            }
        }

        private void OnBoolChanged(bool value) => Refresh();

        private void OnIntChanged(int value) => Refresh();

        private void OnFloatChanged(float value) => Refresh();

        private void OnStringChanged(string value) => Refresh();

        private void Write(string value)
        {
            if (_textComponent == null)
            {
                _textComponent = GetComponent<TMP_Text>();
            }
            if (_textComponent != null)
            {
                _textComponent.text = prefix + value + suffix;
            }
        }
    }
}
