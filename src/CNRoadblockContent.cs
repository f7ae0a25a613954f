/*
 * Runs the roadblock popup that stands before more levels. Init reads the roadblock's star
 * requirement and cost, then shows either a free-pass Unlock button (enough stars) or a Purchase
 * button. UpdateContent redraws the text and buttons when user, matching roadblock or Facebook
 * events arrive. Purchase tries a hard-coin buy through GameAPI; if the balance is short, this
 * popup hands over to a coin-buy popup and sets isWaitingCoinPurchase. The static
 * CoinBuyPopupContent events then re-enter PurchaseItem, and the server callbacks branch on that
 * flag to decide whether this popup or the coin popups show the result, before resetting the
 * shared purchase state.
 */
using System.Collections;
using Ixtefen;
using I2.Loc;
using TMPro;
using UnityEngine;

public class CNRoadblockContent : PopupContent
{
    /// <summary>
    /// Result of PurchaseItem. WaitingForServer means the GameAPI request went out and a callback
    /// decides the rest. NotEnoughCoin sends the caller to a coin-buy popup. Error covers a refused
    /// request or a non-hard-coin roadblock. Purchased is not returned by PurchaseItem.
    /// </summary>
    enum PurchaseStatus
    {
        Purchased,
        WaitingForServer,
        NotEnoughCoin,
        Error
    }

    DataManager dataManager;
    GameAPI gameAPI;

    /// <summary>
    /// Raw id used for data lookups, unlock events and analytics; the prefixed form below is the
    /// one sent to the server.
    /// </summary>
    string roadblockId;
    string roadblockIdWithPrefix;
    LevelMode levelMode;
    /// <summary>
    /// Set when a hard-coin request is sent and reset only by the failure and error callbacks;
    /// while set (and no full friend pass), UpdateContent keeps the Purchase button inactive.
    /// </summary>
    bool isPurchased;
    /// <summary>
    /// True from the hand-off to a coin-buy popup until ClearPurchaseStatus; the purchase callbacks
    /// use it to choose between handling the result here or through the coin popups.
    /// </summary>
    bool isWaitingCoinPurchase;
    /// <summary>
    /// Filled only on the hard-coin path of PurchaseViaCoinPopup; stays null for soft coins, so the
    /// callbacks skip coin-popup notifications then.
    /// </summary>
    CoinBuyPopupContent coinBuyPopup;
    /// <summary>
    /// Filled by OnCoinPurchaseCompleted when the retried purchase did not error.
    /// </summary>
    Popup coinBuyInfoPopup;
    /// <summary>
    /// Player's star total for the level mode, read once in Init and compared with
    /// roadBlockSettings.stars.
    /// </summary>
    int allStarsNumber;

    //RoadblockPopup
    [Header("Linked Objects")]
    public TextMeshPro labelTitle;
    public TextMeshPro labelDesc;
    public CNRoadLockBar roadLockBar;
    [Space(10)]
    public PurchaseButton buttonPurchase;
    public StandardButton buttonUnlock;
    [Header("Sprites")]
    public Sprite roadblockIconSprite;

    RoadblockSettings roadBlockSettings;

    /// <summary>
    /// Caches the singletons; Init and every later method read dataManager, so they must run after
    /// Awake.
    /// </summary>
    void Awake()
    {
        dataManager = DataManager.Instance;
        gameAPI = GameAPI.Instance;
    }

