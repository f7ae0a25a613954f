/*
 * A Unity test screen for the Yodo1U3d SDK. Start initializes the SDK with the inspector fields,
 * submits the device user, and registers one handler per SDK event kind. OnGUI then draws rows of
 * buttons, each of which fires a single SDK call. Most handlers only log what they receive.
 * PurchaseDelegate is the one that acts back on the SDK, confirming goods for a successful order.
 * The isTimes flag, set in Start and cleared on the first banner press, makes the banner alignment
 * apply only once.
 */
using UnityEngine;
using System.Collections.Generic;
public class Yodo1Test : MonoBehaviour
{


		
		/// <summary>
		/// Unity calls this once for the component. Initialization comes first, with the app key,
		/// the region code and the offline game type; every later call here goes through the SDK.
		/// </summary>
		private void Start ()
		{
				Yodo1U3dSDK.InitYodo1U3dSDK(Yodo1_APP_KEY, GameRegionCode, Yodo1U3dConstants.GameType.OFFLINE);

				// The submitted user carries only the device id as its PlayedId. No name or other
				// account data is filled in.
				Yodo1U3dAccount.submitUser(new Yodo1U3dUser(){PlayedId = Yodo1U3dUtils.getDeviceId()});
				Debug.Log("yodo1sdk-->yodo1 sdk is init....");
				// This arms the one-time banner alignment that the banner button in OnGUI
				// performs.
				isTimes = true;
				// Each setter hands the SDK a method of this object. The reply to a later button
				// press is seen only through whatever these handlers log or do.
				Yodo1U3dSDK.setRewardVideoDelegate(RewardVideoDelegate);
				Yodo1U3dSDK.setInterstitialAdDelegate(InterstitialAdDelegate);
				Yodo1U3dSDK.setIapInterstitialAdDelegate(IapInterstitialAdDelegate);
				Yodo1U3dSDK.setBannerdDelegate(BannerdDelegate);
				Yodo1U3dSDK.setSplashAdvertDelegate(SplashAdvertDelegate);
				Yodo1U3dSDK.setShareDelegate(ShareDelegate);
				Yodo1U3dSDK.setRequestProductsInfoDelegate (RequestProductsInfoDelegate);
				Yodo1U3dSDK.setPurchaseDelegate (PurchaseDelegate);
				Yodo1U3dSDK.setLoginDelegate (LoginDelegate);
				Yodo1U3dSDK.setLogoutDelegate (LogoutDelegate);
				Yodo1U3dSDK.setRestorePurchasesDelegate (RestorePurchasesDelegate);
				Yodo1U3dSDK.setLossOrderIdPurchasesDelegate (LossOrderIdPurchasesDelegate);
		Debug.Log ("talkingDataDeviceId:" + Yodo1U3dUtils.getTalkingDataDeviceId ()); 
		Yodo1U3dSDK.setGameCenterLoginStatusDelegate (GameCenterLoginStatusDelegate);
		Yodo1U3dSDK.setiCloundGetValueDelegate (iCloundGetValueDelegate);

				// This runs after initialization, so the pay channel list is logged once at
				// startup.
				GetPayTypeList ();
		}


	/// <summary>
	/// Only the result code is logged.
	/// </summary>
	private void LogoutDelegate(int resultCode)
	{
		Debug.Log("----LogoutDelegate---resultCode : "+resultCode);	
	}

	/// <summary>
	/// The user object is ignored; only the result code reaches the log.
	/// </summary>
	private void LoginDelegate(int resultCode,Yodo1U3dUser user)
	{
		Debug.Log("----loginDelegate---resultCode : "+resultCode);	
	}

		/// <summary>
		/// Only the event is logged; the Reward amount is not used by this handler.
		/// </summary>
		private void RewardVideoDelegate(Yodo1U3dConstants.AdEvent adEvent, int Reward)
		{
				Debug.Log ("yodo1sdk------RewardVideoDelegate--adEvent:-----" + adEvent);
		}

		private void InterstitialAdDelegate (Yodo1U3dConstants.AdEvent adEvent)
		{
				Debug.Log ("dev------InterstitialAdDelegate--adEvent:-----" + adEvent);

		}


		private void IapInterstitialAdDelegate (Yodo1U3dConstants.AdEvent adEvent)
		{
				Debug.Log ("yodo1sdk------IapInterstitialAdDelegate--adEvent:-----" + adEvent);

		}

		private void BannerdDelegate (Yodo1U3dConstants.AdEvent adEvent)
		{
				Debug.Log ("yodo1sdk------BannerdDelegate--adEvent:-----" + adEvent);
		}
		private void SplashAdvertDelegate (Yodo1U3dConstants.AdEvent adEvent)
		{
				Debug.Log ("yodo1sdk------SplashAdvertDelegate--adEvent:-----" + adEvent);

		}

