/*
 * Builds one row of a hard-coin purchase list from the settings entry at a given index and reports
 * presses of its purchase button to the owning code. Init copies that entry into a
 * CoinBuyPopupItemVO and then fills the icon, amount, badges and price from it, so later refreshes
 * read the VO rather than the settings list. The price comes from the IAP SKU settings and is laid
 * out next to a currency icon; a missing SKU shows N/A and hides the icon. A button release
 * handled by On_ButtonUp passes the item index and price text to onItemButtonClick. While the item
 * is enabled, a store-badge change event re-applies the badge and bonus display.
 */
using Ixtefen;
using TMPro;
using UnityEngine;

/// <summary>
/// Plain data holder filled by CNCoinBuyPopupItem.Init; it keeps the sprite library and sprite name
/// so the sprite can be resolved on demand.
/// </summary>
public class CoinBuyPopupItemVO
{
    public int itemIndex;
    public string itemName;
    public CNShopSpriteLib itemSpriteLib;
    public bool itemIsDiscount;
    public string spriteName;
    public int amount;
    public string coinKey;
    public GameObject container;
    public bool coinBadgeShowIndex;
    public int bonusCoinNumber;
    /// <summary>
    /// Looked up through the sprite library on every read, so itemSpriteLib must be assigned before
    /// this is used, as Init does.
    /// </summary>
    public Sprite sprite
    {
        get
        {
            return itemSpriteLib.GetCoinSpriteWithName(spriteName);
        }
    }
}

public class CNCoinBuyPopupItem : MonoBehaviour
{
    /// <summary>
    /// Shown as the price when no SKU settings exist; SetPurchaseButtonShow compares against it to
    /// decide whether the currency icon is shown.
    /// </summary>
    public static readonly string notAvailableString = "N/A";
    private HardCoinBuySettings coinItemSetting;

    /// <summary>
    /// Receives the item index, the displayed price text and a constant false flag when the
    /// purchase button is released.
    /// </summary>
    public System.Action<int, string, bool> onItemButtonClick;

    #region Linked Objects
    [Header("Linked Objects")]
    public SpriteRenderer icon;
    public TextMeshPro countLabel;
    public StandardButton purchaseButton;
    public GameObject symbolAndLabel;
    public SpriteRenderer currencyIcon;
    public TextMeshPro priceLabel;
    public CNHardCoinBadge coinBadge;
    public CNBonusCoin bonusCoin;
    #endregion

    public CNShopSpriteLib spriteLib;

    private string _coinKey;
    private string _hardCoinCost;
    public string hardCoinCost { get { return _hardCoinCost; } }
    /// <summary>
    /// One VO per item, reused by every refresh after Init.
    /// </summary>
    private CoinBuyPopupItemVO itemDataVO = new CoinBuyPopupItemVO();

    #region Init
    /// <summary>
    /// index must be a valid position in DataManager's hardCoinBuySettings list.
    /// </summary>
    public void Init(int index)
    {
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

        // These steps read only itemDataVO, so it must be fully filled before they run.
        SetAsHardCoin();
        SetOtherComponent();
        UpdatePurchaseButton();
    }
    #endregion

    #region Set Button
    public void SetAsHardCoin()
    {
        _coinKey = itemDataVO.coinKey;
        icon.sprite = itemDataVO.sprite;
        countLabel.text = itemDataVO.amount.ToString();

        purchaseButton.gameObject.SetActive(true);
        purchaseButton.buttonName = itemDataVO.coinKey;
        SetHardCoinCost();
        // Broadcasting is turned on with this item's own GameObject as the receiver, and the
        // button name is the coin id.
        purchaseButton.useBroadcast = true;
        purchaseButton.receiverGameObject = itemDataVO.container;
    }

