/*
 * Shows one hard-coin offer in the Android coin-buy popup, built from the settings entry at the
 * index given to Init. Init copies that entry into a view object, then fills the icon and amount,
 * points both purchase buttons at this GameObject, and looks up the price so it can be shown and
 * kept in hardCoinCost. SetButtonPositionWithState later decides which of the two buttons and the
 * bonus display stay visible. A button release reaches On_ButtonUp, which reports the item index,
 * the stored price string and a flag picked from the button's name through onItemButtonClick.
 * While enabled, the item redoes its badge and bonus setup whenever the store badges change.
 */
using UnityEngine;
using TMPro;

public class CNCoinBuyPopupItemAndroid : MonoBehaviour {
	// -- Variable ----------

	// Data
	public static readonly string notAvailableString = "N/A";
	
	private HardCoinBuySettings coinItemSetting;
	/// <summary>
	/// Created with the component and refilled by each Init call; the other methods read their data
	/// from it rather than from coinItemSetting.
	/// </summary>
	private CoinBuyPopupItemVO itemDataVO = new CoinBuyPopupItemVO();
	/// <summary>
	/// Set by the owner; when it is null a button release only logs an error. The string argument
	/// is hardCoinCost and the bool is the flag chosen in On_ButtonUp.
	/// </summary>
	public System.Action<int, string, bool> onItemButtonClick; // index, Cost, buyThroughThirdParty?
	private string _coinKey;
	private string _hardCoinCost;

	/// <summary>
	/// Holds the formatted price, or notAvailableString when no SKU was found, once SetHardCoinCost
	/// has run; null before that.
	/// </summary>
	public string hardCoinCost{get{return _hardCoinCost;}}
	
	// Linked Objects
	[Header("Linked Objects")]
	public SpriteRenderer icon;
	
	public TextMeshPro countLabel;
	public SpriteRenderer countCurrencyIcon;
	
	// Purchase
	public StandardButton purchaseButtonCarrires;
	public StandardButton purchaseButtonChannel;
	public GameObject rmbPriceLabel;
	public SpriteRenderer currencyIcon;
	public SpriteRenderer priceLabelBg;
	public TextMeshPro priceBroad;
	public TextMeshPro carrirePayLabel; 
	public TextMeshPro channelPayLabel;
	
	public CNHardCoinBadge coinBadge;
	public CNBonusCoin bonusCoin;
	public CNShopSpriteLib spriteLib;
	
	// Initialization

	public void Init(int index)
	{
		carrirePayLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/PAY_MES");
		channelPayLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/PAY_THIRD");
		// Indexes the shared settings list directly, so index must be within its bounds.
		coinItemSetting = DataManager.Instance.hardCoinBuySettings[index];
		itemDataVO.itemIndex = index;
		itemDataVO.itemName = coinItemSetting.name;
		itemDataVO.itemIsDiscount = coinItemSetting.isDiscount;
		itemDataVO.itemSpriteLib = spriteLib;
		itemDataVO.spriteName = coinItemSetting.sprite;
		itemDataVO.amount = coinItemSetting.amount;
		itemDataVO.coinKey = coinItemSetting.id;
		itemDataVO.container = this.gameObject;
		itemDataVO.coinBadgeShowIndex = coinItemSetting.useBadge;
		itemDataVO.bonusCoinNumber = coinItemSetting.bonus;
		// The three calls below read from itemDataVO, so they must follow the copying above.
		// SetAsHardCoin already sets the price, and UpdatePurchaseButton runs the same lookup
		// again.
		SetAsHardCoin();
		SetOtherComponent();
		UpdatePurchaseButton();
	}

	public void SetAsHardCoin() 
	{
		_coinKey = itemDataVO.coinKey;
		icon.sprite = itemDataVO.sprite;
		SetCountLabelShow(itemDataVO.amount.ToString());
		
		purchaseButtonCarrires.gameObject.SetActive(true);
		// Both buttons get the same buttonName and receiver, so On_ButtonUp tells them apart by
		// GameObject name, not by buttonName.
		purchaseButtonCarrires.buttonName = itemDataVO.coinKey;
		purchaseButtonCarrires.useBroadcast = true;
		purchaseButtonCarrires.receiverGameObject = itemDataVO.container;
		
		purchaseButtonChannel.gameObject.SetActive(true);
		purchaseButtonChannel.buttonName = itemDataVO.coinKey;
		purchaseButtonChannel.useBroadcast = true;
		purchaseButtonChannel.receiverGameObject = itemDataVO.container;
		
		SetHardCoinCost();
	}
	
