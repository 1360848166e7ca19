// Stand-in for Unity.Collections, Unity.Jobs, Unity.Burst and Unity.Profiling.Memory: managed containers, jobs run at once on the calling thread.
using System;
using System.Collections.Generic;
using System.IO;

namespace Unity.Collections
{
    public enum Allocator
    {
        Temp = 2,
        Persistent = 4,
    }

    /// <summary>A fixed-length array; copies of the struct share the same storage, as in Unity.</summary>
    public struct NativeArray<T> : IDisposable where T : struct
    {
        private T[] _items;

        public NativeArray(int length, Allocator allocator)
        {
            if (length < 0)
                throw new ArgumentOutOfRangeException(nameof(length), "Length must be >= 0");
            _items = new T[length];
        }

        public NativeArray(T[] array, Allocator allocator)
        {
            if (array == null)
                throw new ArgumentNullException(nameof(array));
            _items = (T[])array.Clone();
        }

        public int Length => _items?.Length ?? 0;

        public T this[int index]
        {
            get => Items[index];
            set => Items[index] = value;
        }

        private T[] Items => _items ?? throw new ObjectDisposedException("The NativeArray has been deallocated or was never allocated.");

        public void Dispose()
        {
            if (_items == null)
                throw new ObjectDisposedException("The NativeArray can not be Disposed because it was not allocated.");
            _items = null;
        }
    }

    /// <summary>A key-value map; copies of the struct share the same storage, as in Unity.</summary>
    public struct NativeHashMap<TKey, TValue> : IDisposable where TKey : unmanaged, IEquatable<TKey> where TValue : unmanaged
    {
        private Dictionary<TKey, TValue> _map;

        public NativeHashMap(int initialCapacity, Allocator allocator) { _map = new Dictionary<TKey, TValue>(initialCapacity); }

        public bool IsCreated => _map != null;

        /// <summary>Throws when the key is already present.</summary>
        public void Add(TKey key, TValue item)
        {
            if (!Map.TryAdd(key, item))
                throw new ArgumentException($"An item with the same key has already been added: {key}");
        }

        public bool Remove(TKey key) => Map.Remove(key);

        public TValue this[TKey key]
        {
            get => Map.TryGetValue(key, out TValue value) ? value : throw new ArgumentException($"Key: {key} is not present in the NativeHashMap.");
            set => Map[key] = value;
        }

        private Dictionary<TKey, TValue> Map => _map ?? throw new ObjectDisposedException("The NativeHashMap has been deallocated or was never allocated.");

        public void Dispose()
        {
            if (_map == null)
                throw new ObjectDisposedException("The NativeHashMap can not be Disposed because it was not allocated.");
            _map = null;
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class ReadOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class WriteOnlyAttribute : Attribute { }
}

namespace Unity.Collections.LowLevel.Unsafe { internal static class Placeholder { } }

namespace Unity.Jobs
{
    public interface IJobFor
    {
        void Execute(int index);
    }

    /// <summary>Jobs run when scheduled, so every handle is already complete.</summary>
    public struct JobHandle
    {
        public void Complete() { }
    }

    public static class IJobForExtensions
    {
        /// <summary>Runs Execute for each index 0..arrayLength-1 at once and returns a completed handle.</summary>
        public static JobHandle ScheduleParallel<T>(this T jobData, int arrayLength, int innerloopBatchCount, JobHandle dependency) where T : struct, IJobFor
        {
            dependency.Complete();
            for (int i = 0; i < arrayLength; i++)
                jobData.Execute(i);
            return default;
        }

        /// <summary>Runs Execute for each index 0..arrayLength-1 on the calling thread.</summary>
        public static void Run<T>(this T jobData, int arrayLength) where T : struct, IJobFor
        {
            for (int i = 0; i < arrayLength; i++)
                jobData.Execute(i);
        }

        /// <summary>Nothing to prepare: jobs are plain calls here.</summary>
        public static void EarlyJobInit<T>() where T : struct, IJobFor { }
    }

    public static class EarlyInitHelpers
    {
        public static void JobReflectionDataCreationFailed(Exception ex) => UnityEngine.Debug.LogException(ex);
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class DOTSCompilerGeneratedAttribute : Attribute { }
}

namespace Unity.Burst
{
    /// <summary>No Burst here: jobs run as plain managed code.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Assembly)]
    public sealed class BurstCompileAttribute : Attribute
    {
        public bool CompileSynchronously { get; set; }
    }
}

namespace Unity.Burst.Intrinsics { internal static class Placeholder { } }

namespace Unity.Profiling.Memory
{
    public static class MemoryProfiler
    {
        /// <summary>Writes a small text snapshot (managed heap figures) to path (a relative one in the data folder), then calls finishCallback(path, success).</summary>
        public static void TakeSnapshot(string path, Action<string, bool> finishCallback)
        {
            path = Path.Combine(UnityEngine.Application.persistentDataPath, path);
            bool success;
            try
            {
                string dir = Path.GetDirectoryName(Path.GetFullPath(path));
                Directory.CreateDirectory(dir);
                File.WriteAllText(path, $"managedHeapBytes={GC.GetTotalMemory(false)}\ntotalAllocatedBytes={GC.GetTotalAllocatedBytes()}\n");
                success = true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                success = false;
            }
            finishCallback?.Invoke(path, success);
        }
    }
}
