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
            if (t <= k[0].time) return k[0].color;
            for (int i = 1; i < k.Length; i++)
            {
                if (t <= k[i].time)
                {
                    float span = k[i].time - k[i - 1].time;
                    float f = span > 0f ? (t - k[i - 1].time) / span : 1f;
                    return Color.Lerp(k[i - 1].color, k[i].color, f);
                }
            }
            return k[k.Length - 1].color;
        }

        private float EvaluateAlpha(float t)
        {
            GradientAlphaKey[] k = m_AlphaKeys;
            if (k.Length == 0) return 1f;
            if (t <= k[0].time) return k[0].alpha;
            for (int i = 1; i < k.Length; i++)
            {
                if (t <= k[i].time)
                {
                    float span = k[i].time - k[i - 1].time;
                    float f = span > 0f ? (t - k[i - 1].time) / span : 1f;
                    return Mathf.Lerp(k[i - 1].alpha, k[i].alpha, f);
                }
            }
            return k[k.Length - 1].alpha;
        }
    }
}
