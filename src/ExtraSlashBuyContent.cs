/*
 * Sets up the extra-slash offer: rolls a chance for a special price, initialises the shared helper
 * popup with hard-coin texts, prices the purchase button and names it for the normal or special
 * case. Purchase success and dismissal are forwarded to the game controller together with this
 * popup.
 */
using UnityEngine;
using TMPro;

public class ExtraSlashBuyContent : GameHelperContent {
	#region Sprite Coin
	[Header("Sprite Coin")]
	public SpriteRenderer coin;
	public Sprite hardCoin;
	public Sprite rmbCoin;
	#endregion
	[Header("Special Coin")]
	public GameObject specialPriceTag;
	public GameObject iosBoard;
	public GameObject androidBoard;
	public GameObject TwoChoise;
	public GameObject OneChoise;
	public TextMeshPro priceLable;
	
	private bool isSpecialChance;
	private CoinType extraSlashCoinType = CoinType.Hard;
	public void Init(GameController gameCtrl) {
		QuickItem t_extraSlash = dataManager.GetQuickItem("ExtraSlash");
		// Random.value lies in 0..1, so a discountChance of 0.3 makes about 30% of openings
		// special, and 0 never does.
		isSpecialChance = (Random.value < t_extraSlash.discountChance) ? true : false;
		
		coin.sprite = hardCoin;
		
		extraSlashCoinType = CoinType.Hard;
		
		string statusLabelText = I2.Loc.LocalizationManager.GetTermTranslation("GAME_HELPER/EXTRA_SLASH/NO_MORE_SLASH");
		string cancelButtonText = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/GIVE_UP");
		string purchaseNameText = I2.Loc.LocalizationManager.GetTermTranslation("GAME_HELPER/SAVE_ME/NAME");
		
		bool isUseOfferStyle = true;
		
		Init(gameCtrl, statusLabelText, purchaseNameText, cancelButtonText, InGameItemKeys.GetBoosterKey(BoosterType.ExtraSlash), false, extraSlashCoinType, isUseOfferStyle);
		
		// The price is set only if the SaveMe IAP settings exist, though the amount is the
		// ExtraSlash item's costOriginal in hard coins.
		IAPSettings settings = IAPSettings.GetSettings("SaveMe");
		if(settings != null) {
			float cost = dataManager.GetQuickItem(BoosterType.ExtraSlash).settings.costOriginal;
			purchaseButton.SetPriceWithPriceNumAndCoinType(cost, extraSlashCoinType);
		}
		
		// The special tag and a distinct button name mark the discounted case.
		if(isSpecialChance) {
			specialPriceTag.SetActive(true);
			purchaseButton.buttonName = "SpecialPrice";
		} else {
			specialPriceTag.SetActive(false);
			purchaseButton.buttonName = "Purchase";
		}
		// The iOS board is shown and the Android one hidden on every platform.
		iosBoard.SetActive(true);
		androidBoard.SetActive(false);
	}
	
	protected override void OnItemSuccesfulyPurchased() {
		base.OnItemSuccesfulyPurchased();
		// Base bookkeeping runs first, then the controller is told through this popup.
		gameController.OnExtraSlashPurchasedOnHelperPopup(this.popup);
	}
	
	protected override void OnItemPurchaseDismissed() {
		base.OnItemPurchaseDismissed();
		gameController.OnExtraSlashDismissedOnHelperPopup(this.popup);
	}
}
