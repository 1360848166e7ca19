// Stand-in for UnityEngine Canvas, CanvasGroup, Gizmos and GUI: canvas holders; gizmos draw nothing; GUI keeps the labels drawn for the host to show.
namespace UnityEngine
{
    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        [field: SerializeField] public bool interactable { get; set; } = true;
        [field: SerializeField] public bool blocksRaycasts { get; set; } = true;
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    /// <summary>Immediate-mode GUI: the labels drawn in this frame's OnGUI calls are kept for the host to show.</summary>
    public static class GUI
    {
        public static readonly System.Collections.Generic.List<string> Labels = new System.Collections.Generic.List<string>();
        public static void Label(Rect position, string text) => Labels.Add(text);
        public static void DrawTexture(Rect position, Texture image) { }
    }
}
