// Stand-in for Unity.Entities and Unity.Transforms: a small in-memory world (entities with component values, bakers
// run over authoring GameObjects, SystemBase with its Entities.ForEach query, EntityManager) and LocalTransform.
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Collections;
using Unity.Mathematics;
using UnityEngine;

namespace Unity.Entities
{
    public interface IComponentData { }

    public interface IQueryTypeParameter { }

    /// <summary>Marks a prefab entity: queries skip it, and Instantiate copies it without the tag.</summary>
    public struct Prefab : IComponentData { }

    public struct Entity : IEquatable<Entity>
    {
        public int Index;
        public int Version;

        public static Entity Null => default;

        public bool Equals(Entity other) => Index == other.Index && Version == other.Version;
        public override bool Equals(object obj) => obj is Entity e && Equals(e);
        public override int GetHashCode() => HashCode.Combine(Index, Version);
        public override string ToString() => $"Entity({Index}:{Version})";
    }

    public struct ComponentType
    {
        public Type Type;

        public static ComponentType ReadOnly<T>() => new ComponentType { Type = typeof(T) };
        public static implicit operator ComponentType(Type type) => new ComponentType { Type = type };
    }

    /// <summary>The entities (prefabs excluded) that hold every one of the query's component types.</summary>
    public class EntityQuery
    {
        internal EntityManager Manager;
        internal Type[] Types;

        public bool IsEmpty => CalculateEntityCount() == 0;
        public int CalculateEntityCount() => Manager.Matching(Types).Count;

        public NativeArray<Entity> ToEntityArray(Allocator allocator) => new NativeArray<Entity>(Manager.Matching(Types).ToArray(), allocator);
    }

    /// <summary>Stores each entity's components by type. Structural changes throw while a ForEach without WithStructuralChanges runs.</summary>
    public class EntityManager
    {
        readonly Dictionary<int, Dictionary<Type, object>> _entities = new Dictionary<int, Dictionary<Type, object>>();
        int _next = 1;
        internal int StructuralLock;

        public bool Exists(Entity entity) => entity.Version == 1 && _entities.ContainsKey(entity.Index);

        public Entity CreateEntity()
        {
            CheckStructural();
            var e = new Entity { Index = _next++, Version = 1 };
            _entities[e.Index] = new Dictionary<Type, object>();
            return e;
        }

        /// <summary>Copies of the prefab (without its Prefab tag), one per slot of the array.</summary>
        public void Instantiate(Entity srcEntity, NativeArray<Entity> outputEntities)
        {
            for (int i = 0; i < outputEntities.Length; i++)
                outputEntities[i] = Instantiate(srcEntity);
        }

        public Entity Instantiate(Entity srcEntity)
        {
            Dictionary<Type, object> source = Components(srcEntity);
            Entity e = CreateEntity();
            foreach (var pair in source)
                if (pair.Key != typeof(Prefab)) _entities[e.Index][pair.Key] = pair.Value;
            return e;
        }

        public bool HasComponent<T>(Entity entity) => Exists(entity) && _entities[entity.Index].ContainsKey(typeof(T));

        public T GetComponentData<T>(Entity entity) where T : unmanaged, IComponentData
            => Components(entity).TryGetValue(typeof(T), out object value) ? (T)value
                : throw new ArgumentException($"A component with type:{typeof(T).Name} has not been added to the entity.");

        public void SetComponentData<T>(Entity entity, T componentData) where T : unmanaged, IComponentData
        {
            Dictionary<Type, object> components = Components(entity);
            if (!components.ContainsKey(typeof(T)))
                throw new ArgumentException($"A component with type:{typeof(T).Name} has not been added to the entity.");
            components[typeof(T)] = componentData;
        }

        public EntityQuery CreateEntityQuery(params ComponentType[] requiredComponents)
            => new EntityQuery { Manager = this, Types = requiredComponents.Select(c => c.Type).ToArray() };

        internal void Set(Entity entity, Type type, object value) => Components(entity)[type] = value;

