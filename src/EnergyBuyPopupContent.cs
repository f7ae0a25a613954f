/*
 * Drives the out-of-energy popup. An InitOutOfEnergy overload records who opened it (a running
 * level, a referring popup, or neither) and hands off to the base Init. UpdateContent then picks
 * the description and which of the refill, rewarded-video and other buttons are visible, and
 * UpdateStage lays them out and prices the refill. Each time RefillButtonSetActive or
 * SetPurchaseView runs, the refill button is switched between the default purchase component and
 * the Android carrier/channel components. Presses come back through On_ButtonUp by button name,
 * and purchase results arrive through base-class overrides that close, destroy or chain back to
 * this popup depending on whether gameController was set.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using TMPro;

public class EnergyBuyPopupContent : EnergyBuyBasePopupContent {
	/// <summary>
	/// Non-null only when opened from a running level; most branches below use it to choose in-game
	/// behaviour (refresh level, go back to the map) over menu behaviour.
	/// </summary>
	private GameController gameController;

	/// <summary>
	/// Popup that Dismiss reopens when this one closes from the menu; it also makes UpdateContent
	/// label the refill button with the play-on text.
	/// </summary>
	private Popup refererPopup;

	/// <summary>
	/// Layout anchors captured in Awake; every repositioning below is computed from these, not from
	/// the current transform.
	/// </summary>
	private Vector3 defaultDescPosition;
	private Vector3 defaultButtonPosition;
	
	/// <summary>
	/// Set when energy was bought while opened in-game or from another popup; once true,
	/// OnButtonStatusChanged stops touching any button.
	/// </summary>
	private bool isAllButtonDisabled;
	
	#region Linked Objects
	[Header("Linked Objects")]	
	public Transform energyIconContainer;
	
	public StandardButton rewardedVideoButton = null;
	public StandardButton otherButton;
	
	public SpriteRenderer iconCoin;
	public Sprite iconHardCoin;
	public Sprite iconRMBCoin;
	
	/// <summary>
	/// When true, the Android channel components are never chosen and SetPurchaseView hides the
	/// refill button instead of pricing it.
	/// </summary>
	private bool showCancelButton = false;
	
	[Header("CN Objects")]
	public GameObject originButtonComponent;
	public GameObject androidChannelButtonComponent;

	#region Android Purchase Components
	
	[Header("Android Purchase Components")]
	public GameObject componentCarriers;
	public GameObject componentChannel;
	public GameObject componentCarriersAndChannel;
	public TextMeshPro componentCarriersLabel;
	public TextMeshPro componentChannelLabel;
	public TextMeshPro componentCCCarriersLabel;
	public TextMeshPro componentCCChannelLabel;
	
	/// <summary>
	/// Payment route from the last purchase button pressed, passed on to
	/// EnergyPurchaseButtonPressed.
	/// </summary>
	private PayType payType;
	#endregion
	#endregion
	
	#region OutOfEnergy Initialization
	/// <summary>
	/// False when no refill button is linked, so callers can test it without their own null check.
	/// </summary>
	private bool refillButtonActive {
		get {
			if(refillButton == null) {
				return false;
			}
			return this.refillButton.gameObject.activeSelf;
		}
	}
	
	private bool originButtonComponentActive {
		get {
			if(this.originButtonComponent == null) {
				return false;
			}
			if(!originButtonComponent.activeInHierarchy) {
				return false;
			}
			if(originButtonComponent.activeSelf == false) {
				return false;
			}
			return true;
		}
	}
	
	/// <summary>
	/// Menu entry point: records the open event, then uses the overload with no game controller, so
	/// menu texts and the menu dismiss path apply.
	/// </summary>
	public void InitOutOfEnergy(string aRefererInfo) {
		Normerix1SDK.CustomEvent("Not_Enough_Energy_Open");
		InitOutOfEnergy(null, aRefererInfo, false);
	}
	
	/// <summary>
	/// Keeps the referring popup so Dismiss can reopen it, then continues through the general
	/// overload.
	/// </summary>
	public void InitOutOfEnergy(Popup aRefererPopup, string aRefererInfo, GameController aGameController) {
		refererPopup = aRefererPopup;
		InitOutOfEnergy(aGameController, aRefererInfo, false);
	}
	
	public void InitOutOfEnergy(GameController aGameController, string aRefererInfo, bool useSpecialOffer = false) {
		gameController = aGameController;
		
		// The last argument tags the source as in-game or in-menu only by whether a controller was
		// given.
		Init(I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/OUT_OF_ENERGY"), useSpecialOffer, true, aRefererInfo, gameController != null? "OutOfEnergyInGame": "OutOfEnergyInMenu");
	}
	
	protected override void Awake() {
		base.Awake();
		
		// Positions must be read here, before UpdateContent or the timer label methods move
		// anything, or the stored defaults would already be shifted.
		defaultButtonPosition = this.refillButton.transform.localPosition;
		defaultDescPosition = this.descLabel.transform.localPosition;
		
		InitAndroidPurchaseButtonView();
	}
	
	/// <summary>
	/// Switches the Android container and all three payment components on just for the label fill,
	/// then hides them all; which one appears later is chosen by UpdateButtonComponentView and
	/// SetPurchaseComponentsShow.
	/// </summary>
	private void InitAndroidPurchaseButtonView() {
		androidChannelButtonComponent.SetActive(true);
		
		SetPurchaseComponentActive(true);
		InitPurchaseButtonLabel();
		
		androidChannelButtonComponent.SetActive(false);
		SetPurchaseComponentActive(false);
	}
	
	#endregion
	
	#region UI Helpers
	protected override void UpdateContent(bool withAnimation) {
		base.UpdateContent(withAnimation);	
		
		// Below the energy a level costs, a video and a refill are offered; otherwise energy
		// suffices and only a continue path is offered.
		if(this.majorEnergyCount < this.dataManager.levelStartEnergyCost) {
			//可以通过看视频免费获取体力   ads
			this.descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/REFILL_ENERGY_NOW");
			this.descLabel.transform.localPosition = defaultDescPosition;
			bool availableEnergyRefillVideo = IsAvailableEnergyRefillVideo();
			this.rewardedVideoButton.gameObject.SetActive(availableEnergyRefillVideo);
			
			// The twinkle is scheduled only if the button is really visible; ShowButtonTwinkle
			// checks again because it fires half a second later.
			if(availableEnergyRefillVideo && this.rewardedVideoButton.gameObject.activeInHierarchy) {
				this.Invoke("ShowButtonTwinkle", 0.5f);
				rewardedVideoButton.SetText(I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/FREE"));
			}
			
			//弹出是有之前的弹窗弹出的  继续
			if(this.refererPopup != null) {
				this.RefillButtonSetActive(true);
				this.RefillButtonSetText(I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/PLAY_ON"));
				
				if(!this.rewardedVideoButton && showCancelButton) {
					this.otherButton.gameObject.SetActive(true);
					//是cancle
					this.SetOtherButton(StandardButton.ButtonType.Red, I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/CANCEL"), "Cancel");
				} else {
					this.otherButton.gameObject.SetActive(false);
				}
			} else if(this.gameController != null) {
				this.RefillButtonSetActive(true);
				this.RefillButtonSetText(I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/PLAY_ON"));
				if(!this.rewardedVideoButton && showCancelButton) {
					this.otherButton.gameObject.SetActive(true);
					this.SetOtherButton(StandardButton.ButtonType.Red, I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/GIVE_UP"), "Cancel");
				} else {
					this.otherButton.gameObject.SetActive(false);
				}
			} else {
				this.RefillButtonSetActive(true);
				// Opened from the menu with no referer: the refill button gets no label text, only
				// the price UpdateStage sets.
				this.RefillButtonSetText(null);

				this.otherButton.gameObject.SetActive(false);
			}
		} else {
			if(this.gameController != null) {
				// The full message appears only at or above the auto-fill cap: with cap 5, energy
				// 5 gives the full text and energy 3 gives the continue text.
				this.descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(this.majorEnergyCount < this.maxAutoFillMajorEnergyCount? "ENERGY/CONTINUE_TO_SLASH": "ENERGY/ENERGY_IS_FULL");
			} else {
				this.descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(this.majorEnergyCount < this.maxAutoFillMajorEnergyCount? "ENERGY/READY_TO_GO": "ENERGY/ENERGY_IS_FULL");
			}
			
			this.rewardedVideoButton.gameObject.SetActive(false);
			
			// After a purchase in-game or from a referer, every button is hidden and the flag set
			// so OnButtonStatusChanged will not re-enable them.
			if(this.energyPurchased && (this.gameController != null || this.refererPopup != null)) {
				this.RefillButtonSetActive(false);
				this.otherButton.gameObject.SetActive(false); 
				isAllButtonDisabled = true;
			} else {
				this.RefillButtonSetActive(false);
				this.otherButton.gameObject.SetActive(true);
				this.SetOtherButton(StandardButton.ButtonType.Green, I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/CONTINUE"), "Continue");
			}
		}
		// Runs last so layout and pricing see the final visibility; the description it sets
		// replaces the one chosen above.
		this.UpdateStage();

	}
	
	private void ShowButtonTwinkle() {
		// Checked again because the Invoke delay lets the button be hidden in between; the twinkle
		// is then given a 0.45 grey colour.
		if(!this.rewardedVideoButton.gameObject.activeInHierarchy) {
			return;
		}
		
		float t_colorScale = 0.45f;
		
		Ixtefen.Utils.ShowButtonTwinkleAnim(this.rewardedVideoButton.bg, new Color(t_colorScale, t_colorScale, t_colorScale), AnimationComplete);
	}
	
	private void AnimationComplete() {
	}
	
	protected override void ShowTimerLabel() {
		base.ShowTimerLabel();
		this.descLabel.transform.localPosition = defaultDescPosition;		
	}
	
	protected override void HideTimerLabel() {
		base.HideTimerLabel();
		// Without the timer the description moves up 0.2 units from its default; ShowTimerLabel
		// puts it back.
		this.descLabel.transform.localPosition = new Vector3(defaultDescPosition.x, defaultDescPosition.y + 0.2f, defaultDescPosition.z);		
	}
	
	/// <summary>
	/// Does nothing while the button is inactive, so callers activate otherButton first; the
	/// buttonName set here is what On_ButtonUp switches on.
	/// </summary>
	private void SetOtherButton(StandardButton.ButtonType buttonType, string text, string buttonName) {
		if(!otherButton.gameObject.activeInHierarchy) {
			return;
		}
		this.otherButton.SetButtonType(buttonType);
		this.otherButton.SetText(text);
		this.otherButton.buttonName = buttonName;
	}
	
	/// <summary>
	/// Two visible buttons sit at x 1.25 and -1.23 on the default row, and a single button takes
	/// the default spot. The video-plus-refill case is tested first, so if all three show,
	/// otherButton keeps its old position.
	/// </summary>
	private void UpdateStage() {
		bool refillButtonShown = this.refillButton.gameObject.activeSelf;
		bool otherButtonShown = this.otherButton.gameObject.activeSelf;
		bool rewardedVideoButtonShown = this.rewardedVideoButton.gameObject.activeSelf;
		
		if(rewardedVideoButtonShown && refillButtonShown) {
			Vector3 t_position = defaultButtonPosition;
			t_position.x = 1.25f;
			this.refillButton.transform.localPosition = t_position;
			
			t_position = defaultButtonPosition;
			t_position.x = -1.23f;
			this.rewardedVideoButton.transform.localPosition = t_position;
		} else if(refillButtonShown && !otherButtonShown) {
			this.refillButton.transform.localPosition = defaultButtonPosition;
		} else if(!refillButtonShown && otherButtonShown) {
			this.otherButton.transform.localPosition = defaultButtonPosition;
		} else if(refillButtonShown && otherButtonShown) {
			Vector3 t_position = defaultButtonPosition;
			t_position.x = 1.25f;
			this.refillButton.transform.localPosition = t_position;
			
			t_position = defaultButtonPosition;
			t_position.x = -1.23f;
			this.otherButton.transform.localPosition = t_position;
		}
		
		if(dataManager.IsOneYuanBuyEnergy) {
			this.descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/ENERGY_ONE");	
			this.iconCoin.sprite = iconRMBCoin;
			// One-yuan deal: the price comes from the RefillEnergyFirst SKU in real currency.
			float refillCost = IAPSettings.GetSettings("RefillEnergyFirst").GetSKUSettings().price;
			RefillButtonSetPriceWithPriceNumAndCoinType(refillCost, CoinType.Currency);
		} else {
			this.descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/REFILL_ENERGY_NOW");
			this.iconCoin.sprite = iconHardCoin;
			// Hard-coin price scales with missing energy: cap 5, energy 2, unit cost 10 gives 3 *
			// 10 = 30. It only reaches the button while refill is active, which UpdateContent
			// allows only below the level cost.
			int t_needEnergyCount = maxAutoFillMajorEnergyCount - majorEnergyCount;
			
			RefillButtonSetPriceWithPriceNumAndCoinType(t_needEnergyCount * dataManager.unitEnergyRefillCost, CoinType.Hard);
		}
	}
	
	private void RefillButtonSetActive(bool showIndex) {
		// Every visibility change of the refill button re-picks the purchase component, since the
		// Android choice depends on refillButtonActive.
		this.refillButton.gameObject.SetActive(showIndex);
		
		UpdateButtonComponentView();
	}
	
	private void UpdateButtonComponentView() {
		if(isSetPurchaseComponentAndroidChannel) {
			PurchaseComponentAndroidChannel();
			return;
		}
		
		PurchaseComponentOrigin();
	}
	
	private bool isSetPurchaseComponentAndroidChannel {
		get {
			// True only when all hold at once: Android platform, no cancel button, an active
			// refill button and the one-yuan energy deal.
			if(!CNUIShowHelper.isAndroidPlatform || this.showCancelButton || !this.refillButtonActive || !this.dataManager.IsOneYuanBuyEnergy) {
				return false;
			}
			
			return true;
		}
	}
	
	private void PurchaseComponentAndroidChannel() {
		originButtonComponent.SetActive(false);
		androidChannelButtonComponent.SetActive(true);
	}
	
	private void PurchaseComponentOrigin() {
		originButtonComponent.SetActive(true);
		androidChannelButtonComponent.SetActive(false);		
	}
	
	private void RefillButtonSetPriceWithPriceNumAndCoinType(float price, CoinType argCoinType, bool iconPosIndex = false) {
		// Pricing is skipped entirely while the refill button is hidden or missing.
		if(!this.refillButtonActive) {
			return;
		}
		
		SetPurchaseView(price, argCoinType, iconPosIndex);
	}
	
	private void SetPurchaseView(float price, CoinType argCoinType, bool iconPosIndex = false) {
		// Three outcomes: Android channel components with their own cost-based visibility; a
		// hidden refill button when cancel is shown; otherwise the default component with the
		// price on the button.
		if(isSetPurchaseComponentAndroidChannel) {
			PurchaseComponentAndroidChannel();
			SetPurchaseComponentsShow(price);
			return;
		}
		
		if(this.showCancelButton) {
			RefillButtonSetActive(false);
			return;
		}
		PurchaseComponentOrigin();
		this.refillButton.SetPriceWithPriceNumAndCoinType(price, argCoinType, false);
	}
	
	private void RefillButtonSetText(string text, bool iconPosIndex = false) {
		// Skipped for a missing or inactive button, so text must be set after
		// RefillButtonSetActive(true).
		if(this.refillButton == null) {
			return;
		}
		
		if(!this.refillButton.gameObject.activeInHierarchy) {
			return;
		}
		
		this.refillButton.SetText(text, iconPosIndex);
	}
	
	#endregion
	
	#region Button Callbacks
	protected override void On_ButtonUp(Button button) {
		base.On_ButtonUp(button);
		
		// Dispatches on buttonName, assigned by SetOtherButton or the scene; unknown names get
		// only the base handling.
		string name = button.buttonName;
		
		switch(name) {
			case "Cancel":{
				Dismiss();
				break;	
			}
			
			case "Continue": {
				if(gameController != null) {
					// In-game, closing this popup then calls RefreshLevel on the game controller.
					SetRefreshLevelAction(this.popup);
				}
				this.popup.Close(true, true);
				break;
			}
			
			case "PlayRewardedVideo": {
				Normerix1SDK.CustomEvent("AD_Energy_Start");
				this.ShowEnergyRefillVideo();
				// Stores the current GMT seconds under the video key and starts the timer from
				// that moment, then redraws so the video button reflects it.
				PlayerPrefs.SetString (DataManager.videoADEngery,
							Ixtefen.Utils.GetGMTInSeconds().ToString());
				StartVideoADEngeryTimer(Ixtefen.Utils.GetGMTInSeconds());
				UpdateAll();
				break;	
			}
			
			case "EnergyPurchase": {
				// Only records the event; no purchase starts here.
				Normerix1SDK.CustomEvent("Not_Enough_Energy_Cost_Coin");
				break;
			}
			
			case "Hard Coin Purchase Button": {
				// Each purchase button only sets the pay route before the shared purchase call.
				payType = PayType.unknow;
				ClickButtonPay();
				break;
			}
			case "iOS Purchase Button": {
				payType = PayType.appStore;
				ClickButtonPay();
				break;
			}
			case "Carriers Button": {
				payType = PayType.carriers;
				ClickButtonPay();
				break;
			}
			case "Channel Button": {
				payType = PayType.channel;
				ClickButtonPay();
				break;
			}
		}
	}
	
	private void ClickButtonPay() {
		this.EnergyPurchaseButtonPressed(payType);
	}
	
	private IEnumerator ClosePopup(float delay) {
		// Buttons are disabled before the wait so nothing can be pressed during the delay.
		this.popup.ChangeButtonStatus(false);
		yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(delay));
		this.popup.Close(true, true);
	}
	
	private void Dismiss() {
		// In-game, giving up leaves for the map without closing here; from the menu a referer
		// popup is queued to open after this one closes.
		if(this.gameController != null) {
			this.gameController.GoBackToMap(false);
		} else {
			if(refererPopup != null) {
				this.popup.SetNextPopup(refererPopup);
			}
			this.popup.Close(true, true);
		}
	}
	
	public override void OnCloseButtonPressed() {
		Normerix1SDK.CustomEvent("Not_Enough_Energy_Cancel");
		Dismiss();
	}
	#endregion
	
	protected override void EnergyPurchasedOnThisPopup() {
		base.EnergyPurchasedOnThisPopup();
		
		// In-game: attach the level refresh and close after 1.5 seconds; from the menu nothing
		// beyond the base runs.
		if(gameController != null) {
			SetRefreshLevelAction(popup);
			StartCoroutine(ClosePopup(1.5f));
		}
	}
	
	protected override void EnergyPurchasedViaCoinPopup(CoinBuyPopupContent coinPopup, Popup infoPopup) {
		// The refresh callback goes on the info popup so the level refreshes after it closes; this
		// popup is destroyed, not closed, on every path.
		if(gameController != null) {
			SetRefreshLevelAction(infoPopup);
		} else if(infoPopup != null) {
			SetEnergyPurchaseInfoPopup(infoPopup);
		}
		this.popup.Destroy();
	}
	
	protected override void OnCoinPurchaseFailed(Popup coinPopup, Popup infoPopup) {
		// Chains the coin popup back to this one before the base handling runs.
		coinPopup.SetNextPopup(this.popup);
		
		base.OnCoinPurchaseFailed(coinPopup, infoPopup);
	}
	
	protected override void OnCoinPurchaseCanceled(Popup coinPopup) {
		// In-game the player returns to this popup; from the menu this popup is destroyed and the
		// base handling is skipped.
		if(this.gameController != null) {
			coinPopup.SetNextPopup(this.popup);
			
			base.OnCoinPurchaseCanceled(coinPopup);
		} else {
			this.popup.Destroy();
		}
	}
	
	private void SetRefreshLevelAction(Popup popup) {
		// Registers RefreshLevel on the controller object as the popup's close callback, so
		// gameController must be non-null.
		popup.SetCloseCallBack(gameController.gameObject, "RefreshLevel");
	}
	
	public override void OnButtonStatusChanged(bool enabled) {
		// Once the flag is set, the base status change is skipped as well.
		if(isAllButtonDisabled) {
			return;
		}
		
		base.OnButtonStatusChanged(enabled);
		
		// Only active buttons are toggled; hidden ones keep their flag.
		if(this.rewardedVideoButton.gameObject.activeInHierarchy) {
			this.rewardedVideoButton.isActive = enabled;
		}
		if(this.otherButton.gameObject.activeInHierarchy) {
			this.otherButton.isActive = enabled;
		}
	}
	

	#region Android Purchase Components Helper
	private void SetPurchaseComponentActive(bool activeIndex) {
		componentCarriers.SetActive(activeIndex);
		componentChannel.SetActive(activeIndex);
		componentCarriersAndChannel.SetActive(activeIndex);
	}
	
	private void InitPurchaseButtonLabel() {
		componentCarriersLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/PAY_MES");
		componentChannelLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/PAY_THIRD");
		
		componentCCCarriersLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/PAY_MES");
		componentCCChannelLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/PAY_THIRD");
	}
	
	/// <summary>
	/// Shows at most one component for the cost-based state: ShowCarriersBtn and
	/// ShowMainChannelCarriersBtn both show the carriers one, and the iOS state hides all three; an
	/// unlisted state leaves them as they were.
	/// </summary>
	private void SetPurchaseComponentsShow(float cost) {
		
		if(!CNUIShowHelper.IsPurchaseItemShow(cost)) {
			SetPurchaseComponentActive(false);
			return;
		}
		
		HardCoinBuyButtonShowState t_state = CNUIShowHelper.GetShowPurchaseButtonState(cost);
		
		switch(t_state) {
			case HardCoinBuyButtonShowState.ShowNone: {
				SetPurchaseComponentActive(false);
				break;
			}
			case HardCoinBuyButtonShowState.ShowCarriersBtn: {
				componentCarriers.SetActive(true);
				componentChannel.SetActive(false);
				componentCarriersAndChannel.SetActive(false);
				break;
			}
			case HardCoinBuyButtonShowState.ShowChannelBtn: {
				componentCarriers.SetActive(false);
				componentChannel.SetActive(true);
				componentCarriersAndChannel.SetActive(false);
				break;
			}
			case HardCoinBuyButtonShowState.ShowBothCarriersChannelBtn: {
				componentCarriers.SetActive(false);
				componentChannel.SetActive(false);
				componentCarriersAndChannel.SetActive(true);
				break;
			}
			case HardCoinBuyButtonShowState.ShowMainChannelCarriersBtn: {
				componentCarriers.SetActive(true);
				componentChannel.SetActive(false);
				componentCarriersAndChannel.SetActive(false);
				break;
			}
			case HardCoinBuyButtonShowState.ShowIOSPurchaseBtn: {
				SetPurchaseComponentActive(false);
				break;
			}
		}
	}
	
	#endregion
}
