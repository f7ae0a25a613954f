/*
 * Runs store purchases and coin bookkeeping through one MonoBehaviour singleton. Real-money
 * purchases hand a PurchaseManager action to the store and report the outcome later through
 * callbacks. Coin purchases go through ChangeCoin, which checks and updates the balances on the
 * userData given to Init, and then credit the item through DataManager. Pending gift-pack and
 * booster purchases are kept in fields that their completion handlers read back, so only the
 * latest pending purchase of each kind is credited. Many event hooks here have empty bodies.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Some gamedata and gamehelper have not been hooked in the api.
/// </summary>
public class GameAPI : MonoBehaviour
{
	/// <summary>
	/// Result handed to transaction callbacks; this class sends 404 on failure paths.
	/// </summary>
	public struct HTResult
	{
		public int errorMessageType;

		/// <summary>
		/// new HTResult() with no argument uses the struct's zero default and gives 0, not -1; -1
		/// comes only from calls that pass it, such as RaiseHardRequestCallback's default.
		/// </summary>
		public HTResult(int errorType = -1)
		{
			errorMessageType=errorType;
		}
	}

	public delegate void HardTransactionCB(HTResult result);
	public delegate void HardCoinTransactionCB(HTResult result, BoosterType type);
	
	/// <summary>
	/// The game api singleton
	/// </summary>
	private static GameAPI _instance;
	/// <summary>
	/// Creates a GameObject carrying the component when none exists; Awake runs during AddComponent
	/// and stores the same instance.
	/// </summary>
	public static GameAPI Instance{
		get{
			if(_instance==null){
				GameObject go=new GameObject("GameAPI");
				_instance=go.AddComponent<GameAPI>();
			}
			return _instance;
		}
	}

	private bool didInitOnce=false;

	private UserData _userData;
	public UserData userData{
		get{return _userData;}
	}
	private DataManager _dataManager;
	/// <summary>
	/// Fetched from DataManager.Instance on first use, then cached.
	/// </summary>
	private DataManager dataManager{
		get{
			if(_dataManager==null){
				_dataManager=DataManager.Instance;
			}
			return _dataManager;
		}

	}
	private PurchaseAction curAction;
	private float delayStep;
	/// <summary>
	/// The next update min time.
	/// Will delay the update if Time.unscaledTime is below nextUpdateMinTime
	/// Default is -1,it won't do anything
	/// </summary>
	private float nextUpdateMinTime=-1.0f;

	/// <summary>
	/// Each new component overwrites the static reference, so the most recently woken GameAPI is
	/// the one Instance returns.
	/// </summary>
	void Awake(){
		_instance=this;
	}
	public void Init(UserData userData)
	{  
		// Null is ignored and any earlier user data stays in place.
		if(userData==null){
			return;
		}

		if(!didInitOnce)
		{
			didInitOnce = true;
		}

		if(this._userData!=userData){
			this._userData = userData;
		}


	}

	/// <summary>
	/// Delay to the minimum time when you are going to next update(refresh the data).
	/// </summary>
	/// <param name="delayTime">Delay time.</param>
	private void DelayNextUpdate(float delayTime){
		// Max keeps the later deadline: at time 10 a 5-second delay gives 15, and a later call at
		// 11 with 2 seconds leaves 15.
		nextUpdateMinTime=Mathf.Max(nextUpdateMinTime,Time.unscaledTime+delayTime);
	}
	/// <summary>
	/// Resets the update minimum time.
	/// </summary>
	private void ResetUpdateMinTime(){
		nextUpdateMinTime=-1.0f;
	}

	void LateUpdate ()
	{
		if(userData!=null){
			// A negative value means no delay is pending; once unscaled time reaches the deadline
			// it resets to -1.
			if(nextUpdateMinTime>=0){
				if(Time.unscaledTime<nextUpdateMinTime){
					return;
				}
				ResetUpdateMinTime();
			}
		}
	}
	
	void OnDestroy(){
	}

	//游戏退到后台会进入 Pause
	private void OnApplicationPause(bool status){
	}

	/// <summary>
	/// Can Make Your own IAP
	/// </summary>
	public bool CanMakeIAP{
		get{
			return PurchaseManager.CanMakeIAP;
		}
	}
	
	public void OnLoadingScene()
	{
	}
	
//new  判断最后一个关卡是不是打过了
	public bool GetGameProgress()
	{
		return false;
	}
	
//new 买硬币
	public bool BuyHardCoinWithCurrency(string coinPackName, Action<bool,PurchaseCallBackVO> callback, PayType type){ 
		// True means only that the purchase was submitted; success or failure arrives later
		// through callback.
		PurchaseAction action =  PurchaseManager.GetAction(coinPackName);
		if (action != null){
			action.payType = type;
			action.completeCB = callback;
			PurchaseManager.Purchase(action);
			return true;
		}

		return false;
	}

	public bool BuySaveMeWithCurrency(bool isDiscount, Action<bool,PurchaseCallBackVO> callback, PayType type){
		PurchaseAction action =  PurchaseManager.GetAction("SaveMe", isDiscount);
		if (action != null){
			action.completeCB = callback;
			action.payType = type;
			PurchaseManager.Purchase(action);
			return true;
		}
		return false;
	}

	public bool BuyEnergySPWithCurrency(Action<bool,PurchaseCallBackVO> callback, PayType type){
		PurchaseAction action =  PurchaseManager.GetAction("RefillEnergyFirst");
		if (action != null){
			action.completeCB = callback;
			action.payType = type;
			PurchaseManager.Purchase(action);
			return true;
		}
		return false;
	}


	public bool BuyExtraSlashWithCurrency(bool isDiscount, Action<bool,PurchaseCallBackVO> callback, PayType type){
		// Uses the same "SaveMe" action, with the same discount flag, as BuySaveMeWithCurrency.
		PurchaseAction action =  PurchaseManager.GetAction("SaveMe", isDiscount);
		if (action != null){
			action.completeCB = callback;
			action.payType = type;
			PurchaseManager.Purchase(action);
			return true;
		}
		return false;
	}
	
    public bool BuySaveMeFirstWithCurrency(Action<bool,PurchaseCallBackVO> callback)
    {
		// No payType is assigned here, so the action keeps whatever payType it already carries.
		PurchaseAction action =  PurchaseManager.GetAction("SaveMeFirst");
		if (action != null){
			action.completeCB = callback;
			PurchaseManager.Purchase(action);
			return true;
		}
		return false;
    }
	//New Gift Pack API
	public bool BuyGiftPack(string packageName, PayType type,HardTransactionCB hardTCB=null)
	{
		GiftPackSettings giftPackSettings=dataManager.GetGiftPackSettingsByName(packageName);
		if(giftPackSettings!=null){
			// This overload sends the store result to OnIAPGiftPackPuchaseComplete, which credits
			// the pack on success.
			return BuyGiftPack(giftPackSettings,type,OnIAPGiftPackPuchaseComplete,hardTCB);
		}else{
			Debug.LogError("API===== Can't purchase Package: " + packageName);
		}
		return false;
	}
	
	//New Gift Pack API - new
	public bool BuyGiftPack(GiftPackSettings settings, PayType type,Action<bool,PurchaseCallBackVO> callback=null,HardTransactionCB hardTCB=null){
		if(settings==null){
			Debug.LogError("API===== Can't Find package Settings: ");
			return false;
		}

		// Stored before branching so the completion handlers know which pack to credit; a second
		// purchase before the first completes replaces it.
		curGiftpackSettings=settings;

		if(settings.coinType==CoinType.Currency){
			PurchaseAction action = PurchaseManager.GetAction(settings.name);
			if (action == null){
				Debug.LogError("Buy GiftPack Error >>> "+settings.id);
				return false;
			}
			
			action.payType = type;
			
			// When this overload is called directly with a null callback, nothing credits the pack
			// after the store purchase.
			action.completeCB = callback;
			
			return PurchaseManager.Purchase(action);
		}else{
			// A negative delta spends the cost; with 100 hard coins and a cost of 120, ChangeCoin
			// refuses, nothing changes and hardTCB gets 404.
			bool success=ChangeCoin(-settings.cost,settings.coinType);
			OnHardCoinGiftPackPuchaseComplete(success);
			if(success){
				if(hardTCB!=null)hardTCB(new HTResult());
			}else{
				if(hardTCB!=null)hardTCB(new HTResult(404));
			}
		}

		// The coin branch returns true even when the spend failed; the outcome reaches the caller
		// through hardTCB.
		return true;
	}

	//New Shop Prop API
	public void BuyShopProp(ShopPropSettings settings,Action<bool> callback=null){

	}

	private GiftPackSettings curGiftpackSettings;
	private void OnIAPGiftPackPuchaseComplete(bool success,PurchaseCallBackVO reslut){
		if(success&&curGiftpackSettings!=null){
			//Unlock The boosters
			dataManager.OnGetGiftPack(curGiftpackSettings.name);
		}
	}
	
	private void OnHardCoinGiftPackPuchaseComplete(bool success){
		if(success&&curGiftpackSettings!=null){
			//Unlock The boosters
			dataManager.OnGetGiftPack(curGiftpackSettings.name);
		}
	}

//new 买其他东西
	public bool BuyBoosterWithCurrency(string itemName, int count, PayType type,bool isDiscount=false, Action<bool,PurchaseCallBackVO> callback = null){
		PurchaseAction action = PurchaseManager.GetAction(itemName,isDiscount);
		if (action == null)
			return false;
		
		action.payType = type;
		
		// += adds to any handlers the action already holds, so the caller's callback runs
		// alongside OnBuyBoosterComplete.
		action.completeCB += callback;
			
		action.completeCB += OnBuyBoosterComplete;
		
		// Replaced on every call, so OnBuyBoosterComplete credits the most recent booster request.
		boosterBuyData = new Hashtable();
		
		boosterBuyData["key"] = itemName;
		boosterBuyData["count"] = count;
		boosterBuyData["countBouns"] = dataManager.GetQuickItem(itemName).settings.bouns;

		boosterBuyData["payType"] = type;
		return PurchaseManager.Purchase(action);
	}

	private Hashtable boosterBuyData;
	private void OnBuyBoosterComplete(bool success,PurchaseCallBackVO reslut){
		if(success&&boosterBuyData!=null){
			string itemName=(string)boosterBuyData["key"];
			int count=(int)boosterBuyData["count"];
			int countBonus=(int)boosterBuyData["countBouns"];
			PayType type=(PayType)(int)boosterBuyData["payType"];


			Debug.Log("aaaaaaaaaaaaaaa   "+type+" aaaaaaaaaaaaaaaaa  "+countBonus);

			// Channel payments add the bonus: count 5 with bonus 2 adds 7, while other pay types
			// add 5.
			if(type==PayType.channel){
				dataManager.AddInGameItemCountByName(itemName,count+countBonus);

  

			}else{
				dataManager.AddInGameItemCountByName(itemName,count);
			}
		}
	}

	public void UserNowHasEnergy()
	{
	}

	//new 没有体力了
	public void UserHasNoEnergy()
	{
	}
	
	public void RegisterPushId(string pushId)
	{
	}
	
	//买Booster
	public bool BuyBoosterWithHardCoins(string boosterName, int numBoosters, int hCost, HardTransactionCB successCB, HardTransactionCB failCB)
	{
		// Always returns true; success sends -1 and failure sends 404 through the callbacks.
		if(BuyBooster(boosterName,numBoosters,hCost))
		{
			RaiseHardRequestCallback(successCB);
			Yodo1SDK_iOS.EventSpendCoin(boosterName, numBoosters, hCost);
		}else{
			RaiseHardRequestCallback(failCB,404);
		}
		
		return true;
	}
	
	//new 在关卡中买东西
	public bool BuyBoosterWithHardCoins(BoosterType boosterType, int numBoosters, int hCost, HardCoinTransactionCB successCB, HardCoinTransactionCB failCB)
	{
		if(BuyBooster(boosterType,numBoosters,hCost))
		{
			// Both callbacks are invoked without a null check, so callers must pass both.
			successCB(new HTResult(-1),boosterType);
			Yodo1SDK_iOS.EventSpendCoin(boosterType.ToString(), numBoosters, hCost);
		}else{
			failCB(new HTResult(404),boosterType);
		}

		return true;
	}

	//new 在关卡中买东西，买体力
	public bool BuyEnergyWithHardCoin(int count, int cost, HardTransactionCB successCB, HardTransactionCB failCB)
	{
		// Outcome is reported through the callbacks, and the spend event is sent only after a
		// successful purchase.
		if(BuyEnergy(count,cost)){
			if(successCB!=null)successCB(new HTResult());
			Yodo1SDK_iOS.EventSpendCoin("BuyEnergyWithHardCoin", count, cost);
		}else{
			if(failCB!=null)failCB(new HTResult(404));
		}
		
		return true;
	}

	//new 买满体力
	public bool BuyEnergyRefillWithHardCoins(int hCost, HardTransactionCB successCB, HardTransactionCB failCB)
	{
		if(BuyFullEnergy(hCost))
		{
			if(successCB!=null)successCB(new HTResult());
			Yodo1SDK_iOS.EventSpendCoin("BuyEnergyRefillWithHardCoins", 1, hCost);
		}else{
			if(failCB!=null)failCB(new HTResult(404));
		}
		return true;
	}
	
	//new 买体力上限
	public bool BuyEnergySlotWithHardCoins(int numSlots, int hCost, HardTransactionCB successCB, HardTransactionCB failCB)
	{
		return true;
	}
	
	//new 买Road Block
	public bool BuyRoadBlockPassWithHardCoins(string roadBlockId, int hCost, HardTransactionCB successCB, HardTransactionCB failCB)
	{
		// The spend result is not checked here; the event is sent whether or not coins were taken.
		SpendCoin(hCost,CoinType.Hard,successCB, failCB);
		Yodo1SDK_iOS.EventSpendCoin("BuyRoadBlockPassWithHardCoins", 1, hCost);
	return true;
	}
	
	
	//new 买Save Me
	public bool BuySaveMeWithHardCoins(int hCost, HardTransactionCB successCB, HardTransactionCB failCB)
	{
		bool result=SpendCoin(hCost,CoinType.Hard,successCB, failCB);
		Debug.Log("GameAPI: BuySaveMeWithHardCoins: "+hCost+"res: "+result.ToString());
		Yodo1SDK_iOS.EventSpendCoin("BuySaveMeWithHardCoins", 1, hCost);
		return true;
	}
	
	
	
	public bool BuyExtraSlashWithHardCoins(int hCost, HardTransactionCB successCB, HardTransactionCB failCB)
	{
		SpendCoin(hCost,CoinType.Hard,successCB, failCB);
		Yodo1SDK_iOS.EventSpendCoin("BuyExtraSlashWithHardCoins", 1, hCost);
	return true;
	}
	
	public bool BuySoftCoinsWithHardCoins(int hCost, int sGain, string exchangePackageName, HardTransactionCB successCB, HardTransactionCB failCB)
	{
		// Soft coins are added only after hard coins were taken, and SpendCoin has already fired
		// successCB by then.
		if(SpendCoin(hCost,CoinType.Hard,successCB, failCB)){
			ChangeCoin(sGain,CoinType.Soft);
		}
		Yodo1SDK_iOS.EventSpendCoin("BuySoftCoinsWithHardCoins", sGain, hCost);
		return true;
	}
	
	public bool BuySoftCoinsWithHardCoins(int hCost, int sGain)
	{
		if(userData!=null){
			// Hard coins go first; the return value then reflects whether the soft-coin credit
			// succeeded.
			if(ChangeCoin(-(hCost), CoinType.Hard))
			{
				Yodo1SDK_iOS.EventSpendCoin("BuySoftCoinsWithHardCoins", sGain, hCost);
				return ChangeCoin(sGain, CoinType.Soft);
			}
		}
		return false;
	}
	
	public bool BuyEnergyPackWithHardCoins(string itemName, int count, int cost, HardTransactionCB successCB, HardTransactionCB failCB)
	{
		if(SpendCoin(cost, CoinType.Hard, successCB, failCB)){

			// Only these three names raise a pack count; any other name still spends the coins and
			// returns true.
			switch(itemName){
				case "EnergyPackSmall":
				dataManager.energyPackSmallCount+=count;
				break;
				case "EnergyPackMid":
				dataManager.energyPackMidCount+=count;
				break;
				case "EnergyPackLarge":
				dataManager.energyPackLargeCount+=count;
				break;
			}

		Yodo1SDK_iOS.EventSpendCoin(itemName, count, cost);
		return true;
		}
		return false;
	}
	


	//new 换语言
	public void ChangeLanguageCode(string languageCode)
	{
	}
	
	//new
	public void ProcessGift(string giftPrefix, long giftParameter, long hGain, long sGain, Dictionary<string,int> vGoods, Dictionary<string,string> otherActions)
	{
	}
	
	//new
	public void BoughtBoosterWithSoftCoins(string bName, int count, int sCost)
	{
	}
	
	//new
	public void BoughtBossHelpWithSoftCoins(string helpLevel, int sCost)
	{
	}
	
	//new / //玩关卡完
	public void LevelComplete(string levelSetName, LevelMode levelMode, long levelNumber, long stars, long score, long SGain, long numFailsBeforeWin)
	{
	}
	
	//new //点了玩关卡的时候
	public void DidStartLevel(string levelSetName, LevelMode levelMode, long levelNumber)
	{
	}	
	
	public void BonusesUnlocked(string bonusName)
	{
	}
	
	//new 
	public void BoosterUnlocked(string bName, long boostersToAward)
	{
	}
	
	//new
	public void RoadBlockUnlocked(string roadBlockID, string unlockReason)
	{
	}


	//new // 用了booster
	public void BoosterUsed(string bName, long numBoosters)
	{
	}
	
	public void SaveMeUsed()
	{
	}
	
	public void ExtraSlashUsed()
	{
	}
	
	public void EnergyRefillUsed()
	{
	}
	
	/// <summary>
	/// Positively increases or negatively decreases coin balance for the specified type by the delta amount
	/// </summary>
	/// <param name="count">The value by which to add or subtract the coin balance</param>
	/// <param name="coinType">Coin type of hard, soft or show coins you want to addsubtract</param>
	/// <returns></returns>
	public bool ChangeCoin(int count, CoinType coinType = CoinType.Hard){
		// Without user data no balance changes.
		if(userData==null){
			return false;
		}
		
		switch (coinType) {
			// Real-money payments go through the purchase actions, never through this balance
			// change.
			case CoinType.Currency:
				Debug.LogError ("Using MakeIAP to purchase with Currency!!");
				return false;
			//Soft
			case CoinType.Soft:
				// Rejects a change that would go below zero: soft 50 with count -80 returns false,
				// while -30 leaves 20 and raises the change event.
				if(userData.softCoin+count<0){
					return false;
				}

				userData.softCoin+= count;
				EventManager.SoftCoinCountChanged ();
				return true;
			//Hard
			case CoinType.Hard:
				if(userData.hardCoin+count<0){
					return false;
				}

				userData.hardCoin+= count;
				EventManager.HardCoinCountChanged ();
				return true;
				
			default:
				return false;
			}
	}
	

public bool SpendCoin(int cost, CoinType coinType, HardTransactionCB successCB, HardTransactionCB failCB){
		// Success sends 0 from the default struct; failure sends 404.
		if(ChangeCoin(-cost, coinType)){
			if(successCB!=null)successCB(new HTResult());
			return true;
		}
		if(failCB!=null)failCB(new HTResult(404));
		return false;
	}
	

	//买booster
	public bool BuyBooster(BoosterType bName, int count, int cost, CoinType coinType = CoinType.Hard){
		return BuyBooster(bName.ToString(), count, cost, coinType);
	}
	
	//买booster
	//个数加和
	public bool BuyBooster(string bName, int count, int cost, CoinType coinType = CoinType.Hard){

		// Coins are taken before the item lookup, so an unknown booster name returns false after
		// the spend.
		if(this.ChangeCoin(-cost,coinType)){
			
			InGameItem item=dataManager.GetInGameItem(bName);
			
			if(item!=null)
			{
				AddCurrentBuyBoosterNum(item,count);
				return true;
			}else{
				Debug.LogError(">>> Can't Find Booster: "+bName);
			}
		}

		return false;
	}


	//将这次购买的booster数目个数加到booster里面去
	public void AddCurrentBuyBoosterNum(InGameItem item,int count){

		if(item!=null){
			// Negative counts are ignored, so this method never lowers a count.
			if(count<0){
				return;
			}
			
			int originCount=item.count;

			// Passes an absolute target: an item at 3 buying 5 is set to 8.
			int toCount=originCount+count;

			dataManager.ChangeInGameItemCount(item,toCount,true);
			
		}
	}



	public bool BuyEnergy(int count, int cost, CoinType coinType = CoinType.Hard){

		if(this.ChangeCoin(-cost,coinType)){
			
			dataManager.ChangeEnergyItemCount(count,true);

			// Raises the item-changed event for the energy item after its count is changed.
			EventManager.InGameItemChanged(dataManager.energyItem);

			return true;
		}
		
		return false;
	}

	public bool BuyFullEnergy(int cost, CoinType coinType = CoinType.Hard){
		if(userData!=null){

			// The refill amount is the energy item's configured maxAmount, passed on as the count.
			int maxNum=userData.energyItem.settings.maxAmount;
			print(maxNum);

			// With Currency, BuyEnergy runs with a hard-coin cost of 0, so no coins are taken.
			if(coinType==CoinType.Currency){
				return BuyEnergy(maxNum,0,CoinType.Hard);
			}else{
				return BuyEnergy(maxNum,cost,coinType);
			}
		}
		
		return false;
	}

	#region Yodo1
	public static PublishChannelCode ChannelCode{
		get{
			return Yodo1SDK.publishChannelCode;
		}
	}
	public string ChannelName{
		get{
			return ChannelCode.ToString();
		}
	}
	/// <summary>
	/// 是否运营商出的包，运营商出的包里面要去掉一些东西
	/// </summary>
	/// <value><c>true</c> if is android main channel; otherwise, <c>false</c>.</value>
	public static bool IsAndroidMainChannel{
		get{
			// Three channel codes count as main Android channels; every other code returns false.
			switch(ChannelCode){
				case PublishChannelCode.CMCC:
				case PublishChannelCode.CU:
				case PublishChannelCode.CT:
				return true;
				default:
				return false;
			}
		}
	}


    #endregion



	//default all transaction requests to generic -1 error type for now
	/// <summary>
	/// Raises the save request callback.
	/// </summary>
	/// <param name="callback">Callback.</param>
	/// <param name="errorType">Error type.</param>
	private void RaiseHardRequestCallback(HardTransactionCB callback, int errorType = -1)
	{
		// A null callback is skipped; otherwise it gets a result carrying errorType.
		if (callback != null)
			callback(new HTResult(errorType));
	}
	
	
	//new / //输的时候
	public void LevelFailed(string levelSetName, LevelMode levelMode, long levelNumber, long numFails)
	{
	}
}
