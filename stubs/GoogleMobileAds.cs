// Stand-in for the mobile ad SDK: no ads are fetched; each ad prints that it is shown, and the
// rewarded video counts as watched to the end.
using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// A banner along the screen's edge.
    /// </summary>
    public class BannerView
    {
        public void LoadAd()
        {
            Console.WriteLine("Ad: banner shown");
        }
    }

    /// <summary>
    /// A full-screen ad.
    /// </summary>
    public class InterstitialAd
    {
        public void Show()
        {
            Console.WriteLine("Ad: interstitial shown");
        }
    }

    /// <summary>
    /// A video that rewards the player who watches it.
    /// </summary>
    public class RewardBasedVideoAd
    {
        public event EventHandler OnAdRewarded;

        public void Show()
        {
            Console.WriteLine("Ad: rewarded video shown");
            OnAdRewarded?.Invoke(this, EventArgs.Empty);
        }
    }
}
