/*
 * Builds the save-me offer popup shown during a level, with an optional rewarded-video button
 * beside the purchase button. Init picks the message from the offer reason, enlarges the button
 * colliders and decides on the video button through ShouldShowRewardVideoButton. It then calls the
 * base Init and afterwards overrides the shown price for a first purchase or a random discount. A
 * finished video, a purchase or a dismissal each report to the game controller, and the user's
 * dismiss counter resets on purchase and grows on dismissal.
 */
using UnityEngine;

public class SaveMeContent : GameHelperContent
{
    #region Fields
    AdManager adManager;

    /// <summary>
    /// Computed in Init from the save-me item cost; hasEnoughCoin is true only when that cost is in
    /// hard coins and the hard-coin balance covers it.
    /// </summary>
    private int hardCoinCost;
    private bool hasEnoughCoin;
    /// <summary>
    /// Records whether Init showed the video button.
    /// </summary>
    private bool isRewardedVideoActive;
    SaveMe.SaveMeOfferReason offerReason;


    // ----------------------------------------------------- 3.6.0 ui update ----------------------------------------------------------
    [Header("Linked Objects - Save Me")]
    public StandardButton rewardVideoButton;
    public Sprite hardCoin;
    public Sprite rmbCoin;

    /// <summary>
    /// Rolled once per Init against the quick item's discount chance.
    /// </summary>
    private bool isSpecialChance;
    public GameObject specialPriceTag;

    #endregion

    #region Unity Methods
    protected override void Awake()
    {
        base.Awake();

        adManager = AdManager.Instance;
    }

