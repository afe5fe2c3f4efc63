using System;
using GoogleMobileAds.Api;

/// <summary>
/// Shows the banner, the interstitial at game over and the rewarded video that pays for a continue
/// or for more blocks.
/// </summary>
public class AdmodManager : SingletonMono<AdmodManager>
{
    public void RequestBanner()
    {
        new BannerView().LoadAd();
    }

    public void ShowInterstitial()
    {
        new InterstitialAd().Show();
    }

    public void ShowRewardBasedVideo()
    {
        RewardBasedVideoAd video = new RewardBasedVideoAd();
        video.OnAdRewarded += HandleRewarded;
        video.Show();
    }

    void HandleRewarded(object sender, EventArgs args)
    {
        // At game over the reward is a continue; in play it refills the blocks.
        if (SingletonMono<GameManager>.Instance.IsOver)
        {
            SingletonMono<GameManager>.Instance.countVideo++;
            SingletonMono<GameManager>.Instance.InitContinue();
        }
        else
        {
            SingletonMono<GameManager>.Instance.BlockQuanlity = 2;
        }
    }
}
