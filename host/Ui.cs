using System;
using Michsky.UI.Heat;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;

namespace GameHost
{
    /// <summary>Small builders for the scenes' UI objects; every added component gets its assets wired.</summary>
    public static class Ui
    {
        public static GameObject Node(string name, Transform parent, bool active = true)
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        public static T Add<T>(GameObject go) where T : Component
        {
            T c = go.AddComponent<T>();
            ProjectAssets.Wire(c);
            return c;
        }

        public static T Add<T>(string name, Transform parent, bool active = true) where T : Component => Add<T>(Node(name, parent, active));

        public static TextMeshProUGUI Text(string name, Transform parent, string text = "")
        {
            var t = Add<TextMeshProUGUI>(name, parent);
            t.text = text;
            return t;
        }

        /// <summary>A Heat button whose clicks call the given methods, stored as the scene stores them.</summary>
        public static ButtonManager Button(string name, Transform parent, string label, params UnityAction[] onClick)
        {
            var b = Add<ButtonManager>(name, parent);
            b.SetText(label);
            On(b.onClick, onClick);
            return b;
        }

        /// <summary>Joins calls to an event as the scene would: a component's method as a persistent call, other code as a listener.</summary>
        public static void On(UnityEvent e, params UnityAction[] calls)
        {
            foreach (UnityAction a in calls)
                if (a.Target is UnityEngine.Object) UnityEventTools.AddPersistentListener(e, a);
                else e.AddListener(a);
        }

        public static void On<T>(UnityEvent<T> e, params UnityAction<T>[] calls)
        {
            foreach (UnityAction<T> a in calls)
                if (a.Target is UnityEngine.Object) UnityEventTools.AddPersistentListener(e, a);
                else e.AddListener(a);
        }
    }
}
