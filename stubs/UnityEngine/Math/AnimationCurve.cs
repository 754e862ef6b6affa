// Part of the engine stand-in (replaces Unity): a curve of keys evaluated with Hermite splines.
using System;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        private Keyframe[] m_Keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            m_Keys = keys == null ? new Keyframe[0] : (Keyframe[])keys.Clone();
            Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
        }

        public AnimationCurve()
        {
            m_Keys = new Keyframe[0];
        }

        // A copy of the keys, in time order; setting replaces them all.
        public Keyframe[] keys
        {
            get { return (Keyframe[])m_Keys.Clone(); }
            set
            {
                m_Keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        // A straight line from (timeStart, valueStart) to (timeEnd, valueEnd).
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(
                new Keyframe(timeStart, valueStart, 0f, tangent),
                new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        // An s-shaped curve from (timeStart, valueStart) to (timeEnd, valueEnd) with flat ends.
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(
                new Keyframe(timeStart, valueStart, 0f, 0f),
                new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        // The curve's value at time; before the first key and after the last the end values hold.
        public float Evaluate(float time)
        {
            int count = m_Keys.Length;
            if (count == 0)
                return 0f;
            if (count == 1 || time <= m_Keys[0].time)
                return m_Keys[0].value;
            if (time >= m_Keys[count - 1].time)
                return m_Keys[count - 1].value;

            int i = 0;
            while (i < count - 2 && time >= m_Keys[i + 1].time)
                i++;
            Keyframe k0 = m_Keys[i];
            Keyframe k1 = m_Keys[i + 1];

            float dt = k1.time - k0.time;
            if (dt <= 0f)
                return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
                return k0.value;

            float t = (time - k0.time) / dt;
            float t2 = t * t;
            float t3 = t2 * t;
            float m0 = k0.outTangent * dt;
            float m1 = k1.inTangent * dt;
            return (2f * t3 - 3f * t2 + 1f) * k0.value
                + (t3 - 2f * t2 + t) * m0
                + (-2f * t3 + 3f * t2) * k1.value
                + (t3 - t2) * m1;
        }
    }
}
