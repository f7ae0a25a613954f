/*
 * Drives a gift-pack popup: Init fills the title, description, old and new price, discount badge
 * and payment buttons from a SubContentPackageItemVO and logs an Open event. Pressing a payment
 * button records a PayType and calls PurchasePack, which sets the status to Trying and either
 * starts a real-money purchase or, for hard-coin packs, spends coins or opens a coin-buy popup for
 * the shortfall. Real-money results arrive through store events while enabled: a receipt is stored
 * first, and only success or failure events carrying that same receipt finish the purchase.
 * Completion chains an item-info popup after this one and closes it; the close callback fires only
 * when no purchase reached Done.
 */
using Ixtefen;
using I2.Loc;
using TMPro;
using UnityEngine;

public class CNShopPackagePopupContent : PopupContent
{
    /// <summary>
    /// Tracks one purchase attempt; Done blocks further purchases and suppresses the close
    /// callback, and Trying is required before store events are accepted.
    /// </summary>
    private enum PurchaseStatus { None, Trying, Done, Fail }

    [Header("LinkedObjects")]
    public TextMeshPro titleLabel;

    public TextMeshPro descLabel;
    public CNRealAndNewPriceTag priceTag;
    public TextBadge discountBadge;

    public SpriteRenderer packageTypeBg;
    public CNCoinandRmbLabel realPriceLabel;
    public CNCoinandRmbLabel originPriceLabel;

    public GameObject PurchaseComponent;
    public GameObject HardCoinPurchaseComponent;
    public GameObject RMBPurchaseComponent;
    public GameObject iOSPurchaseComponent;
    public GameObject androidPurchaseComponent;
    public StandardButton hardCoinPurchaseButton;
    public StandardButton iOSPurchaseButton;
    public TextMeshPro hardCoinPayLabel;
    public TextMeshPro iOSPayLabel;

    [Header("Android Purchase Components")]
    public GameObject componentCarriers;

    public GameObject componentChannel;
    public GameObject componentCarriersAndChannel;
    public TextMeshPro componentCarriersLabel;
    public TextMeshPro componentChannelLabel;
    public TextMeshPro componentCCCarriersLabel;
    public TextMeshPro componentCCChannelLabel;

    [Header("Sprite")]
    public Sprite[] spriteList;

    private int contentIndex;
    private string purchaseKey = string.Empty;
    private string packageName = string.Empty;
    private RealAndNewPriceTagVO tagVO;
    private SubContentPackageItemVO itemData;
    private PurchaseStatus purchaseStatus;
    /// <summary>
    /// Set only for hard-coin packs; NotEnoughCoin makes ClickButtonPay open the coin-buy popup.
    /// </summary>
    private enum HardCoinPurchaseStatus { None, NotEnoughCoin }
    private HardCoinPurchaseStatus hardCoinPurchaseStatus;

    private DataManager dataManager;
    private GameAPI gameAPI;

    /// <summary>
    /// Receipt of the pending store purchase; set to null once a result is handled, so later events
    /// are ignored until a new receipt arrives.
    /// </summary>
    private string purchaseReceipt = string.Empty;

    /// <summary>
    /// onShopPackageClose is called from OnExitScreen unless a purchase reached Done;
    /// onShopPackageBuySuccess is called only on the store-purchase success path.
    /// </summary>
    public System.Action onShopPackageClose;
    public System.Action onShopPackageBuySuccess;

    private HardCoinBuyButtonShowState buttonShowState;
    private PayType payType;
    private PackName packName;




    /// <summary>
    /// Caches the singletons that Init and the purchase path use.
    /// </summary>
    private void Awake()
    {
        dataManager = DataManager.Instance;
        gameAPI = GameAPI.Instance;
    }

