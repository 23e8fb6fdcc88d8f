// Stand-in of the Unity engine: UnityEngine.Advertisements.ShowResult (how showing an ad ended).
namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }
}
