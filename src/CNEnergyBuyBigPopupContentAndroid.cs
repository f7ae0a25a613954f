/*
 * Runs an energy purchase popup that offers a hard-coin full refill, a cash-priced refill based on
 * the "RefillEnergyFirst" IAP settings, a rewarded-video refill and a friend request button. Init
 * localizes the labels, calls the base Init and fills the payment channel labels. UpdateContent
 * overrides the base refresh and compares majorEnergyCount with maxAutoFillMajorEnergyCount to
 * enable or disable the refill button. It prices the refill through UpdateCost and uses
 * dataManager.IsOneYuanBuyEnergy to pick the cash or the hard-coin interface. The watch buttons
 * follow the same energy check and refresh again when rewarded video readiness changes, and button
 * presses are dispatched by button name in On_ButtonUp.
 */
using UnityEngine;
using System;

public class CNEnergyBuyBigPopupContentAndroid : EnergyBuyBasePopupContent {
	[Header ("Linked Objects")]
	public TMPro.TextMeshPro refillLabel;
	public TMPro.TextMeshPro friendLabel;
	public TMPro.TextMeshPro watchLabel;

	public StandardButton refillOffButton;

	public StandardButton friendButton;
	public StandardButton friendOffButton;

	public StandardButton watchButton;
	public StandardButton watchOffButton;

	public Button energyFreeButton;
	public Button energySmallButton;
	public Button energyBigButton;

	public SpriteRenderer coin;
	public Sprite hardCoin;
	public Sprite rmbIcon;

	public GameObject watch;

	/// <summary>
	/// Hard-coin price of one energy unit, copied from dataManager on each refresh while energy is
	/// below max; UpdateCost multiplies it by the missing units.
	/// </summary>
	private int unitEnergyRefillCost;

	public GameObject hardCoinInterFace;
	public GameObject cashInterFace;
	public TMPro.TextMeshPro lable;

	public GameObject componentCarriers;
	public GameObject componentChannel;
	public GameObject componentCarriersAndChannel;
	public TMPro.TextMeshPro componentCarriersLabel;
	public TMPro.TextMeshPro componentChannelLabel;
	public TMPro.TextMeshPro componentCCCarriersLabel;
	public TMPro.TextMeshPro componentCCChannelLabel;

	private System.Xml.XmlNode costNode;

	/// <summary>
	/// Base setup runs first, so setting updateInBackground to false here replaces whatever value
	/// base.Awake left.
	/// </summary>
	protected override void Awake(){
		base.Awake ();
		updateInBackground = false;
	}