	// Setting Panel Show State
	public void SetButtonPositionWithState(HardCoinBuyButtonShowState buttonShowState)
	{
		// The bonus display is shown only when the channel button can be visible, which overrides
		// the bonus > 0 check in SetOtherComponent until that runs again on a badge change.
		bonusCoin.gameObject.SetActive(buttonShowState == HardCoinBuyButtonShowState.ShowChannelBtn ||
			buttonShowState == HardCoinBuyButtonShowState.ShowBothCarriersChannelBtn);
		
		switch (buttonShowState) 
		{
		case HardCoinBuyButtonShowState.ShowNone:
			SetChannelCarriesButtonActive(false);
			break;
		case HardCoinBuyButtonShowState.ShowCarriersBtn:
			JustShowCarriersBtn();
			break;
		case HardCoinBuyButtonShowState.ShowChannelBtn:
			JustShowChannelBtn();
			break;
		case HardCoinBuyButtonShowState.ShowBothCarriersChannelBtn:
			SetChannelCarriesButtonActive(true);
			break;
		// ShowMainChannelCarriersBtn lays out the same as ShowCarriersBtn, and ShowIOSPurchaseBtn
		// the same as ShowNone.
		case HardCoinBuyButtonShowState.ShowMainChannelCarriersBtn:
			JustShowCarriersBtn();
			break;
		case HardCoinBuyButtonShowState.ShowIOSPurchaseBtn:
			SetChannelCarriesButtonActive(false);
			break;
		default:
			break;
		}
	}
	
	private void JustShowCarriersBtn()
	{
		purchaseButtonCarrires.gameObject.SetActive(true);
		purchaseButtonChannel.gameObject.SetActive(false);
		float xOffsetValue = 0f;
		float zOffsetValue = 0f;
		// The shown button keeps its local x and z and has its local y set to 0.
		float centerX = purchaseButtonCarrires.transform.localPosition.x + xOffsetValue;
		float centerY = 0f;
		float centerZ = purchaseButtonCarrires.transform.localPosition.z + zOffsetValue;
		purchaseButtonCarrires.transform.localPosition = new Vector3(centerX, centerY, centerZ);
	}
	
	private void JustShowChannelBtn()
	{
		purchaseButtonCarrires.gameObject.SetActive(false);
		purchaseButtonChannel.gameObject.SetActive(true);
		float xOffsetValue = 0f;
		float zOffsetValue = 0f;
		float centerX = purchaseButtonChannel.transform.localPosition.x + xOffsetValue;
		float centerY = 0f;
		float centerZ = purchaseButtonChannel.transform.localPosition.z + zOffsetValue;
		purchaseButtonChannel.transform.localPosition = new Vector3(centerX, centerY, centerZ);
	}
	
	private void SetChannelCarriesButtonActive(bool activeIndex)
	{
		purchaseButtonCarrires.gameObject.SetActive(activeIndex);
		purchaseButtonChannel.gameObject.SetActive(activeIndex);
	}
	
	// Application Panel UI Show State
	private void SetOtherComponent()
	{
		// Visibility follows the settings flag, while the badge is given the most-popular term
		// either way.
		coinBadge.gameObject.SetActive(itemDataVO.coinBadgeShowIndex);
		coinBadge.Init("STORE/BADGES/MOST_POPULAR");
		
		// A bonus of 0 or less hides the bonus display, but it is still initialised with the value
		// and term.
		bonusCoin.gameObject.SetActive(itemDataVO.bonusCoinNumber > 0);	
		
		string bonusStr = "STORE/BONUS_STRING_MORE";
		bonusCoin.Init(itemDataVO.bonusCoinNumber, bonusStr);
		
	}
	
	// Manage Core Data
	
	public void SetHardCoinCost()
	{
		string currentPropName = itemDataVO.itemName;
		bool currentPropIsDiscount = itemDataVO.itemIsDiscount;
		
		string priceStr = string.Empty;
		// The product is looked up by the settings name with the discount flag passed along; a
		// null SKU result falls back to the N/A text.
		SKUSettings currentSKUSetting = IAPSettings.GetSettings(currentPropName).GetSKUSettings(currentPropIsDiscount);
		if (currentSKUSetting != null)
		{
			// Formats with at least one integer digit and exactly two decimals, e.g. 6 gives
			// "6.00" and 0.5 gives "0.50".
			priceStr = currentSKUSetting.price.ToString("#0.00");
		}
		else
		{
			priceStr = notAvailableString;
		}
		
		SetPurchaseButtonShow(priceStr);
		// Stored after the display is updated, so hardCoinCost matches the text shown on the price
		// label.
		_hardCoinCost = priceStr;
	}
	
