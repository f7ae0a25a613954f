/*
 * Runs the booster purchase popup, from showing the offer to reporting the result. Init loads the
 * booster's quick item, coin cost and store price, then builds the title, icon, badge and payment
 * buttons. A button press in On_ButtonUp records the pay route and calls PurchaseItem, which buys
 * with currency, hard coins or soft coins. If coins are short, PurchaseViaCoinPopup hands over to
 * a coin-buy popup and sets isWaitingCoinPurchase. The success, failure and error handlers branch
 * on that flag and then reset the shared purchase state. Static CoinBuyPopupContent events,
 * subscribed while the popup is enabled, retry the purchase once coins are bought.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using I2.Loc;
using Projects.UI;
using Holoville.HOTween;
using Ixtefen;
using GarneTia;

public class CNBoosterBuyPopupContent : PopupContent
{
    DataManager dataManager;
    GameAPI gameAPI;
    BoosterType boosterType;
    InGameItem inGameItem;
    InGameItemCost inGameItemCost;

    /// <summary>
    /// Set only when a coin-buy popup was opened for a shortfall. The result handlers read it to
    /// decide whether to show this popup's own completion or error, or to report through the coin
    /// popup. ClearPurchaseStatus resets it.
    /// </summary>
    bool isWaitingCoinPurchase;
    /// <summary>
    /// Stored only on the hard-coin shortfall path, so it stays null during a soft-coin top-up.
    /// </summary>
    CoinBuyPopupContent coinBuyPopup;
    /// <summary>
    /// Filled by OnCoinPurchaseCompleted. OnPurchaseSucceed adds the bought booster to it, and the
    /// failure handlers point it back to this popup.
    /// </summary>
    Popup coinBuyInfoPopup;

    /// <summary>
    /// Purchased means the buy finished locally, which only the soft-coin path does.
    /// WaitingForServer means a callback is pending. NotEnoughCoin makes the caller open a coin-buy
    /// popup.
    /// </summary>
    enum PurchaseStatus
    {
        Purchased,
        WaitingForServer,
        NotEnoughCoin,
        Error
    }

    #region Inspector Variables

    [Header("Sprites")]
    public List<BoosterSpriteItem> boosterSprites;

    [Header("Linked Objects")]
    public TextMeshPro descLabel;
    public ItemBuyPopupIcon icon;
    public StandardButton continueButton;
    public Sprite hardCoin;
    public Sprite rmbCoin;
    public GameObject specialIcon;
    public SpriteRenderer priceIcon;
    public TextMeshPro priceLabel;

    private QuickItem quickItem;
    public bool isDiscount;

    [Header("Old Purchase Components")]
    public GameObject twoChoise;
    public GameObject oneChoise;
    public StandardButton oneMsgPurchaseButton;
    public StandardButton msgPurchaseButton;
    public StandardButton quickPurchaseButton;

    public GameObject bonusObj;
    public TextMeshPro bonusLable;
    public TextMeshPro bonusCountLable;

    /// iOS AND Android
    [Header("Purchase Components")]
    public GameObject PurchaseComponent;
    public GameObject HardCoinPurchaseComponent;
    public GameObject RMBPurchaseComponent;
    public GameObject iOSPurchaseComponent;
    public GameObject androidPurchaseComponent;

    /// UI Component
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

    public GameObject ChannelBonus;
    public TextMeshPro ChannelBonusTitle;
    public TextMeshPro ChannelBonusNum;

    public GameObject CCChannelBonus;
    public TextMeshPro CCChannelBonusTitle;
    public TextMeshPro CCChannelBonusNum; 

    #endregion


    #region Init

    protected virtual void Awake()
    {
        // Init fetches these singletons again, so it does not depend on Awake having run first.
        dataManager = DataManager.Instance;
        gameAPI = GameAPI.Instance;
    }

    /// <summary>
    /// Store price of the booster SKU (the discounted SKU when isDiscount is set). It decides which
    /// Android payment buttons SetPurchaseComponentsShow reveals.
    /// </summary>
    float boosterPrice; 
    /// <summary>
    /// Last pay route chosen in On_ButtonUp. OnPurchaseSucceed adds the bonus to the badge only for
    /// channel.
    /// </summary>
    PayType payType = PayType.channel;
    /// <summary>
    /// Init sets this to Currency before SetPurchaseButtonView reads it.
    /// </summary>
    CoinType coinType = CoinType.Hard;
    private bool isPreBooster;
    /// <summary>
    /// quickItem must be loaded first, because the discount flag, price label, bonus display and
    /// badge all read it. useSpecialOffer picks specialCost over cost for the coin paths.
    /// aUseCurrency sends every later purchase through the currency API.
    /// </summary>
    public void Init(BoosterType type, bool anIsPreBooster, bool useSpecialOffer = false, bool aUseCurrency = false)
    {
        dataManager = DataManager.Instance;
        gameAPI = GameAPI.Instance;
        specialIcon.SetActive(false);

        boosterType = type;
        quickItem = dataManager.GetQuickItem(boosterType);
        isDiscount = quickItem.isOnDiscount;

        isPreBooster = anIsPreBooster;
        useCurrency = aUseCurrency;

        inGameItem = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(type));

        InGameItemSettings settings = inGameItem.settings;
        // This cost drives the hard/soft coin checks and the shortfall passed to the coin-buy
        // popup.
        inGameItemCost = useSpecialOffer ? settings.specialCost : settings.cost;

        popup.SetTitleText(Booster.GetLocalizedName(type));
        SetDescription(Booster.GetLocalizedInfo(type));
        icon.SetIcon(BoosterSpriteItem.GetSprite(boosterSprites, type), 1);
        // The badge starts at the base item count. A channel purchase later raises it to count
        // plus bonus.
        icon.SetBadge(new IconBadgeSettings(IconBadgeType.ItemCount, quickItem.settings.itemCount));

        // Shows the purchase component and hides the continue button.
        SetButtonVisibility(true, false);
        SetPurchaseButton(type, null);

        // The price is looked up by the booster's name string, so enum names must match the IAP
        // settings keys.
        boosterPrice = IAPSettings.GetSettings(type.ToString()).GetSKUSettings(isDiscount).price;
        coinType = CoinType.Currency;
        // Must run before ShowBonus. InBonusUI inside it turns both bonus objects on
        // unconditionally, and ShowBonus then hides them when the bonus is 0.
        SetPurchaseButtonView();
        ShowBonus();
        LogEvent("Open");
        priceIcon.sprite = rmbCoin;

        // Separate from the channel bonus badges. For example, bouns 2 shows the "more" text with
        // 2, while 0 hides the whole object.
        if (quickItem.settings.bouns > 0)
        {
            bonusObj.SetActive(true);
            bonusLable.text = LocalizationManager.GetTermTranslation("STORE/BONUS_STRING_MORE");
            bonusCountLable.text = quickItem.settings.bouns.ToString();
        }
        else
        {
            bonusObj.SetActive(false);
        }
    }

    void ShowBonus()
    {
        if (quickItem.settings.bouns > 0)
        {
            ChannelBonus.SetActive(true);
            CCChannelBonus.SetActive(true);
        }
        else
        {
            ChannelBonus.SetActive(false);
            CCChannelBonus.SetActive(false);
        }
    }

    /// <summary>
    /// Switches to the confirmation state: the continue button is centred, shown and named
    /// "Purchase_Complete", so On_ButtonUp closes the popup on tap.
    /// </summary>
    void ShowPurchaseCompleteContent()
    {
        popup.SetTitleText(Booster.GetLocalizedName(boosterType));
        SetDescription(LocalizationManager.GetTermTranslation("STORE/PURCHASE_COMPLETE"));
        SetButtonVisibility(false, true);
        SetStandardButton(StandardButton.ButtonType.Green, LocalizationManager.GetTermTranslation("BUTTON/CONTINUE"), "Purchase_Complete");
    }

    void SetDescription(string text)
    {
        descLabel.text = text;
    }

    /// <summary>
    /// The price is formatted with two decimals, e.g. 6 becomes "6.00". The discount icon follows
    /// isDiscount.
    /// </summary>
    void SetPurchaseButton(BoosterType type, string text)
    {
        specialIcon.SetActive(isDiscount);
        priceLabel.text = IAPSettings.GetSettings(type.ToString()).GetSKUSettings(isDiscount).price.ToString("0.00");
    }

    void SetStandardButton(StandardButton.ButtonType buttonType, string text, string buttonName)
    {
        continueButton.SetButtonType(buttonType);
        continueButton.SetText(text);
        continueButton.buttonName = buttonName;
    }

    /// <summary>
    /// Only the standard-only case moves the continue button, setting its world x to 0. Purchase
    /// component visibility always ends up the opposite of standardBtnVisible, whatever
    /// purchaseBtnVisible is.
    /// </summary>
    void SetButtonVisibility(bool purchaseBtnVisible, bool standardBtnVisible)
    {
        if (purchaseBtnVisible && !standardBtnVisible)
        {
        }
        else if (!purchaseBtnVisible && standardBtnVisible)// only standard
        {
            Vector3 v3 = continueButton.transform.position;
            
            v3.x = 0;
            continueButton.transform.position = v3;

        }
        else if (purchaseBtnVisible && standardBtnVisible)//both Button
        {
        }


        continueButtonSetActive(standardBtnVisible);
    }

    /// <summary>
    /// The continue button and the purchase component are kept mutually exclusive.
    /// </summary>
    void continueButtonSetActive(bool showIndex)
    {
          continueButton.gameObject.SetActive(showIndex);
        PurchaseComponent.SetActive(!showIndex);
    }
    #endregion


    #region Purchase

    /// <summary>
    /// Only a shortfall opens a coin popup. An Error from a rejected API call has already been
    /// reported by OnPurchaseError inside PurchaseItem.
    /// </summary>
    void PurchaseButtonPressed(PayType type)
    {
        PurchaseStatus status = PurchaseItem(type);

        if (status == PurchaseStatus.NotEnoughCoin)
        {
            PurchaseViaCoinPopup();
        }

        LogEvent("Select");
    }

    /// <summary>
    /// Set from Init. When true, purchases skip the coin cost entirely.
    /// </summary>
    bool useCurrency = false;
    /// <summary>
    /// On the currency path, an accepted request returns WaitingForServer and the result arrives in
    /// OnCurrencyPurchaseComplete. Hard coins go to the server only when affordable. Soft coins
    /// complete synchronously: OnPurchaseSucceed has already run when Purchased is returned.
    /// Example: cost 50 with 30 hard coins falls through to NotEnoughCoin.
    /// </summary>
    PurchaseStatus PurchaseItem(PayType type)
    {
        bool useSpecialOffer = false;
        if (useCurrency)
        {
            UnityEngine.Debug.Log(">>>>>>>>>>>>>>>>>>>>RMB Buy Booster: " + boosterType.ToString());

            bool success = gameAPI.BuyBoosterWithCurrency(boosterType.ToString(), quickItem.settings.itemCount,type, useSpecialOffer, OnCurrencyPurchaseComplete);
            if (!success)
                OnPurchaseError();
            return success ? PurchaseStatus.WaitingForServer : PurchaseStatus.Error;
        }
        else
        {
            if (inGameItemCost.coinType == CoinType.Hard)
            {
                if (inGameItemCost.cost <= dataManager.hardCoin)
                {
                    bool success = gameAPI.BuyBoosterWithHardCoins(boosterType, inGameItemCost.itemCount, inGameItemCost.cost, OnPurchaseSucceed, OnPurchaseFailed);
                    if (!success)
                        OnPurchaseError();
                    return success ? PurchaseStatus.WaitingForServer : PurchaseStatus.Error;
                }
            }
            else if (inGameItemCost.coinType == CoinType.Soft)
            {
                if (inGameItemCost.cost <= dataManager.softCoin)
                {
                    gameAPI.BoughtBoosterWithSoftCoins(boosterType.ToString(), inGameItemCost.itemCount, inGameItemCost.cost);
                    // The soft-coin balance and item count change locally, right after the server
                    // is told of the purchase.
                    dataManager.softCoin -= inGameItemCost.cost;
                    dataManager.ChangeInGameItemCount(inGameItem, inGameItemCost.itemCount, true);
                    OnPurchaseSucceed();
                    return PurchaseStatus.Purchased;
                }
            }
            else
                return PurchaseStatus.Error;


            // Reached only when the Hard or Soft balance is short. Any other coin type has already
            // returned Error, without calling OnPurchaseError.
            return PurchaseStatus.NotEnoughCoin;
        }
    }

    /// <summary>
    /// Asks the coin popup for the shortfall only: cost 50 with 30 coins requests 20. SetNextPopup
    /// is called before Close so the coin popup follows this one. Only the hard path registers the
    /// pending item with the coin popup.
    /// </summary>
    void PurchaseViaCoinPopup()
    {
        if (inGameItemCost.coinType == CoinType.Hard)
        {
            Popup hardCoinPopup = PopupManager.CreateHardCoinBuyPopup("BoosterPopup", inGameItemCost.cost - dataManager.hardCoin);
            
            coinBuyPopup = (CoinBuyPopupContent)hardCoinPopup.content;
            coinBuyPopup.ItemWaitingForCoinPurchase();
            
            popup.SetNextPopup(hardCoinPopup);
            popup.Close(false, true);

            isWaitingCoinPurchase = true;
        }
        else
        {
            Popup softCoinPopup = PopupManager.CreateSoftCoinBuyPopup("BoosterPopup", inGameItemCost.cost - dataManager.softCoin);

            popup.SetNextPopup(softCoinPopup);
            popup.Close(false, true);

            isWaitingCoinPurchase = true;
        }
    }

    /// <summary>
    /// The result object is only logged. A failure is turned into HTResult(404) so it takes the
    /// same path as a server failure.
    /// </summary>
    void OnCurrencyPurchaseComplete(bool success, PurchaseCallBackVO reslut )
    {
        if (reslut != null)
        {
            Debug.LogError("OnPurchaseComplete---" + reslut.status.ToString());
        }
        if (success)
            OnPurchaseSucceed();
        else
            OnPurchaseFailed(new GameAPI.HTResult(404));
    }

    /// <summary>
    /// This overload and the next one adapt callback signatures to the single parameterless
    /// handler.
    /// </summary>
    void OnPurchaseSucceed(GameAPI.HTResult result, BoosterType type)
    {
        OnPurchaseSucceed();
    }

    void OnPurchaseSucceed(GameAPI.HTResult result)
    {
        OnPurchaseSucceed();
    }

    /// <summary>
    /// With payType channel, itemCount 3 and bouns 1, the badge shows 4. Otherwise it shows 3. In
    /// the coin-popup flow, this popup is destroyed instead of showing the completion state.
    /// </summary>
    void OnPurchaseSucceed()
    {
        if (payType == PayType.channel)
        {
            icon.SetBadge(new IconBadgeSettings(IconBadgeType.ItemCount, quickItem.settings.itemCount + quickItem.settings.bouns));
        }
        else
        {
            icon.SetBadge(new IconBadgeSettings(IconBadgeType.ItemCount, quickItem.settings.itemCount));
        }
        
        quickItem.isOnDiscount = false;

        if (!isWaitingCoinPurchase)
        {
            ShowPurchaseCompleteContent();
        }
        else
        {
            if (coinBuyPopup != null)
            {
                // This badge uses inGameItemCost.itemCount, not the quick item count used above.
                // The info popup content is cast to ItemBuyInfoPopupContent.
                IconBadgeSettings badgeSettings = new IconBadgeSettings(IconBadgeType.ItemCount, inGameItemCost.itemCount);
                ((ItemBuyInfoPopupContent)coinBuyInfoPopup.content).AddItem(
                    Booster.GetLocalizedName(boosterType),
                    BoosterSpriteItem.GetSprite(boosterSprites, boosterType),
                    badgeSettings, true);
              
                coinBuyPopup.ItemPurchaseSuccessfuly();
            }
            popup.Destroy();
        }
        // Runs last, because the branches above still read the waiting flag and the popup
        // references.
        ClearPurchaseStatus();
        LogEvent("PurchaseComplete");
    }

    void OnPurchaseFailed(GameAPI.HTResult result, BoosterType type)
    {
        OnPurchaseFailed(result);
    }

    /// <summary>
    /// Outside the coin flow, a generic error popup is shown. In the hard-coin flow, the info popup
    /// is routed back to this popup and the coin popup is told that the item failed. In the
    /// soft-coin flow, only the state is cleared.
    /// </summary>
    void OnPurchaseFailed(GameAPI.HTResult result)
    {
        if (!isWaitingCoinPurchase)
        {
            ShowErrorPopup();
        }
        else if (coinBuyPopup != null)
        {
            if (coinBuyInfoPopup != null)
            {
                coinBuyInfoPopup.SetNextPopup(popup);
            }
            coinBuyPopup.ItemPurchaseFailed();
        }

        ClearPurchaseStatus();
        LogEvent("PurchaseFail");
    }

    /// <summary>
    /// Called when the API rejects a request outright. The routing mirrors OnPurchaseFailed, but
    /// here the coin popup is notified before the info popup is re-chained.
    /// </summary>
    void OnPurchaseError()
    {
        if (!isWaitingCoinPurchase)
        {
            ShowErrorPopup();
        }
        else
        {
            if (coinBuyPopup)
            {
                coinBuyPopup.ItemPurchaseFailed();
            }

            if (coinBuyInfoPopup)
            {
                coinBuyInfoPopup.SetNextPopup(popup);
            }
        }
        ClearPurchaseStatus();
        LogEvent("PurchaseError");
    }

    /// <summary>
    /// Called after every result and on cancel, so one attempt's references never carry into the
    /// next.
    /// </summary>
    void ClearPurchaseStatus()
    {
        
        isWaitingCoinPurchase = false;
        coinBuyPopup = null;
        coinBuyInfoPopup = null;
    }

    /// <summary>
    /// Static event handler run after coins are bought: it retries the purchase on the channel
    /// route. The info popup is stored only after PurchaseItem returns, so a synchronous soft-coin
    /// success has already cleared state by then.
    /// </summary>
    public void OnCoinPurchaseCompleted(Popup coinPopup, Popup infoPopup)
    {
        PurchaseStatus status = PurchaseItem(PayType.channel);
        
        if (status != PurchaseStatus.Error)
        {    
            coinBuyInfoPopup = infoPopup;
        }
    }

    /// <summary>
    /// Returns the player to this popup after the coin popup closes.
    /// </summary>
    public void OnCoinPurchaseFailed(Popup coinPopup, Popup infoPopup)
    {
        coinPopup.SetNextPopup(popup);
    }

    /// <summary>
    /// Skips chaining when the coin popup is this popup itself, which would otherwise point the
    /// popup to itself.
    /// </summary>
    public void OnCoinPurchaseCanceled(Popup coinPopup)
    {
        ClearPurchaseStatus();
        
        if (coinPopup != popup)
        {
            coinPopup.SetNextPopup(popup);
        }
    }

    void ShowErrorPopup()
    {
        Popup errorPopup = PopupManager.CreateError();
        errorPopup.Show(true, true);
    }
    #endregion


    #region Event Listeners
    /// <summary>
    /// Only the continue button follows the global button enable state.
    /// </summary>
    public override void OnButtonStatusChanged(bool enabled)
    {
        continueButton.isActive = enabled;
    }

    public override void OnCloseButtonPressed()
    {
        base.OnCloseButtonPressed();
        LogEvent("Close");
    }

    /// <summary>
    /// Both "Msg Purchase" and "Carriers Button" map to carriers, both "Quick Purchase" and
    /// "Channel Button" map to channel, and the hard-coin button maps to unknow. Unmatched names
    /// are ignored. payType is stored in the field so OnPurchaseSucceed can read it.
    /// </summary>
    public void On_ButtonUp(Button button)
    {
        switch (button.buttonName)
        {
            case "Msg Purchase":
                payType = PayType.carriers;
                PurchaseButtonPressed(payType);
                break;
            case "Quick Purchase":
                payType = PayType.channel;
                PurchaseButtonPressed(payType);
                break;
            case "Purchase_Complete":
                popup.Close(true, true);
                break;
            case "Hard Coin Purchase Button":
                payType = PayType.unknow;
                PurchaseButtonPressed(payType);
                break;
            case "iOS Purchase Button":
                payType = PayType.appStore;
                PurchaseButtonPressed(payType);
                break;
            case "Carriers Button":
                payType = PayType.carriers;
                PurchaseButtonPressed(payType);
                break;
            case "Channel Button":
                payType = PayType.channel;
                PurchaseButtonPressed(payType);
                break;
        }
    }

    void LogEvent(string eventName)
    {
    }

    /// <summary>
    /// The events are static, so each enabled instance receives them. OnDisable and OnDestroy both
    /// unsubscribe, and removing an absent handler from a C# event does nothing, so unsubscribing
    /// twice is harmless.
    /// </summary>
    void OnEnable()
    {
        CoinBuyPopupContent.OnPurchaseCompleted += OnCoinPurchaseCompleted;
        CoinBuyPopupContent.OnPurchaseFailed += OnCoinPurchaseFailed;
        CoinBuyPopupContent.OnPurchaseCanceled += OnCoinPurchaseCanceled;
    }

    void OnDisable()
    {
        UnregisterEvents();
    }

    void OnDestroy()
    {
        UnregisterEvents();
    }

    void UnregisterEvents()
    {
        CoinBuyPopupContent.OnPurchaseCompleted -= OnCoinPurchaseCompleted;
        CoinBuyPopupContent.OnPurchaseFailed -= OnCoinPurchaseFailed;
        CoinBuyPopupContent.OnPurchaseCanceled -= OnCoinPurchaseCanceled;
    }
    #endregion

    #region PurchaseComponent

    /// <summary>
    /// Turns every payment control on, then narrows them down. Hard coins show only the hard
    /// component. Currency shows the Android or iOS component, and Android then filters by price.
    /// Any other type hides all buttons.
    /// </summary>
    void SetPurchaseButtonView()
    {
        hardCoinPayLabel.text = LocalizationManager.GetTermTranslation("STORE/PAY_NOW");
        iOSPayLabel.text = LocalizationManager.GetTermTranslation("STORE/PAY_NOW");

        //所有组件显示
        InitPurchaseButtonLabel();
        SetAllButtonActive(true);

        HardCoinPurchaseComponent.gameObject.SetActive(coinType == CoinType.Hard);
        RMBPurchaseComponent.gameObject.SetActive(coinType == CoinType.Currency);

        if (coinType == CoinType.Hard)
        {
            return;
        }

        string platform = string.Empty;
        // With platform fixed to "ANDROID", the iOS component is hidden and the price-based
        // Android filtering always runs.
        platform = "ANDROID";

        if (coinType == CoinType.Currency)
        {
            iOSPurchaseComponent.gameObject.SetActive(platform == "IOS");
            androidPurchaseComponent.gameObject.SetActive(platform == "ANDROID");

            if (platform == "IOS")
            {
                return;
            }
            SetPurchaseComponentsShow(boosterPrice);
        }
        else
        {
            SetAllButtonActive(false);
        }
    }

    /// <summary>
    /// Toggles the hard-coin button, the iOS button and all three Android components together.
    /// </summary>
    void SetAllButtonActive(bool index)
    {
        // 第二种情形：当前是硬币购买
        hardCoinPurchaseButton.gameObject.SetActive(index);
        // 第三种：当前购买，对应的是IOS上的显示
        iOSPurchaseButton.gameObject.SetActive(index);
        //第四种：当前购买，对应的是安卓上的显示
        SetPurchaseComponentActive(index);
    }

    void SetPurchaseComponentActive(bool activeIndex)
    {
        //第四种：当前购买，对应的是安卓上的显示
        componentCarriers.SetActive(activeIndex);
        componentChannel.SetActive(activeIndex);
        componentCarriersAndChannel.SetActive(activeIndex);
    }

    void InitPurchaseButtonLabel()
    {
        //所有平台之上允许使用的支付方式控件
        componentCarriersLabel.text = LocalizationManager.GetTermTranslation("STORE/PAY_MES");
        componentChannelLabel.text = LocalizationManager.GetTermTranslation("STORE/PAY_THIRD");
        componentCCCarriersLabel.text = LocalizationManager.GetTermTranslation("STORE/PAY_MES");
        componentCCChannelLabel.text = LocalizationManager.GetTermTranslation("STORE/PAY_THIRD");
        InBonusUI();
    }

    /// <summary>
    /// Shows the bonus objects even when the bonus is 0; ShowBonus in Init hides them afterwards.
    /// </summary>
    void InBonusUI()
    {
        ChannelBonus.SetActive(true);
        CCChannelBonus.SetActive(true);
        ChannelBonusNum.text = quickItem.settings.bouns.ToString();
        CCChannelBonusNum.text = quickItem.settings.bouns.ToString();
        ChannelBonusTitle.text = LocalizationManager.GetTermTranslation("STORE/BONUS_STRING_MORE");
        CCChannelBonusTitle.text = LocalizationManager.GetTermTranslation("STORE/BONUS_STRING_MORE");
    }

    /// <summary>
    /// A price rejected by IsPurchaseItemShow hides all Android options. Otherwise the state shows
    /// exactly one of the three components, or none. ShowMainChannelCarriersBtn shows the same
    /// carriers-only layout as ShowCarriersBtn. An unlisted state leaves all three visible from
    /// SetAllButtonActive(true).
    /// </summary>
    void SetPurchaseComponentsShow(float cost)
    {
        if (!CNUIShowHelper.IsPurchaseItemShow(cost))
        {
            SetPurchaseComponentActive(false);
            return;
        }
        HardCoinBuyButtonShowState state = CNUIShowHelper.GetShowPurchaseButtonState(cost);
        switch (state)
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
            case HardCoinBuyButtonShowState.ShowMainChannelCarriersBtn:
                //组件展示修正
                componentCarriers.SetActive(true);
                componentChannel.SetActive(false);
                componentCarriersAndChannel.SetActive(false);
                break;
            case HardCoinBuyButtonShowState.ShowIOSPurchaseBtn:
                SetPurchaseComponentActive(false);
                break;
            default:
                break;
        }
    }


    #endregion

}
