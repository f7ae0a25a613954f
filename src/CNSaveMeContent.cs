/*
 * Builds the save-me offer popup. Init picks the icon by level mode and rolls a random discount.
 * It decides whether to add a rewarded-video button, and fills the Android price board from IAP
 * SKU settings before passing the rest to the GameHelperContent base Init. Both purchase buttons
 * finish through OnItemSuccesfulyPurchased, which tells the GameController the save-me was used.
 * The video path mutes music, plays an ad through Yodo1SDK and does the same on success. Use and
 * dismissal update the user's save-me dismiss counter, and SetInterractions gates the video button
 * on the same rules that decided whether to show it.
 */
using Ixtefen;
using I2.Loc;
using TMPro;
using UnityEngine;

public class CNSaveMeContent : GameHelperContent
{
    AdManager adManager;
    /// <summary>
    /// Set by IOSHardCoinCostSetting, and also used as the hard-coin price shown on purchaseButton.
    /// </summary>
    int hardCoinCost;
    bool hasEnoughCoin;
    bool isRewardedVideoActive;
    SaveMe.SaveMeOfferReason offerReason;

    [Header("Linked Objects - Save Me")]
    public SpriteRenderer iconSaveMe;
    public Sprite pandaSaveMe;
    public Sprite masterSaveMe;

    public StandardButton rewardVideoButton;
    public Sprite hardCoin;
    public Sprite rmbCoin;

    public GameObject specialPriceTag;

    [Header("IOS Purchase Cost Show")]
    public GameObject iOSBoard;
    public TextMeshPro iOSPriceLabel;

    [Header("Android Purchase Cost Show")]
    public GameObject androidBoard;
    public GameObject discountPrice;
    public GameObject originPrice;
    public TextMeshPro discountPriceLable;
    public TextMeshPro originPriceLable;

    [Header("Android Purchase Components")]
    public GameObject componentCarriers;
    public GameObject componentChannel;
    public GameObject componentCarriersAndChannel;
    public TextMeshPro componentCarriersLabel;
    public TextMeshPro componentChannelLabel;
    public TextMeshPro componentCCCarriersLabel;
    public TextMeshPro componentCCChannelLabel;

    /// <summary>
    /// Rolled once per Init against the item's discountChance and forced false when
    /// CNUIShowHelper.isAndroidPlatform is true; it picks the discounted SKU and the two-price
    /// display.
    /// </summary>
    private bool isSpecialChance;

    GameController gameController;
    /// <summary>
    /// Music setting saved before an ad starts and restored in OnRewardedVideoDidFinish, whatever
    /// the ad's outcome.
    /// </summary>
    bool isOldMusicOn;

    protected override void Awake()
    {
        base.Awake();
        adManager = AdManager.Instance;
    }

