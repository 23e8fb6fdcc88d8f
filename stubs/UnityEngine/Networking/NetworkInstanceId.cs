// Stand-in of the Unity engine: UnityEngine.Networking.NetworkInstanceId (real: the id the server gives a spawned
// object; 0 is empty).
namespace UnityEngine.Networking
{
    /// <summary>
    /// Unlike Unity's struct, this stub exposes no Value property.
    /// </summary>
    public struct NetworkInstanceId
    {
        private readonly uint m_Value;

        public NetworkInstanceId(uint value)
        {
            m_Value = value;
        }

        public bool IsEmpty()
        {
            return m_Value == 0;
        }

        public static bool operator ==(NetworkInstanceId c1, NetworkInstanceId c2)
        {
            return c1.m_Value == c2.m_Value;
        }

        public static bool operator !=(NetworkInstanceId c1, NetworkInstanceId c2)
        {
            return c1.m_Value != c2.m_Value;
        }

        public override bool Equals(object obj)
        {
            return obj is NetworkInstanceId && ((NetworkInstanceId)obj).m_Value == m_Value;
        }

        public override int GetHashCode()
        {
            return (int)m_Value;
        }

        public override string ToString()
        {
            return m_Value.ToString();
        }
    }
}
