// Stand-in of the Google Mobile Ads (AdMob) plug-in: MobileAds (plain: initialisation does nothing;
// no ad network is reached, so no ad ever loads).
namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
        }

        public static void SetiOSAppPauseOnBackground(bool pause)
        {
        }
    }
}