    /// <summary>
    /// Must be called before any other use. Every other method reads the settings, ids and mode
    /// stored here.
    /// </summary>
    public void Init(string aRoadblockId, LevelMode aLevelMode)
    {
        AnalyzeManager.SendAnalyzeWithLimitTimes("Tutorial_CheckPost");
        roadBlockSettings = dataManager.GetRoadblockSettings(aRoadblockId);
        allStarsNumber = dataManager.GetStarsAmount(aLevelMode);

        roadblockId = aRoadblockId;
        levelMode = aLevelMode;
        roadblockIdWithPrefix = Roadblock.GetRoadblockIdWithPrefix(levelMode, roadblockId);
        popup.SetTitleText(LocalizationManager.GetTermTranslation("ROADBLOCK/TITLE"));
        labelTitle.text = LocalizationManager.GetTermTranslation("ROADBLOCK/UNLOCK_MORE_LEVELS");
        // UpdateContent runs before the star check below, so the button visibility chosen by that
        // check is what Init leaves in place.
        UpdateContent();

        // Example: 30 stars against a requirement of 30 shows only the free-pass Unlock button; 29
        // stars shows only Purchase.
        if (allStarsNumber >= roadBlockSettings.stars)
        {
            buttonPurchase.transform.gameObject.SetActive(false);
            buttonUnlock.transform.gameObject.SetActive(true);
            buttonUnlock.text = LocalizationManager.GetTermTranslation("ROADBLOCK/FREE_PASS");
        }
        else
        {
            buttonPurchase.transform.gameObject.SetActive(true);
            buttonUnlock.transform.gameObject.SetActive(false);
        }
        roadLockBar.Init(allStarsNumber, roadBlockSettings.stars);

        LogEvent("Open");
    }

    // Update
    void UpdateContent()
    {
        if (dataManager.IsRoadblockPassFull(roadblockId, levelMode))
        {
            labelDesc.text = string.Format("<#ffd800>" + LocalizationManager.GetTermTranslation("ROADBLOCK/YOUR_FRIEND_HELPED") + "</color>\\n\\n" +
                                            LocalizationManager.GetTermTranslation("ROADBLOCK/UNLOCK_FREE_TEXT"));
            // This two-paragraph text uses line spacing 0; the single-paragraph texts below use
            // 22.
            labelDesc.lineSpacing = 0;

            buttonPurchase.gameObject.SetActive(false);
            buttonUnlock.gameObject.SetActive(true);
            buttonUnlock.text = LocalizationManager.GetTermTranslation("ROADBLOCK/FREE_PASS");
        }
        else if (isPurchased)
        {
            buttonPurchase.isActive = false;
        }
        else
        {
            if (allStarsNumber < roadBlockSettings.stars)
            {
                // The term receives the missing stars and the cost: with 18 of 25 stars and cost
                // 40 it is filled with 7 and 40.
                labelDesc.text = string.Format(LocalizationManager.GetTermTranslation("ROADBLOCK/GET_HELP_FROM_FRIEND_TEXT"),
                                               roadBlockSettings.stars - allStarsNumber, roadBlockSettings.cost);
                labelDesc.lineSpacing = 22;
            }
            else
            {
                labelDesc.text = LocalizationManager.GetTermTranslation("ROADBLOCK/UNLOCK_FREE_TEXT");
                labelDesc.lineSpacing = 22;
            }

            buttonPurchase.text = LocalizationManager.GetTermTranslation("BUTTON/UNLOCK");
            buttonPurchase.SetPriceWithPriceNumAndCoinType(roadBlockSettings.cost, roadBlockSettings.coinType);
        }
    }

    // Roadblock Pop Up
    void PurchaseButtonPressed()
    {
        PurchaseStatus purchaseStatus = PurchaseItem();
        if (purchaseStatus == PurchaseStatus.NotEnoughCoin)
        {
            PurchaseViaCoinPopup();
        }

		LogEvent("Select");
    }

    /// <summary>
    /// Only hard-coin roadblocks can be bought. It compares the cost with the current hard-coin
    /// balance and, if that is enough, sends the GameAPI request whose callbacks finish the flow.
    /// It runs from the Purchase button and again from OnCoinPurchaseCompleted after a top-up.
    /// </summary>
    PurchaseStatus PurchaseItem()
    {
        // Buying RoadblockPass with gem
        if (roadBlockSettings.coinType == CoinType.Hard)
        {
            if (roadBlockSettings.cost <= dataManager.hardCoin)
            {
                // Set before the request so that an UpdateContent fired while waiting keeps the
                // button inactive.
                isPurchased = true;
                bool status = gameAPI.BuyRoadBlockPassWithHardCoins(roadblockIdWithPrefix, 
                                                                    roadBlockSettings.cost,
                                                                    OnPurchaseSucceed, 
                                                                    OnPurchaseFailed);
                // A false return runs the error path at once and reports Error to the caller.
                if (!status)
                {
                    OnPurchaseError();
                }
                return status == true ? PurchaseStatus.WaitingForServer : PurchaseStatus.Error;
            }
            // Example: cost 40 with 25 hard coins returns NotEnoughCoin, and PurchaseViaCoinPopup
            // then asks for the difference, 15.
            return PurchaseStatus.NotEnoughCoin;
        }

        // A soft-coin roadblock is refused here, even though PurchaseViaCoinPopup can still open a
        // soft-coin buy popup for it.
        Debug.LogWarning("User trying purchase Roadblock by Soft Coin!");
        return PurchaseStatus.Error;
    }

