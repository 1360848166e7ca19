// Stand-in for Unity's Instantiate copy: serialized fields copied, serialized lists, arrays and [Serializable]
// classes deep-copied, references into a cloned hierarchy remapped, references to other assets kept.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Assembly StubAssembly = typeof(Object).Assembly;
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> _fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<string, Type> _typeCache = new Dictionary<string, Type>();

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (original is GameObject || original is Component)
            {
                GameObject src = original as GameObject ?? ((Component)original).gameObject;
                var pairs = new List<(Component, Component)>();
                GameObject root = CloneTree(src, map, pairs, true);
                root.name = src.name + "(Clone)";
                foreach (var (s, d) in pairs) CopyFields(s, d, map);
                if (parent != null) root.transform.SetParent(parent, false);
                if (position.HasValue)
                {
                    root.transform.position = position.Value;
                    root.transform.rotation = rotation.Value;
                }
                else if (worldPositionStays && parent != null)
                {
                    root.transform.position = src.transform.position;
                    root.transform.rotation = src.transform.rotation;
                }
                foreach (var (_, d) in pairs) Engine.RegisterClone(d);
                root._activeSelf = src._activeSelf;
                if (root.activeInHierarchy) Engine.PropagateActive(root, true);
                return (Object)map[original];
            }
            var copy = (Object)NewInstance(original.GetType());
            map[original] = copy;
            CopyFields(original, copy, map);
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject so) so.Created();
            return copy;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs, bool isRoot)
        {
            var dst = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            dst._activeSelf = !isRoot && src._activeSelf;
            dst.layer = src.layer; dst.tag = src.tag; dst.isStatic = src.isStatic;
            Transform st = src.transform, dt = dst.transform;
            dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
            if (st is RectTransform sr && dt is RectTransform dr)
            {
                dr.anchorMin = sr.anchorMin; dr.anchorMax = sr.anchorMax; dr.pivot = sr.pivot; dr.sizeDelta = sr.sizeDelta;
                dr.offsetMin = sr.offsetMin; dr.offsetMax = sr.offsetMax;
            }
            map[src] = dst; map[st] = dt;
            foreach (Component c in src._components)
            {
                if (c is Transform || c._destroyed) continue;
                var d = (Component)NewInstance(c.GetType());
                d._gameObject = dst;
                dst._components.Add(d);
                if (c is Behaviour cb) ((Behaviour)d).SetEnabledSilently(cb.enabled);
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (Transform child in st._children)
            {
                if (child.gameObject._destroyed) continue;
                GameObject cg = CloneTree(child.gameObject, map, pairs, false);
                Engine.RootRemoved(cg);
                cg.transform._parent = dt;
                dt._children.Add(cg.transform);
            }
            return dst;
        }

        internal static object NewInstance(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
        }

        static bool IsEngineBase(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
            || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(GameObject) || t == typeof(object);

        /// <summary>
        /// The fields an Instantiate copy carries: for the game's types the serialized ones (public or
        /// [SerializeField], not [NonSerialized]); for the stand-ins' own types every field but delegates.
        /// </summary>
        internal static FieldInfo[] CopiedFields(Type type)
        {
            lock (_fieldCache)
            {
                if (_fieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                {
                    bool all = t.Assembly == StubAssembly;
                    foreach (FieldInfo f in t.GetFields(Fields))
                    {
                        if (f.IsStatic || f.IsLiteral || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                        if (!all && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !Serializable(f.FieldType))) continue;
                        list.Add(f);
                    }
                }
                return _fieldCache[type] = list.ToArray();
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            // Nested lists and arrays pass this test and so are copied, while Unity's serializer
            // skips a list or array whose element is itself a list or array.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.Assembly == StubAssembly) return !typeof(IDictionary).IsAssignableFrom(t);
            return t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IEnumerable).IsAssignableFrom(t);
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in CopiedFields(src.GetType()))
                f.SetValue(dst, Copy(f.GetValue(src), map));
        }

        static object Copy(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            Type t = v.GetType();
            if (v is Object uo) return map.TryGetValue(uo, out object m) ? m : uo;
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal || v is Type || t.IsPointer) return v;
            if (v is Delegate d) return Remap(d, map);
            if (t.IsValueType)
            {
                if (t.Assembly == StubAssembly && CopiedFields(t).All(f => f.FieldType.IsValueType)) return v;
                object boxed = NewInstance(t);
                CopyFields(v, boxed, map);
                return boxed;
            }
            // A plain object reached through two fields is copied once and the copy is shared,
            // while Unity's serializer, outside [SerializeReference], writes each field by value,
            // so a Unity clone holds separate copies.
            if (map.TryGetValue(v, out object seen)) return seen;
            if (t.IsArray)
            {
                var a = (Array)v;
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (object e in (IList)v) nl.Add(Copy(e, map));
                return nl;
            }
            if (typeof(IEnumerable).IsAssignableFrom(t) || t.Namespace?.StartsWith("System") == true) return v;
            object copy = NewInstance(t);
            map[v] = copy;
            CopyFields(v, copy, map);
            return copy;
        }

        static Delegate Remap(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (Delegate one in d.GetInvocationList())
            {
                Delegate n = one.Target != null && map.TryGetValue(one.Target, out object target)
                    ? Delegate.CreateDelegate(one.GetType(), target, one.Method) : one;
                result = Delegate.Combine(result, n);
            }
            return result;
        }

        /// <summary>
        /// Unity's serializer leaves no serialized field null: lists and arrays start empty, strings empty and
        /// [Serializable] classes constructed. Run on a new component or asset before Awake.
        /// </summary>
        internal static void InitSerializedDefaults(object obj, int depth = 0)
        {
            if (depth > 7) return;
            foreach (FieldInfo f in CopiedFields(obj.GetType()))
            {
                if (f.DeclaringType.Assembly == StubAssembly || f.GetValue(obj) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(obj, "");
                else if (t.IsArray) f.SetValue(obj, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(obj, Activator.CreateInstance(t));
                else if (t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t))
                {
                    object v = NewInstance(t);
                    InitSerializedDefaults(v, depth + 1);
                    f.SetValue(obj, v);
                }
            }
        }

        /// <summary>Finds a type by full or short name in the loaded assemblies.</summary>
        internal static Type FindType(string name)
        {
            lock (_typeCache)
            {
                if (_typeCache.TryGetValue(name, out Type t)) return t;
                // This copy's assemblies first (a second copy of the game in this process loads its own), then the shared ones.
                var own = System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(StubAssembly);
                t = own.Assemblies.Concat(System.Runtime.Loader.AssemblyLoadContext.Default.Assemblies).SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); } })
                    .Where(x => x.FullName == name || x.Name == name).OrderBy(x => x.FullName == name ? 0 : 1).FirstOrDefault();
                return _typeCache[name] = t;
            }
        }
    }
}
