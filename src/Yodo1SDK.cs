using UnityEngine;
using System.Collections.Generic;
using System;
using Yodo1U3dConstants;

/// <summary>
/// The game's one entry to the publisher's SDK (Yodo1U3d*): billing, ads, analytics, online params,
/// share, more games, CD keys and exit. Results arrive through the SDK's delegates, which are set
/// once, on first use; each call keeps only the latest callback.
/// </summary>
public class Yodo1SDK {

	public static readonly Yodo1SDK Instance = new Yodo1SDK();

	public static bool isReady;

	static Action<PurchaseCallBackVO> onPurchaseCB;
	static Action<List<ProductData>> onGetProductListCB;
	static Action<bool> onVideoAdsCB;
	static Action<bool> onShareCB;

	static Yodo1SDK() {
		Yodo1U3dSDK.setPurchaseDelegate(OnPurchase);
		Yodo1U3dSDK.setRequestProductsInfoDelegate(OnRequestProductsInfo);
		Yodo1U3dSDK.setRewardVideoDelegate(OnRewardVideo);
		Yodo1U3dSDK.setShareDelegate(OnShare);
		isReady = true;
	}

	#region Info
	public static string BundleVersion {
		get { return BundleInfo.version; }
	}

	public static string DeviceId {
		get { return Yodo1U3dUtils.getDeviceId(); }
	}

	/// <summary>
	/// The publishing channel's code; empty when the build has none.
	/// </summary>
	public static string ChannelCodeKey {
		get { return Yodo1U3dUtils.getPublishChannelCode(); }
	}

	public static PublishChannelCode publishChannelCode {
		get {
			switch (ChannelCodeKey) {
			case "CMCC":
				return PublishChannelCode.CMCC;
			case "CU":
				return PublishChannelCode.CU;
			case "CT":
				return PublishChannelCode.CT;
			}
			return PublishChannelCode.Others;
		}
	}

	public static string GetOnlineParams(string key) {
		return Yodo1U3dUtils.getConfigParams_Umeng(key);
	}
	#endregion

	#region Analytics
	public static void CustomEvent(string eventKey, string eventLable = null, string jsonData = null) {
		Dictionary<string, string> extend = new Dictionary<string, string>();
		if (!string.IsNullOrEmpty(eventLable)) {
			extend.Add("label", eventLable);
		}
		if (!string.IsNullOrEmpty(jsonData)) {
			extend.Add("data", jsonData);
		}
		Yodo1U3dAnalytics.customEvent(eventKey, extend);
	}
	#endregion

	#region Purchase
	public static void GetProductList(Action<List<ProductData>> callback) {
		onGetProductListCB = callback;
		Yodo1U3dPayment.getProductData(string.Empty);
	}

	static void OnRequestProductsInfo(int resultCode, List<Yodo1U3dProductData> products) {
		List<ProductData> list = new List<ProductData>();
		if (products != null) {
			foreach (Yodo1U3dProductData product in products) {
				list.Add(new ProductData() { productId = product.ProductId, productDesc = product.Description, priceDisplay = product.PriceDisplay });
			}
		}
		if (onGetProductListCB != null) {
			onGetProductListCB(list);
		}
	}

	/// <summary>
	/// Returns the order id at once; the result comes to callback later.
	/// </summary>
	public static string Purchase(string productId, Action<PurchaseCallBackVO> callback, PayType payType) {
		onPurchaseCB = callback;
		Yodo1U3dConstants.PayType sdkPayType = Yodo1U3dConstants.PayType.PayTypeChannel;
		switch (payType) {
		case PayType.carriers:
			sdkPayType = Yodo1U3dConstants.PayType.PayTypeSMS;
			break;
		case PayType.wechat:
			sdkPayType = Yodo1U3dConstants.PayType.PayTypeWechat;
			break;
		case PayType.alipay:
			sdkPayType = Yodo1U3dConstants.PayType.PayTypeAlipay;
			break;
		}
		return Yodo1U3dPayment.purchase(productId, sdkPayType, null);
	}

	static void OnPurchase(PayStatus status, string orderId, string productId) {
		Debug.Log("Unity >>> Purchase [" + productId + "] " + orderId + ": " + status);
		if (onPurchaseCB != null) {
			onPurchaseCB(new PurchaseCallBackVO(status, orderId, productId));
		}
	}
	#endregion

	#region Ads
	public static bool IsFullScreenAdsEnabled {
		get { return OnlineParams.GetBool(OnlineKeys.FullScreenAd); }
	}

	public static bool IsVideoAdsEnabled {
		get { return OnlineParams.GetBool(OnlineKeys.VideoAd_All); }
	}

	public static bool HasVideoAds {
		get { return Yodo1U3dAdvert.VideoIsReady(); }
	}

	public static void ShowFullScreenAds() {
		Yodo1U3dAdvert.ShowInterstitialAd();
	}

	/// <summary>
	/// callback gets true when the video was watched to the end.
	/// </summary>
	public static void ShowVideoAds(Action<bool> callback) {
		onVideoAdsCB = callback;
		Yodo1U3dAdvert.showRewardVideo();
	}

	static void OnRewardVideo(AdEvent adEvent, int reward) {
		if (onVideoAdsCB != null) {
			Action<bool> callback = onVideoAdsCB;
			onVideoAdsCB = null;
			callback(adEvent == AdEvent.AdEventFinish);
		}
	}
	#endregion

	#region Share, more games, CD key, exit
	public static void Share(Action<bool> callback, SNSShareData data) {
		onShareCB = callback;
		Yodo1U3dShareInfo info = new Yodo1U3dShareInfo();
		if (data != null) {
			info.Status = data.status;
			info.SnsName = data.snsName;
			info.Image = data.image;
			info.QrLogo = data.qrLogo;
			info.QrText = data.qrText;
			info.Url = data.url;
			info.ShareLogo = data.shareLogo;
			info.WhiteBackgroud = data.whiteBackgroud;
		}
		Yodo1U3dUtils.Share(info);
	}

	static void OnShare(bool isSuccess, ShareType shareType) {
		if (onShareCB != null) {
			onShareCB(isSuccess);
		}
	}

	public static void ShowMoreGames() {
		Yodo1U3dUtils.ShowMoreGame();
	}

	/// <summary>
	/// callback gets the SDK's answer; one containing '1' grants the key's reward.
	/// </summary>
	public void AskCDKey(string cdKey, Action<string> callback) {
		Yodo1U3dUtils.checkCDKey(cdKey, callback);
	}

	/// <summary>
	/// The SDK asks the player first; the game quits once it confirms.
	/// </summary>
	public void OnExit() {
		Yodo1U3dUtils.exit(null, OnQuitApplication);
	}

	void OnQuitApplication(string msg) {
		Application.Quit();
	}
	#endregion
}
