// Stand-in of the Unity engine: UnityEngine.Networking.MessageBase (real: a message writes and reads its own
// fields; the base writes nothing).
namespace UnityEngine.Networking
{
    public abstract class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer)
        {
        }

        public virtual void Deserialize(NetworkReader reader)
        {
        }
    }
}