    /// <summary>
    /// Expects index to be a valid position in spriteList, and must run before any button press
    /// since the purchase path reads itemData and packageName.
    /// </summary>
    public void Init(SubContentPackageItemVO aItemData)
    {
        itemData = aItemData;
        contentIndex = aItemData.index;

        packageTypeBg.sprite = spriteList[contentIndex];
        packageName = aItemData.packageName;
        packName = aItemData.packagePackName;
        SetPackageTypeBgScaleByType(aItemData.packagePackType);

        var title = aItemData.packageTitle;
        var contentTitle = aItemData.packageContentTitle;
        var contentDescribe = aItemData.packageContentDescribe;
        var contentLeft = aItemData.packageContentLeft;
        var realPriceString = string.Empty;
        var discountPriceString = string.Empty;
        // Hard-coin packs keep this preset discount; currency packs replace it with the ratio of
        // SKU price to fake cost.
        float discount = aItemData.packageFakeDiscount;
        if (aItemData.packageCoinType == CoinType.Currency)
        {
            // Fallback price used when no IAP settings exist for the package name.
            float price = 0.1f;
            IAPSettings iapSetting = IAPSettings.GetSettings(aItemData.packageName);
            if (iapSetting != null)
            {
                var ski = iapSetting.GetSKUSettings(false);
                price = ski.price;
            }
            // E.g. a price of 6 with a fake cost of 12 gives 0.5, which SetDiscountBadge shows as
            // -50%.
            discount = price / aItemData.packageFakeCost;
            realPriceString = aItemData.packageFakeCost.ToString("#0.00");
            discountPriceString = price.ToString("#0.00");
        }
        else
        {
            // Hard-coin prices are shown as plain numbers with no fixed decimals.
            realPriceString = aItemData.packageFakeCost.ToString();
            discountPriceString = ((float)aItemData.packageCost).ToString();
        }
        purchaseKey = aItemData.packageId;
        
        // set title label
        popup.SetTitleText(title);

        // set content
        titleLabel.text = contentTitle;
        descLabel.text = contentDescribe;

        // move label position if desc is null 
        if (descLabel.text == " ")
        {
            // Runs when the description is a single space: the title is moved down by 0.13 to take
            // the empty description row.
            float titleX = titleLabel.transform.localPosition.x;
            float titleY = titleLabel.transform.localPosition.y;
            float titleZ = titleLabel.transform.localPosition.z;

            var wordOffsetX = 0.0f;
            var wordOffsetY = -0.13f;
            var wordOffsetZ = 0.0f;

            titleX += wordOffsetX;
            titleY += wordOffsetY;
            titleZ += wordOffsetZ;

            titleLabel.transform.localPosition = new Vector3(titleX, titleY, titleZ);
        }

        // set Price Tag Content
        tagVO = new RealAndNewPriceTagVO();
        // The new price is the SKU or cost price and the real price is the fake cost;
        // SetPurchasableItem reads both strings from this object.
        tagVO.realPriceItemStringIndex = true;
        tagVO.realPriceItemLabelString = realPriceString;
        tagVO.newPriceItemStringIndex = true;
        tagVO.newPriceItemLabelString = discountPriceString;
        tagVO.isCurrency = aItemData.packageCoinType == CoinType.Currency ? true : false;
        SetPurchasableItem();

        // set discount badge
        SetDiscountBadge(discount);

        // set purchase used settings
        SetPurchaseButtonView();

        // log event
        LogEvent("Open");
    }

    /// <summary>
    /// Sets the pay labels, then activates everything and narrows it down: hard-coin packs keep
    /// only the hard-coin component, while currency packs pick the iOS or Android component and
    /// then filter the Android buttons by cost.
    /// </summary>
    private void SetPurchaseButtonView()
    {
        hardCoinPayLabel.text = LocalizationManager.GetTermTranslation("STORE/PAY_NOW", false, 0);
        iOSPayLabel.text = LocalizationManager.GetTermTranslation("STORE/PAY_NOW", false, 0);
        InitPurchaseButtonLabel();

        SetAllButtonActive(true);
        HardCoinPurchaseComponent.gameObject.SetActive(itemData.packageCoinType == CoinType.Hard);
        RMBPurchaseComponent.gameObject.SetActive(itemData.packageCoinType == CoinType.Currency);

        if (itemData.packageCoinType == CoinType.Hard)
        {
            return;
        }

        // With platform set to ANDROID, the iOS component stays hidden and the Android buttons are
        // filtered below.
        string platform = "ANDROID";
        if (itemData.packageCoinType == CoinType.Currency)
        {
            // Check isshow or not? 
            iOSPurchaseComponent.gameObject.SetActive(platform == "IOS");
            androidPurchaseComponent.gameObject.SetActive(platform == "ANDROID");
            if (platform == "IOS")
            {
                return;
            }
            SetPurchaseComponentsShow(itemData.packageCost);
        }
        else
        {
            // Any other coin type gets no purchase buttons.
            SetAllButtonActive(false);
        }
    }

