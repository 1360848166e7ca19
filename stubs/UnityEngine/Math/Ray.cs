// Stand-in for UnityEngine.Ray: a half-line from an origin along a unit direction.
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>A ray; the direction is normalized when set. Serialized as {origin, direction}.</summary>
    [Serializable]
    [JsonObject(MemberSerialization.Fields)]
    public struct Ray : IFormattable
    {
        [JsonProperty("origin")] private Vector3 m_Origin;
        [JsonProperty("direction")] private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { get => m_Origin; set => m_Origin = value; }
        public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }

        public override string ToString() => ToString(null, null);

        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (string.IsNullOrEmpty(format)) format = "F2";
            formatProvider ??= CultureInfo.InvariantCulture.NumberFormat;
            return "Origin: " + m_Origin.ToString(format, formatProvider) + ", Dir: " + m_Direction.ToString(format, formatProvider);
        }
    }
}
