// Stand-in for UnityEngine.Gradient: colour and alpha keys blended by time in [0, 1].
using System;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    [Serializable]
    [JsonObject(MemberSerialization.Fields)]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    [JsonObject(MemberSerialization.Fields)]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    /// <summary>
    /// Colour and alpha keys, each blended linearly and clamped at the ends (new Gradient() is
    /// opaque white). The keys are public fields so that copies and JSON carry them.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class Gradient
    {
        [JsonProperty] public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [JsonProperty] public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            // Unity's SetKeys and key properties copy the arrays. Here the gradient keeps the
            // caller's arrays, so later edits to those arrays change the gradient.
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        /// <summary>
        /// Unity also honours a GradientMode, such as Fixed. This stub always blends linearly
        /// between keys.
        /// </summary>
        public Color Evaluate(float time)
        {
            Color c = Blend(colorKeys, k => k.time, k => k.color, Color.Lerp, time, Color.white);
            return new Color(c.r, c.g, c.b, Blend(alphaKeys, k => k.time, k => k.alpha, Mathf.Lerp, time, 1f));
        }

        static T Blend<K, T>(K[] keys, Func<K, float> timeOf, Func<K, T> valueOf, Func<T, T, float, T> lerp, float time, T none)
        {
            if (keys == null || keys.Length == 0) return none;
            keys = keys.OrderBy(timeOf).ToArray();
            T v = valueOf(keys[0]);
            for (int i = 0; i < keys.Length; i++)
            {
                if (time >= timeOf(keys[i]))
                {
                    v = valueOf(keys[i]);
                    continue;
                }
                if (i > 0)
                {
                    v = lerp(valueOf(keys[i - 1]), valueOf(keys[i]), (time - timeOf(keys[i - 1])) / (timeOf(keys[i]) - timeOf(keys[i - 1])));
                }
                break;
            }
            return v;
        }
    }
}