        internal List<Entity> Matching(IEnumerable<Type> types)
            => _entities.Where(p => !p.Value.ContainsKey(typeof(Prefab)) && types.All(p.Value.ContainsKey))
                .Select(p => new Entity { Index = p.Key, Version = 1 }).ToList();

        internal object Get(Entity entity, Type type) => Components(entity)[type];

        Dictionary<Type, object> Components(Entity entity)
            => Exists(entity) ? _entities[entity.Index] : throw new ArgumentException($"{entity} does not exist.");

        void CheckStructural()
        {
            if (StructuralLock > 0)
                throw new InvalidOperationException("Structural changes are not allowed during Entities.ForEach. Please use EntityCommandBuffer or WithStructuralChanges instead.");
        }
    }

    /// <summary>
    /// A world of entities and its systems. The default world is made on first use with every SystemBase type of the
    /// loaded assemblies and updates once per frame (after LateUpdate).
    /// </summary>
    public class World : IDisposable
    {
        static World _default;
        readonly List<SystemBase> _systems = new List<SystemBase>();

        bool _disposed;

        public EntityManager EntityManager { get; } = new EntityManager();

        public static World DefaultGameObjectInjectionWorld
        {
            get
            {
                if (_default != null) return _default;
                _default = new World();
                foreach (Type t in AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types))
                    if (t.IsSubclassOf(typeof(SystemBase)) && !t.IsAbstract && !t.ContainsGenericParameters)
                        _default.CreateSystemManaged(t);
                Engine.FrameEnded += _default.Update;
                return _default;
            }
        }

        internal static IEnumerable<Type> Types(System.Reflection.Assembly a)
        {
            try { return a.GetTypes(); }
            catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        SystemBase CreateSystemManaged(Type type)
        {
            var system = (SystemBase)Activator.CreateInstance(type, true);
            system.World = this;
            _systems.Add(system);
            system.Create();
            return system;
        }

        /// <summary>Runs each system that should run: one without queries always, one with queries while any matches.</summary>
        public void Update()
        {
            if (_disposed) return;
            foreach (SystemBase system in _systems.ToList()) system.Update();
        }

        /// <summary>Host-facing: disposes every world (a fresh start for the next run).</summary>
        public static void DisposeAllWorlds()
        {
            _default?.Dispose();
            _default = null;
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            Engine.FrameEnded -= Update;
            _systems.Clear();
        }

        /// <summary>
        /// Host-facing, in place of loading a baked sub-scene: runs the bakers of every component on root and its
        /// children (each GameObject becomes one entity), and bakes GameObjects referenced from outside the sub-scene
        /// as prefab entities. Returns the entity of root.
        /// </summary>
        public Entity BakeSubScene(GameObject root) => new BakingContext(this, root).Run();
    }

    /// <summary>Which transform components a baked entity gets: Dynamic (or WorldSpace) gives it a LocalTransform.</summary>
    [Flags]
    public enum TransformUsageFlags
    {
        None = 0,
        Dynamic = 2,
        WorldSpace = 4,
    }

    internal class BakingContext
    {
        readonly World _world;
        readonly GameObject _root;
        readonly Dictionary<GameObject, Entity> _entities = new Dictionary<GameObject, Entity>();
        readonly Dictionary<GameObject, TransformUsageFlags> _flags = new Dictionary<GameObject, TransformUsageFlags>();
        readonly Queue<GameObject> _pending = new Queue<GameObject>();
        static Dictionary<Type, List<Type>> _bakers;

        public BakingContext(World world, GameObject root) { _world = world; _root = root; }

