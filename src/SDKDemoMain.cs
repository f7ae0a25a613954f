/*
 * Drives a test screen for the SDK as a state machine that OnGUI redraws on every GUI event. Awake
 * sets NotInit. Once the SDK reports ready, Start requests the product list and waits in
 * WaitForProducts until OnGetProductList stores it and moves to Ready. From Ready the buttons lead
 * to the shop, ads, sharing and screen recording. The SDK callbacks OnPurchaseComplete and
 * OnVideoAdsOver switch to Result and VideoOver, and Update sends Back/Escape presses to
 * OnPressBack.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SDKDemoMain : MonoBehaviour {

	/// <summary>
	/// Starts at -1 so that the first ShowProductData call always differs from products.Count and
	/// logs once.
	/// </summary>
	int productNum = -1;
	List<ProductData> products = null;
	List<string> test_product_list = new List<string>{"quick_item_saveme","quick_item_shield","quick_item_bomb",
		"quick_item_thunderbolt","quick_item_dragonbreath","quick_item_powerslash","hard_coin_pack_1","hard_coin_pack_2",
		"hard_coin_pack_3","gift_pack_start","gift_pack_limit_1","gift_pack_limit_2","gift_pack_limit_3","energy_refill_full"
	};
	string[] ios_product_keys = new string[]{
		"hard_coin_pack_1","hard_coin_pack_2","hard_coin_pack_3","hard_coin_pack_4","hard_coin_pack_5","hard_coin_pack_6",
		"gift_pack_start","gift_pack_limit_1","gift_pack_limit_2","gift_pack_limit_3"
	};

	/// <summary>
	/// Filled by OnGetProductList with the same items as products. The shop draws its buttons from
	/// this list.
	/// </summary>
	List<ProductData> testDataList = null;
	public enum State {
		NotInit = 0,
		Start = 1,
		/// <summary>
		/// Values after Start are numbered implicitly, so WaitForProducts is 2 and IsRecoeding is
		/// 8.
		/// </summary>
		WaitForProducts,
		Shop,
		Ready,
		Purchasing,
		Result,
		VideoOver,
		IsRecoeding,
	};
	State state;

	bool isOldMusicOn;
	string orderId = null;
	PurchaseCallBackVO pres;

	// Video
	bool isVideoAdsSuccess;
	string videoAdsMsg = string.Empty;

	#region Unity Methods

	void Awake () {
		Debug.Log("Unity >>> [1] Main Awake");
		state = State.NotInit;
	}


	// Use this for initialization
	void Start () {
		Debug.Log("Unity >>> [2] Main Start");

		Debug.Log("Platform >>> " + Application.platform.ToString());
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.Backspace) || Input.GetKeyDown(KeyCode.Escape)) {
			OnPressBack ();
		}
	}

	void OnGUI () {
		GUILayout.Space(10);
		GUILayout.Label (">>> State: " + state.ToString ());
		GUILayout.Space(10);
		GUILayout.Space(10);

		//button more game
		if (Yodo1SDK.isReady && GUILayout.Button("More Game", GUILayout.Width(400), GUILayout.Height(100)))
		{
			Yodo1SDK.ShowMoreGames();
		}
		GUILayout.Space(10);

		switch (state) {
	
		case State.NotInit:

			if (Yodo1SDK.isReady) {
				GUILayout.Label (">>> Yodo1 is ready!!!");
				GUILayout.Label ("Device ID: " + Yodo1SDK.DeviceId);		
				// The label above is drawn only in the pass where readiness is first seen, because
				// the next pass is already in Start.
				state = State.Start;
			} else {
				GUILayout.Label (">>> Yodo1 is nooooooooooot ready!!!");
			}
			break;

		case State.Start:

			if (products == null) {
				// Moving to WaitForProducts in the same pass ensures the list is requested once
				// rather than on every GUI event.
				Yodo1SDK.GetProductList (OnGetProductList);
				GUILayout.Label (">>> On No Products");
				state = State.WaitForProducts;
			} else {
				state = State.Ready;
			}
			break;

		case State.WaitForProducts:

			GUILayout.Label(">>> On Loading Products");
			
			break;

		case State.Shop:

			ShowProductData ();
			GUILayout.Space(5);

			break;

		case State.Ready:

			GUILayout.Space(5);

			// full screen ads
			if (Yodo1SDK.IsFullScreenAdsEnabled) {
				GUILayout.Space(5);
				if (GUILayout.Button("Show Fullscreen Ads", GUILayout.Width(400), GUILayout.Height(100))) {
					Yodo1SDK.ShowFullScreenAds ();
				}
			} else {
				GUILayout.Label (">>> Fullscreen ads is not enabled!!");
			}
		
			// Video Ads
			GUILayout.Space(5);
			if (GUILayout.Button("Show Video Ads ", GUILayout.Width(400), GUILayout.Height(100))) {

				// These labels sit inside the button branch, so they are drawn only in the GUI
				// pass where the click registers.
				if (Yodo1SDK.IsVideoAdsEnabled) {
					GUILayout.Space(5);
					GUILayout.Label (">>> VideoAds is Enabled");
				} else {
					GUILayout.Space(5);
					GUILayout.Label (">>> VideoAds is Disabled");
				}

				if (Yodo1SDK.HasVideoAds) {
					Yodo1SDK.ShowVideoAds (OnVideoAdsOver);
				} else {
					GUILayout.Space(5);
					GUILayout.Label (">>> No VideoAds to play.");
				}
			}

			// Share
			GUILayout.Space(5);
			if (GUILayout.Button("Share", GUILayout.Width(400), GUILayout.Height(100))) {
				Yodo1SDK.Share(null, null);
			}


			// Replay kit
			if (UReplayKit.IsReplayKitSupported) {

				GUILayout.Space(5);
				if (GUILayout.Button("Start Record", GUILayout.Width(400), GUILayout.Height(100))) {
					Debug.Log ("Start Recordging");

					bool suc = UReplayKit.StartRecording (true);
					// The state changes only when StartRecording returns true. IsRecoeding then
					// shows "Waiting" until UReplayKit.IsRecording turns true.
					if (suc) {
						state = State.IsRecoeding;
					}
				}

				GUILayout.Space(5);
				if (GUILayout.Button("Preview", GUILayout.Width(400), GUILayout.Height(100))) {
					Debug.Log ("Preview Recordging");
					UReplayKit.Preview ();
				}
			} else {
				GUILayout.Space(5);
				GUILayout.Label (">>> ReplayKit not supported.");
			}




			// 显示购买
			if (products != null) {
				// Only offered once products is non-null, because ShowProductData reads
				// products.Count.
				if (GUILayout.Button("Show Shop", GUILayout.Width(400), GUILayout.Height(100))) {
					state = State.Shop;
				}
			} else {
				GUILayout.Space(5);
				GUILayout.Label (">>> No products!!");
			}
			break;

		case State.Purchasing:
			GUILayout.Label(">>> Purchase: " + orderId + "]");
			GUILayout.Space(5);
			break;

		case State.Result:

			// result code
			if (pres != null) {
				GUILayout.Label(">>> code: " + pres.status);
				GUILayout.Label(">>> codeType: " + pres.status.ToString());
			}

			if (GUILayout.Button("Return", GUILayout.Width(400), GUILayout.Height(100))) {
				state = State.Ready;
			}
			GUILayout.Space(5);
			break;

		case State.VideoOver:
			GUILayout.Label ("Video Ads Result: " + videoAdsMsg);

			if (GUILayout.Button("Return", GUILayout.Width(400), GUILayout.Height(100))) {
				state = State.Ready;
			}

			break;

		case State.IsRecoeding:

			// After a successful StartRecording the state stays here. It shows Waiting until
			// recording reports active, and Return then stops and discards the recording.
			if (UReplayKit.IsRecording) {
				GUILayout.Label ("Is Recording ");

				if (GUILayout.Button("Stop Recording", GUILayout.Width(400), GUILayout.Height(100))) {
					Debug.Log ("Unity >>> Stop Recording");
					UReplayKit.StopRecording ();
					state = State.Ready;
				}

			} else {
				GUILayout.Label ("Waiting for recording... ");

				if (GUILayout.Button("Return", GUILayout.Width(400), GUILayout.Height(100))) {
					UReplayKit.StopRecording ();
					UReplayKit.Discard ();
					state = State.Ready;
				}
			}

			break;
		}
	}
	#endregion



	#region Yodo1 SDk Test
	/// <summary>
	/// Runs as the callback passed to GetProductList. It replaces any earlier list, rebuilds
	/// testDataList from scratch and moves to Ready from WaitForProducts.
	/// </summary>
	void OnGetProductList(List<ProductData> productList) {
		Debug.Log("Unity >>>> Get Product List: " + productList.Count);
	
		products = productList;
		testDataList = new List<ProductData> ();

		for (int i = 0; i < products.Count; i++) {
			ProductData productData = products [i];
			Debug.Log ("productId: " + productData.productId);
			testDataList.Add(productData);
		}

		state = State.Ready;
	}

	void ShowProductData() {
		if (testDataList == null) {
			Debug.Log ("No Products Data!!");
			return;
		}

		// 显示购买
		string str = string.Empty;
		for (int i = 0; i < testDataList.Count; i++) {

			ProductData pData = testDataList[i];
			// Each product gets a Buy button. Clicking one starts a channel-type purchase and
			// keeps the returned order id in orderId.
			if (GUILayout.Button("Buy " + pData.productName, GUILayout.Width(400), GUILayout.Height(60))) {
				
				// 指定渠道
				orderId = Yodo1SDK.Purchase(pData.productId, OnPurchaseComplete, PayType.channel);

				Debug.Log("Unity ---> Buy Product: " + pData.productId + "   orderId: " + orderId);

				GUILayout.Space(5);
			}
		}
		GUILayout.Label (str);

		// Logs only when the product count changes, not on every GUI event.
		if (productNum != products.Count) {
			productNum = products.Count;
			Debug.Log ("Unity >>> \n" + str);
		}

		if (GUILayout.Button("Back ", GUILayout.Width(400), GUILayout.Height(60))) {
			state = State.Ready;
		}

	}

	/// <summary>
	/// Stores the result in pres for the Result screen and switches state before logging. The
	/// screen changes whether or not the purchase succeeded.
	/// </summary>
	void OnPurchaseComplete(PurchaseCallBackVO res) {
		Debug.Log ("Unity >>> On Purchase Complete: " + res.status);

		pres = res;
		state = State.Result;

		if (res.isSuccess) {
			Debug.Log ("Unity  >>>>>. Purchase Complete!!!");
		} else {
			Debug.LogError ("Unity >>>>>. Purchase Failed: " + res.status.ToString());
		}

	}

	#endregion

	#region Event Handler

	void OnPressBack(){
		// Back asks the SDK to exit only from Start or Ready, returns to Ready from Result, and
		// does nothing in any other state.
		switch (state) {
		case State.Start:
		case State.Ready:
			Yodo1SDK.Instance.OnExit ();
			break;
		case State.Result:
			state = State.Ready;
			break;
		}

	}

	/// <summary>
	/// Runs as the ShowVideoAds callback. The success flag picks the message that the VideoOver
	/// screen shows until Return is pressed.
	/// </summary>
	void OnVideoAdsOver(bool success) {
		state = State.VideoOver;
		isVideoAdsSuccess = success;

		if (isVideoAdsSuccess) {
			videoAdsMsg = "视频广告播放成功, 发放奖励!!!";
		} else {
			videoAdsMsg = "视频广告播放失败...";
		}
	}

	#endregion




}
