// Stand-in of the Unity engine: ISerializationCallbackReceiver (real: JsonUtility and Instantiate call it around
// serialization).
namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();

        void OnAfterDeserialize();
    }
}