    private void SetAllButtonActive(bool index)
    {
        hardCoinPurchaseButton.gameObject.SetActive(index);
        iOSPurchaseButton.gameObject.SetActive(index);
        SetPurchaseComponentActive(index);
    }

    /// <summary>
    /// Only the super value pack changes, growing x and y by 1.5 times the current scale; the scale
    /// is multiplied, not set, so each call compounds.
    /// </summary>
    private void SetPackageTypeBgScaleByType(PackType packType)
    {
        Vector3 initScale = packageTypeBg.transform.localScale;
        if (packType == PackType.SuperValuePack)
        {
            float overTimes = 1.5f;
            packageTypeBg.transform.localScale = new Vector3(initScale.x * overTimes, initScale.y * overTimes, initScale.z);
        }
    }

    /// <summary>
    /// realPriceLabel shows the new price and originPriceLabel the fake cost, both with the pack's
    /// coin type.
    /// </summary>
    private void SetPurchasableItem()
    {
        // Set RealPrice
        realPriceLabel.Init(itemData.packageCoinType, tagVO.newPriceItemLabelString, false);

        // Set DiscountPrice
        originPriceLabel.Init(itemData.packageCoinType, tagVO.realPriceItemLabelString, false);
    }

    /// <summary>
    /// Takes a ratio of new to old price. After scaling by 100, a negative value hides the badge;
    /// otherwise 100 is subtracted, so 0.8 becomes -20 and the badge reads -20%.
    /// </summary>
    private void SetDiscountBadge(float percent)
    {
        percent *= 100;
        if (percent < 0)
        {
            discountBadge.gameObject.SetActive(false);
            return;
        }
        percent -= 100;
        // The format has no fractional digits, so the value is rounded to a whole number.
        string percentInt = percent.ToString("#0.") + "%";

        discountBadge.gameObject.SetActive(true);
        discountBadge.Init(percentInt);
    }

    #region Event Handler
    /// <summary>
    /// Maps the pressed button's name to a PayType; names not listed here do nothing.
    /// </summary>
    private void On_ButtonUp(Button button)
    {
        string name = button.buttonName;
        if (name == "Hard Coin Purchase Button")
        {
            payType = PayType.unknow;
            ClickButtonPay();
        }
        else if (name == "iOS Purchase Button")
        {
            payType = PayType.appStore;
            ClickButtonPay();
        }
        else if (name == "Carriers Button")
        {
            payType = PayType.carriers;
            ClickButtonPay();
        }
        else if (name == "Channel Button")
        {
            payType = PayType.channel;
            ClickButtonPay();
        }
    }

    /// <summary>
    /// PurchasePack can return true yet leave NotEnoughCoin set for a hard-coin pack, in which case
    /// the coin-buy popup is opened instead; a false result shows the error popup.
    /// </summary>
    private void ClickButtonPay()
    {
        bool operationSuccessfully = PurchasePack(payType);
        if (hardCoinPurchaseStatus == HardCoinPurchaseStatus.NotEnoughCoin)
        {
            HardCoinPurchaseViaCoinPopup();
        }
        if (!operationSuccessfully)
        {
            ShowErrorPopup();
            LogEvent("PurchaseNotReady");
        }
    }
    #endregion

