// Stand-in of the Google Mobile Ads (AdMob) plug-in: AdRequest and its Builder (plain: an empty request).
namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        AdRequest()
        {
        }

        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }
}
