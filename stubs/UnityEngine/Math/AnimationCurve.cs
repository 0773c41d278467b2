// Stand-in for Unity's UnityEngine.AnimationCurve: keys sorted by time, evaluated by Hermite interpolation between neighbouring keys with their tangents, clamped outside the first and last key.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private Keyframe[] m_Keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            SetKeys(keys);
        }

        public AnimationCurve()
        {
            m_Keys = new Keyframe[0];
        }

        public Keyframe[] keys
        {
            get { return (Keyframe[])Keys.Clone(); }
            set { SetKeys(value); }
        }

        public int length
        {
            get { return Keys.Length; }
        }

        // The key array, never null even if a serializer left the field empty.
        private Keyframe[] Keys
        {
            get
            {
                if (m_Keys == null)
                {
                    m_Keys = new Keyframe[0];
                }
                return m_Keys;
            }
        }

        private void SetKeys(Keyframe[] keys)
        {
            if (keys == null)
            {
                m_Keys = new Keyframe[0];
                return;
            }
            // A stable sort by time keeps keys of equal time in the given order.
            var ordered = new List<Keyframe>(keys.Length);
            foreach (Keyframe key in keys)
            {
                int at = ordered.Count;
                while (at > 0 && ordered[at - 1].time > key.time)
                {
                    at--;
                }
                ordered.Insert(at, key);
            }
            m_Keys = ordered.ToArray();
        }

        // Adds a key with smooth tangents; returns its index, or -1 when a key already has that time.
        public int AddKey(float time, float value)
        {
            int index = AddKey(new Keyframe(time, value));
            if (index >= 0)
            {
                SmoothTangents(index);
                if (index > 0)
                {
                    SmoothTangents(index - 1);
                }
                if (index < m_Keys.Length - 1)
                {
                    SmoothTangents(index + 1);
                }
            }
            return index;
        }

        // Adds the key as given; returns its index, or -1 when a key already has that time.
        public int AddKey(Keyframe key)
        {
            Keyframe[] current = Keys;
            int at = 0;
            while (at < current.Length && current[at].time < key.time)
            {
                at++;
            }
            if (at < current.Length && current[at].time == key.time)
            {
                return -1;
            }
            var list = new List<Keyframe>(current);
            list.Insert(at, key);
            m_Keys = list.ToArray();
            return at;
        }

        // Sets the slopes of a key from its neighbours: the mean of the two chord slopes inside
        // the curve, the one chord slope at either end.
        private void SmoothTangents(int index)
        {
            Keyframe[] k = m_Keys;
            if (k.Length < 2)
            {
                return;
            }
            float slope;
            if (index == 0)
            {
                slope = ChordSlope(k[0], k[1]);
            }
            else if (index == k.Length - 1)
            {
                slope = ChordSlope(k[index - 1], k[index]);
            }
            else
            {
                slope = 0.5f * ChordSlope(k[index - 1], k[index]) + 0.5f * ChordSlope(k[index], k[index + 1]);
            }
            k[index].inTangent = slope;
            k[index].outTangent = slope;
        }

        private static float ChordSlope(Keyframe a, Keyframe b)
        {
            float dt = b.time - a.time;
            if (Math.Abs(dt) < 0.0001f)
            {
                return 0f;
            }
            return (b.value - a.value) / dt;
        }

        public float Evaluate(float time)
        {
            Keyframe[] k = Keys;
            if (k.Length == 0)
            {
                return 0f;
            }
            if (k.Length == 1 || time <= k[0].time)
            {
                return k[0].value;
            }
            int last = k.Length - 1;
            if (time >= k[last].time)
            {
                return k[last].value;
            }

            int i = 0;
            while (i < last - 1 && time >= k[i + 1].time)
            {
                i++;
            }
            Keyframe a = k[i];
            Keyframe b = k[i + 1];
            float dt = b.time - a.time;
            if (dt <= 0f)
            {
                return b.value;
            }
            // An infinite tangent makes the segment a step that holds the first key's value.
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent))
            {
                return a.value;
            }

            float s = (time - a.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(
                new Keyframe(timeStart, valueStart, 0f, slope),
                new Keyframe(timeEnd, valueEnd, slope, 0f));
        }
    }
}