    public void Init(GameController gameCtrl, SaveMe.SaveMeOfferReason anOfferReason)
    {
        QuickItem quickItem1 = dataManager.GetQuickItem("SaveMe");

        // Random.value lies in [0, 1], so a discountChance of 0.25 gives the special price about
        // one time in four, and a chance of 0 or less never does.
        isSpecialChance = Random.value < quickItem1.discountChance ? true : false;
        offerReason = anOfferReason;

        var levelStats = gameCtrl.levelStats;
        levelStats.SaveMePopupOpened();

        string message = null;

        // Any reason other than Percentage or BoosterUsed falls through to the level-time title.
        if(offerReason == SaveMe.SaveMeOfferReason.Percentage)
            message = I2.Loc.LocalizationManager.GetTermTranslation("GAME_HELPER/SAVE_ME/SO_CLOSE");

        else if(offerReason == SaveMe.SaveMeOfferReason.BoosterUsed)
            message = I2.Loc.LocalizationManager.GetTermTranslation("GAME_HELPER/SAVE_ME/TITLE_BOOSTER_USED");

        else
            message = I2.Loc.LocalizationManager.GetTermTranslation("GAME_HELPER/SAVE_ME/TITLE_LEVEL_TIME");

        // Required translation strings
        string name = I2.Loc.LocalizationManager.GetTermTranslation("GAME_HELPER/SAVE_ME/NAME");
        string skip = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/SKIP");

        Vector3 scale;

        // Both button colliders grow by these factors, e.g. a 2 x 1 collider becomes 2.5 x 1.8.
        Vector2 colliderSizeUpdate_Mult = new Vector2(1.25f, 1.8f);

        BoxCollider2D purchaseCollider = purchaseButton.GetComponent<BoxCollider2D>();

        scale = purchaseCollider.size;
        scale.x *= colliderSizeUpdate_Mult.x;
        scale.y *= colliderSizeUpdate_Mult.y;

        purchaseCollider.size = scale;

        if (ShouldShowRewardVideoButton(gameCtrl.leftPercent, levelStats.saveMeAppearCountBeforeLevelFailOrComplete))
        {
            rewardVideoButton.gameObject.SetActive(true);
            rewardVideoButton.SetText(I2.Loc.LocalizationManager.GetTermTranslation("GAME_HELPER/SAVE_ME/BUTTON_REWARD_VIDEO"));

            BoxCollider2D rewardCollider = rewardVideoButton.GetComponent<BoxCollider2D>();

            scale = rewardCollider.size;
            scale.x *= colliderSizeUpdate_Mult.x;
            scale.y *= colliderSizeUpdate_Mult.y;

            rewardCollider.size = scale;

            // With the video button shown, the two buttons sit side by side: video at x = 1.4,
            // purchase at x = -1.4, both keeping the purchase button's original y and z.
            Vector3 locPos = purchaseButton.transform.localPosition;

            locPos.x = 1.4f;
            rewardVideoButton.transform.localPosition = locPos;

            locPos.x *= -1;
            purchaseButton.transform.localPosition = locPos;

            LogRewardVideoEvent("ButtonAppear");

            isRewardedVideoActive = true;
        }
        else
        {
            rewardVideoButton.gameObject.SetActive(false);

            // Only a video that is not ready is logged; a button hidden by the other checks is
            // not.
            if(!adManager.isRewardedVideoReady)
            {
                LogRewardVideoEvent("VideoNotReady");
            }

            isRewardedVideoActive = false;
        }

        InGameItemCost saveMeCost = dataManager.GetInGameItem(InGameItemKeys.GetSaveMeKey()).settings.cost;
        hardCoinCost = saveMeCost.cost;
        hasEnoughCoin = (saveMeCost.coinType == CoinType.Hard) && (dataManager.hardCoin >= hardCoinCost);

        // Init
        Init(gameCtrl, message, name, skip, InGameItemKeys.GetSaveMeKey(), argCoinType: CoinType.Currency);

        // Add discount
        if (dataManager.saveMeFirstBuyCount == 0)
        {
            // A user's first save-me purchase gets a fixed 0.1 price in the quick item's coin
            // type, which overrides the price set by the base Init and takes precedence over the
            // random discount.
            float priceNo = 0.1f;
            CoinType coinType1 = quickItem1.settings.coinType;

            purchaseButton.SetPriceWithPriceNumAndCoinType(priceNo, coinType1);

            specialPriceTag.SetActive(true);
            purchaseButton.buttonName = "SpecialPrice";

        }
        else
        {
            // Later offers show the quick item's own cost only when the roll in Init succeeded;
            // otherwise the base Init's price stays.
            if (isSpecialChance)
            {
                float priceNo = quickItem1.settings.cost;
                CoinType coinType1 = quickItem1.settings.coinType;

                purchaseButton.SetPriceWithPriceNumAndCoinType(priceNo, coinType1);

                specialPriceTag.SetActive(true);
                purchaseButton.buttonName = "SpecialPrice";
            }
            else
            {
                specialPriceTag.SetActive(false);
                purchaseButton.buttonName = "Purchase";
            }
        }
        // The coin icon is replaced on every path, including the undiscounted one.
        purchaseButton.coinIcon.sprite = rmbCoin;
    }

    /// <summary>
    /// Every check must pass: an ad is ready, the remaining percent is at or above the minimum,
    /// today's count is under the cap, and the chance roll succeeds. A minimum or cap of 0 or less
    /// disables that check. A chance of 1 or more always passes and 0 or less never does; with 0.3,
    /// the roll passes when it is at most 0.3, about 30% of the time.
    /// </summary>
    private bool ShouldShowRewardVideoButton(float leftShapePercent, int saveMeCountBeforeLevelFailed)
    {
        // Video is not ready
        if (!adManager.isRewardedVideoReady)
        {
            return false;
        }

        UserData userData = dataManager.userData;
        SaveMeSettings saveMeSettings = dataManager.saveMeSettings;

        // Min left percent is not satisfied
        if (saveMeSettings.rewardedVideoMinNeededPercentageToShow > 0 && leftShapePercent < saveMeSettings.rewardedVideoMinNeededPercentageToShow)
        {
            return false;
        }

        // Daily video limit for reward is not satisfied
        if (saveMeSettings.rewardedVideoDailyCap > 0 && userData.saveMeRewardVideoLastDayShowCount >= saveMeSettings.rewardedVideoDailyCap)
        {
            return false;
        }

        // Chance percentage to show reward video
        if (saveMeSettings.rewardedVideoOfferAppearChance < 1.0 && (saveMeSettings.rewardedVideoOfferAppearChance <= 0 || Random.Range(0.0f, 1.0f) > saveMeSettings.rewardedVideoOfferAppearChance))
        {
            return false;
        }

        // Reward video can be shown on save me offer
        return true;
    }
    #endregion