	private void SetPurchaseButtonShow(string argPriceStr)
	{
		if (argPriceStr != notAvailableString)
		{
			Vector3 temPos = this.rmbPriceLabel.transform.localPosition;
			float x = temPos.x;
			float y = temPos.y;
			float z = temPos.z;
			rmbPriceLabel.transform.localPosition = new Vector3(x, y, z);
		}
		
		// The currency icon is hidden only for the N/A text.
		currencyIcon.gameObject.SetActive(argPriceStr != notAvailableString);
		
		Vector3 priceBroadPos = priceBroad.transform.localPosition;
		priceBroad.text = argPriceStr;
		// Width is measured after the new text is assigned, so it reflects the current price.
		float width = Ixtefen.Utils.GetTextWidth(priceBroad);
		
		float offsetX = -0.08f;
		float offsetY = 0.01f;
		float offsetZ = 0f;
		// Places the icon left of the price text: label x 1.0 with width 0.6 gives 1.0 - 0.3 -
		// 0.08 = 0.62, and it sits 0.01 higher.
		float posX = priceBroadPos.x - width / 2 + offsetX;
		float posY = priceBroadPos.y + offsetY;
		float posZ = priceBroadPos.z + offsetZ;
		currencyIcon.transform.localPosition = new Vector3(posX, posY, posZ);
	}
	
	private void SetCountLabelShow(string argCountStr)
	{
		countLabel.text = argCountStr;
		// The count icon is hidden only for an empty count string.
		countCurrencyIcon.gameObject.SetActive(argCountStr != string.Empty);
		Vector3 countLabelPos = countLabel.transform.localPosition;
		float width = Ixtefen.Utils.GetTextWidth(countLabel);
		float offsetX = 0.09f;
		float offsetY = -0.01f;
		float offsetZ = 0f;
		// Places the icon right of the count text: label x 0 with width 0.4 gives 0.2 + 0.09 =
		// 0.29, and it sits 0.01 lower.
		float posX = countLabelPos.x + width / 2 + offsetX;
		float posY = countLabelPos.y + offsetY;
		float posZ = countLabelPos.z + offsetZ;
		countCurrencyIcon.transform.localPosition = new Vector3(posX, posY, posZ);	
	}
	
	// Manage External Reations
	private void On_ButtonUp(Button button)
	{
		if (onItemButtonClick != null)
		{
			bool buyThroughThirdParty = false;
			// Chosen by the button's GameObject name; any other name sends false and leaves the
			// shop flag untouched.
			switch (button.name) 
			{
			case "Purchase Button Carrires":
			{
				buyThroughThirdParty = true;
			}
				break;
			case "Purchase Button Channel":
			{
				buyThroughThirdParty = false;
				// Only the channel path sets this shop-wide flag, and nothing in this class clears
				// it.
				CNShopDataManager.Instance.isAndroidHardCoinBuyWithBonus = true;
			}
				break;
			default:
				break;
			}
			
			// hardCoinCost is the N/A text when the price lookup found no SKU.
			onItemButtonClick(this.itemDataVO.itemIndex, hardCoinCost, buyThroughThirdParty);
		} else
			Debug.LogError("Item Do Not Exist Now!!!!!!!!!!");
	}
	
	// Update Actions
	public void UpdatePurchaseButton()
	{
		SetHardCoinCost();
	}
	
	// Update Actions
	private void UpdateCutOffMark()
	{
		// Runs on each store-badge change and repeats the badge and bonus setup from the stored
		// item data.
		SetOtherComponent();
	}
	
	#region EventManagement
	protected virtual void OnEnable()
	{
		SubscribeEvents();
	}
	
	protected virtual void OnDisable()
	{
		// Pairing with OnEnable means only enabled items react to badge changes; removing a
		// handler that is not attached does nothing, so the second removal in OnDestroy is
		// harmless.
		UnsubscribeEvents();	
	}
	
	protected virtual void OnDestroy()
	{
		UnsubscribeEvents();	
	}
	
	protected virtual void SubscribeEvents()
	{
		GSEventManager.OnStoreBadgesChanged += UpdateCutOffMark;
	}
	
	protected virtual void UnsubscribeEvents()
	{
		GSEventManager.OnStoreBadgesChanged -= UpdateCutOffMark;	
	}
	#endregion

}
