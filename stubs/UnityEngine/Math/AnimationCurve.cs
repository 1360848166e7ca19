// Stand-in for UnityEngine.AnimationCurve, Keyframe and WrapMode: curves that really evaluate (cubic Hermite).
using System;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>How a curve (or animation) continues past its first or last key.</summary>
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8,
    }

    /// <summary>One key of a curve: time, value and the slopes entering and leaving it.</summary>
    [Serializable]
    [JsonObject(MemberSerialization.Fields)]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    /// <summary>
    /// A curve of keys sorted by time, evaluated as a cubic Hermite spline between neighbouring keys
    /// (an infinite tangent makes a step). The data lives in public fields (keys, preWrapMode,
    /// postWrapMode) so that copies and JSON carry it; serialized as {keys, preWrapMode, postWrapMode}.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class AnimationCurve
    {
        [JsonProperty] public Keyframe[] keys = new Keyframe[0];
        [JsonProperty] public WrapMode preWrapMode = WrapMode.ClampForever;
        [JsonProperty] public WrapMode postWrapMode = WrapMode.ClampForever;

        public AnimationCurve() { }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys == null ? new Keyframe[0] : (Keyframe[])keys.Clone();
            SortKeys();
        }

        /// <summary>Adds a key (kept in time order); returns its index, or -1 if a key already has that time.</summary>
        public int AddKey(Keyframe key)
        {
            Keyframe[] old = keys ?? new Keyframe[0];
            SortKeys();
            int index = 0;
            while (index < old.Length && old[index].time < key.time) index++;
            if (index < old.Length && old[index].time == key.time) return -1;
            Keyframe[] result = new Keyframe[old.Length + 1];
            Array.Copy(old, 0, result, 0, index);
            result[index] = key;
            Array.Copy(old, index, result, index + 1, old.Length - index);
            keys = result;
            return index;
        }

        /// <summary>Adds a key whose tangents are the smooth slope through its neighbours.</summary>
        public int AddKey(float time, float value)
        {
            int index = AddKey(new Keyframe(time, value));
            if (index < 0 || keys.Length < 2) return index;
            float slope;
            if (index == 0)
            {
                slope = Slope(keys[0], keys[1]);
            }
            else if (index == keys.Length - 1)
            {
                slope = Slope(keys[index - 1], keys[index]);
            }
            else
            {
                slope = 0.5f * Slope(keys[index - 1], keys[index]) + 0.5f * Slope(keys[index], keys[index + 1]);
            }
            keys[index].inTangent = slope;
            keys[index].outTangent = slope;
            return index;
        }

        private static float Slope(Keyframe a, Keyframe b) => (b.value - a.value) / (b.time - a.time);

        public void ClearKeys() => keys = new Keyframe[0];

        public float Evaluate(float time)
        {
            Keyframe[] k = keys;
            if (k == null || k.Length == 0) return 0f;
            SortKeys();
            k = keys;
            if (k.Length == 1) return k[0].value;
            float first = k[0].time;
            float last = k[k.Length - 1].time;
            if (time < first) time = Wrap(preWrapMode, time, first, last);
            else if (time > last) time = Wrap(postWrapMode, time, first, last);
            if (time <= first) return k[0].value;
            if (time >= last) return k[k.Length - 1].value;

            int lo = 0, hi = k.Length - 1;
            while (hi - lo > 1)
            {
                int mid = (lo + hi) >> 1;
                if (k[mid].time <= time) lo = mid;
                else hi = mid;
            }
            return Hermite(k[lo], k[hi], time);
        }

        private static float Wrap(WrapMode mode, float time, float first, float last)
        {
            float span = last - first;
            if (span <= 0f) return first;
            switch (mode)
            {
                case WrapMode.Loop:
                    return first + Mathf.Repeat(time - first, span);
                case WrapMode.PingPong:
                    return first + Mathf.PingPong(time - first, span);
                default:
                    return Mathf.Clamp(time, first, last);
            }
        }

        private static float Hermite(Keyframe k0, Keyframe k1, float time)
        {
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            float m0 = k0.outTangent * dt;
            float m1 = k1.inTangent * dt;
            if (float.IsInfinity(m0) || float.IsInfinity(m1)) return k0.value;
            float t = (time - k0.time) / dt;
            float t2 = t * t;
            float t3 = t2 * t;
            float a = 2f * t3 - 3f * t2 + 1f;
            float b = t3 - 2f * t2 + t;
            float c = t3 - t2;
            float d = -2f * t3 + 3f * t2;
            return a * k0.value + b * m0 + c * m1 + d * k1.value;
        }

        /// <summary>Keys assigned directly (field or JSON) may come unsorted: sort them by time (stable).</summary>
        private void SortKeys()
        {
            Keyframe[] k = keys;
            if (k == null) return;
            for (int i = 1; i < k.Length; i++)
            {
                if (k[i].time < k[i - 1].time)
                {
                    Keyframe[] sorted = (Keyframe[])k.Clone();
                    int[] order = new int[sorted.Length];
                    for (int j = 0; j < order.Length; j++) order[j] = j;
                    Array.Sort(order, (p, q) => k[p].time != k[q].time ? k[p].time.CompareTo(k[q].time) : p.CompareTo(q));
                    for (int j = 0; j < order.Length; j++) sorted[j] = k[order[j]];
                    keys = sorted;
                    return;
                }
            }
        }
    }
}
