using System;
using System.Collections.Generic;
using System.Reflection;
using Michsky.UI.Heat;
using Obvious.Soap;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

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

        /// <summary>A plain (non-UI) object at a local position under its parent.</summary>
        public static GameObject Place(string name, Transform parent, Vector3 localPosition = default, bool active = true)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = localPosition;
            go.SetActive(active);
            return go;
        }

        /// <summary>An event (a Soap listener's response) calling the given methods, stored as the scene stores them.</summary>
        public static UnityEvent Call(params UnityAction[] calls)
        {
            var e = new UnityEvent();
            On(e, calls);
            return e;
        }

        public static UnityEvent<T> Call<T>(params UnityAction<T>[] calls)
        {
            var e = new UnityEvent<T>();
            On(e, calls);
            return e;
        }

        public static T Add<T>(GameObject go) where T : Component
        {
            T c = go.AddComponent<T>();
            ProjectAssets.Wire(c);
            return c;
        }

        public static T Add<T>(string name, Transform parent, bool active = true) where T : Component => Add<T>(Node(name, parent, active));

        /// <summary>
        /// Adds a UI component and gives each of its empty text, image, canvas group and transform fields a child object
        /// named after the field, as the scene's child widgets; lists of images get two.
        /// </summary>
        public static T Filled<T>(string name, Transform parent, bool active = true) where T : Component
        {
            T c = Add<T>(name, parent, active);
            for (Type t = typeof(T); t != null && t.Assembly == typeof(T).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(c) is UnityEngine.Object o && o) continue;
                    if (typeof(Transform).IsAssignableFrom(f.FieldType)) f.SetValue(c, Node(f.Name, c.transform).transform);
                    else if (f.FieldType == typeof(GameObject)) f.SetValue(c, Node(f.Name, c.transform));
                    else if (f.FieldType.IsSubclassOf(typeof(Component)) && f.FieldType.Namespace != null
                        && (f.FieldType.Namespace.StartsWith("TMPro") || f.FieldType.Namespace == "UnityEngine.UI" || f.FieldType == typeof(CanvasGroup)))
                        f.SetValue(c, Node(f.Name, c.transform).AddComponent(f.FieldType == typeof(TMP_Text) ? typeof(TextMeshProUGUI) : f.FieldType));
                    else if (f.FieldType == typeof(List<Image>))
                        f.SetValue(c, new List<Image> { Add<Image>(f.Name + "0", c.transform), Add<Image>(f.Name + "1", c.transform) });
                }
            return c;
        }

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

        /// <summary>A button, named and labelled alike, that opens the named panel of the panel manager.</summary>
        public static void Open(string name, Transform parent, PanelManager panels, string panel) =>
            UnityEventTools.AddStringPersistentListener(Button(name, parent, name).onClick, panels.OpenPanel, panel);

        /// <summary>A notice window (its text and an OK that closes it) that the named event, if any, opens, with its listener beside it.</summary>
        public static ModalWindowManager Notice(Transform parent, string name, string text, string raisedBy = null)
        {
            var window = Add<ModalWindowManager>(name, parent, false);
            Text("Text", window.transform, text);
            Button("Close", window.transform, "OK", window.CloseWindow);
            if (raisedBy != null) Add<EventListenerNoParam>(name + "Listener", parent).AddResponse(ProjectAssets.Get<ScriptableEventNoParam>(raisedBy), Call(window.OpenWindow));
            return window;
        }

        /// <summary>A BindBoolVariableToUnityEvent on the object: the variable turning true or false calls the one event or the other.</summary>
        public static void Bind(GameObject go, BoolVariable variable, UnityEvent onTrue, UnityEvent onFalse)
        {
            var bind = Add<BindBoolVariableToUnityEvent>(go);
            ProjectAssets.Set(bind, "boolToCheck", variable);
            ProjectAssets.Set(bind, "onCheckTrue", onTrue);
            ProjectAssets.Set(bind, "onCheckFalse", onFalse);
        }

        /// <summary>A Bind whose events show the target while the variable is true and hide it while it is false.</summary>
        public static void BindActive(GameObject go, BoolVariable variable, GameObject target) =>
            Bind(go, variable, Call(() => target.SetActive(true)), Call(() => target.SetActive(false)));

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
