// Stand-in for the Yodo1 Unity SDK's ads: no ad is ever loaded, so showing one reports a failure through the ad delegates.
// TestVideoReady is for tests only: the game never sets it; when a test sets it, a rewarded video is ready and a shown one reports watched.
using UnityEngine;
using Yodo1U3dConstants;

public static class Yodo1U3dAdvert
{
	public static bool TestVideoReady;

	public static bool VideoIsReady() { return TestVideoReady; }

	public static void showRewardVideo()
	{
		bool watched = TestVideoReady;
		Debug.Log("Yodo1U3dAdvert reward video watched: " + watched);
		Yodo1U3dSDK.Answer(() => { if (Yodo1U3dSDK.rewardVideoDelegate != null) Yodo1U3dSDK.rewardVideoDelegate(watched ? AdEvent.AdEventFinish : AdEvent.AdEventShowFail, watched ? 1 : 0); });
	}

	public static void ShowInterstitialAd()
	{
		Yodo1U3dSDK.Answer(() => { if (Yodo1U3dSDK.interstitialAdDelegate != null) Yodo1U3dSDK.interstitialAdDelegate(AdEvent.AdEventShowFail); });
	}

	public static void ShowBanner()
	{
		Yodo1U3dSDK.Answer(() => { if (Yodo1U3dSDK.bannerDelegate != null) Yodo1U3dSDK.bannerDelegate(AdEvent.AdEventShowFail); });
	}

	public static void HideBanner() { }

	public static void SetBannerAlign(BannerAdAlign align) { }
}
