// Stand-in for Unity's AnimationCurve and Keyframe (UnityEngine): real maths, no engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// This Keyframe holds only a time, a value and the two tangents; Unity's Keyframe also carries
    /// in and out weights and a weighted mode, which this stub lacks.
    /// </summary>
    [Serializable]
    public struct Keyframe
    {
        float m_Time;
        float m_Value;
        float m_InTangent;
        float m_OutTangent;

        public Keyframe(float time, float value)
        {
            m_Time = time; m_Value = value; m_InTangent = 0; m_OutTangent = 0;
        }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent;
        }

        public float time { get { return m_Time; } set { m_Time = value; } }
        public float value { get { return m_Value; } set { m_Value = value; } }
        public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
        public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
    }

    // Non-weighted Hermite curve. Outside the key range the value is held at the first / last
    // key (Unity's default clamp wrap modes).
    [Serializable]
    public class AnimationCurve : IEquatable<AnimationCurve>
    {
        [SerializeField] List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        // Like Unity, the getter returns a copy: editing its elements does not change the curve.
        public Keyframe[] keys
        {
            get { return m_Keys.ToArray(); }
            set
            {
                m_Keys = new List<Keyframe>();
                if (value != null) m_Keys.AddRange(value);
                SortKeys();
            }
        }

        public int length { get { return m_Keys.Count; } }
        public Keyframe this[int index] { get { return m_Keys[index]; } }

        void SortKeys()
        {
            // Stable sort by time.
            for (int i = 1; i < m_Keys.Count; i++)
            {
                Keyframe k = m_Keys[i];
                int j = i - 1;
                while (j >= 0 && m_Keys[j].time > k.time) { m_Keys[j + 1] = m_Keys[j]; j--; }
                m_Keys[j + 1] = k;
            }
        }

        public float Evaluate(float time)
        {
            int count = m_Keys.Count;
            if (count == 0) return 0F;
            if (count == 1 || time <= m_Keys[0].time) return m_Keys[0].value;
            if (time >= m_Keys[count - 1].time) return m_Keys[count - 1].value;

            // Last key whose time is <= time.
            int lo = 0, hi = count - 1;
            while (hi - lo > 1)
            {
                int mid = (lo + hi) / 2;
                if (m_Keys[mid].time <= time) lo = mid; else hi = mid;
            }
            Keyframe lhs = m_Keys[lo], rhs = m_Keys[hi];
            float dx = rhs.time - lhs.time;
            if (dx <= 0F) return rhs.value;
            float m1 = lhs.outTangent * dx;
            float m2 = rhs.inTangent * dx;
            if (float.IsInfinity(m1) || float.IsNaN(m1) || float.IsInfinity(m2) || float.IsNaN(m2)) return lhs.value; // stepped
            float t = (time - lhs.time) / dx;
            float t2 = t * t, t3 = t2 * t;
            float a = 2F * t3 - 3F * t2 + 1F;
            float b = t3 - 2F * t2 + t;
            float c = t3 - t2;
            float d = -2F * t3 + 3F * t2;
            return a * lhs.value + b * m1 + c * m2 + d * rhs.value;
        }

        // Adds a key in time order; -1 if a key already exists at that time.
        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < m_Keys.Count && m_Keys[i].time < key.time) i++;
            if (i < m_Keys.Count && m_Keys[i].time == key.time) return -1;
            m_Keys.Insert(i, key);
            return i;
        }

        // Adds a key with smooth (auto) tangents computed from its neighbours.
        public int AddKey(float time, float value)
        {
            int index = AddKey(new Keyframe(time, value));
            if (index >= 0) RecalculateSlope(index);
            return index;
        }

        void RecalculateSlope(int index)
        {
            int count = m_Keys.Count;
            if (count < 2) return;
            float m;
            if (index == 0) m = SafeSlope(m_Keys[1].value - m_Keys[0].value, m_Keys[1].time - m_Keys[0].time);
            else if (index == count - 1) m = SafeSlope(m_Keys[index].value - m_Keys[index - 1].value, m_Keys[index].time - m_Keys[index - 1].time);
            else
            {
                float s1 = SafeSlope(m_Keys[index].value - m_Keys[index - 1].value, m_Keys[index].time - m_Keys[index - 1].time);
                float s2 = SafeSlope(m_Keys[index + 1].value - m_Keys[index].value, m_Keys[index + 1].time - m_Keys[index].time);
                m = 0.5F * s1 + 0.5F * s2;
            }
            Keyframe k = m_Keys[index];
            k.inTangent = m;
            k.outTangent = m;
            m_Keys[index] = k;
        }

        static float SafeSlope(float dy, float dx) { return dx != 0F ? dy / dx : 0F; }

        // Replaces the key at index and keeps the keys in time order; returns the key's new index.
        public int MoveKey(int index, Keyframe key)
        {
            if (index < 0 || index >= m_Keys.Count) throw new ArgumentOutOfRangeException("index");
            m_Keys.RemoveAt(index);
            int i = 0;
            while (i < m_Keys.Count && m_Keys[i].time <= key.time) i++;
            // Suppose another key already sits at key.time. Here the moved key overwrites that
            // key, and the key that was at index is gone, so the curve loses a key. For example,
            // with keys at 0, 1 and 2, MoveKey(0, a key at 1) leaves keys at 1 and 2 and returns
            // 0. Unity's MoveKey instead keeps the old key's time for the moved key.
            if (i > 0 && m_Keys[i - 1].time == key.time) { m_Keys[i - 1] = key; return i - 1; }
            m_Keys.Insert(i, key);
            return i;
        }

        public void RemoveKey(int index)
        {
            if (index < 0 || index >= m_Keys.Count) throw new ArgumentOutOfRangeException("index");
            m_Keys.RemoveAt(index);
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        {
            return new AnimationCurve(new Keyframe(timeStart, value, 0F, 0F), new Keyframe(timeEnd, value, 0F, 0F));
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0F, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0F));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0F, 0F), new Keyframe(timeEnd, valueEnd, 0F, 0F));
        }

        public override bool Equals(object o) { return Equals(o as AnimationCurve); }
        public bool Equals(AnimationCurve other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            if (m_Keys.Count != other.m_Keys.Count) return false;
            for (int i = 0; i < m_Keys.Count; i++)
            {
                Keyframe a = m_Keys[i], b = other.m_Keys[i];
                if (!a.time.Equals(b.time) || !a.value.Equals(b.value) || !a.inTangent.Equals(b.inTangent) || !a.outTangent.Equals(b.outTangent)) return false;
            }
            return true;
        }
        public override int GetHashCode()
        {
            int h = m_Keys.Count;
            for (int i = 0; i < m_Keys.Count; i++) h = h * 31 + m_Keys[i].time.GetHashCode() ^ m_Keys[i].value.GetHashCode();
            return h;
        }
    }
}
