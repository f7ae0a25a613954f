/*
 * Runs in-app purchases through the Yodo1 SDK, with at most one pending PurchaseAction in
 * curAction. StartSDKPurchase either shows a pay-type popup or calls the SDK directly, and the
 * returned order id becomes a receipt that is recorded in user data and held in tempDLP.
 * OnSDKPurchaseComplete then removes that receipt, reports validation, calls completeCB and frees
 * curAction. Pending purchases mute music and raise the screen lock until completion. The sandbox
 * path mirrors this with a generated receipt.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Yodo1U3dConstants;
using System.Runtime.CompilerServices;
using SimpleJSON;
using System.Xml;

public class PurchaseManager : MonoBehaviour {
	private static PurchaseManager instance;

	private bool didInitOnce;

	private static bool isPluginReady;
	
	private UserData _userData;

	public PurchaseAction curAction;

	/// <summary>
	/// This dictionary is static and shared by all callers, and it is created empty on first
	/// access. GetPropSettings returns null for any id that is not in it.
	/// </summary>
	private static Dictionary<string, BasePropSettings> _propSettingsDic = null;
	public static Dictionary<string, BasePropSettings> propSettingsDic{
		get{
			if (_propSettingsDic == null){
				_propSettingsDic = new Dictionary<string, BasePropSettings>();
			}
			return _propSettingsDic;
		}
	}

	private float checkInterval = 0.1f;
	
	/// <summary>
	/// Works as a nesting counter: each retain or release changes it by one, and the screen stays
	/// locked while the count is above zero.
	/// </summary>
	private int screenLock;

	private bool userMusicSetting;

	private int waitingForIAPS;

	/// <summary>
	/// OnSandboxIAPComplete reports sandbox purchases of these product ids as failed.
	/// </summary>
	private List<string> testFailItems = new List<string>(){"hard_coin_pack_1"};

	private string[] responseStrings_ios = new string[]{
		"{\"result\":0,\"extra\":\"\",\"response\":\"用户取消\"}",
		"{\"result\":1,\"extra\":\"\",\"response\":\"{\"orderid\":\"1000000224125378\",\"item_code\":\"{0}\",\"error\":\"\",\"error_code\":0}\"}",
		"{\"result\":2,\"extra\":\"\",\"response\":\"购买失败\"}"
	};

	private string[] responseStrings_android = new string[]{
		"201,G160718104243361,quick_item_powerslash|火刀（游戏内）|火刀（游戏内）|3.0|0|CNY||null|true|,3",
		"1,W160718104354401,gift_pack_start|新手礼包|新手礼包|0.1|0|CNY||null|true|,3",
		"0,G160718104243361,quick_item_powerslash|火刀（游戏内）|火刀（游戏内）|3.0|0|CNY||null|true|,3"
	};

	/// <summary>
	/// OnGetProductList builds this only when the SDK returns a non-empty list, so it stays null
	/// until then.
	/// </summary>
	private Dictionary<string, ProductData> productDic;

	private List<ProductData> productList;

	/// <summary>
	/// The instance is assigned before Init runs. This way the nested Instance read in Init →
	/// InitProductList → CanMakeIAP returns this object instead of creating a second one.
	/// </summary>
	public static PurchaseManager Instance {
		get {
			if (instance == null) {
				GameObject go = new GameObject("PurchaseManager");
				instance = go.AddComponent<PurchaseManager>();
				instance.Init();
			}
			return instance;
		}
	}
	
	public UserData userData {
		get {
			return _userData;
		}
	}

	public bool IsPurchaseOrderExist {
		get {
			return curAction != null;
		}
	}

	public void Init()
	{
		if (didInitOnce) {
			return;
		}

		_userData = DataManager.Instance.userData;
	    didInitOnce = true;
		
      	InitProductList ();
	}

	public static void CheckPropSettings(BasePropSettings settings){
		if (settings.coinType == CoinType.Currency) {
			IAPSettings.AddSettings(settings);
		}
	}

	public static void ParseIAPNode(XmlNodeList nodeList){
		foreach (XmlNode node in nodeList) {
			IAPSettings.AddSettings(node);
		}
	}

	/// <summary>
	/// Returns null and logs an error when key has no IAPSettings. A returned action always uses
	/// the channel pay type, which StartSDKPurchase checks when deciding whether to show the popup.
	/// </summary>
	public static PurchaseAction GetAction(string key, bool isDiscount = false)
	{
		IAPSettings settings = IAPSettings.GetSettings(key);
		if (settings != null) {
			return new PurchaseAction(settings, isDiscount){
				payType = PayType.channel
			};
		}
		Debug.LogError(">>> Can't IAP with key:  " + key);
		return null;
	}

	public static BasePropSettings GetPropSettings(string id){
		if (propSettingsDic.ContainsKey(id)) {
			return propSettingsDic[id];
		}
		return null;
	}
	
	#region Purchase  

	/// <summary>
	/// Reading this creates the manager if needed and refreshes isPluginReady from the SDK's
	/// isReady flag.
	/// </summary>
	public static bool CanMakeIAP {
		get {
			if (Instance != null) {
				isPluginReady = Yodo1SDK.isReady ;
				
				Debug.Log("PM  >>> Is Plugin Ready; " + isPluginReady);
				if (isPluginReady) {
					return true;
				}
			}
			return false;
		}
	}
	
	public static bool Purchase(PurchaseAction action)
	{
		if (CanMakeIAP && action != null) {
			MonoBehaviour.print ("---PayType--- " + action.payType);
			return Instance.StartPurchase (action);
		}
		
		return false;
	}
	
	public static bool Cancel()
	{
		if (CanMakeIAP) {
			return Instance.CancelPurchase();
		}
		return false;
	}

	/// <summary>
	/// While a purchase is pending, the pending action's completeCB, not the new action's, receives
	/// false with a null result. The new action is then dropped.
	/// </summary>
	public bool StartPurchase(PurchaseAction action)
	{
		if(curAction != null)
		{
			if (curAction.completeCB != null) {
				curAction.completeCB(false, null);
			}
			return false;
		}
		else if (action != null) 
		{
			curAction = action;
			Debug.LogFormat("=IAP= Purchase [{0}] : {1}", action.productId, action.price);
			StartSDKPurchase();

			return true;
		} else {
			Debug.LogError(">>>>> Can't create purchase action");
		}
		return false;
	}

	public bool CancelPurchase(){
		// Cancelling needs both a pending action and a completeCB, and the callback gets a
		// PayCannel result carrying the settings id. Without a completeCB, curAction stays set and
		// false is returned.
		if (curAction != null && curAction.completeCB != null) {
			PurchaseCallBackVO vo = new PurchaseCallBackVO(Yodo1U3dConstants.PayStatus.PayCannel, string.Empty, curAction.settings.id);
			curAction.completeCB (false, vo);
			curAction = null;
			return true;
		}
		return false;
	}
	
	// ==========================================================================
	
	private void UpdateScreenLock(){
		if (screenLock > 0) {
			GSEventManager.ScreenLock ();
		} else {
			GSEventManager.ScreenUnlock ();
		}
	}
	
	private void ScreenLockRetain(){
		screenLock++;
		UpdateScreenLock ();
	}
	
	private void ScreenLockRelease(){
		screenLock--;
		UpdateScreenLock ();
	}
	
	public bool IsScreenLocked(){
		return screenLock > 0;
	}
	
	/// <summary>
	/// Each call must be paired with one ReduceWaitingForIAPS. It saves and then mutes the music
	/// setting, counts the pending purchase and raises the screen lock.
	/// </summary>
	private void WaitForIAPS(){
		Debug.Log ("waitingForIAPS number--------=--------" + waitingForIAPS);
		userMusicSetting = DataManager.Instance.isMusicEnabled;
		DataManager.Instance.isMusicEnabled = false;
		waitingForIAPS++;
		ScreenLockRetain ();
	}

	private void ReduceWaitingForIAPS(){
		DataManager.Instance.isMusicEnabled = userMusicSetting;
		waitingForIAPS--;
		ScreenLockRelease ();
	}
	
	// ===Sandbox Purhcase===
	public void StartSandboxPurchase()
	{
	     // Invoke runs on scaled time and would not fire while timeScale is 0, so a paused game
	     // purchases immediately. Otherwise the purchase starts after half a second.
	     if (Time.timeScale > 0) {
	          Invoke ("OnSandboxPurchase", 0.5f);
	     } else {
	     	OnSandboxPurchase ();
	     }
	}
	
	private void OnSandboxPurchase()
	{
		 // Channel-pay actions show the pay-type popup first. The chosen type comes back through
		 // OnSandboxMixturePurchase, which finishes the same way as the code below.
		 if (curAction.payType == PayType.channel) {
		 	Popup pop = PopupManager.CreateCNMixturePurchasePopupContent(OnSandboxMixturePurchase);
			Debug.LogWarning("1q84 StartSDKPurchase!!!!!!!!!");
			EventManager.ShopSubContentCoinChannelBuy(false);
			pop.Show();
		 	return ;
		 }
		WaitForIAPS ();
		Debug.LogFormat("===== Sandbox IAP ===== Purchase [{0}] ", curAction.productId);
		curAction.receipt = GetSandboxReceipt (curAction.productId);
		Debug.Log (">>>> Purchase: "+ curAction.productId );
		DLPurchase purchase = CreateDLPurchase(curAction);
		OnSandboxIAPGetReceipt (purchase);
		OnSandboxIAPComplete (purchase);
	}

	// ===Sandbox Purhcase===
	private void OnSandboxMixturePurchase(PayType payType)
	{
		WaitForIAPS ();
		Debug.LogFormat("===== Sandbox IAP ===== Purchase [{0}] ", curAction.productId);
		curAction.receipt = GetSandboxReceipt (curAction.productId);
		Debug.Log (">>>> Purchase: "+ curAction.productId );
		DLPurchase purchase = CreateDLPurchase(curAction);
		OnSandboxIAPGetReceipt (purchase);
		OnSandboxIAPComplete (purchase);
	}

	private string GetSandboxReceipt(string key){
		// Example: key coin_pack at unscaled time 3.456 s gives SANDBOX_RECEIPT_coin_pack_3.46.
		return "SANDBOX_RECEIPT_" + key + "_" + Time.unscaledTime.ToString ("0.00");
	}
	
	/// <summary>
	/// The real SDK path also uses this. It records the purchase in user data and raises the
	/// receipt event, and completion later removes the same receipt.
	/// </summary>
	private void OnSandboxIAPGetReceipt(DLPurchase purchase)
	{
	 	userData.AddDLPurchase(purchase);
		GSEventManager.IAPReceiptReceived (purchase);
	}

	private void OnSandboxIAPComplete(DLPurchase purchase, bool isSuccess = true)
	{
		if (purchase != null) {
			_userData.RemoveReceipt (purchase.receipt);
		} else {
			isSuccess = false;
		}
		if (testFailItems.Contains(purchase.unibillId)) {
			isSuccess = false;
		}
		if (isSuccess) {
			GSEventManager.IAPValidationSuccess(purchase);
		} else {
            GSEventManager.IAPValidationFail(purchase);
		}

        if (curAction != null) {
            if (curAction.completeCB != null) {
                curAction.completeCB(isSuccess, GetSandboxResult(isSuccess));
            }
            curAction = null;
        }

       	ReduceWaitingForIAPS ();
	}
	
	private PurchaseCallBackVO GetSandboxResult(bool success = true)
	{
		return new PurchaseCallBackVO (Yodo1U3dConstants.PayStatus.PaySuccess, "sandBox", "sandBox");
	}
	
	#endregion
	
	#region Product List
	public void InitProductList()
	{
		if(PurchaseManager.CanMakeIAP){
			Yodo1SDK.GetProductList(OnGetProductList);
		}
	}

	private void OnGetProductList(List<ProductData> list)
	{
		productList = list;
		// An empty or null list leaves productDic unchanged. Dictionary.Add throws on a duplicate
		// productId.
		if (list != null && list.Count > 0) {
			productDic = new Dictionary<string, ProductData>();
			foreach (ProductData data in list) 
			{
				productDic.Add(data.productId, data);
			}
		}
	}

	private void StartSDKPurchase()
	{
		print ("StartSDKPurchase" + curAction.payType);
		// The popup appears only when the Android pay channel is Channel and the action asks for
		// channel payment, and its choice goes to OnMixturePurchase. Otherwise the SDK is called
		// with the action's own pay type.
		if (AndroidChannelSettings.GetPayChannel() == AndroidPayChannel.Channel && curAction.payType == PayType.channel) {
		 	Popup pop = PopupManager.CreateCNMixturePurchasePopupContent(OnMixturePurchase);
			Debug.LogWarning("1q84 StartSDKPurchase!!!!!!!!!");
			EventManager.ShopSubContentCoinChannelBuy(false);
			pop.Show();
		} else {
			WaitForIAPS ();
			string orderId = Yodo1SDK.Purchase (curAction.productId, OnSDKPurchaseComplete, curAction.payType);

			Debug.Log ("miraTo >>> Purchase [" + curAction.productId + "]     orderId: " + orderId);

			// The SDK order id becomes the receipt, and the record is kept in tempDLP so that
			// completion removes the same receipt.
			curAction.receipt = orderId;
			tempDLP = CreateDLPurchase (curAction);
			OnSandboxIAPGetReceipt (tempDLP);
		}
	}

	/// <summary>
	/// This matches the direct branch of StartSDKPurchase, but it uses the pay type picked in the
	/// popup.
	/// </summary>
	private void OnMixturePurchase(PayType payType)
	{
			WaitForIAPS ();
			string orderId = Yodo1SDK.Purchase (curAction.productId, OnSDKPurchaseComplete, payType);

			Debug.Log ("miraTo >>> Purchase [" + curAction.productId + "]     orderId: " + orderId + "Paytype: " + payType);

			curAction.receipt = orderId;
			tempDLP = CreateDLPurchase (curAction);
			OnSandboxIAPGetReceipt (tempDLP);
	}

	DLPurchase tempDLP = null;
	private void OnSDKPurchaseComplete(PurchaseCallBackVO res)
	{
		DataManager.Instance.failReslut = res;
		Debug.Log("PM >>> Purchase complete: " + res.isSuccess);
		
		if(res.isSuccess){
			DataManager.Instance.userDidSpendMoney = true;
		}
		// Success needs both the SDK's success flag and a recorded purchase. With no tempDLP the
		// action is reported as failed, although userDidSpendMoney may already be set.
		bool isSuccess = res.isSuccess && tempDLP != null;
		
		if (tempDLP != null) {
			_userData.RemoveReceipt (tempDLP.receipt);
			Debug.Log ("PM >>> RemoveReceipt: \n"+ tempDLP.receipt);
		} else {
			Debug.Log ("PM >>> tempDLP is NULL");
		}

        	if (isSuccess) {
				GSEventManager.IAPValidationSuccess(tempDLP);
				Yodo1SDK_iOS.EventChargeSuccess(res.orderId, 1);
        	} else {
				GSEventManager.IAPValidationFail(tempDLP);
        	}
		
		if (curAction != null) {
			if (curAction.completeCB != null) {
				curAction.completeCB(isSuccess, res);
			}
			curAction = null;
		}
		
		ReduceWaitingForIAPS ();
		tempDLP = null;
	}
	
	/// <summary>
	/// Example: price 6 gives the localised price ￥6 with currency CNY. A null action gives null.
	/// </summary>
	private DLPurchase CreateDLPurchase(PurchaseAction action){
		DLPurchase purchase = null;
		if (action != null) {
			string id = action.productId;
			string receipt = action.receipt;
			string unibillIAPData = string.Empty;
			string localisedPrice = "￥" + action.price;
			string isoCurrencyCode = "CNY";
			purchase = new DLPurchase (id, receipt, unibillIAPData, localisedPrice, isoCurrencyCode);
		}
		return purchase;
	}

	public static bool IsNetworkAvailable {
		get {
			switch (Application.internetReachability) {
			case NetworkReachability.NotReachable:
				return false;
			case NetworkReachability.ReachableViaLocalAreaNetwork:
			case NetworkReachability.ReachableViaCarrierDataNetwork:
				return true;
			default:
				return false;
			}
		}
	}

	#endregion
}
