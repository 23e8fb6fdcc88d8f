// Stand-in of the Unity engine: AnimationCurve (real: keys sorted by time; Evaluate clamps outside the
// keys and interpolates between them — cubic Hermite with the keys' tangents, straight lines for keys
// made without tangents, held value for infinite (stepped) tangents). An inspector curve that no scene
// filled is empty and evaluates to 0.
using System;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] m_Keys;

        public AnimationCurve()
        {
            m_Keys = new Keyframe[0];
        }

        public float Evaluate(float time)
        {
            Keyframe[] k = m_Keys;
            if (k.Length == 0) return 0f;
            if (time <= k[0].time) return k[0].value;
            int last = k.Length - 1;
            if (time >= k[last].time) return k[last].value;

            int i = 0;
            while (i < last - 1 && time >= k[i + 1].time) i++;
            Keyframe k0 = k[i], k1 = k[i + 1];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            float t = (time - k0.time) / dt;
            float slope = (k1.value - k0.value) / dt;
            float m0 = k0.hasTangents ? k0.outTangent : slope;
            float m1 = k1.hasTangents ? k1.inTangent : slope;
            if (float.IsInfinity(m0) || float.IsInfinity(m1)) return k0.value;

            float t2 = t * t, t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f;
            float h10 = t3 - 2f * t2 + t;
            float h01 = -2f * t3 + 3f * t2;
            float h11 = t3 - t2;
            return h00 * k0.value + h10 * dt * m0 + h01 * k1.value + h11 * dt * m1;
        }
    }
}