		/// <summary>
		/// The share type is ignored; only success or failure is logged.
		/// </summary>
		private void ShareDelegate (bool result, Yodo1U3dConstants.ShareType shareType)
		{
				if (result) {
						Debug.Log ("share success");
				} else {
						Debug.Log ("share fail");
				}
		}

		/// <summary>
		/// Every status is logged with its order and product id. Only PaySuccess goes on to
		/// sendGoods with the order id, so failed or cancelled payments never deliver goods.
		/// </summary>
		private void PurchaseDelegate (Yodo1U3dConstants.PayStatus status, string orderId, string productId)
		{

				Debug.Log ("status : " + status + ",productId : " + productId + ", orderId : " + orderId);
				if (status == Yodo1U3dConstants.PayStatus.PaySuccess) {
						Yodo1U3dPayment.sendGoods (orderId);
				}

		}


		/// <summary>
		/// A null list logs nothing. The result code is not checked, so an empty list also produces
		/// no output.
		/// </summary>
		private void RequestProductsInfoDelegate (int resultCode, List<Yodo1U3dProductData> products)
		{
				if (products != null)
						foreach (Yodo1U3dProductData product in products) {

								Debug.Log ("productId:" + product.ProductId + ",PriceDisplay:" + product.PriceDisplay + ",PriceDisplay:" + product.PriceDisplay);
								Debug.Log ("MarketId:" + product.MarketId + ",Currency:" + product.Currency + "\nDescription" + product.Description + "\n");
						}

		}


		/// <summary>
		/// This has the same null-guarded logging as RequestProductsInfoDelegate, applied to
		/// restored products.
		/// </summary>
		private void RestorePurchasesDelegate (int resultCode, List<Yodo1U3dProductData> products)
		{
				if (products != null)
						foreach (Yodo1U3dProductData product in products) {

								Debug.Log ("productId:" + product.ProductId + ",PriceDisplay:" + product.PriceDisplay + ",PriceDisplay:" + product.PriceDisplay);
								Debug.Log ("MarketId:" + product.MarketId + ",Currency:" + product.Currency + "\nDescription" + product.Description + "\n");
						}

		}

		/// <summary>
		/// This has the same null-guarded logging, applied to products from lost-order recovery.
		/// </summary>
		private void LossOrderIdPurchasesDelegate (int resultCode, List<Yodo1U3dProductData> products)
		{
				if (products != null)
						foreach (Yodo1U3dProductData product in products) {
								Debug.Log ("productId:" + product.ProductId + ",PriceDisplay:" + product.PriceDisplay + ",PriceDisplay:" + product.PriceDisplay);
								Debug.Log ("MarketId:" + product.MarketId + ",Currency:" + product.Currency + "\nDescription" + product.Description + "\n");	
						}
		}
	private void GameCenterLoginStatusDelegate(bool available) 
	{
		if(available) 
		{
			Debug.Log ("GameCenter is login success!");
		}
		else 
		{		
			Debug.Log ("GameCenter is login fail!");
		}
	}

	private void iCloundGetValueDelegate(int resultCode, string saveName, string saveValue) {

	}

	  /// <summary>
	/// 获取支付渠道列表
	/// </summary>
	private void GetPayTypeList() {
		
		// The guard covers both a null result and an empty list, so either case logs nothing.
		List<Yodo1U3dConstants.PayType> payTypeList = Yodo1U3dPayment.getPayTypeList ();
		
		if (payTypeList != null && payTypeList.Count > 0) {
						foreach (var type in payTypeList) {
								Debug.Log ("GetPayTypeList PayType ---> " + type); 
						}
				}
		
	}

		void Update ()
		{
				
				
		}
		