    /// <summary>
    /// Opens a coin-buy popup for the shortfall (cost minus current balance), chains it as this
    /// popup's next popup and closes this one. The flag tells the callbacks that the purchase now
    /// continues through the CoinBuyPopupContent events.
    /// </summary>
    void PurchaseViaCoinPopup()
    {
        if (roadBlockSettings.coinType == CoinType.Hard)
        {
            Popup hardCoinBuyPopup = PopupManager.CreateHardCoinBuyPopup("RoadblockPopup",
                                            roadBlockSettings.cost - dataManager.hardCoin);

            // Keeping the hard-coin content lets the callbacks later tell it whether the roadblock
            // purchase succeeded or failed.
            coinBuyPopup = (CoinBuyPopupContent)hardCoinBuyPopup.content;
            coinBuyPopup.ItemWaitingForCoinPurchase();
            popup.SetNextPopup(hardCoinBuyPopup);
            popup.Close(false, true);

            isWaitingCoinPurchase = true;
        }
        else
        {
            Popup softCoinBuyPopup = PopupManager.CreateSoftCoinBuyPopup("RoadblockPopup",
                                            roadBlockSettings.cost - dataManager.softCoin);
            popup.SetNextPopup(softCoinBuyPopup);
            popup.Close(false, true);
            isWaitingCoinPurchase = true;
        }
    }

    /// <summary>
    /// Server success. For a direct buy it closes this popup after 0.5 s. After a top-up it adds
    /// the roadblock to the info popup, reports success to the coin popup and destroys this popup.
    /// Both paths then clear the purchase state, record the unlock and report the spent currency.
    /// </summary>
    void OnPurchaseSucceed(GameAPI.HTResult result)
    {
        if (!isWaitingCoinPurchase)
        {
            // ClosePopup disables this popup's buttons before the delay, so nothing can be pressed
            // twice.
            StartCoroutine(ClosePopup(0.5f));
        }
        else
        {
            if (coinBuyPopup != null)
            {
                // The badge shows an item count of 1 for the single roadblock pass.
                IconBadgeSettings badgeSettings = new IconBadgeSettings(IconBadgeType.ItemCount, 1);
                ((ItemBuyInfoPopupContent)coinBuyInfoPopup.content).AddItem(LocalizationManager.GetTermTranslation("ROADBLOCK/NAME"),
                                                                             roadblockIconSprite,
                                                                             badgeSettings, true);
                coinBuyPopup.ItemPurchaseSuccessfuly();
            }
            popup.Destroy();
        }
        // From here on, coinBuyPopup and coinBuyInfoPopup are null, so the rest uses only settings
        // and ids.
        ClearPurchaseStatus();
        dataManager.userData.RoadblockUnlocked(levelMode, roadblockId);
        LogEvent("PurchaseComplete");
        // Soft coin is mapped here too, though PurchaseItem only sends hard-coin requests.
        AnalyticsManager.ResourceCurrency coin = roadBlockSettings.coinType == CoinType.Hard
                                                 ? AnalyticsManager.ResourceCurrency.HardCoin
                                                 : AnalyticsManager.ResourceCurrency.SoftCoin;
        AnalyticsManager.LoseResource(coin, roadBlockSettings.cost,
                                      AnalyticsManager.ResourceItemType.RoadblockUnlock,
                                      roadblockId);
    }

