// Stand-in of the Unity engine: UnityEngine.Analytics.Gender (the user's gender for analytics).
namespace UnityEngine.Analytics
{
    public enum Gender
    {
    }
}
