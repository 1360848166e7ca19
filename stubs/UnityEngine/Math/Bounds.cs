// Stand-in for UnityEngine.Bounds: an axis-aligned box by center and extents.
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>An axis-aligned box; serialized as {center, extents}.</summary>
    [Serializable]
    [JsonObject(MemberSerialization.Fields)]
    public struct Bounds : IEquatable<Bounds>, IFormattable
    {
        [JsonProperty("center")] private Vector3 m_Center;
        [JsonProperty("extents")] private Vector3 m_Extents;

        /// <summary>
        /// Unity's Bounds.center also has a setter. Here it is read-only, so the center changes
        /// only through SetMinMax.
        /// </summary>
        public Vector3 center => m_Center;
        public Vector3 extents { get => m_Extents; set => m_Extents = value; }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            m_Extents = (max - min) * 0.5f;
            m_Center = min + m_Extents;
        }

        public bool Equals(Bounds other) => m_Center.Equals(other.m_Center) && m_Extents.Equals(other.m_Extents);
        public override bool Equals(object other) => other is Bounds b && Equals(b);
        public override int GetHashCode() => m_Center.GetHashCode() ^ (m_Extents.GetHashCode() << 2);

        public override string ToString() => ToString(null, null);

        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (string.IsNullOrEmpty(format)) format = "F2";
            formatProvider ??= CultureInfo.InvariantCulture.NumberFormat;
            return "Center: " + m_Center.ToString(format, formatProvider) + ", Extents: " + m_Extents.ToString(format, formatProvider);
        }
    }
}