    /// <summary>
    /// Server failure. A direct buy shows a generic error popup. After a top-up, the info popup is
    /// pointed back at this popup and the coin popup is told the item failed. isPurchased is reset
    /// so the next UpdateContent shows the price again.
    /// </summary>
    void OnPurchaseFailed(GameAPI.HTResult result)
    {
        if (!isWaitingCoinPurchase)
        {
            ShowErrorPopup();
        }
        else
        {
            if (coinBuyPopup != null)
            {
                if (coinBuyInfoPopup != null)
                {
                    coinBuyInfoPopup.SetNextPopup(popup);
                }
                coinBuyPopup.ItemPurchaseFailed();
            }
        }

        ClearPurchaseStatus();
        isPurchased = false;
        LogEvent("PurchaseFail");
    }

    /// <summary>
    /// Same branching as OnPurchaseFailed, but called directly from PurchaseItem when GameAPI
    /// refuses the request, and logged as PurchaseError.
    /// </summary>
    void OnPurchaseError()
    {
        if (!isWaitingCoinPurchase)
        {
            ShowErrorPopup();
        }
        else
        {
            if (coinBuyPopup) { coinBuyPopup.ItemPurchaseFailed(); }
            if (coinBuyInfoPopup) { coinBuyInfoPopup.SetNextPopup(popup); }
        }

        ClearPurchaseStatus();
        isPurchased = false;
        LogEvent("PurchaseError");
    }

    /// <summary>
    /// Resets the hand-off state only; isPurchased is left alone and reset by the failure paths
    /// themselves.
    /// </summary>
    void ClearPurchaseStatus()
    {
        isWaitingCoinPurchase = false;
        coinBuyPopup = null;
        coinBuyInfoPopup = null;
    }

    /// <summary>
    /// Raised through a static event after coins were bought. It retries PurchaseItem with the new
    /// balance and keeps the info popup only when the retry did not return Error.
    /// </summary>
    public void OnCoinPurchaseCompleted(Popup coinPopup, Popup infoPopup)
    {
        PurchaseStatus purchaseStatus = PurchaseItem();
        if (purchaseStatus != PurchaseStatus.Error)
        {
            coinBuyInfoPopup = infoPopup;
        }
    }

    public void OnCoinPurchaseFailed(Popup coinPopup, Popup infoPopup)
    {
        // Chains back to this popup so the player returns to the roadblock offer after a failed
        // coin buy.
        coinPopup.SetNextPopup(popup);
    }

    /// <summary>
    /// Drops the hand-off state. The comparison stops a popup from being made its own next popup.
    /// </summary>
    public void OnCoinPurchaseCanceled(Popup coinPopup)
    {
        ClearPurchaseStatus();
        if (coinPopup != popup)
        {
            coinPopup.SetNextPopup(popup);
        }
    }

    void ShowFriendPopup()
    {
    }

    void ShowErrorPopup()
    {
        Popup errorPopup = PopupManager.CreateError();
        errorPopup.Show(true, true);
    }

    /// <summary>
    /// Dispatch by buttonName. Unlock records the roadblock as opened through a "PASS" unlock and
    /// closes the popup without any coin purchase.
    /// </summary>
    void On_ButtonUp(Button button)
    {
        string buttonName = button.buttonName;

        if (buttonName == "Purchase")
        {
            PurchaseButtonPressed();
        }
        else if (buttonName == "AskFriends")
        {
            ShowFriendPopup();
        }
        else if (buttonName == "Unlock")
        {
            AnalyzeManager.SendAnalyzeWithLimitTimes("Tutorial_FreePass", -1);
            dataManager.RoadblockUnlocked(levelMode, roadblockId, "PASS");
            popup.Close(true, true);
        }
    }

