// Stand-in for UIEffects (Coffee.UIEffects): holds the effect settings of a UI element; nothing is drawn.
using UnityEngine;

namespace Coffee.UIEffects
{
    public enum ToneFilter
    {
        None,
        Grayscale
    }

    public class UIEffect : MonoBehaviour
    {
        [SerializeField] private ToneFilter m_ToneFilter = ToneFilter.None;

        public ToneFilter toneFilter
        {
            get => m_ToneFilter;
            set => m_ToneFilter = value;
        }
    }
}