    /// <summary>
    /// Order matters here. The video decision and collider resizing come first, the hard-coin cost
    /// is set before the base Init, and the SKU price and labels follow after it.
    /// </summary>
    public void Init(GameController gameCtrl, SaveMe.SaveMeOfferReason anOfferReason)
    {
        iconSaveMe.sprite = (dataManager.currentLevelMode == LevelMode.Casual) ? pandaSaveMe : masterSaveMe;
        this.gameController = gameCtrl;

        AnalyzeManager.SendAnalyzeWithLimitTimes("Tutorial_Faild_ReviveCoin20");
        Yodo1SDK.CustomEvent ("Revive_Open", null, null);

        QuickItem itemSaveMe = dataManager.GetQuickItem("SaveMe");
        // 随机是否特价
        isSpecialChance = ((Random.value < itemSaveMe.discountChance) ? true :false);
        if(CNUIShowHelper.isAndroidPlatform)
        {
            isSpecialChance = false;
        }
        offerReason = anOfferReason;

        LevelStats levelStats = gameCtrl.levelStats;
        // Counts this opening in the level stats before anything else reads them.
        levelStats.SaveMePopupOpened();

        string _title = null;
        if (offerReason == SaveMe.SaveMeOfferReason.Percentage)
        {
            _title = LocalizationManager.GetTermTranslation("GAME_HELPER/SAVE_ME/NAME");
        }
        else
        {
            _title = LocalizationManager.GetTermTranslation("GAME_HELPER/SAVE_ME/NAME");

        }

        string _desc = LocalizationManager.GetTermTranslation("GAME_HELPER/SAVE_ME/NAME");
        string _dismissButtonLabel = LocalizationManager.GetTermTranslation("BUTTON/SKIP");

        // Video Button
        bool shouldShowRewardVideoButton = ShouldShowRewardVideoButton(gameCtrl.leftPercent,
            levelStats.saveMeAppearCountBeforeLevelFailOrComplete);

        Vector3 tmpVec;
        // Colliders grow by 1.25 in x and 1.8 in y, so a 2 by 1 collider becomes 2.5 by 1.8. The
        // purchase button is enlarged whether or not the video button appears.
        Vector2 ChangeColliderSizeBy = new Vector2(1.25f, 1.8f);
        var BoxColliderVideoButton = purchaseButton.GetComponent<BoxCollider2D>();
        tmpVec = BoxColliderVideoButton.size;
        tmpVec.x *= ChangeColliderSizeBy.x;
        tmpVec.y *= ChangeColliderSizeBy.y;
        BoxColliderVideoButton.size = tmpVec;
        if (shouldShowRewardVideoButton ==  true)
        {
            rewardVideoButton.gameObject.SetActive(true);
            rewardVideoButton.SetText(LocalizationManager.GetTermTranslation("GAME_HELPER/SAVE_ME/BUTTON_REWARD_VIDEO"));
            var BoxColliderRewardVideoButton = rewardVideoButton.GetComponent<BoxCollider2D>();
            tmpVec = BoxColliderRewardVideoButton.size;
            tmpVec.x *= ChangeColliderSizeBy.x;
            tmpVec.y *= ChangeColliderSizeBy.y;
            BoxColliderRewardVideoButton.size = tmpVec;
            // 调整位置
            Vector3 tempVec = purchaseButton.transform.position;
            tempVec.x = 1.4f;
            rewardVideoButton.transform.position = tempVec;

            tempVec.x *= -1;
            purchaseButton.transform.position = tempVec;
            LogRewardVideoEvent("ButtonAppear");
            isRewardedVideoActive = true;
        }
        else
        {
            rewardVideoButton.gameObject.SetActive(false);

            // Of the reasons the button can stay hidden, only an unready ad is logged.
            if (!adManager.isRewardedVideoReady)
            {
                LogRewardVideoEvent("VideoNotReady");
            }
            isRewardedVideoActive = false;
        }

        InGameItemCost saveMeCost = dataManager.GetInGameItem(InGameItemKeys.GetSaveMeKey()).settings.cost;
        QuickItem item = dataManager.GetQuickItem("SaveMe");
        // Coin Cost Setting For IOS
        IOSHardCoinCostSetting(item);

        Init(gameCtrl, _title, _desc, _dismissButtonLabel, InGameItemKeys.GetSaveMeKey(), false, 
            CoinType.Currency, false);

        // Chance
        IAPSettings iAPSettings = null;
        float costAndroid = 0.10f;
        // The first purchase ever always uses the SaveMeFirst SKU and the special-price tag. 0.10
        // and 2.00 are fallbacks used only when no IAP settings are found.
        if(dataManager.saveMeFirstBuyCount == 0)
        {
            // 首次付费特价 之后就按抓特价逻辑
            costAndroid = 0.10f;
            iAPSettings = IAPSettings.GetSettings("SaveMeFirst");
            if(iAPSettings != null)
            {
                costAndroid = iAPSettings.GetSKUSettings(false).price;
            }
            specialPriceTag.SetActive(true);

            // Renaming the button changes the name that button handlers receive for this press.
            purchaseButton.buttonName = "SpecialPrice";
        }
        else
        {
            costAndroid = 2.00f;

            iAPSettings = IAPSettings.GetSettings("SaveMe");
            if (iAPSettings != null)
            {
                // The discount flag chooses the discounted SKU price over the regular one.
                costAndroid = iAPSettings.GetSKUSettings(isSpecialChance).price;
            }

            if(isSpecialChance)
            {
                specialPriceTag.SetActive(true);
                purchaseButton.buttonName = "SpecialPrice";
            }
            else
            {
                specialPriceTag.SetActive(false);   
                purchaseButton.buttonName = "Purchase";
            }
        }

        // The Android board is shown and the iOS board hidden on every Init, whatever the
        // platform.
        iOSBoard.SetActive(false);
        androidBoard.SetActive(true);
        SetPurchaseComponentsShow(costAndroid);

        // With the discount, both prices appear with two decimals, e.g. 0.99 as the discount and
        // the regular SKU price beside it; otherwise only the single price is shown.
        if (isSpecialChance)
        {
            originPrice.SetActive(true);
            discountPriceLable.text = costAndroid.ToString("0.00");
            originPriceLable.text = iAPSettings.GetSKUSettings(false).price.ToString("0.00");
        }
        else
        {
            originPrice.SetActive(false);
            discountPriceLable.text = costAndroid.ToString("0.00");
        }
        // End

        if(UReplayKit.IsRecording == true)
        {
            // The video button is also hidden while UReplayKit reports recording, matching the
            // check in ShouldShowRewardVideoButton.
            rewardVideoButton.gameObject.SetActive(false);
        }

        ShowButtonTwinkle();

        SetPriceLabelTxt();
    }

