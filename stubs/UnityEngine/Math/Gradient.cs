// Stand-in for UnityEngine.Gradient: colour and alpha keys blended by time in [0, 1].
using System;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>A colour key of a Gradient.</summary>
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

    /// <summary>An alpha key of a Gradient.</summary>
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
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            GradientColorKey[] ck = colorKeys;
            if (ck != null && ck.Length > 0)
            {
                ck = (GradientColorKey[])ck.Clone();
                Array.Sort(ck, (p, q) => p.time.CompareTo(q.time));
                c = ck[0].color;
                for (int i = 0; i < ck.Length; i++)
                {
                    if (time >= ck[i].time)
                    {
                        c = ck[i].color;
                        continue;
                    }
                    if (i > 0)
                    {
                        float t = (time - ck[i - 1].time) / (ck[i].time - ck[i - 1].time);
                        c = Color.Lerp(ck[i - 1].color, ck[i].color, t);
                    }
                    break;
                }
            }
            float a = 1f;
            GradientAlphaKey[] ak = alphaKeys;
            if (ak != null && ak.Length > 0)
            {
                ak = (GradientAlphaKey[])ak.Clone();
                Array.Sort(ak, (p, q) => p.time.CompareTo(q.time));
                a = ak[0].alpha;
                for (int i = 0; i < ak.Length; i++)
                {
                    if (time >= ak[i].time)
                    {
                        a = ak[i].alpha;
                        continue;
                    }
                    if (i > 0)
                    {
                        float t = (time - ak[i - 1].time) / (ak[i].time - ak[i - 1].time);
                        a = Mathf.Lerp(ak[i - 1].alpha, ak[i].alpha, t);
                    }
                    break;
                }
            }
            return new Color(c.r, c.g, c.b, a);
        }
    }
}
