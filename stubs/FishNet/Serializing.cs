// Stand-in for FishNet.Serializing: a byte writer and reader; generated code registers the writers and readers of game types.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace FishNet.Serializing
{
    /// <summary>The writer registered for T (by FishNet's generated code).</summary>
    public static class GenericWriter<T>
    {
        internal static Action<Writer, T> Write;
        public static void SetWrite(Action<Writer, T> write) => Write = write;
    }

    /// <summary>The reader registered for T (by FishNet's generated code).</summary>
    public static class GenericReader<T>
    {
        internal static Func<Reader, T> Read;
        public static void SetRead(Func<Reader, T> read) => Read = read;
    }

    public class Writer
    {
        readonly MemoryStream _ms = new MemoryStream();
        readonly BinaryWriter _w;
        public Writer() { _w = new BinaryWriter(_ms); }
        /// <summary>
        /// Gives a new array holding exactly the bytes written so far, unlike FishNet's GetBuffer,
        /// which returns its internal buffer, which can be longer than what was written.
        /// </summary>
        public byte[] GetBuffer() => _ms.ToArray();

        public void WriteInt32(int value) => _w.Write(value);
        public void WriteSingle(float value) => _w.Write(value);
        public void WriteVector3(Vector3 value) { _w.Write(value.x); _w.Write(value.y); _w.Write(value.z); }

        public void Write<T>(T value)
        {
            if (GenericWriter<T>.Write == null) throw new InvalidOperationException($"No writer registered for {typeof(T)}.");
            GenericWriter<T>.Write(this, value);
        }

        public void WriteList<T>(List<T> value)
        {
            if (value == null) { WriteInt32(-1); return; }
            WriteInt32(value.Count);
            foreach (T item in value) Write(item);
        }
    }

    public class Reader
    {
        readonly BinaryReader _r;
        public Reader(byte[] data) { _r = new BinaryReader(new MemoryStream(data)); }

        public int ReadInt32() => _r.ReadInt32();
        public float ReadSingle() => _r.ReadSingle();
        public Vector3 ReadVector3() => new Vector3(_r.ReadSingle(), _r.ReadSingle(), _r.ReadSingle());

        public T Read<T>()
        {
            if (GenericReader<T>.Read == null) throw new InvalidOperationException($"No reader registered for {typeof(T)}.");
            return GenericReader<T>.Read(this);
        }

        public List<T> ReadList<T>()
        {
            int n = ReadInt32();
            if (n < 0) return null;
            var list = new List<T>(n);
            for (int i = 0; i < n; i++) list.Add(Read<T>());
            return list;
        }
    }
}
