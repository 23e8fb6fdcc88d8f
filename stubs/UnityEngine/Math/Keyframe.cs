// Stand-in of the Unity engine: Keyframe (real: a key of an AnimationCurve; a key made without
// tangents is joined to its neighbours by straight lines).
namespace UnityEngine
{
    public struct Keyframe
    {
        float m_Time;
        float m_Value;
        float m_InTangent;
        float m_OutTangent;
        bool m_HasTangents;

        public float time
        {
            get { return m_Time; }
            set { m_Time = value; }
        }

        public float value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }

        public float inTangent
        {
            get { return m_InTangent; }
            set { m_InTangent = value; m_HasTangents = true; }
        }

        public float outTangent
        {
            get { return m_OutTangent; }
            set { m_OutTangent = value; m_HasTangents = true; }
        }

        internal bool hasTangents { get { return m_HasTangents; } }
    }
}
