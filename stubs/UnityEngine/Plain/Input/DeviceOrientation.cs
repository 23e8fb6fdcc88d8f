// Stand-in of the Unity engine: DeviceOrientation.
namespace UnityEngine
{
    public enum DeviceOrientation
    {
        LandscapeLeft = 3,
        FaceUp = 5,
        FaceDown = 6
    }
}
