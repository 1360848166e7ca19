// Stand-in for UnityEngine.EventSystems: pointer handler interfaces, event data, and an EventSystem whose RaycastAll hits UI graphics by their world rectangles.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
        }

        /// <summary>The event system that raised the event (may be null).</summary>
        protected EventSystem eventSystem { get; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        /// <summary>Screen position of the pointer.</summary>
        public Vector2 position { get; set; }

        public InputButton button { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    /// <summary>
    /// The scene's event system; the last enabled one is current, as in Unity.
    /// </summary>
    public class EventSystem : MonoBehaviour
    {
        private static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

        public static EventSystem current => s_EventSystems.Count > 0 ? s_EventSystems[s_EventSystems.Count - 1] : null;

        protected virtual void OnEnable()
        {
            s_EventSystems.Remove(this);
            s_EventSystems.Add(this);
        }

        protected virtual void OnDisable()
        {
            s_EventSystems.Remove(this);
        }

        /// <summary>
        /// Fills raycastResults with every active raycast-target Graphic whose world rectangle holds
        /// eventData.position (x, y), topmost (last in hierarchy order) first. Graphics under a
        /// CanvasGroup with blocksRaycasts off are skipped.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            Vector2 p = eventData.position;
            var hits = new List<(Graphic graphic, List<int> order)>();
            var corners = new Vector3[4];
            foreach (Graphic g in FindObjectsByType<Graphic>(FindObjectsSortMode.None))
            {
                if (!g.isActiveAndEnabled || !g.raycastTarget)
                    continue;
                RectTransform rt = g.rectTransform;
                if (rt == null || BlockedByCanvasGroup(g))
                    continue;
                rt.GetWorldCorners(corners);
                if (Contains(corners, p))
                    hits.Add((g, HierarchyOrder(g.transform)));
            }
            hits.Sort((a, b) => CompareOrder(b.order, a.order));
            foreach (var hit in hits)
                raycastResults.Add(new RaycastResult { gameObject = hit.graphic.gameObject });
        }

        private static bool BlockedByCanvasGroup(Component c)
        {
            foreach (CanvasGroup group in c.GetComponentsInParent<CanvasGroup>(false))
            {
                if (!group.blocksRaycasts)
                    return true;
            }
            return false;
        }

        /// <summary>Point in the convex quad of the corners, tested in the x/y plane.</summary>
        private static bool Contains(Vector3[] c, Vector2 p)
        {
            bool hasPos = false, hasNeg = false;
            for (int i = 0; i < 4; i++)
            {
                Vector3 a = c[i];
                Vector3 b = c[(i + 1) % 4];
                float cross = (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x);
                if (cross > 0f) hasPos = true;
                if (cross < 0f) hasNeg = true;
            }
            return !(hasPos && hasNeg);
        }

        private static List<int> HierarchyOrder(Transform t)
        {
            var order = new List<int>();
            for (; t != null; t = t.parent)
                order.Insert(0, t.GetSiblingIndex());
            return order;
        }

        private static int CompareOrder(List<int> a, List<int> b)
        {
            for (int i = 0; i < a.Count && i < b.Count; i++)
            {
                if (a[i] != b[i])
                    return a[i].CompareTo(b[i]);
            }
            // A parent is drawn before its children.
            return a.Count.CompareTo(b.Count);
        }
    }
}
