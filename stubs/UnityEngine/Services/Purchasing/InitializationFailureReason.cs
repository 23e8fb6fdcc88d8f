// Stand-in of the Unity engine: UnityEngine.Purchasing.InitializationFailureReason (why the store did not start).
namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason
    {
    }
}
