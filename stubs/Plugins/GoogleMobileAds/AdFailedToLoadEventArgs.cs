// Stand-in of the Google Mobile Ads (AdMob) plug-in: AdFailedToLoadEventArgs (plain: the failure message).
using System;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }
}
