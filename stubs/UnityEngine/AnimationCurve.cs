// Stand-in for Unity's engine API (UnityEngine.AnimationCurve): only the members Landscape Builder calls, doing the real work.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A curve of keyframes joined by cubic Hermite segments; clamped to the end keys outside their range.
    /// </summary>
    public class AnimationCurve
    {
        private List<Keyframe> keyList = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        /// <summary>A copy of the keys, sorted by time; setting copies and sorts them.</summary>
        public Keyframe[] keys
        {
            get { return keyList.ToArray(); }
            set { keyList = new List<Keyframe>(value); keyList.Sort((k1, k2) => k1.time.CompareTo(k2.time)); }
        }

        /// <summary>A curve from (timeStart, valueStart) to (timeEnd, valueEnd), flat at both ends.</summary>
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        /// <summary>A straight line from (timeStart, valueStart) to (timeEnd, valueEnd).</summary>
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        /// <summary>Adds a key, keeping the keys sorted; returns its index, or -1 when a key has that time already.</summary>
        public int AddKey(Keyframe key)
        {
            int index = 0;
            while (index < keyList.Count && keyList[index].time < key.time) { index++; }
            if (index < keyList.Count && keyList[index].time == key.time) { return -1; }
            keyList.Insert(index, key);
            return index;
        }

        /// <summary>The value of the curve at time.</summary>
        public float Evaluate(float time)
        {
            int count = keyList.Count;
            if (count == 0) { return 0f; }
            if (time <= keyList[0].time) { return keyList[0].value; }
            if (time >= keyList[count - 1].time) { return keyList[count - 1].value; }
            int i = 1;
            while (keyList[i].time < time) { i++; }
            Keyframe k0 = keyList[i - 1], k1 = keyList[i];
            float dt = k1.time - k0.time;
            float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * k0.outTangent * dt
                + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * k1.inTangent * dt;
        }
    }
}