    private bool PurchasePack(PayType argPayType)
    {
        // Refuses when a purchase already finished, the name is null, or the game cannot make
        // in-app purchases; the status is then left unchanged.
        if (purchaseStatus == PurchaseStatus.Done || packageName == null || !gameAPI.CanMakeIAP)
        {
            Debug.LogError("===== Can't purchase Package: " + packageName);
            Debug.LogError("CanMakeIAP: " + gameAPI.CanMakeIAP);
            Debug.LogError("purchaseStatus: " + purchaseStatus.ToString());
            return false;
        }

        RMBOrHardCoinBuy(argPayType);
        LogEvent("Select");
        return true;
    }

    private void RMBOrHardCoinBuy(PayType argPayType)
    {
        // Set before any request so the store events that follow are accepted.
        purchaseStatus = PurchaseStatus.Trying;
        if (itemData.packageCoinType == CoinType.Currency)
        {
            // Starts the store purchase with no callback; its result arrives through the IAP
            // events subscribed in OnEnable.
            gameAPI.BuyGiftPack(packageName, argPayType, null);
            CustomBuyPackage(packageName, argPayType);
        }
        else if (itemData.packageCoinType == CoinType.Hard)
        {
            // The pack costs more than the coins held, so no purchase is made and ClickButtonPay
            // handles the shortfall.
            if (itemData.packageCost > DataManager.Instance.hardCoin)
            {
                hardCoinPurchaseStatus = HardCoinPurchaseStatus.NotEnoughCoin;
            }
            else
            {
                // The result returns through OnHardPurchase.
                gameAPI.BuyGiftPack(packageName, argPayType, new GameAPI.HardTransactionCB(OnHardPurchase));
                hardCoinPurchaseStatus = HardCoinPurchaseStatus.None;
            }
        }
        else
        {
            Debug.LogError("Error!!! Not Define Package!!!!!");
        }
    }

    private void HardCoinPurchaseViaCoinPopup()
    {
        // Asks for exactly the missing coins, e.g. a cost of 50 with 30 held requests 20, then
        // closes this popup so the coin popup opens next.
        var coinPopup = PopupManager.CreateHardCoinBuyPopup("BoosterPopup", itemData.packageCost - dataManager.hardCoin);
        popup.SetNextPopup(coinPopup);
        popup.Close(true, true);
    }

    private void ShowErrorPopup()
    {
        // This local popup is a new error popup, not the inherited popup of this content, which
        // stays open.
        var popup = PopupManager.CreateError();
        popup.Show(true, true);
    }

    /// <summary>
    /// Sends the completion event, queues an item-info popup showing this pack's title, sprite and
    /// result, and closes this popup so that one follows.
    /// </summary>
    private void PurchaseCompleted(bool succesfully)
    {
        CustomBuyPackageComplete();
        var iuip = PopupManager.CreateItemBuyInfoPopup();
        var itemContent = (ItemBuyInfoPopupContent)iuip.content;
        IconBadgeSettings badge = new IconBadgeSettings(IconBadgeType.None, 1);
        itemContent.AddItem(itemData.packageTitle, spriteList[contentIndex], badge,
            succesfully, null, 1f);
        popup.SetNextPopup(iuip);
        popup.Close(true, true);
    }

    #region Package Purchase
    /// <summary>
    /// Only receipts arriving while a purchase is Trying are kept; this receipt is what the
    /// validation events are matched against.
    /// </summary>
    private void OnIAPReceiptReceived(DLPurchase purchase)
    {
        if (purchaseStatus == PurchaseStatus.Trying)
        {
            purchaseReceipt = purchase.receipt;
        }
    }

    private void OnIAPPurchaseSucceed(DLPurchase purchase)
    {
        // Ignores events for other purchases: the status must be Trying and the event receipt must
        // equal the stored one.
        if (purchaseStatus != PurchaseStatus.Trying || purchaseReceipt == null || purchase.receipt != purchaseReceipt)
        {
            return;
        }
        purchaseStatus = PurchaseStatus.Done;
        PurchaseCompleted(true);
        purchaseReceipt = null;
        
        if (onShopPackageBuySuccess != null)
        {
            onShopPackageBuySuccess();
        }
        LogEvent("PurchaseComplete");
    }