    private void SetOtherComponent()
    {
        // The badge and bonus are initialised with their localisation keys even when hidden; the
        // bonus shows only for a positive bonus count.
        coinBadge.gameObject.SetActive(itemDataVO.coinBadgeShowIndex);
        coinBadge.Init("STORE/BADGES/MOST_POPULAR");

        bonusCoin.gameObject.SetActive(itemDataVO.bonusCoinNumber > 0);
        bonusCoin.Init(itemDataVO.bonusCoinNumber, "STORE/BONUS_STRING");
    }

    public void SetHardCoinCost()
    {
        string keyName = itemDataVO.itemName;
        bool isDiscount = itemDataVO.itemIsDiscount;
        string resultCoinCost = string.Empty;
        // Looks up the SKU by item name and the discount flag, so a discounted item reads a
        // different SKU entry.
        SKUSettings ski = IAPSettings.GetSettings(keyName).GetSKUSettings(isDiscount);
        if (ski != null)
        {
            // Formats with two decimals, e.g. 6 becomes 6.00.
            resultCoinCost = ski.price.ToString("#0.00");
        }
        else
        {
            resultCoinCost = notAvailableString;
        }

        // The layout is updated first, then the text is cached so hardCoinCost returns exactly
        // what is shown.
        SetPurchaseButtonShow(resultCoinCost);
        _hardCoinCost = resultCoinCost;
    }
    #endregion

    private void SetPurchaseButtonShow( string argPriceStr)
    {
        // Only a real price moves the symbol-and-label group to x = 0.1; for N/A it stays where it
        // was.
        if (argPriceStr != notAvailableString)
        {
            float symbolAndLabelX = 0.1f;
            Vector3 symbolAndLabelPosition = symbolAndLabel.transform.localPosition;
            symbolAndLabel.transform.localPosition = new Vector3(symbolAndLabelX, symbolAndLabelPosition.y, symbolAndLabelPosition.z);
        }

        currencyIcon.gameObject.SetActive(argPriceStr != notAvailableString);
        Vector3 labelPosition = priceLabel.transform.localPosition;
        priceLabel.text = argPriceStr;
        float labelWidth = Ixtefen.Utils.GetTextWidth(priceLabel, true);
        float offsetX = -0.08f;
        float offsetY = 0.01f;
        float offsetZ = 0f;
        // Places the icon half the measured text width left of the label position plus a small
        // offset; e.g. label x 0 and width 0.6 give icon x 0 - 0.3 - 0.08 = -0.38.
        float iconPositionX = labelPosition.x - (labelWidth / 2) + offsetX;
        float iconPositionY = labelPosition.y + offsetY;
        float iconPositionZ = labelPosition.z + offsetZ;
        currencyIcon.transform.localPosition = new Vector3(iconPositionX, iconPositionY, iconPositionZ);
    }

    #region Event Handler
    /// <summary>
    /// Reports this item for any button release it receives; the button name is not checked.
    /// </summary>
    private void On_ButtonUp(Button button)
    {
        if (onItemButtonClick != null)
        {
            onItemButtonClick(itemDataVO.itemIndex, this.hardCoinCost, false);
        }
        else
        {
            Debug.LogError("Item Do Not Exist Now!!!!!!!!!!");
        }
    }
    #endregion

    #region Event Subscription
    public void UpdatePurchaseButton()
    {
        SetHardCoinCost();
    }

    /// <summary>
    /// Handler for the store-badge change event; re-runs the badge and bonus setup from the stored
    /// VO.
    /// </summary>
    private void UpdateCutOffMark()
    {
        SetOtherComponent();
    }

    protected virtual void OnEnable()
    {
        SubscribeEvents();
    }

    protected virtual void OnDisable()
    {
        UnsubscribeEvents();
    }

    /// <summary>
    /// Unsubscribing again after OnDisable has no effect, because removing a handler that is not
    /// attached leaves a C# event unchanged.
    /// </summary>
    protected virtual void OnDestroy()
    {
        UnsubscribeEvents();
    }

    /// <summary>
    /// Virtual so subclasses can add subscriptions; overrides should keep SubscribeEvents and
    /// UnsubscribeEvents paired.
    /// </summary>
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
