// Stand-in for the Yodo1 Unity SDK's ads: no ad is ever loaded, so showing one reports a failure through the ad delegates.
using UnityEngine;
using Yodo1U3dConstants;

public static class Yodo1U3dAdvert
{
	public static bool VideoIsReady() { return false; }

	public static void showRewardVideo()
	{
		Debug.Log("Yodo1U3dAdvert reward video: none loaded, not watched");
		Yodo1U3dSDK.Answer(() => { if (Yodo1U3dSDK.rewardVideoDelegate != null) Yodo1U3dSDK.rewardVideoDelegate(AdEvent.AdEventShowFail, 0); });
	}

	public static void ShowInterstitialAd()
	{
		Yodo1U3dSDK.Answer(() => { if (Yodo1U3dSDK.interstitialAdDelegate != null) Yodo1U3dSDK.interstitialAdDelegate(AdEvent.AdEventShowFail); });
	}

	public static void ShowBanner()
	{
		Yodo1U3dSDK.Answer(() => { if (Yodo1U3dSDK.bannerDelegate != null) Yodo1U3dSDK.bannerDelegate(AdEvent.AdEventShowFail); });
	}

	public static void HideBanner() { Debug.Log("Yodo1U3dAdvert hide banner: no banner shown"); }

	public static void SetBannerAlign(BannerAdAlign align) { }
}
