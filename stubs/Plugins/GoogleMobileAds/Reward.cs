// Stand-in of the Google Mobile Ads (AdMob) plug-in: Reward (plain: the reward's type and amount; never
// raised, since no rewarded ad ever loads).
using System;

namespace GoogleMobileAds.Api
{
    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }
}