        public Entity Run()
        {
            Entity root = EntityOf(_root);
            foreach (Transform t in _root.GetComponentsInChildren<Transform>(true)) EntityOf(t.gameObject);
            while (_pending.Count > 0)
            {
                GameObject go = _pending.Dequeue();
                foreach (Component c in go.GetComponents<Component>())
                    foreach (Type bakerType in BakersOf(c.GetType()))
                    {
                        var baker = (IBaker)Activator.CreateInstance(bakerType);
                        baker.Bake(this, c);
                    }
            }
            foreach (var pair in _flags)
                if ((pair.Value & (TransformUsageFlags.Dynamic | TransformUsageFlags.WorldSpace)) != 0)
                {
                    Transform t = pair.Key.transform;
                    bool inScene = pair.Key.transform.IsChildOf(_root.transform);
                    _world.EntityManager.Set(_entities[pair.Key], typeof(Unity.Transforms.LocalTransform),
                        Unity.Transforms.LocalTransform.FromPositionRotationScale(inScene ? t.position : t.localPosition, inScene ? t.rotation : t.localRotation, t.localScale.x));
                }
            return root;
        }

        public Entity EntityOf(GameObject go, TransformUsageFlags flags = TransformUsageFlags.None)
        {
            if (go == null) return Entity.Null;
            if (!_entities.TryGetValue(go, out Entity e))
            {
                e = _world.EntityManager.CreateEntity();
                _entities[go] = e;
                _flags[go] = TransformUsageFlags.None;
                if (!go.transform.IsChildOf(_root.transform)) _world.EntityManager.Set(e, typeof(Prefab), new Prefab());
                _pending.Enqueue(go);
            }
            _flags[go] |= flags;
            return e;
        }

        public void AddComponent(Entity entity, Type type, object value) => _world.EntityManager.Set(entity, type, value);

        static IEnumerable<Type> BakersOf(Type authoring)
        {
            if (_bakers == null)
            {
                _bakers = new Dictionary<Type, List<Type>>();
                foreach (Type t in AppDomain.CurrentDomain.GetAssemblies().SelectMany(World.Types))
                    if (!t.IsAbstract && t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(Baker<>))
                    {
                        Type a = t.BaseType.GetGenericArguments()[0];
                        if (!_bakers.TryGetValue(a, out List<Type> list)) _bakers[a] = list = new List<Type>();
                        list.Add(t);
                    }
            }
            for (Type t = authoring; t != null; t = t.BaseType)
                if (_bakers.TryGetValue(t, out List<Type> list))
                    foreach (Type b in list) yield return b;
        }
    }

    internal interface IBaker
    {
        void Bake(BakingContext context, Component authoring);
    }

    /// <summary>Turns one authoring component into entity data; GetEntity calls declare which GameObjects become entities.</summary>
    public abstract class Baker<TAuthoringType> : IBaker where TAuthoringType : Component
    {
        BakingContext _context;
        GameObject _gameObject;

        public abstract void Bake(TAuthoringType authoring);

        void IBaker.Bake(BakingContext context, Component authoring)
        {
            _context = context;
            _gameObject = authoring.gameObject;
            Bake((TAuthoringType)authoring);
        }

        public Entity GetEntity(TransformUsageFlags flags) => _context.EntityOf(_gameObject, flags);

        public Entity GetEntity(GameObject authoring, TransformUsageFlags flags) => _context.EntityOf(authoring, flags);

        public void AddComponent<T>(Entity entity, in T component) where T : unmanaged, IComponentData
            => _context.AddComponent(entity, typeof(T), component);
    }

    /// <summary>
    /// A managed system. A system with no queries runs every update; one with queries (from GetEntityQuery, or its
    /// ForEach once run) runs while any of them matches. OnStartRunning comes before its first running update.
    /// </summary>
    public abstract class SystemBase
    {
        readonly List<EntityQuery> _queries = new List<EntityQuery>();
        bool _running;

        public World World { get; internal set; }
        public EntityManager EntityManager => World.EntityManager;

        /// <summary>The Entities.ForEach builder.</summary>
        protected ForEachLambdaJobDescription Entities => new ForEachLambdaJobDescription(this);

        protected virtual void OnCreateForCompiler() { }
        protected virtual void OnStartRunning() { }
        protected abstract void OnUpdate();

