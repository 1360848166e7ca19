// Stand-in for Unity.Mathematics: the vector and quaternion types and the math functions the game uses.
#pragma warning disable CS8981 // Unity.Mathematics names its types in lower case.
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public struct float3 : IEquatable<float3>
    {
        public float x;
        public float y;
        public float z;

        public float3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static float3 operator +(float3 a, float3 b) => new float3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static float3 operator -(float3 a, float3 b) => new float3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static implicit operator float3(UnityEngine.Vector3 v) => new float3(v.x, v.y, v.z);
        public static implicit operator UnityEngine.Vector3(float3 v) => new UnityEngine.Vector3(v.x, v.y, v.z);

        public bool Equals(float3 other) => x == other.x && y == other.y && z == other.z;
        public override bool Equals(object obj) => obj is float3 other && Equals(other);
        /// <summary>
        /// Hash codes here come from HashCode.Combine, so they differ from Unity.Mathematics, whose
        /// float3 hashes its bits with its own math.hash, and they can change from one process to
        /// the next.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => $"float3({x}f, {y}f, {z}f)";
    }

    /// <summary>Four floats; the storage of a quaternion.</summary>
    [Serializable]
    public struct float4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public float4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }

    [Serializable]
    public struct quaternion
    {
        public float4 value;

        public static readonly quaternion identity = new quaternion(0f, 0f, 0f, 1f);

        public quaternion(float x, float y, float z, float w) { value = new float4(x, y, z, w); }

        public static implicit operator quaternion(UnityEngine.Quaternion q) => new quaternion(q.x, q.y, q.z, q.w);
    }

    public static class math
    {
        public static float distance(float3 a, float3 b)
        {
            float3 d = b - a;
            return MathF.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }
    }
}