    /// <summary>
    /// Same receipt check as on success; a failure still shows the item-info popup, with a false
    /// result.
    /// </summary>
    private void OnIAPPurchaseFailed(DLPurchase purchase)
    {
        if (purchaseStatus != PurchaseStatus.Trying || purchaseReceipt == null || purchase.receipt != purchaseReceipt)
        {
            return;
        }
        purchaseStatus = PurchaseStatus.Fail;
        PurchaseCompleted(false);
        purchaseReceipt = null;
        LogEvent("PurchaseFail");
    }

    /// <summary>
    /// An errorMessageType of -1 is treated as success and any other value as failure.
    /// </summary>
    private void OnHardPurchase(GameAPI.HTResult result)
    {
        if (result.errorMessageType == -1)
        {
            OnHardPurchaseSucceed();
        }
        else
        {
            OnHardPurchaseFaild();
        }
    }

    /// <summary>
    /// Unlike the store success path, this neither calls onShopPackageBuySuccess nor logs an
    /// analytics event.
    /// </summary>
    private void OnHardPurchaseSucceed()
    {
        purchaseStatus = PurchaseStatus.Done;
        PurchaseCompleted(true);
        purchaseReceipt = null;
    }

    private void OnHardPurchaseFaild()
    {
        purchaseStatus = PurchaseStatus.Fail;
        PurchaseCompleted(false);
        purchaseReceipt = null;
    }
    #endregion

    #region Monobehavior Function
    /// <summary>
    /// The store events are heard only while this content is enabled; they are removed on disable
    /// and on destroy.
    /// </summary>
    private void OnEnable()
    {
        GSEventManager.OnIAPReceiptReceived += OnIAPReceiptReceived;
        GSEventManager.OnIAPValidationSuccess += OnIAPPurchaseSucceed;
        GSEventManager.OnIAPValidationFail += OnIAPPurchaseFailed;
    }

    private void OnDisable()
    {
        UnsubscribeEvent();
    }

    private void OnDestroy()
    {
        UnsubscribeEvent();
    }

    private void UnsubscribeEvent()
    {
        GSEventManager.OnIAPReceiptReceived -= OnIAPReceiptReceived;
        GSEventManager.OnIAPValidationSuccess -= OnIAPPurchaseSucceed;
        GSEventManager.OnIAPValidationFail -= OnIAPPurchaseFailed;
    }
    #endregion

    public override void OnCloseButtonPressed()
    {
        base.OnCloseButtonPressed();
        LogEvent("Close");
    }

    /// <summary>
    /// All analytics names share the Purchase:GiftPack: prefix, e.g. Purchase:GiftPack:Open.
    /// </summary>
    private void LogEvent(string eventName)
    {
        AnalyticsManager.LogEvent("Purchase:GiftPack:" + eventName);
    }

    public override void OnExitScreen()
    {
        base.OnExitScreen();
        // Skipped after any completed purchase, hard-coin ones included.
        if (onShopPackageClose != null && purchaseStatus != PurchaseStatus.Done)
        {
            onShopPackageClose();
        }
    }

    private void SetPurchaseComponentActive(bool activeIndex)
    {
        componentCarriers.SetActive(activeIndex);
        componentChannel.SetActive(activeIndex);
        componentCarriersAndChannel.SetActive(activeIndex);
    }

    /// <summary>
    /// The separate and the combined button groups get the same two labels.
    /// </summary>
    private void InitPurchaseButtonLabel()
    {
        componentCarriersLabel.text = LocalizationManager.GetTermTranslation("STORE/PAY_MES", false, 0);
        componentChannelLabel.text = LocalizationManager.GetTermTranslation("STORE/PAY_THIRD", false, 0);
        componentCCCarriersLabel.text = LocalizationManager.GetTermTranslation("STORE/PAY_MES", false, 0);
        componentCCChannelLabel.text = LocalizationManager.GetTermTranslation("STORE/PAY_THIRD", false, 0);
    }