        protected EntityQuery GetEntityQuery(params ComponentType[] componentTypes)
        {
            Type[] types = componentTypes.Select(c => c.Type).ToArray();
            EntityQuery q = _queries.FirstOrDefault(x => x.Types.Length == types.Length && !x.Types.Except(types).Any());
            if (q == null) _queries.Add(q = EntityManager.CreateEntityQuery(componentTypes));
            return q;
        }

        internal void Create() => OnCreateForCompiler();

        internal void Update()
        {
            if (_queries.Count > 0 && _queries.All(q => q.IsEmpty))
            {
                _running = false;
                return;
            }
            if (!_running) { _running = true; OnStartRunning(); }
            OnUpdate();
        }

        internal EntityQuery QueryOf(IEnumerable<Type> types) => GetEntityQuery(types.Select(t => (ComponentType)t).ToArray());
    }

    public delegate void VI<T0>(in T0 t0);

    /// <summary>
    /// Entities.WithAll&lt;T&gt;().ForEach((in C c) =&gt; ...).Run(): runs the lambda at once for each entity holding C and
    /// every WithAll type. Structural changes inside it throw unless WithStructuralChanges was called.
    /// </summary>
    public struct ForEachLambdaJobDescription
    {
        readonly SystemBase _system;
        List<Type> _all;
        bool _structuralChanges;
        Type _param;
        Action<EntityManager, Entity> _body;

        internal ForEachLambdaJobDescription(SystemBase system)
        {
            _system = system;
            _all = new List<Type>();
            _structuralChanges = false;
            _param = null;
            _body = null;
        }

        public ForEachLambdaJobDescription WithAll<T>() { _all.Add(typeof(T)); return this; }
        public ForEachLambdaJobDescription WithoutBurst() => this;
        public ForEachLambdaJobDescription WithStructuralChanges() { _structuralChanges = true; return this; }

        public ForEachLambdaJobDescription ForEach<T0>(VI<T0> codeToRun) where T0 : struct
        {
            _param = typeof(T0);
            _body = (em, e) =>
            {
                var component = (T0)em.Get(e, typeof(T0));
                codeToRun(in component);
            };
            return this;
        }

        public void Run()
        {
            var types = new List<Type>(_all);
            if (_param != null && !types.Contains(_param)) types.Add(_param);
            EntityManager em = _system.EntityManager;
            EntityQuery query = _system.QueryOf(types);
            if (!_structuralChanges) em.StructuralLock++;
            try
            {
                foreach (Entity e in em.Matching(query.Types))
                    if (em.Exists(e)) _body?.Invoke(em, e);
            }
            finally
            {
                if (!_structuralChanges) em.StructuralLock--;
            }
        }
    }

    public static class JobChunkExtensions
    {
        /// <summary>Nothing to prepare: jobs are plain calls here.</summary>
        public static void EarlyJobInit<T>() where T : struct, IJobChunk { }
    }

    /// <summary>A job over chunks; here only a name that registration code refers to.</summary>
    public interface IJobChunk { }

    public struct EntityQueryDescBlob { }

    public struct BlobAssetReference<T> where T : unmanaged { }

    /// <summary>An assembly's generated type data; the stand-in world reads none of it.</summary>
    public class TypeRegistry
    {
        public object ReflectionData;
        public Entity[] Prefabs;
        public BlobAssetReference<EntityQueryDescBlob>[] EntityQueryDescBlobs;
    }
}

namespace Unity.Entities.Serialization { internal static class Placeholder { } }

namespace Unity.Transforms
{
    /// <summary>Position, rotation and uniform scale of an entity.</summary>
    public struct LocalTransform : Unity.Entities.IComponentData
    {
        public float3 Position;
        public quaternion Rotation;
        public float Scale;

        public static LocalTransform FromPositionRotationScale(float3 position, quaternion rotation, float scale)
            => new LocalTransform { Position = position, Rotation = rotation, Scale = scale };
    }
}