    /// <summary>
    /// IOS 玩家已有道具情况下 支付的游戏币弹窗显示
    /// </summary>
    /// <param name="item">Item.</param>
    void IOSHardCoinCostSetting(QuickItem item)
    {
        hardCoinCost = item.settings.costOriginal;
        // 活动
        if (useSpecialCost)
        {
            hardCoinCost = item.settings.cost;
        }
        // End
        hasEnoughCoin = dataManager.hardCoin >= hardCoinCost;
    }

    /// <summary>
    /// Sets the price label text.
    /// </summary>
    void SetPriceLabelTxt()
    {
        // The iOS label reads as free; the Android labels and the hard-coin price on
        // purchaseButton are filled below.
        iOSPriceLabel.text = LocalizationManager.GetTermTranslation("BUTTON/FREE");

        // Android
        InitPurchaseButtonLabel();
        purchaseButton.SetPrice(hardCoinCost, CoinType.Hard);
    }

    void ShowButtonTwinkle()
    {
        print("ShowButtonTwinkle");
        // The tint is a uniform grey at 0.45 on each channel, passed to the twinkle animation on
        // the video button's background.
        float twickleValue = 0.45f;
        Utils.ShowButtonTwinkleAnim(rewardVideoButton.bg, new Color(twickleValue, twickleValue, twickleValue), AnimationComplete);
    }

    void AnimationComplete()
    {
    }

    /// <summary>
    /// Returns false while no revive index remains, during recording, or when video ads are absent
    /// or disabled. Otherwise it rolls Random.value against rewardRevieveChance, so each call,
    /// including every SetInterractions, rolls again.
    /// </summary>
    bool ShouldShowRewardVideoButton(float leftShapePercent, int saveMeCountBeforeLevelFailed)
    {
        // chance
        if(DataManager.Instance.rewardRevieveMaxIndex <= 0)
        {
            return false;
        }
        if(UReplayKit.IsRecording == true)
        {
            return false;
        }
        if(Yodo1SDK.HasVideoAds == false)
        {
            return false;
        }
        if(Yodo1SDK.IsVideoAdsEnabled == false)
        {
            return false;
        }

        if (Random.value < dataManager.adSettings.rewardRevieveChance)
        {
            return true;
        }
        return false;
    }

    void ShowRewardedVideo()
    {
        // The current music setting is saved so the callback can restore it after the ad.
        isOldMusicOn = dataManager.isMusicEnabled;
        dataManager.isMusicEnabled = false;
        Yodo1SDK.CustomEvent("AD_Revive_Start", null, null);

        // Interactions stay off until the ad reports back; the failure branch turns them on again.
        SetInterractions(false);
        Yodo1SDK.ShowVideoAds(OnRewardedVideoDidFinish);
        LogRewardVideoEvent("Start");
    }

    /// <summary>
    /// On success it counts the reward view, tells the GameController the save-me was used, closes
    /// the popup and reports one SaveMe gained. On failure it only re-enables interactions and
    /// logs.
    /// </summary>
    void OnRewardedVideoDidFinish(bool isSuccess)
    {
        dataManager.isMusicEnabled = isOldMusicOn;
        Yodo1SDK.CustomEvent("AD_Revive_Finish", null, null);
        if (isSuccess)
        {
            Yodo1SDK.CustomEvent("AD_Revive_Reward", null, null);
            dataManager.userData.IncreaseSaveMeRewardVideoShowCount(true);
            gameController.OnSaveMeUsedOnHelperPopup(popup);
            ClosePopup();
            LogRewardVideoEvent("Complete");
            AnalyticsManager.GainResource(AnalyticsManager.ResourceCurrency.SaveMe, 1,
                                          AnalyticsManager.ResourceItemType.Reward, "VideoAd");
        }
        else
        {
            SetInterractions(true);
            Yodo1SDK.CustomEvent("AD_Revive_Faild", null, null);
            LogRewardVideoEvent("NotComplete");
        }
    }

    protected override void On_ButtonUp(Button button)
    {
        base.On_ButtonUp(button);

        switch (button.buttonName)
        {
            case "PlayRewardedVideo":
                // The revive index is spent before the ad starts, so an ad that doesn't complete
                // still uses one up.
                DataManager.Instance.MinusRewardRevieveCountIndex();
                ShowRewardedVideo();
                break;
        }
    }