    /// <summary>
    /// The wait ignores the time scale, so the close happens after the delay even when game time is
    /// slowed or stopped.
    /// </summary>
    IEnumerator ClosePopup(float delay)
    {
        popup.ChangeButtonStatus(false);
        yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));
        popup.Close(true, true);
    }

    /// <summary>
    /// Event names take the form Purchase:Roadblock:&lt;roadblockId&gt;:&lt;eventName&gt;, e.g.
    /// ...:Open or ...:PurchaseComplete.
    /// </summary>
    void LogEvent(string eventName)
    {
        AnalyticsManager.LogEvent("Purchase:Roadblock:" + roadblockId + ":" + eventName);
    }

    #region PopupContent Methods

    /// <summary>
    /// Mirrors the popup's button state onto both the Purchase and Unlock buttons.
    /// </summary>
    public override void OnButtonStatusChanged(bool enabled)
    {
        buttonPurchase.isActive = enabled;
        buttonUnlock.isActive = enabled;  
    }

    public override void OnCloseButtonPressed()
    {
        base.OnCloseButtonPressed();
        LogEvent("Close");
    }

    #endregion

    #region Event Handling

    void OnUserChanged(string playerId, UserData userData)
    {
        UpdateContent();
    }

    /// <summary>
    /// Unlock events for another level mode or roadblock id are ignored.
    /// </summary>
    void OnRoadblockUnlocked(LevelMode aLevelMode, string aRoadblockId)
    {
        if (levelMode == aLevelMode && roadblockId == aRoadblockId)
        {
            UpdateContent();
        }
    }

    /// <summary>
    /// Friend-pass events are filtered the same way; a matching one can switch UpdateContent into
    /// the free-pass state.
    /// </summary>
    void OnRoadblockFriendPassReceived(LevelMode aLevelMode, string aRoadblockId)
    {
        if (levelMode == aLevelMode && roadblockId == aRoadblockId)
        {
            UpdateContent();
        }
    }

    void OnFacebookStatusChange(bool status)
    {
        UpdateContent();
    }

    /// <summary>
    /// Every handler added here is removed in UnsubscribeEvent, which both OnDisable and OnDestroy
    /// call; removing a delegate that is not subscribed does nothing in C#, so the second call has
    /// no effect.
    /// </summary>
    void OnEnable()
    {
        EventManager.OnUserChanged += new EventManager.UserChangeAction(OnUserChanged);
        EventManager.OnRoadblockUnlocked += new EventManager.RoadblockAction(OnRoadblockUnlocked);
        EventManager.OnRoadblockFriendPassReceived += new EventManager.RoadblockAction(OnRoadblockFriendPassReceived);
        // These CoinBuyPopupContent events are static, so any enabled roadblock popup receives
        // coin-purchase results.
        CoinBuyPopupContent.OnPurchaseCompleted += new CoinBuyPopupContent.PurchaseAction(OnCoinPurchaseCompleted);
        CoinBuyPopupContent.OnPurchaseFailed += new CoinBuyPopupContent.PurchaseAction(OnCoinPurchaseFailed);
        CoinBuyPopupContent.OnPurchaseCanceled += new CoinBuyPopupContent.PurchaseCancelAction(OnCoinPurchaseCanceled);
        GSEventManager.OnFacebookAuthChange += OnFacebookStatusChange;
        GSEventManager.OnFacebookLoginPossibleChanged += OnFacebookStatusChange;
    }

    void OnDisable()
    {
        UnsubscribeEvent();
    }

    void OnDestroy()
    {
        UnsubscribeEvent();
    }

    void UnsubscribeEvent()
    {
        EventManager.OnUserChanged -= new EventManager.UserChangeAction(OnUserChanged);
        EventManager.OnRoadblockUnlocked -= new EventManager.RoadblockAction(OnRoadblockUnlocked);
        EventManager.OnRoadblockFriendPassReceived -= new EventManager.RoadblockAction(OnRoadblockFriendPassReceived);
        CoinBuyPopupContent.OnPurchaseCompleted -= new CoinBuyPopupContent.PurchaseAction(OnCoinPurchaseCompleted);
        CoinBuyPopupContent.OnPurchaseFailed -= new CoinBuyPopupContent.PurchaseAction(OnCoinPurchaseFailed);
        CoinBuyPopupContent.OnPurchaseCanceled -= new CoinBuyPopupContent.PurchaseCancelAction(OnCoinPurchaseCanceled);
        GSEventManager.OnFacebookAuthChange -= OnFacebookStatusChange;
        GSEventManager.OnFacebookLoginPossibleChanged -= OnFacebookStatusChange;
    }

    #endregion
}