    #region Callbacks
    /// <summary>
    /// The buttons stay disabled until the ad callback arrives, so nothing can be bought while the
    /// video plays.
    /// </summary>
    private void ShowRewardedVideo()
    {
        SetInterractions(false);

        adManager.ShowRewardedVideo(OnRewardedVideoDidFinish);

        LogRewardVideoEvent("Start");

        GSSaveMeOfferResultAnalytics("adWatch");
    }

    /// <summary>
    /// Only a successful, fully watched video counts toward the daily cap and grants the save-me.
    /// Any other outcome re-enables the buttons that ShowRewardedVideo disabled.
    /// </summary>
    private void OnRewardedVideoDidFinish(AdManager.RewardedVideoStatus status, AdManager.RewardedVideoWatchStatus watchStatus)
    {
        // Rewarded video was watched completely
        if (status == AdManager.RewardedVideoStatus.Success && watchStatus == AdManager.RewardedVideoWatchStatus.Completed)
        {
            dataManager.userData.IncreaseSaveMeRewardVideoShowCount(true);

            gameController.OnSaveMeUsedOnHelperPopup(popup);

            ClosePopup();

            LogRewardVideoEvent("Complete");

            AnalyticsManager.GainResource(AnalyticsManager.ResourceCurrency.SaveMe, 1, AnalyticsManager.ResourceItemType.Reward, "VideoAd");
        }
        else
        {
            SetInterractions(true);
            LogRewardVideoEvent("NotComplete");
        }
    }
    #endregion

    #region Button Callback
    /// <summary>
    /// The base handling runs first; this override only adds the video button.
    /// </summary>
    protected override void On_ButtonUp(Button button)
    {
        base.On_ButtonUp(button);
        if (button.buttonName == "PlayRewardedVideo")
        {
            ShowRewardedVideo();
        }
    }
    #endregion

    #region Override Methods
    protected override bool CanUserDismissByTouch(GameObject gameObject)
    {
        return base.CanUserDismissByTouch(gameObject);
    }

    /// <summary>
    /// Extends the base toggle to the video button so it follows the other controls.
    /// </summary>
    protected override void SetInterractions(bool enabled)
    {
        base.SetInterractions(enabled);

        rewardVideoButton.isActive = enabled;
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Events are logged as Reward:SaveMe:WatchVideo:&lt;eventName&gt;.
    /// </summary>
    private void LogRewardVideoEvent(string eventName)
    {
        AnalyticsManager.LogEvent("Reward:SaveMe:WatchVideo:" + eventName);
    }

    private void GSSaveMeOfferResultAnalytics(string result)
    {
        var gsLevelEventForCurrentLevel = this.gameController.levelStats;
    }

    /// <summary>
    /// A purchase resets the dismiss counter to 0.
    /// </summary>
    protected override void OnItemSuccesfulyPurchased()
    {
        base.OnItemSuccesfulyPurchased();

        GSSaveMeOfferResultAnalytics("bought");

        gameController.OnSaveMeUsedOnHelperPopup(popup);

        dataManager.userData.SaveMeOfferDismissCountAfterUse(0);
    }

    /// <summary>
    /// Each dismissal adds one to the counter, e.g. 2 becomes 3, until a purchase resets it.
    /// </summary>
    protected override void OnItemPurchaseDismissed()
    {
        base.OnItemPurchaseDismissed();

        GSSaveMeOfferResultAnalytics("reject");
        gameController.OnSaveMeDismissedOnHelperPopup(popup);

        UserData userData = dataManager.userData;
        userData.SaveMeOfferDismissCountAfterUse(userData.saveMeOfferDismissCountAfterUse + 1);
    }
    #endregion
}