    protected override bool CanUserDismissByTouch(GameObject gameObject)
    {
        return base.CanUserDismissByTouch(gameObject);
    }

    protected override void SetInterractions(bool enabled)
    {
        base.SetInterractions(enabled);
        // Even with interactions enabled, the video button is active only if a fresh
        // ShouldShowRewardVideoButton roll passes.
        rewardVideoButton.isActive = enabled &&
            ShouldShowRewardVideoButton(gameController.leftPercent, gameController.levelStats.saveMeAppearCountBeforeLevelFailOrComplete);
    }

    /// <summary>
    /// Disables interactions, then finishes the regular purchase through OnItemSuccesfulyPurchased.
    /// </summary>
    void OnPurchaseButtonPressed()
    {
        SetInterractions(false);
        Debug.Log(">>>>>>>>>>>>>> Save Me Purchase");
        OnItemSuccesfulyPurchased();
    }

    /// <summary>
    /// Same flow for the special-price button, differing only in its log line.
    /// </summary>
    void OnSpecialPurchaseButtonPressed()
    {
        SetInterractions(false);
        Debug.Log(">>>>>>>>>>>>>>SP Save Me Purchase");
        OnItemSuccesfulyPurchased();
    }
    void LogRewardVideoEvent(string eventName)
    {
        AnalyticsManager.LogEvent("Reward:SaveMe:WatchVideo:" + eventName);
    }

    #region  Event Handling

    /// <summary>
    /// After a save-me is used, the dismiss-after-use counter is reset to 0.
    /// </summary>
    protected override void OnItemSuccesfulyPurchased()
    {
        base.OnItemSuccesfulyPurchased();
        gameController.OnSaveMeUsedOnHelperPopup(popup);

        dataManager.userData.SaveMeOfferDismissCountAfterUse(0);
    }

    /// <summary>
    /// Each dismissal raises the counter by one, e.g. 2 becomes 3.
    /// </summary>
    protected override void OnItemPurchaseDismissed()
    {
        base.OnItemPurchaseDismissed();
        gameController.OnSaveMeDismissedOnHelperPopup(popup);

        UserData userData = dataManager.userData;
        userData.SaveMeOfferDismissCountAfterUse(userData.saveMeOfferDismissCountAfterUse + 1);
    }

    #endregion

    #region Purchase Components

    /// <summary>
    /// Android 弹出购买界面节点设置
    /// </summary>
    /// <param name="activeIndex">If set to <c>true</c> active index.</param>
    void SetPurchaseComponentActive(bool activeIndex)
    {
        // Android components
        componentCarriers.SetActive(activeIndex);
        // All three Android component groups are toggled together; SetPurchaseComponentsShow uses
        // this for the all-hidden cases.
        componentChannel.SetActive(activeIndex);
        componentCarriersAndChannel.SetActive(activeIndex);
    }

    /// <summary>
    /// Android 弹出购买界面节点设置
    /// </summary>
    void InitPurchaseButtonLabel()
    {
        // The carriers-only and combined groups share the same two terms.
        componentCarriersLabel.text = LocalizationManager.GetTermTranslation("STORE/PAY_MES");
        componentChannelLabel.text = LocalizationManager.GetTermTranslation("STORE/PAY_THIRD");
        componentCCCarriersLabel.text = LocalizationManager.GetTermTranslation("STORE/PAY_MES");
        componentCCChannelLabel.text = LocalizationManager.GetTermTranslation("STORE/PAY_THIRD");
    }

    /// <summary>
    /// 购买选项状态下的子节点设置
    /// //通过商品的数值设置opt、channel、但是应用要求必须显示opt
    /// </summary>
    /// <param name="cost">Cost.</param>
    void SetPurchaseComponentsShow(float cost)
    {
       	// A price below CNUIShowHelper's display threshold hides all components and skips the
       	// state lookup.
       	if (!CNUIShowHelper.IsPurchaseItemShow(cost))
        {
            // 价格太小不需要购买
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
            // This state shows the same carriers-only group as ShowCarriersBtn; unknown states
            // fall to default and leave the components as they were.
            case HardCoinBuyButtonShowState.ShowMainChannelCarriersBtn:
                componentCarriers.SetActive(true);
                componentChannel.SetActive(false);
                componentCarriersAndChannel.SetActive(false);
                break;
            case HardCoinBuyButtonShowState.ShowIOSPurchaseBtn:
            //意外值都隐藏按钮
                SetPurchaseComponentActive(false);
                break;
            default:
                break;
        }
    }

    #endregion
}
