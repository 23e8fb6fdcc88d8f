// Stand-in of the Unity engine: UnityEngine.Advertisements.Advertisement (plain: no ad is ever ready; showing one reports failure).
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static void Initialize(string gameId, bool testMode)
        {
            Debug.Log("[Advertisement] Initialize " + gameId + " (stand-in: no ads)");
        }

        public static bool IsReady()
        {
            return false;
        }

        public static void Show()
        {
            Show(null);
        }

        public static void Show(ShowOptions showOptions)
        {
            Debug.Log("[Advertisement] Show: no ad ready");
            if (showOptions != null && showOptions.resultCallback != null)
                showOptions.resultCallback(ShowResult.Failed);
        }
    }
}
