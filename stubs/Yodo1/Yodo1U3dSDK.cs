// Stand-in for the Yodo1 Unity SDK's entry object: keeps the game's callbacks and answers them on the next frame, as the native side would.
using System;
using System.Collections.Generic;
using UnityEngine;
using Yodo1U3dConstants;

public class Yodo1U3dSDK : MonoBehaviour
{
	static Yodo1U3dSDK host;
	readonly List<Action> pending = new List<Action>();

	internal static Action<AdEvent, int> rewardVideoDelegate;
	internal static Action<AdEvent> interstitialAdDelegate, iapInterstitialAdDelegate, bannerDelegate, splashAdvertDelegate;
	internal static Action<bool, ShareType> shareDelegate;
	internal static Action<int, List<Yodo1U3dProductData>> requestProductsInfoDelegate, restorePurchasesDelegate, lossOrderIdPurchasesDelegate;
	internal static Action<PayStatus, string, string> purchaseDelegate;
	internal static Action<int, Yodo1U3dUser> loginDelegate;
	internal static Action<int> logoutDelegate;
	internal static Action<bool> gameCenterLoginStatusDelegate;
	internal static Action<int, string, string> iCloudGetValueDelegate;

	/// <summary>Runs the answer in a coming Update, after the call that asked for it has returned.</summary>
	internal static void Answer(Action answer)
	{
		// The host object is made at the first answer, and callbacks then run from its Update,
		// where the real SDK's callbacks arrive from its native side.
		if (host == null) {
			GameObject go = new GameObject("Yodo1U3dSDK");
			DontDestroyOnLoad(go);
			host = go.AddComponent<Yodo1U3dSDK>();
		}
		host.pending.Add(answer);
	}

	void Update()
	{
		Action[] answers = pending.ToArray();
		pending.Clear();
		foreach (Action answer in answers) answer();
	}

	/// <summary>
	/// Only logs here: no native SDK is started, unlike the real InitYodo1U3dSDK.
	/// </summary>
	public static void InitYodo1U3dSDK(string appKey, string regionCode, GameType gameType) { Debug.Log("Yodo1U3dSDK init: " + appKey + " " + regionCode + " " + gameType); }
	public static void setRewardVideoDelegate(Action<AdEvent, int> d) { rewardVideoDelegate = d; }
	public static void setInterstitialAdDelegate(Action<AdEvent> d) { interstitialAdDelegate = d; }
	public static void setIapInterstitialAdDelegate(Action<AdEvent> d) { iapInterstitialAdDelegate = d; }
	public static void setBannerdDelegate(Action<AdEvent> d) { bannerDelegate = d; }
	public static void setSplashAdvertDelegate(Action<AdEvent> d) { splashAdvertDelegate = d; }
	public static void setShareDelegate(Action<bool, ShareType> d) { shareDelegate = d; }
	public static void setRequestProductsInfoDelegate(Action<int, List<Yodo1U3dProductData>> d) { requestProductsInfoDelegate = d; }
	public static void setPurchaseDelegate(Action<PayStatus, string, string> d) { purchaseDelegate = d; }
	public static void setLoginDelegate(Action<int, Yodo1U3dUser> d) { loginDelegate = d; }
	public static void setLogoutDelegate(Action<int> d) { logoutDelegate = d; }
	public static void setRestorePurchasesDelegate(Action<int, List<Yodo1U3dProductData>> d) { restorePurchasesDelegate = d; }
	public static void setLossOrderIdPurchasesDelegate(Action<int, List<Yodo1U3dProductData>> d) { lossOrderIdPurchasesDelegate = d; }
	public static void setGameCenterLoginStatusDelegate(Action<bool> d) { gameCenterLoginStatusDelegate = d; }
	public static void setiCloundGetValueDelegate(Action<int, string, string> d) { iCloudGetValueDelegate = d; }
}
