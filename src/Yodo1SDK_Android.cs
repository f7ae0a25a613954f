/*
 * Bridges Unity to a Java manager class through static AndroidJavaClass calls. Each request method
 * stores the caller's callback in a field and then calls Java only when running on Android and
 * isReady is set. Calls that return data pass the name of a method on this component, and that
 * method later parses the returned string and invokes the stored callback. Only one callback per
 * request kind is held, so a second request replaces the first. Off Android, getters return empty
 * strings and requests do nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

// 安卓原生入口
public class Yodo1SDK_Android : MonoBehaviour {

	#region Fields

	const string YODO1_MANAGER_JAVACLASS = "com.yodo1.plugin.Yodo1Manager";
	//调用java中的获取deviceId接口
	const string API_DEVICE_ID = "getDeviceId";
	//调用java中的获取单机模式接口
	const string API_IS_READY = "getIsReady";
	const string API_GET_ONLINE_PARAMES = "getOnlineParams";
	//调用java中的获取产品列表接口
	const string API_GET_PRODUCT_LIST = "getProductList";
	//调用java中的购买接口
	const string API_MAKE_PURCHASE = "makePurchase";
	//调用java中的恢复购买接口
	const string API_RESTORE_PURCHASE = "restorePurchases";

	//退出游戏
	const string API_ON_EXIT_GAME = "onExitGame";

	const string API_SHOW_MORE_GAMES = "showMoreGames";
	//Get the cahnnel identify
	const string API_GET_CHANNEL_CODE = "getPublishChannelCode";

	// 自定义 event
	const string API_CUSTOM_EVENT = "customEvent";

	/// 游戏兑换码领取
	const string API_CDKEY_EVENT = "SetCDKey";

	/// <summary>
	/// Gates every native call except CustomEvent, which checks Yodo1ManagerCLS for null instead.
	/// </summary>
	public bool isReady;
	public string instanceName;

	//	Yodo1Manager.java　the java class in the project which
	static AndroidJavaClass Yodo1ManagerCLS;
	/// <summary>
	/// Pending callbacks for the Java methods below, each replaced by the next request of its kind.
	/// </summary>
	Action<List<ProductData>> onGetProductListCB;
	Action<PurchaseReslut> onPurchaseCB;
	Action<List<ProductData>> onRestorePurchaseCB;
	PublishChannelCode channelCode;

	// CDKey CallBack
	Action<string> onCDKeyCallBack;
	#endregion

	#region property
	public static bool IsAndroidRuntime  {
		get{
			return Application.platform == RuntimePlatform.Android;
		}
	}

	#endregion

	#region method

	// unused
	public void Init(string aName){
	}

	// Get the String from Umeng configure
	public string GetUmengParam(string key){
		if (IsAndroidRuntime && isReady) {
			return Yodo1ManagerCLS.CallStatic<string> (API_GET_ONLINE_PARAMES, key);
		}
		return string.Empty;
	}

	/// <returns>The device identifier.</returns>
	public string GetDeviceId(){
		if (IsAndroidRuntime && isReady) {
			return Yodo1ManagerCLS.CallStatic<string> (API_DEVICE_ID);
		}
		return string.Empty;
	}

	/// <summary>
	/// 获得产品列表
	/// </summary>
	public void GetProductList(Action<List<ProductData>> callback){
		// Stored before the platform check, so off Android the callback is kept but never invoked.
		onGetProductListCB = callback;
		if (IsAndroidRuntime && isReady) {
			Yodo1ManagerCLS.CallStatic (API_GET_PRODUCT_LIST, "OnAndroidGetProductList");
		}
	}

	/// <summary>
	/// Raises the android get product list. 回调
	/// </summary>
	/// <param name="data">Data.</param>
	public void OnAndroidGetProductList(string data) {
		Debug.Log ("Unity >>> OnGetProductList: " + data);
		// Non-empty data is parsed into a list. Empty data passes null to the callback.
		if (!string.IsNullOrEmpty(data)) {
			if (onGetProductListCB != null) {
				onGetProductListCB (GetProductDataList(data));
			}
		} else {
			Debug.Log ("DataList Is Null!!!!");
			onGetProductListCB(null);
		}
	}

	/// <summary>
	/// 获得内购物品列表
	/// </summary>
	/// <returns>The product data list.</returns>
	/// <param name="raw">Raw.</param>
	List<ProductData> GetProductDataList(string raw){
		List<ProductData> productList = new List<ProductData> ();
		// Unlike SDKDataHelper.GetProductDataListByRaw, empty entries are not skipped. For
		// "p1|n|d|0.99|10|$0.99|f|0," the trailing empty entry becomes a second ProductData with
		// every field unset.
		string[] rawArr = raw.Split (',');
		int num = rawArr.Length;
		if (num > 0) {
			for (int i = 0; i < num; i++) {
				ProductData pd = new ProductData (rawArr [i]);
				productList.Add (pd);
				Debug.Log ("[" + i + "]product: " + pd.productName);
			}
		}

		return productList;
	}

	public string Purchase(string productId, Action<PurchaseReslut> callback, bool isUseCarriar = false){
		onPurchaseCB = callback;
		if (IsAndroidRuntime && isReady) {
			// The Java method returns the order id, which is passed back to the caller. The string
			// names the method that receives the result.
			return Yodo1ManagerCLS.CallStatic<string> (API_MAKE_PURCHASE, productId, "OnAndroidPurchaseComplete", isUseCarriar);
		}
		return string.Empty;
	}

	/// <summary>
	/// Raises the android purchase call back.
	/// </summary>
	/// <param name="raw">Raw.</param>
	public void OnAndroidPurchaseComplete(string raw){
		Debug.Log ("Unity >>> Get Purchase Res: " + raw);
		// An empty result is only logged, so the purchase callback is never invoked for it.
		if (!string.IsNullOrEmpty (raw)) {
			if (onPurchaseCB != null) {
				onPurchaseCB (new PurchaseReslut (raw));
			} else {
				Debug.Log (">>>>> onPurchaseCB is NULL!!!!");
			}
		} else {
			Debug.Log ("Unity>>> OnPurchaseComplete, param is Null");
		}
	}

	/// <summary>
	/// Restores the purchase.
	/// </summary>
	public void RestorePurchase(Action<List<ProductData>> callback){
		onRestorePurchaseCB = callback;
		if (IsAndroidRuntime && isReady) {
			Yodo1ManagerCLS.CallStatic (API_RESTORE_PURCHASE, "OnRestorePurcahse");
		}
	}

	public void OnRestorePurcahse(string raw){
		List<ProductData> rlist = null;
		// An empty restore result passes null to the callback instead of an empty list.
		if (!string.IsNullOrEmpty(raw)) {
			rlist = GetProductDataList (raw);
		}
		if (onRestorePurchaseCB != null) {
			onRestorePurchaseCB (rlist);
		}
	}
	public  void OnExit(){
		if (IsAndroidRuntime && isReady) {
			// Java receives the name OnQuitApplication, the method here that quits the Unity app.
			Yodo1ManagerCLS.CallStatic (API_ON_EXIT_GAME, "OnQuitApplication");
		}
	}
	public void OnQuitApplication()
	{
		Application.Quit();
	}

	public void ShowMoreGames(){
		if (IsAndroidRuntime && isReady) {
			Yodo1ManagerCLS.CallStatic (API_SHOW_MORE_GAMES);
		}
	}

	/// <summary>
	/// 获得渠道代号
	/// </summary>
	/// <returns>The channel code.</returns>
	public PublishChannelCode GetChannelCode(){
		// Starts as Others, so non-Android runs, a not-ready SDK and any code other than the three
		// listed, including null, return Others.
		channelCode = PublishChannelCode.Default;
		channelCode = PublishChannelCode.Others;
		string chCode = (IsAndroidRuntime && isReady) ? Yodo1ManagerCLS.CallStatic<string> (API_GET_CHANNEL_CODE) : null;
		switch (chCode) {
		case "CMCC":
			channelCode = PublishChannelCode.CMCC;
			break;
		case "CU":
			channelCode = PublishChannelCode.CU;
			break;
		case "CT":
			channelCode = PublishChannelCode.CT;
			break;
		}
		return channelCode;
	}

	public bool IsMainChannel {
		get {
			// Queries the native side on every read, because GetChannelCode is not cached.
			PublishChannelCode code = this.GetChannelCode ();
			switch (code) {
			case PublishChannelCode.CMCC:
			case PublishChannelCode.CU:
			case PublishChannelCode.CT:
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// 自定义EVENT接口
	/// </summary>
	/// <param name="eventKey">Eventkey.</param>
	public static void CustomEvent(string eventKey, string eventLable, string jsonData = null){
		if (IsAndroidRuntime && Yodo1ManagerCLS != null) {
			Debug.Log("Unity >>> Custom Event [ " + eventKey + " ] : " + jsonData);
			Yodo1ManagerCLS.CallStatic (API_CUSTOM_EVENT, eventKey, eventLable, jsonData);
		}
	}

	/// <summary>
	/// 兑换码
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void AskCDKey(Action<string> callback = null){
		onCDKeyCallBack = callback;
		if (IsAndroidRuntime && isReady) {
			Yodo1ManagerCLS.CallStatic (API_CDKEY_EVENT, "OnAskCDKeyEnd");
		}
	}

	/// <summary>
	/// Raises the ask CDK ey end event.
	/// </summary>
	public void OnAskCDKeyEnd(string eventId){
		// The callback is invoked even when eventId is empty. Only the log is skipped.
		if (!string.IsNullOrEmpty (eventId)) {
			Debug.Log ("OnAskCDKeyEnd: " + eventId);
		}
		if(onCDKeyCallBack != null) {
			onCDKeyCallBack (eventId);
		}
	}
	#endregion
}
