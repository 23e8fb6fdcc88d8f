// Stand-in of the Unity engine: UnityEngine.Analytics.AnalyticsResult (the answer of an analytics call).
namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }
}
