// Stand-in for Unity's API: Gradient, GradientColorKey, GradientAlphaKey (only the members the game's scripts call).
using System;

namespace UnityEngine
{
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public class Gradient
    {
        private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys => (GradientColorKey[])m_ColorKeys.Clone();
        public GradientAlphaKey[] alphaKeys => (GradientAlphaKey[])m_AlphaKeys.Clone();

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            m_ColorKeys = (GradientColorKey[])colorKeys.Clone();
            m_AlphaKeys = (GradientAlphaKey[])alphaKeys.Clone();
            Array.Sort(m_ColorKeys, (p, q) => p.time.CompareTo(q.time));
            Array.Sort(m_AlphaKeys, (p, q) => p.time.CompareTo(q.time));
        }

        /// <summary>
        /// This stub always blends linearly between the keys around time; unlike Unity's Gradient,
        /// it has no mode property, so a fixed, unblended mode cannot be chosen.
        /// </summary>
        public Color Evaluate(float time)
        {
            time = Mathf.Clamp01(time);
            Color c = EvaluateColor(time);
            c.a = EvaluateAlpha(time);
            return c;
        }

        private Color EvaluateColor(float t)
        {
            GradientColorKey[] k = m_ColorKeys;
            if (k.Length == 0) return Color.white;
            var (i, f) = Locate(t, Array.ConvertAll(k, key => key.time));
            return f > 0f ? Color.Lerp(k[i].color, k[i + 1].color, f) : k[i].color;
        }

        private float EvaluateAlpha(float t)
        {
            GradientAlphaKey[] k = m_AlphaKeys;
            if (k.Length == 0) return 1f;
            var (i, f) = Locate(t, Array.ConvertAll(k, key => key.time));
            return f > 0f ? Mathf.Lerp(k[i].alpha, k[i + 1].alpha, f) : k[i].alpha;
        }

        /// <summary>The key at or before t and how far t lies towards the next key (0 outside the keys).</summary>
        private static (int index, float blend) Locate(float t, float[] times)
        {
            if (t <= times[0]) return (0, 0f);
            for (int i = 1; i < times.Length; i++)
            {
                if (t <= times[i])
                {
                    float span = times[i] - times[i - 1];
                    return span > 0f ? (i - 1, (t - times[i - 1]) / span) : (i, 0f);
                }
            }
            return (times.Length - 1, 0f);
        }
    }
}
