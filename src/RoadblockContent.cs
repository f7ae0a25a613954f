/*
 * Drives the roadblock popup, which blocks further levels until a timer runs out, friends send
 * enough passes, or the player pays hard coins. Init caches the item, its cost and the shared
 * timer, starts a one-second polling coroutine if the timer is running, and calls UpdateContent,
 * which picks a layout from friend passes, timer state and the local purchase flag. If coins are
 * short, a purchase closes this popup and opens a coin-buy popup. The static coin-buy events then
 * re-enter PurchaseItem, and isWaitingCoinPurchase, coinBuyPopup and coinBuyInfoPopup carry that
 * detour until a server callback or a cancel clears them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using I2.Loc;

using Ixtefen;

public class RoadblockContent : PopupContent
{
    #region Fields
    private DataManager dataManager;
    private GameAPI gameAPI;

    /// <summary>
    /// The bare id is used for local data lookups and analytics; the prefixed form, built from the
    /// level mode and this id, is the one sent to the server.
    /// </summary>
    private string roadblockId;
    private string roadblockIdWithPrefix;
    private LevelMode levelMode;

    private InGameItem item;
    private InGameItemSettings itemSettings;
    /// <summary>
    /// Cached from itemSettings in Init; PurchaseItem and PurchaseViaCoinPopup read the coin type
    /// and amount from here.
    /// </summary>
    private InGameItemCost itemCost;

    /// <summary>
    /// Fetched from MainTimer by the item key; a result that is not an InGameItemTimer becomes null
    /// through the cast, and UpdateContent treats null like an expired timer.
    /// </summary>
    private InGameItemTimer timer;

    /// <summary>
    /// isTimerRunning means the countdown should be live; it stays true while isTimerPaused is set,
    /// so ResumeTimer knows to restart polling after the object is re-enabled.
    /// </summary>
    private bool isTimerRunning;
    private bool isTimerPaused;
    /// <summary>
    /// Set before the server answers, so UpdateContent deactivates the buttons meanwhile; the
    /// failure and error handlers reset it.
    /// </summary>
    private bool isPurchased;

    // if user reach to server-purchase point, open coin buys popup 
    // so wait for purchase operation completation
    private bool isWaitingCoinPurchase;
    private CoinBuyPopupContent coinBuyPopup;
    private Popup coinBuyInfoPopup;

    /// <summary>
    /// Only NotEnoughCoin leads to the coin-buy popup; Error covers both a request that could not
    /// start and a soft-coin price, which PurchaseItem refuses.
    /// </summary>
    private enum PurchaseStatus
    {
        Purchased,
        WaitingForServer,
        NotEnoughCoin,
        Error
    }

    [Header("Linked Objects")]
    public TMPro.TextMeshPro labelTitle;
    public TMPro.TextMeshPro labelDesc;

    [Space(10)]
    public PlayerAvatarWithCheck[] avatars;

    [Space(10)]
    public TMPro.TextMeshPro labelTimerTitle;

    [Space(10)]
    public TMPro.TextMeshPro labelTimerDay;
    public TMPro.TextMeshPro labelTimerHour;
    public TMPro.TextMeshPro labelTimerMin;

    [Space(10)]
    public TMPro.TextMeshPro labelTimerDayText;
    public TMPro.TextMeshPro labelTimerHourText;
    public TMPro.TextMeshPro labelTimerMinText;

    [Space(10)]
    public StandardButton buttonAskFriends;
    public StandardButton buttonAskFriendsOff;
    public PurchaseButton buttonPurchase;
    public StandardButton buttonUnlock;

    [Header("Sprites")]
    public Sprite roadblockIconSprite;
    #endregion

    #region Unity Methods
    void Awake()
    {
        dataManager = DataManager.Instance;
        gameAPI = GameAPI.Instance;
    }

    /// <summary>
    /// Relies on dataManager and gameAPI cached in Awake. Polling starts only if the shared timer
    /// is already running; otherwise the countdown labels are left to UpdateContent.
    /// </summary>
    public void Init(string aRoadblockId, LevelMode aLevelMode)
    {
        roadblockId = aRoadblockId;
        levelMode = aLevelMode;
        roadblockIdWithPrefix = Roadblock.GetRoadblockIdWithPrefix(levelMode, roadblockId);

        item = dataManager.GetRoadblockItem(levelMode);
        itemSettings = item.settings;
        itemCost = itemSettings.cost;

        timer = MainTimer.Instance.GetTimer(itemSettings.key) as InGameItemTimer;

        // Required translations
        popup.SetTitleText(LocalizationManager.GetTermTranslation("ROADBLOCK/TITLE"));
        labelTitle.text = LocalizationManager.GetTermTranslation("ROADBLOCK/UNLOCK_MORE_LEVELS");
        labelTimerTitle.text = LocalizationManager.GetTermTranslation("ROADBLOCK/UNLOCKS_IN");
        labelTimerDayText.text = LocalizationManager.GetTermTranslation("ROADBLOCK/DAYS");
        labelTimerHourText.text = LocalizationManager.GetTermTranslation("ROADBLOCK/HOURS");
        labelTimerMinText.text = LocalizationManager.GetTermTranslation("ROADBLOCK/MINUTES");
        buttonAskFriends.text = LocalizationManager.GetTermTranslation("ROADBLOCK/ASK_FRIENDS");

        if (timer != null && timer.isRunning)
            StartTimer();

        UpdateContent();
        LogEvent("Open");
    }
    #endregion

    #region Timer Methods
    /// <summary>
    /// Polls the shared timer once a second on unscaled time, so a zero time scale does not freeze
    /// the countdown. It is started and stopped by its string name because Unity's
    /// StopCoroutine(string) only stops coroutines started with the string overload.
    /// </summary>
    IEnumerator CheckTimer()
    {
        while (true)
        {
            int day, hour, min;
            timer.GetTimeWithDay(out day, out hour, out min);

            SetTimerLabel(day, hour, min);

            // When time is up, polling stops and the content is rebuilt, which now falls into the
            // time-is-up branch and offers the free pass.
            if (timer.isTimeUp)
            {
                StopTimer();
                OnTimeIsUp();
            }

            // check again at next second
            yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(1));
        }
    }
    #endregion

    #region Content Methods
    /// <summary>
    /// Branches are checked in priority order: a full set of friend passes beats an expired or
    /// missing timer, which beats a pending purchase, and only the last branch shows the price. The
    /// first two branches swap the purchase and ask-friends buttons for the free unlock button and
    /// zero the countdown.
    /// </summary>
    void UpdateContent()
    {
        UpdateAvatars();

        if (dataManager.IsRoadblockPassFull(roadblockId, levelMode))
        {
            labelDesc.text = string.Format("<#ffd800>"
                + LocalizationManager.GetTermTranslation("ROADBLOCK/YOUR_FRIEND_HELPED") + "</color>"
                + "\\n\\n"
                + LocalizationManager.GetTermTranslation("ROADBLOCK/UNLOCK_FREE_TEXT"));
            labelDesc.lineSpacing = 0f;

            buttonPurchase.gameObject.SetActive(false);
            buttonAskFriends.gameObject.SetActive(false);
            buttonUnlock.gameObject.SetActive(true);
            buttonUnlock.text = LocalizationManager.GetTermTranslation("ROADBLOCK/FREE_PASS");

            SetTimerLabel(0, 0, 0);
        }

        // timer is null, we did not passed roadblock on this level
        // it may be bug but we will avoid them :)
        else if (timer == null || timer.isTimeUp)
        {
            labelDesc.text = string.Format("<#ffd800>"
                + LocalizationManager.GetTermTranslation("ROADBLOCK/TIME_IS_UP") + "</color>"
                + "\\n\\n"
                + LocalizationManager.GetTermTranslation("ROADBLOCK/UNLOCK_FREE_TEXT"));
            labelDesc.lineSpacing = 0f;

            buttonPurchase.gameObject.SetActive(false);
            buttonAskFriends.gameObject.SetActive(false);
            buttonUnlock.gameObject.SetActive(true);
            buttonUnlock.text = LocalizationManager.GetTermTranslation("ROADBLOCK/FREE_PASS");

            SetTimerLabel(0, 0, 0);
        }

        else if (isPurchased)
        {
            // While the server call is pending, the buttons stay visible but inactive and the
            // countdown shows zero.
            buttonPurchase.isActive = false;
            buttonAskFriends.isActive = false;

            SetTimerLabel(0, 0, 0);
        }

        else
        {
            // Buy coins option
            InGameItemCost gemCost = item.settings.cost;

            // Required Translations
            labelDesc.text = string.Format(LocalizationManager.GetTermTranslation("ROADBLOCK/GET_HELP_FROM_FRIEND_TEXT"), gemCost.cost);
            // The free-pass branches set line spacing to 0, so this branch has to set its own
            // value back.
            labelDesc.lineSpacing = 22f;
            buttonPurchase.text = LocalizationManager.GetTermTranslation("BUTTON/UNLOCK");
            buttonPurchase.SetPrice(gemCost);
        }
    }

    /// <summary>
    /// Fills the avatar slots in order with the non-empty friend ids. An empty id uses no slot, and
    /// the loop stops when the slots run out. For example, friends [a, "", b] with 3 slots fills
    /// slots 0 and 1 and clears slot 2; a null list clears every slot.
    /// </summary>
    private void UpdateAvatars()
    {
        List<string> friends = dataManager.GetRoadblockFriendPasses(roadblockId, levelMode);

        // add friend avatars
        int avatarIndex = 0;
        int avatarsCount = avatars.Length;
        if (friends != null)
        {
            for (int i = 0; i < friends.Count; ++i)
            {
                string fbId = friends[i];
                if (!string.IsNullOrEmpty(fbId))
                {
                    avatars[avatarIndex++].Init(fbId, 115, 115);
                }

                if (avatarIndex >= avatarsCount)
                    break;
            }
        }

        // clear rest of avatars...
        for (int i = avatarIndex; i < avatarsCount; ++i)
            avatars[i].Clear();
    }

    /// <summary>
    /// Unlike PauseTimer and ResumeTimer, these two set the running flag and leave isTimerPaused
    /// untouched.
    /// </summary>
    private void StartTimer()
    {
        isTimerRunning = true;

        StartCoroutine("CheckTimer");
    }

    private void StopTimer()
    {
        isTimerRunning = false;

        StopCoroutine("CheckTimer");
    }

    /// <summary>
    /// Does nothing unless the countdown is running and not already paused, so calling it from both
    /// OnDisable and OnDestroy stops the coroutine only once.
    /// </summary>
    private void PauseTimer()
    {
        if (!isTimerRunning || isTimerPaused)
            return;

        isTimerPaused = true;

        StopCoroutine("CheckTimer");
    }

    /// <summary>
    /// Restarts polling only for a countdown that PauseTimer paused; the first tick refreshes the
    /// labels at once.
    /// </summary>
    private void ResumeTimer()
    {
        if (!isTimerRunning || !isTimerPaused)
            return;

        isTimerPaused = false;

        StartCoroutine("CheckTimer");
    }

    /// <summary>
    /// D2 pads each value to two digits, e.g. 5 days, 3 hours and 0 minutes show as 05, 03 and 00.
    /// </summary>
    private void SetTimerLabel(int day, int hour, int min)
    {
        labelTimerDay.text = day.ToString("D2");
        labelTimerHour.text = hour.ToString("D2");
        labelTimerMin.text = min.ToString("D2");
    }

    private void OnTimeIsUp()
    {
        UpdateContent();
    }
    #endregion

    #region Purchase Methods
    /// <summary>
    /// Only a hard-coin shortfall opens the coin-buy detour. After a started request, the server
    /// callbacks finish the flow; an Error result has already gone through OnPurchaseError or the
    /// log.
    /// </summary>
    private void PurchaseButtonPressed()
    {
        PurchaseStatus status = PurchaseItem();

        if (status == PurchaseStatus.NotEnoughCoin)
        {
            PurchaseViaCoinPopup();
        }

        LogEvent("Select");
    }

    /// <summary>
    /// Checks the local hard-coin balance before asking the server. For example, a cost of 20 with
    /// 25 coins starts the request, while 15 coins returns NotEnoughCoin. OnCoinPurchaseCompleted
    /// calls this again after coins are bought.
    /// </summary>
    private PurchaseStatus PurchaseItem()
    {
        if (itemCost.coinType == CoinType.Hard)
        {
            if (itemCost.cost <= dataManager.hardCoin)
            {
                // Set purchase status locally
                isPurchased = true;

                bool isStared = gameAPI.BuyRoadBlockPassWithHardCoins(roadblockIdWithPrefix,
                    itemCost.cost, OnPurchaseSucceed, OnPurchaseFailed);

                // If the request could not start, the error path runs at once and resets the local
                // purchased flag.
                if (!isStared)
                    OnPurchaseError();

                return isStared ? PurchaseStatus.WaitingForServer : PurchaseStatus.Error;
            }
            else
            {
                return PurchaseStatus.NotEnoughCoin;
            }
        }
        else
        {
            Debug.LogWarning("User trying purchase Roadblock by Soft Coin!");
            return PurchaseStatus.Error;
        }
    }

    /// <summary>
    /// The amount requested is price minus balance, e.g. a cost of 20 with 12 coins asks the coin
    /// popup for 8. This popup closes with the coin popup queued next, and the waiting flag routes
    /// the later server callbacks to the coin popup.
    /// </summary>
    private void PurchaseViaCoinPopup()
    {
        if (itemCost.coinType == CoinType.Hard)
        {
            Popup hardCoinPopup = PopupManager.CreateHardCoinBuyPopup("RoadblockPopup", itemCost.cost - dataManager.hardCoin);

            coinBuyPopup = hardCoinPopup.content as CoinBuyPopupContent;

            coinBuyPopup.ItemWaitingForCoinPurchase();

            popup.SetNextPopup(hardCoinPopup);
            popup.Close(false, true);

            isWaitingCoinPurchase = true;
        }
        else
        {
            Popup softCoinPopup = PopupManager.CreateSoftCoinBuyPopup("RoadblockPopup", itemCost.cost - dataManager.softCoin);

            popup.SetNextPopup(softCoinPopup);
            popup.Close(false, true);

            isWaitingCoinPurchase = true;
        }
    }

    /// <summary>
    /// A direct purchase stops the countdown and closes this popup after half a second. In the
    /// detour, this popup is already closed, so the roadblock is added as one item to the info
    /// popup, the coin popup is told of the success, and this popup is destroyed. Both paths clear
    /// the detour state and report the spent coins.
    /// </summary>
    private void OnPurchaseSucceed(GameAPI.HTResult result)
    {
        if (!isWaitingCoinPurchase)
        {
            StopTimer();

            StartCoroutine(ClosePopup(0.5f));
        }

        else
        {
            if (coinBuyPopup != null)
            {
                var sprite = roadblockIconSprite;
                var badgeSettings = new IconBadgeSettings(IconBadgeType.ItemCount, 1);
                (coinBuyInfoPopup.content as ItemBuyInfoPopupContent).
                    AddItem(LocalizationManager.GetTermTranslation("ROADBLOCK/NAME"), sprite, badgeSettings, true);

                coinBuyPopup.ItemPurchaseSuccessfuly();
            }

            popup.Destroy();
        }

        ClearPurchaseStatus();

        LogEvent("PurchaseComplete");

        var currency = (itemCost.coinType == CoinType.Hard) ? AnalyticsManager.ResourceCurrency.HardCoin : AnalyticsManager.ResourceCurrency.SoftCoin;
        AnalyticsManager.LoseResource(currency, itemCost.cost, AnalyticsManager.ResourceItemType.RoadblockUnlock, roadblockId);
    }

    /// <summary>
    /// In the detour, this popup is queued behind the info popup so the player comes back to the
    /// roadblock. Resetting isPurchased lets UpdateContent show the price again.
    /// </summary>
    private void OnPurchaseFailed(GameAPI.HTResult result)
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
    /// Mirrors OnPurchaseFailed for a request that never reached the server, with its own analytics
    /// event.
    /// </summary>
    private void OnPurchaseError()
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
        isPurchased = false;

        LogEvent("PurchaseError");
    }

    /// <summary>
    /// Ends the detour. Every server outcome and a cancel call this, so a later direct purchase is
    /// not routed to an old coin popup.
    /// </summary>
    private void ClearPurchaseStatus()
    {
        isWaitingCoinPurchase = false;
        coinBuyPopup = null;
        coinBuyInfoPopup = null;
    }

    /// <summary>
    /// This static event handler runs after coins were bought in the coin-buy popup and retries the
    /// purchase with the new balance. The info popup is kept unless the retry returned Error, so
    /// OnPurchaseSucceed can add the roadblock to it.
    /// </summary>
    public void OnCoinPurchaseCompleted(Popup coinPopup, Popup infoPopup)
    {
        PurchaseStatus status = PurchaseItem();

        if (status != PurchaseStatus.Error)
        {
            coinBuyInfoPopup = infoPopup;
        }
    }

    /// <summary>
    /// Reopens this popup after the coin popup; the detour state stays set.
    /// </summary>
    public void OnCoinPurchaseFailed(Popup coinPopup, Popup infoPopup)
    {
        coinPopup.SetNextPopup(popup);
    }

    /// <summary>
    /// Abandons the detour and reopens this popup after the coin popup, unless the popup passed in
    /// is this one.
    /// </summary>
    public void OnCoinPurchaseCanceled(Popup coinPopup)
    {
        ClearPurchaseStatus();

        if (coinPopup != popup)
        {
            coinPopup.SetNextPopup(popup);
        }
    }

    /// <summary>
    /// Creates a new error popup; the local variable is that error popup, not the roadblock popup
    /// field.
    /// </summary>
    private void ShowErrorPopup()
    {
        Popup popup = PopupManager.CreateError();
        popup.Show(true, true);
    }
    #endregion

    #region Callback Methods
    /// <summary>
    /// Unlock is the free-pass button that UpdateContent shows; pressing it only closes the popup
    /// and makes no purchase.
    /// </summary>
    private void On_ButtonUp(Button button)
    {
        string buttonName = button.buttonName;
        switch (buttonName)
        {
            case "Purchase":
                PurchaseButtonPressed();
                break;
            case "Unlock":
                popup.Close(true, true);
                break;
        }
    }

    /// <summary>
    /// The popup's buttons stay off during the delay, so no other press can land before the popup
    /// closes.
    /// </summary>
    IEnumerator ClosePopup(float delay)
    {
        popup.ChangeButtonStatus(false);

        yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));

        popup.Close(true, true);
    }

    /// <summary>
    /// Event names take the form Purchase:Roadblock:&lt;roadblockId&gt;:&lt;eventName&gt;.
    /// </summary>
    void LogEvent(string eventName)
    {
        AnalyticsManager.LogEvent("Purchase:Roadblock:" + roadblockId + ":" + eventName);
    }
    #endregion

    #region Override Methods
    public override void OnButtonStatusChanged(bool enabled)
    {
        buttonAskFriends.isActive = enabled;
        buttonPurchase.isActive = enabled;
        buttonUnlock.isActive = enabled;
    }

    public override void OnCloseButtonPressed()
    {
        base.OnCloseButtonPressed();

        LogEvent("Close");
    }
    #endregion

    #region Events
    /// <summary>
    /// Re-fetches the shared timer for the new user. If this object is paused, only the running
    /// flag is set, and ResumeTimer starts polling when the object is re-enabled.
    /// </summary>
    private void OnUserChanged(string playerId, UserData userData)
    {
        if (!isTimerPaused && isTimerRunning)
            StopTimer();

        timer = MainTimer.Instance.GetTimer(itemSettings.key) as InGameItemTimer;

        if (timer != null && timer.isRunning)
        {
            if (!isTimerPaused)
                StartTimer();
            else
                isTimerRunning = true;
        }

        UpdateContent();
    }

    /// <summary>
    /// Only events for this popup's level mode and roadblock id refresh the content; the
    /// friend-pass handler below uses the same filter.
    /// </summary>
    private void OnRoadblockUnlocked(LevelMode aLevelMode, string aRoadblockId)
    {
        if (levelMode == aLevelMode && roadblockId == aRoadblockId)
        {
            UpdateContent();
        }
    }

    private void OnRoadblockFriendPassReceived(LevelMode aLevelMode, string aRoadblockId)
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
    /// Resumes a countdown that OnDisable paused, then subscribes. Every enabled instance receives
    /// the static coin-buy events.
    /// </summary>
    void OnEnable()
    {
        ResumeTimer();

        EventManager.OnUserChanged += OnUserChanged;
        EventManager.OnRoadblockUnlocked += OnRoadblockUnlocked;
        EventManager.OnRoadblockFriendPassReceived += OnRoadblockFriendPassReceived;

        // coin buy popup actions
        CoinBuyPopupContent.OnPurchaseCompleted += OnCoinPurchaseCompleted;
        CoinBuyPopupContent.OnPurchaseFailed += OnCoinPurchaseFailed;
        CoinBuyPopupContent.OnPurchaseCanceled += OnCoinPurchaseCanceled;

        GSEventManager.OnFacebookAuthChange += OnFacebookStatusChange;
        GSEventManager.OnFacebookLoginPossibleChanged += OnFacebookStatusChange;
    }

    /// <summary>
    /// Removing a handler that is not subscribed does nothing for C# events, so repeating the
    /// unsubscribe in OnDestroy is harmless.
    /// </summary>
    void OnDisable()
    {
        PauseTimer();
        UnsubscribeEvent();
    }

    void OnDestroy()
    {
        PauseTimer();
        UnsubscribeEvent();
    }

    private void UnsubscribeEvent()
    {
        EventManager.OnUserChanged -= OnUserChanged;
        EventManager.OnRoadblockUnlocked -= OnRoadblockUnlocked;
        EventManager.OnRoadblockFriendPassReceived -= OnRoadblockFriendPassReceived;

        // coin buy popup actions
        CoinBuyPopupContent.OnPurchaseCompleted -= OnCoinPurchaseCompleted;
        CoinBuyPopupContent.OnPurchaseFailed -= OnCoinPurchaseFailed;
        CoinBuyPopupContent.OnPurchaseCanceled -= OnCoinPurchaseCanceled;

        GSEventManager.OnFacebookAuthChange -= OnFacebookStatusChange;
        GSEventManager.OnFacebookLoginPossibleChanged -= OnFacebookStatusChange;
    }
    #endregion
}
