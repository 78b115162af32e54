// Stand-in for Unity's engine API (UnityEngine.Keyframe): only the members Landscape Builder calls, doing the real work.
namespace UnityEngine
{
    /// <summary>
    /// A key of an AnimationCurve: a value at a time, with incoming and outgoing slopes.
    /// </summary>
    public struct Keyframe
    {
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }

        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
    }
}
