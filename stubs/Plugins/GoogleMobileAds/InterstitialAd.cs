// Stand-in of the Google Mobile Ads (AdMob) plug-in: InterstitialAd (plain: never loads — LoadAd raises
// OnAdFailedToLoad at once; IsLoaded is false; Show does nothing).
using System;

namespace GoogleMobileAds.Api
{
    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            EventHandler<AdFailedToLoadEventArgs> failed = OnAdFailedToLoad;
            if (failed != null)
                failed(this, new AdFailedToLoadEventArgs { Message = "No fill" });
        }

        public bool IsLoaded()
        {
            return false;
        }

        public void Show()
        {
        }

        public void Destroy()
        {
        }
    }
}