    /// <summary>
    /// Hides every Android button when the cost should not be shown, forces the carriers-only
    /// layout for the start pack, and otherwise shows the group chosen by the cost-based button
    /// state.
    /// </summary>
    private void SetPurchaseComponentsShow(float cost)
    {
        if (!CNUIShowHelper.IsPurchaseItemShow(cost))
        {
            SetPurchaseComponentActive(false);
            return;
        }
        // Check isShow or not? 
        HardCoinBuyButtonShowState buttonShowState = CNUIShowHelper.GetShowPurchaseButtonState(cost);
        // Set different ShowContentState
        if (packName == PackName.StartPack)
        {
            SetButtonWhenShowStartPackContent();
            return;
        }
        // Each case leaves at most one of the three groups active.
        switch (buttonShowState)
        {
            case HardCoinBuyButtonShowState.ShowNone:
                SetPurchaseComponentActive(false);
                break;
            case HardCoinBuyButtonShowState.ShowCarriersBtn:
                componentCarriers.SetActive(true);
                componentChannel.SetActive(false);
                componentCarriersAndChannel.SetActive(false);
                break;
            case HardCoinBuyButtonShowState.ShowChannelBtn:
                componentCarriers.SetActive(false);
                componentChannel.SetActive(true);
                componentCarriersAndChannel.SetActive(false);
                break;
            case HardCoinBuyButtonShowState.ShowBothCarriersChannelBtn:
                componentCarriers.SetActive(false);
                componentChannel.SetActive(false);
                componentCarriersAndChannel.SetActive(true);
                break;
            // Shows the same carriers-only layout as ShowCarriersBtn.
            case HardCoinBuyButtonShowState.ShowMainChannelCarriersBtn:
                componentCarriers.SetActive(true);
                componentChannel.SetActive(false);
                componentCarriersAndChannel.SetActive(false);
                break;
            // No Android buttons for this state.
            case HardCoinBuyButtonShowState.ShowIOSPurchaseBtn:
                SetPurchaseComponentActive(false);
                break;
            default:
                break;
        }

    }

    private void SetButtonWhenShowStartPackContent()
    {
        componentCarriers.SetActive(true);
        componentChannel.SetActive(false);
        componentCarriersAndChannel.SetActive(false);
    }

    /// <summary>
    /// Sends the start-pack event first, then the purchase analytics; the pay type sent is the
    /// payType field set by On_ButtonUp, and Enum.Parse throws ArgumentException if packName is not
    /// a PackName member name.
    /// </summary>
    private void CustomBuyPackage(string packName, PayType type)
    {
        if (itemData.packageName == "StartPack")
        {
            Yodo1SDK.CustomEvent("Buy_Newpackage", null, null);
        }
        AnalyzeManager.SendPackageAnalyzeForPurchase(payType, (PackName)System.Enum.Parse(typeof(PackName), packName), true);
    }

    /// <summary>
    /// Sends the completion event only for the start pack, on both success and failure.
    /// </summary>
    private void CustomBuyPackageComplete()
    {
        if (itemData.packageName == "StartPack")
        {
            Yodo1SDK.CustomEvent("Complete_Newpackage", null, null);
        }
    }

    /// <summary>
    /// Sends View_Newpackage when the package name is StartPack or LimitPack1.
    /// </summary>
    private void CustomShowPackage()
    {
        if (itemData.packageName == "StartPack")
        {
            Yodo1SDK.CustomEvent("View_Newpackage", null, null);
        }
        if (itemData.packageName == "LimitPack1")
        {
            Yodo1SDK.CustomEvent("View_Newpackage", null, null);
        }
        if (itemData.packageName == "StartPack")
        {
            Yodo1SDK.CustomEvent("View_Newpackage", null, null);
        }
    }
}