	/// <summary>
	/// 公开的给外部调用的初始化数据接口
	/// 设置产品购买来源追踪相关参数等
	/// </summary>
	/// <param name="aRefererInfo">购买来源参数 可通过UIManager获取相关数据以及之前搜集到的信息</param>
	/// <param name="useSpecialOffer"> Use special upsell if true </param>
	public void Init (string aRefererInfo, bool useSpecialOffer = false) {

		this.refillLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/FULL_CHARGE");
		this.watchLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/FREE_ENERGY");

		Init (I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/TITLE"), useSpecialOffer, false, aRefererInfo, "Energy");
		                                                                                               lable.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/ENERGY_ONE");


        // The watch object is hidden whatever the video state; UpdateWatchButton toggles only
        // watchButton and watchOffButton.
        this.watch.SetActive (false);

		//添加支付通道产品信息
		InitPurchaseButtonLabel ();
	}
		
	protected override void UpdateContent (bool withAnimation) {
		 print ("UpdateContent");
		base.UpdateContent (withAnimation);

		//主界面判断是否大于最大体力设定值
		if (this.majorEnergyCount < this.maxAutoFillMajorEnergyCount) {
			
			this.descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/REFILL_ENERGY_NOW");
			this.SetRefillButtonEnabled (true);

			//配置表得到填满体力的单价C 和填充体力A
			this.unitEnergyRefillCost = this.dataManager.unitEnergyRefillCost;

			// A unit cost of zero leaves refillButton and energyCost as they were and only logs.
			if (this.unitEnergyRefillCost != 0) {
				// Example: a max of 5 and a current count of 2 give diff 3; with a unit cost of
				// 10, UpdateCost prices the refill at 30 hard coins.
				int diff = maxAutoFillMajorEnergyCount - majorEnergyCount;

				//A*C为需要的硬币
				this.UpdateCost (diff);
			} else {
				Debug.Log (">>> unit Energy Refill Settings is Null ");
			}

			// The cash offer is considered when the energy item count is under 30% of its
			// maxAmount (below 3.0 for a maxAmount of 10) or when the flag is already set; nothing
			// in this class sets it back to false.
			if (this.dataManager.energyItem.count < this.dataManager.energyItem.settings.maxAmount * 0.3f || this.dataManager.IsOneYuanBuyEnergy) {
				if (!this.dataManager.IsOneYuanBuyEnergy) {
					// While the flag is unset, each refresh has a 25% chance to turn it on.
					this.dataManager.IsOneYuanBuyEnergy = UnityEngine.Random.value < 0.25f ? true : false;
				}
				// When refillEnergyFirstBuyCount is zero the cash offer is forced on, whatever the
				// random roll gave.
				if (this.dataManager.refillEnergyFirstBuyCount == 0) {
					dataManager.IsOneYuanBuyEnergy = true;
				}

				if (this.dataManager.IsOneYuanBuyEnergy) {
					refillLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/ENERGY_ONE");
					// Replaces the hard-coin price set by UpdateCost with the RefillEnergyFirst
					// SKU price, shown as currency.
					refillButton.SetPriceWithPriceNumAndCoinType(IAPSettings.GetSettings("RefillEnergyFirst").GetSKUSettings(false).price, CoinType.Currency, false);
					this.coin.sprite = this.rmbIcon;
				
				} else {
						refillLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/FULL_CHARGE");
							this.coin.sprite = this.hardCoin;
				}
			} else {
				this.coin.sprite = this.hardCoin;
			}
			print("IsOneYuanBuyEnergy");
		} else {
			//大于最大值
			this.descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/ENERGY_IS_FULL");
			this.SetRefillButtonEnabled (false, I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/FULL").ToUpper());
		}
		// This check comes after both branches, so a flag set on an earlier refresh still switches
		// to the cash interface when energy is full.
		if (this.dataManager.IsOneYuanBuyEnergy) {
			this.cashInterFace.SetActive (true);
			this.hardCoinInterFace.SetActive (false);
			SetOneYuanPurchaseButtonShow ();
		} else {
			this.cashInterFace.SetActive (false);
			this.hardCoinInterFace.SetActive (true);
		}
		UpdateWatchButton ();
	}

	/// <summary>
	/// Exactly one of refillButton and refillOffButton stays active, and offButtonText is applied
	/// only when disabling.
	/// </summary>
	protected void SetRefillButtonEnabled(bool enabled, string offButtonText = null) {
		this.refillButton.gameObject.SetActive (enabled);
		this.refillOffButton.gameObject.SetActive (!enabled);

		if (!enabled) {
			this.refillOffButton.SetText (offButtonText);
		}
	}
		
	/// <summary>
	/// Chaining this.popup after the info popup brings this popup back once the purchase info is
	/// dismissed.
	/// </summary>
	protected override void EnergyPurchasedViaCoinPopup(CoinBuyPopupContent coinPopup, Popup infoPopup) {
		this.SetEnergyPurchaseInfoPopup (infoPopup);

		// 将购买体力之后出现的待分享好友体力所用弹窗加入到添加硬币界面的排队中
		infoPopup.SetNextPopup(this.popup);
	}

	// 显示向好友请求体力 界面
	private void ShowFriendPopup() {
		Popup friendPopup = null;

		friendPopup.SetNextPopup (this.popup);
		this.popup.SetNextPopup (friendPopup);

		this.popup.Close (false, true); // this popup is poped from the main (message) popup
	}

	private void SetFriendButtonEnabled(bool enabled, string offButtonText = null) {
		friendButton.gameObject.SetActive (enabled);
		friendOffButton.gameObject.SetActive (!enabled);

		if (!enabled) {
			friendOffButton.SetText (offButtonText);
		}
	}


	/// <summary>
	/// Updates the watch button.
	/// </summary>
	private void UpdateWatchButton() {
		//监测主界面体力上线
		if (this.majorEnergyCount < this.maxAutoFillMajorEnergyCount) {
			//videoId为空的情况
			if(!IsAvailableEnergyRefillVideo()) {
				//标题设置为noAvailable
				this.SetWatchButtonDisabled (I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/SOON").ToUpper());
			} else {
				//可以领取体力工具
				this.SetWatchButtonEnabled ();
			}
		}
	}

	/// <summary>
	/// Both watch setters keep exactly one of watchButton and watchOffButton active;
	/// UpdateWatchButton calls them only while energy is below max, so a full bar leaves them in
	/// their last state.
	/// </summary>
	private void SetWatchButtonEnabled() {
		this.watchButton.gameObject.SetActive (true);
		this.watchOffButton.gameObject.SetActive (false);
	}
	private void SetWatchButtonDisabled(string offText) {
		this.watchButton.gameObject.SetActive (false);
		this.watchOffButton.gameObject.SetActive (true);
		this.watchOffButton.SetText (offText);
	}

	/// <summary>
	/// Logs the event.
	/// 数据添加相关实现
	/// </summary>
	/// <param name="eventName">Event name.</param>
    private void LogEnergySlotEvent(string eventName) {
		// Example: eventName "Watch" logs "Purchase:EnergySlot:Watch:" followed by refererInfo.
		AnalyticsManager.LogEvent("Purchase:EnergySlot:" + eventName + ":" + this.refererInfo);
	}

	void OnFacebookStatusChange (bool status){
	}

	// 视频广告可用
	protected override void OnRewardedVideoStatusChanged(bool ready) {
		// Refreshes the watch buttons after the base handles the new readiness, so their state
		// follows video availability.
		base.OnRewardedVideoStatusChanged (ready);
		UpdateWatchButton ();
	}

	//按钮相关监听
	protected override void On_ButtonUp(Button button) {
		base.On_ButtonUp (button);
		
		//播放广告 看广告奖励体力
		//在此按钮中 填满体力按钮中 调用的 体力领取方法
		string buttonName = button.buttonName;
		// The base handler runs first; this class acts only on "Watch" and "RequestEnergy" and
		// ignores other names.
		if (buttonName == "Watch") {
			this.ShowEnergyRefillVideo();
		} else if (buttonName == "RequestEnergy") {
			this.ShowFriendPopup();
		}
	}

	protected override void SubscribeEvents() {
		base.SubscribeEvents ();
	}

	protected override void UnsubscribeEvents() {
		base.UnsubscribeEvents ();
	}

	//控制button是否显示
	public override void OnButtonStatusChanged(bool enabled) {
		base.OnButtonStatusChanged (enabled);
		
		// The three energy buttons take the same enabled state that the base applies to its own
		// buttons.
		energyFreeButton.SetActive (enabled);
		energySmallButton.SetActive (enabled);
		energyBigButton.SetActive (enabled);
	}
		
	/// <summary>
	/// 价格更新
	/// </summary>
	private void UpdateCost(int energyCount,CoinType coinType = CoinType.Hard) {
		int cost = energyCount * this.unitEnergyRefillCost;
		// energyCost is rebuilt only when the computed cost differs from the button's current
		// price, so a refresh with unchanged energy keeps the existing cost object.
		if (this.refillButton.price != cost) { 
			
			//button设置文字为硬币
			this.refillButton.SetPriceWithPriceNumAndCoinType (cost, coinType, false);
			//保存相关数据 主要为之后支付 价格以及类型
			this.energyCost = new InGameItemCost(coinType, cost, energyCount);
		}
		print ("Energy Cost: " + this.unitEnergyRefillCost);
	}

	/// <summary>
	/// Puts all three payment components in the same state; callers use it with false to hide them.
	/// </summary>
	private void SetPurchaseComponentActive(bool activeIndex){
		this.componentCarriers.SetActive (activeIndex);
		this.componentChannel.SetActive (activeIndex);
		this.componentCarriersAndChannel.SetActive (activeIndex);
	}

	private void InitPurchaseButtonLabel(){
		this.componentCarriersLabel.text = (I2.Loc.LocalizationManager.GetTermTranslation("STORE/PAY_MES"));
		this.componentChannelLabel.text = (I2.Loc.LocalizationManager.GetTermTranslation("STORE/PAY_THIRD"));
		this.componentCCCarriersLabel.text = (I2.Loc.LocalizationManager.GetTermTranslation("STORE/PAY_MES"));
		this.componentCCChannelLabel.text = (I2.Loc.LocalizationManager.GetTermTranslation("STORE/PAY_THIRD"));
	}

	private void SetOneYuanPurchaseButtonShow(){
		// When CNUIShowHelper says not to show for 1.0f, all payment components are hidden and the
		// button state is not queried.
		if (!CNUIShowHelper.IsPurchaseItemShow (1.0f)) {
			SetPurchaseComponentActive (false);
			return;
		}

		HardCoinBuyButtonShowState showState = CNUIShowHelper.GetShowPurchaseButtonState (1.0f);

		// Each case leaves at most one component active. ShowCarriersBtn and
		// ShowMainChannelCarriersBtn both show only componentCarriers, ShowNone and
		// ShowIOSPurchaseBtn hide all three, and an unlisted state leaves them unchanged.
		switch (showState) {
		case HardCoinBuyButtonShowState.ShowNone:
			SetPurchaseComponentActive (false);
			break;
		case HardCoinBuyButtonShowState.ShowCarriersBtn:
			this.componentCarriers.SetActive (true);
			this.componentChannel.SetActive (false);
			this.componentCarriersAndChannel.SetActive (false);
			break;
		case HardCoinBuyButtonShowState.ShowChannelBtn:
			this.componentCarriers.SetActive (false);
			this.componentChannel.SetActive (true);
			this.componentCarriersAndChannel.SetActive (false);
			break;
		case HardCoinBuyButtonShowState.ShowBothCarriersChannelBtn:
			this.componentCarriers.SetActive (false);
			this.componentChannel.SetActive (false);
			this.componentCarriersAndChannel.SetActive (true);
			break;
		case HardCoinBuyButtonShowState.ShowMainChannelCarriersBtn:
			this.componentCarriers.SetActive (true);
			this.componentChannel.SetActive (false);
			this.componentCarriersAndChannel.SetActive (false);
			break;
		case HardCoinBuyButtonShowState.ShowIOSPurchaseBtn:
			SetPurchaseComponentActive (false);
			break;
		default:
			break;
		}
	}
}
