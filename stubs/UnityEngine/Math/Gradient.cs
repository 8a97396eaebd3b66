// Stand-in for Unity's Gradient, GradientColorKey and GradientAlphaKey (UnityEngine): real maths, no engine.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    // Blend-mode gradient: colours and alphas are interpolated linearly between keys and held
    // at the first / last key outside their range.
    [Serializable]
    public class Gradient : IEquatable<Gradient>
    {
        [SerializeField] GradientColorKey[] m_ColorKeys;
        [SerializeField] GradientAlphaKey[] m_AlphaKeys;

        public Gradient()
        {
            m_ColorKeys = new GradientColorKey[] { new GradientColorKey(Color.white, 0F), new GradientColorKey(Color.white, 1F) };
            m_AlphaKeys = new GradientAlphaKey[] { new GradientAlphaKey(1F, 0F), new GradientAlphaKey(1F, 1F) };
        }

        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])m_ColorKeys.Clone(); }
            set { m_ColorKeys = SortColor(value); }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
            set { m_AlphaKeys = SortAlpha(value); }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            m_ColorKeys = SortColor(colorKeys);
            m_AlphaKeys = SortAlpha(alphaKeys);
        }

        static GradientColorKey[] SortColor(GradientColorKey[] keys)
        {
            GradientColorKey[] k = keys == null ? new GradientColorKey[0] : (GradientColorKey[])keys.Clone();
            for (int i = 1; i < k.Length; i++)
            {
                GradientColorKey v = k[i];
                int j = i - 1;
                while (j >= 0 && k[j].time > v.time) { k[j + 1] = k[j]; j--; }
                k[j + 1] = v;
            }
            return k;
        }

        static GradientAlphaKey[] SortAlpha(GradientAlphaKey[] keys)
        {
            GradientAlphaKey[] k = keys == null ? new GradientAlphaKey[0] : (GradientAlphaKey[])keys.Clone();
            for (int i = 1; i < k.Length; i++)
            {
                GradientAlphaKey v = k[i];
                int j = i - 1;
                while (j >= 0 && k[j].time > v.time) { k[j + 1] = k[j]; j--; }
                k[j + 1] = v;
            }
            return k;
        }

        /// <summary>
        /// Evaluate always blends linearly between neighbouring keys. Unity's Gradient also has a
        /// mode property whose Fixed setting holds each key's value until the next key, and this
        /// stub has no such setting.
        /// </summary>
        public Color Evaluate(float time)
        {
            Color c = Color.white;
            int n = m_ColorKeys.Length;
            if (n > 0)
            {
                if (time <= m_ColorKeys[0].time) c = m_ColorKeys[0].color;
                else if (time >= m_ColorKeys[n - 1].time) c = m_ColorKeys[n - 1].color;
                else
                {
                    int i = 1;
                    while (m_ColorKeys[i].time < time) i++;
                    GradientColorKey a = m_ColorKeys[i - 1], b = m_ColorKeys[i];
                    float span = b.time - a.time;
                    c = span > 0F ? Color.LerpUnclamped(a.color, b.color, (time - a.time) / span) : b.color;
                }
            }
            float alpha = 1F;
            int m = m_AlphaKeys.Length;
            if (m > 0)
            {
                if (time <= m_AlphaKeys[0].time) alpha = m_AlphaKeys[0].alpha;
                else if (time >= m_AlphaKeys[m - 1].time) alpha = m_AlphaKeys[m - 1].alpha;
                else
                {
                    int i = 1;
                    while (m_AlphaKeys[i].time < time) i++;
                    GradientAlphaKey a = m_AlphaKeys[i - 1], b = m_AlphaKeys[i];
                    float span = b.time - a.time;
                    alpha = span > 0F ? a.alpha + (b.alpha - a.alpha) * (time - a.time) / span : b.alpha;
                }
            }
            c.a = alpha;
            return c;
        }

        public override bool Equals(object o) { return Equals(o as Gradient); }
        public bool Equals(Gradient other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            if (m_ColorKeys.Length != other.m_ColorKeys.Length || m_AlphaKeys.Length != other.m_AlphaKeys.Length) return false;
            for (int i = 0; i < m_ColorKeys.Length; i++)
                if (!m_ColorKeys[i].color.Equals(other.m_ColorKeys[i].color) || !m_ColorKeys[i].time.Equals(other.m_ColorKeys[i].time)) return false;
            for (int i = 0; i < m_AlphaKeys.Length; i++)
                if (!m_AlphaKeys[i].alpha.Equals(other.m_AlphaKeys[i].alpha) || !m_AlphaKeys[i].time.Equals(other.m_AlphaKeys[i].time)) return false;
            return true;
        }
        public override int GetHashCode() { return m_ColorKeys.Length * 31 + m_AlphaKeys.Length; }
    }
}