	/// <summary>
	/// This logs the id and error text and ignores the trackingEnabled flag.
	/// </summary>
	private void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg) {
		
		Debug.Log ("advertisingId ---> " + advertisingId + ",advertisingId:" + advertisingId + ",errorMsg:" + errorMsg); 
	}
		#region Product identifiers
		//Consumbale
		public const string ProductID_Coin10 = "ProductID_Coin10";
		/// <summary>
		/// These are the consumable product ids. The pay button buys Coin10, and the product query
		/// asks for Coin200.
		/// </summary>
		public const string ProductID_Coin20 = "ProductID_Coin20";
		public const string ProductID_Coin50 = "ProductID_Coin50";
		public const string ProductID_Coin100 = "ProductID_Coin100";
		public const string ProductID_Coin200 = "ProductID_Coin200";
		
		#endregion
	
		/// <summary>
		/// This is true from Start until the first banner press, then false for the rest of the
		/// component's life.
		/// </summary>
		private bool isTimes;
		/// <summary>
		/// These public fields are serialized by Unity, so a value set in the inspector replaces
		/// these initializers before Start reads them.
		/// </summary>
		public string Yodo1_APP_KEY="YOUR_APP_KEY";
		public string GameRegionCode="2784b62a";
		/// <summary>
		/// This keeps the scroll offset between OnGUI calls. Without storing it back, the view
		/// would snap to the top on every repaint.
		/// </summary>
		public Vector2 scrollPosition = Vector2.zero;
		public const string gameUserId="testuser01";
		public const string gameUserName="testuser01";
	

	

	
	#region gui
	/// <summary>
	/// OnGUI is immediate-mode and may run several times per frame. GUILayout.Button returns true
	/// only for the event in which the click happens, so each click triggers its SDK call once.
	/// Every BeginHorizontal needs its EndHorizontal, and BeginScrollView needs EndScrollView, or
	/// Unity reports a layout mismatch.
	/// </summary>
	void OnGUI() {


                scrollPosition = GUILayout.BeginScrollView(scrollPosition,
                GUILayout.Width(Screen.width), GUILayout.Width(Screen.height * 2));

                GUILayout.BeginHorizontal("box");
                // Pressing this button calls login with a type argument of 1.
                if (GUILayout.Button("测试统计功能", GUILayout.Width(200), GUILayout.Height(88))) {

                    Yodo1U3dAccount.login(1,null);
                }
                GUILayout.FlexibleSpace();
                if (GUILayout.Button("获取在线参数", GUILayout.Width(200), GUILayout.Height(88))) {
                    // The value comes back directly from the call and is logged with no null
                    // check.
                    string param = Yodo1U3dUtils.getConfigParams_Umeng("TEST");

                    Debug.Log("----- Umeng param : " + param);
                }
                GUILayout.FlexibleSpace();
                if (GUILayout.Button("分享", GUILayout.Width(200), GUILayout.Height(88))) {

                    // Only the fields set here are filled. The share outcome is reported to
                    // ShareDelegate's logging.
                    Yodo1U3dShareInfo info = new Yodo1U3dShareInfo();
                    info.Status = "Hello word!";
                    info.SnsName  = "all";
                    info.Image = "share_test_image.jpg";
                    info.SnsName  = "all";
                    info.QrLogo = "qrLogo.png";
                    info.QrText = "长按识别二维码 \n 求挑战！求带走！";
                    info.Url = "https://itunes.apple.com/cn/app/hua-xue-da-mao-xian/id564672254?mt=8";
                    info.ShareLogo = "sharelogo.png";
                    info.WhiteBackgroud = true;
                    info.ArrowDirection = "UIPopoverArrowDirectionUp";
                    info.ArrowRect_x = 0.0f;
                    info.ArrowRect_y = 0.0f;
                    info.ArrowRect_w = 320.0f;
                    info.ArrowRect_h = 480.0f;
                    info.ShareLogoX = 0.0f;
                    info.QrTextX = 0.0f;
                    info.QrImageX = 0.0f;
             

                    Yodo1U3dUtils.Share(info);
                }
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal("box");
                if (GUILayout.Button("登录", GUILayout.Width(200), GUILayout.Height(88))) {

                    // Pressing this button calls login with a type argument of 0.
                    Yodo1U3dAccount.login(0,null);
                }
                GUILayout.FlexibleSpace();

				if (GUILayout.Button("切换账号", GUILayout.Width(200), GUILayout.Height(88))) {                
					
					Yodo1U3dAccount.changeAccount(0,null);
				}

                GUILayout.FlexibleSpace();
                if (GUILayout.Button("用户注册", GUILayout.Width(200), GUILayout.Height(88))) {
                    string username="testuser02";
                    string password="PASSWORD_PLACEHOLDER";
                   // This registers a fixed username and password pair with the account service.
                   Yodo1U3dAccount.registUsername(username,password);

                }

                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal("box");
                if (GUILayout.Button("登出", GUILayout.Width(200), GUILayout.Height(88))) {
                    Yodo1U3dAccount.logout();
                }

                GUILayout.FlexibleSpace();

                if (GUILayout.Button("支付", GUILayout.Width(200), GUILayout.Height(88))) {
                   // This buys Coin10 through the channel pay type with no extra payload.
                   Yodo1U3dPayment.purchase(ProductID_Coin10,Yodo1U3dConstants.PayType.PayTypeChannel,null);

                }




                GUILayout.FlexibleSpace();
                if (GUILayout.Button("DplusMobClick Event", GUILayout.Width(200), GUILayout.Height(88))) {
                    string eventId = "YODO1_TEST_1";
                    // The same event id is tracked twice, first bare and then with two properties.
                    // The same dictionary is then registered as super properties, and one key is
                    // read back and logged.
                    Yodo1U3dAnalytics.onTrack(eventId);
                    Dictionary<string,object> dic = new Dictionary<string,object>();
                    dic.Add("YODO1_TEST_2","TEST2");
                    dic.Add("YODO1_TEST_3","TEST3");
                    Yodo1U3dAnalytics.onTrackWithProperty(eventId,dic);
                    Yodo1U3dAnalytics.onRegisterSuperProperty(dic);
                    Debug.Log("event value:"+Yodo1U3dAnalytics.onGetSuperProperty("YODO1_TEST_3"));
                }

                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal("box");
                if (GUILayout.Button("查询商品信息", GUILayout.Width(200), GUILayout.Height(88))) {

                    // This queries product data for Coin200 only.
                    Yodo1U3dPayment.getProductData(ProductID_Coin200);
                }

                GUILayout.FlexibleSpace();
                if (GUILayout.Button("恢复购买", GUILayout.Width(200), GUILayout.Height(88))) {

                    Yodo1U3dPayment.restorePurchases();

                }

                GUILayout.FlexibleSpace();
                if (GUILayout.Button("隐藏banner广告", GUILayout.Width(200), GUILayout.Height(88))) {

                    Yodo1U3dAdvert.HideBanner();
                }


                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal("box");
				if (GUILayout.Button("更多游戏", GUILayout.Width(200), GUILayout.Height(88))) {				

                    Yodo1U3dUtils.ShowMoreGame();
				}

                 GUILayout.FlexibleSpace();
				if (GUILayout.Button("退出游戏", GUILayout.Width(200), GUILayout.Height(88))) {           
                    // This passes the component and a callback that wraps exitCallback, which logs
                    // the message it receives.
                    Yodo1U3dUtils.exit(this, new Yodo1U3dCallback.onResult(exitCallback));
				}
				
                GUILayout.FlexibleSpace();	
                if (GUILayout.Button("播放banner广告", GUILayout.Width(200), GUILayout.Height(88))) {

                    // On the first press the banner is aligned centre bottom and the flag is
                    // cleared. Every press, the first included, then shows the banner, so later
                    // presses keep whatever alignment is current.
                    if (isTimes) {
						Yodo1U3dAdvert.SetBannerAlign(Yodo1U3dConstants.BannerAdAlign.CenterBottom);                       	
						isTimes = false;
					   }
                                       
						Yodo1U3dAdvert.ShowBanner();
				}
                GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal("box");
                if (GUILayout.Button("播放插屏广告", GUILayout.Width(200), GUILayout.Height(88))) {

                    Yodo1U3dAdvert.ShowInterstitialAd();
                }


				
				GUILayout.FlexibleSpace();	
				if (GUILayout.Button("播放视频广告", GUILayout.Width(200), GUILayout.Height(88))) {
                    Yodo1U3dAdvert.showRewardVideo();
	
				}

				GUILayout.FlexibleSpace();	
                if (GUILayout.Button("查询漏单", GUILayout.Width(200), GUILayout.Height(88))) {
                    // This asks the payment module to query lost orders.
                    Yodo1U3dPayment.QueryLossOrder();	
				}
				
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.EndScrollView();
	}

	
	private void exitCallback(string msg){
		Debug.Log("exitCallback, msg = " + msg);
	}
	
	#endregion

    /// <summary>
    /// This walks through the analytics calls in sequence: a custom event, a recharge request and
    /// success, coin purchase, item use, reward, a mission begin, completion and failure, and the
    /// player level.
    /// </summary>
    private void testAnalytics()
    {
        Dictionary<string,string> extend = new Dictionary<string, string>();
        extend.Add("test","test");
        Yodo1U3dAnalytics.customEvent("event001",extend);

        // Analytics 订单相关
        string orderId = "orderidtest0001";
        // The request and the success call share orderId, so both records refer to the same order.
        Yodo1U3dAnalytics.onRechargeRequest(new Yodo1U3dDMPPay(){
            OrderId = orderId,
            Coin = 100, ProductId = "product001",
            ProductName = "测试商品",ProductPrice = 0.1,
            PayChannel = Yodo1U3dConstants.PayType.PayTypeSMS,
            CurrencyType= "CNY"});
        Yodo1U3dAnalytics.onRechargeSuccess(orderId);

        Yodo1U3dAnalytics.onPurchanseGamecoin("product001", 1, 100);
        Yodo1U3dAnalytics.onUseItem("product001", 1, 100);
        Yodo1U3dAnalytics.onGameReward(100, "测试", 1);
       
         
        // Analytics 任务相关
        string msId = "mission01";
        // Begin, completed and failed all use the same mission id.
        Yodo1U3dAnalytics.missionBegin(msId);
        Yodo1U3dAnalytics.missionCompleted(msId);
        Yodo1U3dAnalytics.missionFailed(msId, "error");
        Yodo1U3dAnalytics.setPlayerLevel(1);
    }
}
