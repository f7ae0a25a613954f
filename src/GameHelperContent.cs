/*
 * Runs an in-game purchase prompt that offers one item, shows the player's progress bar, and lets
 * them buy, skip or dismiss. A subclass calls Init with the item key and texts. Button presses
 * reach PurchaseItem, which starts a server purchase with callbacks, reports Error, or reports
 * NotEnoughCoin so that PurchaseViaCoinPopup opens a coin shop. While that shop is open,
 * isWaitingCoinPurchase, coinBuyPopup and coinBuyInfoPopup hold shared state. A finished coin
 * purchase arrives through static CoinBuyPopupContent events and retries the item. The result
 * handlers read that state to close, show an error or hand off to the shop popups, then clear it.
 */
using System.Collections;
using UnityEngine;
using I2.Loc;
using Ixtefen;
using TMPro;

public class GameHelperContent : PopupContent
{
    [HeaderAttribute("Sprites")]
    public Sprite bambooSprite;
    public Sprite energySprite;

    [HeaderAttribute("Linked Objects")]
    public TextMeshPro titleLabel;
    public TargetPercentShowcase percentShowcase;
    public PurchaseButton purchaseButton;
    public StandardButton skipButton;
    public TextMeshPro skipLabel;

    [System.NonSerialized]
    public GameController gameController;

    protected DataManager dataManager;
    private GameAPI gameAPI;

    protected InGameItem inGameItem;
    /// <summary>
    /// Holds either the special or the normal cost of inGameItem, as chosen in Init. Its cost sets
    /// the shown price, and its coinType picks the shop in PurchaseViaCoinPopup.
    /// </summary>
    protected InGameItemCost inGameItemCost;
    protected bool useSpecialCost;
    protected string itemKey;
    /// <summary>
    /// True from opening a coin shop in PurchaseViaCoinPopup until ClearPurchaseStatus runs. The
    /// result handlers branch on it.
    /// </summary>
    private bool isWaitingCoinPurchase = false;
    /// <summary>
    /// Set only for the hard-coin shop. It stays null for the soft-coin shop, which the handlers
    /// then treat like having no shop.
    /// </summary>
    private CoinBuyPopupContent coinBuyPopup;
    /// <summary>
    /// The info popup handed over by OnCoinPurchaseCompleted. The success and failure handlers
    /// chain this popup onto it.
    /// </summary>
    private Popup coinBuyInfoPopup;

    /// <summary>
    /// WaitingForServer means the request was accepted and the outcome comes later through a
    /// callback. NotEnoughCoin makes the button handlers open a coin shop.
    /// </summary>
    private enum PurchaseStatus
    {
        Purchased,
        WaitingForServer,
        NotEnoughCoin,
        Error
    }

    private bool interactionEnabled = true;

    /// <summary>
    /// Used only for the price icon on the purchase button.
    /// </summary>
    private CoinType helperContentCoinType = CoinType.Currency;

    /// <summary>
    /// Caches the singletons before Init runs, since Init reads dataManager.
    /// </summary>
    protected virtual void Awake()
    {
        dataManager = DataManager.Instance;
        gameAPI = GameAPI.Instance;
    }

    /// <summary>
    /// Called by subclasses. It reads the item and its cost, then fills the title, progress bar,
    /// price and buttons. iconPosIndex is passed unchanged to the purchase button.
    /// </summary>
    protected void Init(GameController gameCtrl, string title, string purchaseButtonText, string skipButtonText, string inGameItemKey,
        bool useSpecialOffer = false, CoinType argCoinType = CoinType.Currency, bool iconPosIndex = false)
    {
        gameController = gameCtrl;
        itemKey = inGameItemKey;
        useSpecialCost = useSpecialOffer;
        helperContentCoinType = argCoinType;

        inGameItem = dataManager.GetInGameItem(inGameItemKey);
        inGameItemCost = useSpecialOffer ? inGameItem.settings.specialCost : inGameItem.settings.cost;
        if (inGameItem == null)
        {
            Debug.LogError("In Game Item has not set!");
        }
        titleLabel.text = title;

        // Normal mode shows shape progress against the target. Every other mode shows the
        // remaining hit points.
        if (gameCtrl.gameMode == GameController.GameMode.Normal)
        {
            percentShowcase.InitBambooBar(gameCtrl.shapePercent, gameCtrl.targetPercent);
        }
        else
        {
            percentShowcase.InitHitPointBar(gameCtrl.leftPercent);
        }

        purchaseButton.SetPriceWithPriceNumAndCoinType(inGameItemCost.cost, helperContentCoinType, iconPosIndex);
        purchaseButton.SetText(purchaseButtonText, iconPosIndex);
        // When purchase is forced, the skip button is hidden. OnEnterScreen then shows a skip
        // hint, and On_TouchDown lets a touch outside the buttons dismiss the popup.
        if (dataManager.basicSettings.forceUserToPurchase)
        {
            skipButton.gameObject.SetActive(false);
        }
        else
        {
            skipButton.gameObject.SetActive(true);
            skipButton.SetText(skipButtonText);
        }
        // Hidden here so the hint appears only once OnEnterScreen runs.
        skipLabel.gameObject.SetActive(false);
        popup.backgroundAlpha = 0.5f;
        LogEvent("Open");
    }

    /// <summary>
    /// Shared by the skip button, the back button and touch dismissal. It lets the subclass react,
    /// then closes the popup.
    /// </summary>
    private void Dismissed()
    {
        OnItemPurchaseDismissed();
        popup.Close(true, true);
    }

    protected virtual void SetInterractions(bool enabled)
    {
        interactionEnabled = enabled;
        purchaseButton.isActive = enabled;
        skipButton.isActive = enabled;
    }

    protected void ClosePopup()
    {
        popup.Close(true, true);
    }

    /// <summary>
    /// Waits in unscaled time, so the delay still passes when the game's time scale is zero.
    /// </summary>
    private IEnumerator ClosePopup(float delay)
    {
        yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));

        ClosePopup();
    }

    /// <summary>
    /// Disables the buttons before the purchase starts, so a second press cannot begin another
    /// purchase meanwhile.
    /// </summary>
    private void OnPurchaseButtonPressed(PayType type)
    {
        SetInterractions(false);
        PurchaseStatus status = PurchaseItem(type);
        if (status == PurchaseStatus.NotEnoughCoin)
        {
            PurchaseViaCoinPopup();
        }
        LogEvent("Select");
    }

    private void OnSpecialPurchaseButtonPressed(PayType type)
    {
        SetInterractions(false);
        PurchaseStatus status = PurchaseItem(type, true);
        if (status == PurchaseStatus.NotEnoughCoin)
        {
            PurchaseViaCoinPopup();
        }
        LogEvent("Select");
    }

    /// <summary>
    /// The SaveMe item goes through the currency purchase API, using the first-buy call while
    /// saveMeFirstBuyCount is zero. ExtraSlash is paid in hard coins after a local balance check.
    /// Any other key leaves success false and ends as Error.
    /// </summary>
    private PurchaseStatus PurchaseItem(PayType type, bool isSpecial = false)
    {
        bool success = false;
        if (itemKey == InGameItemKeys.GetSaveMeKey())
        {
            if (dataManager.saveMeFirstBuyCount == 0)
            {
                success = gameAPI.BuySaveMeFirstWithCurrency(OnAndroidPurchaseComplete);
            }
            else
            {
                success = gameAPI.BuySaveMeWithCurrency(isSpecial, OnAndroidPurchaseComplete, type);
            }
        }
        else if (itemKey == InGameItemKeys.GetBoosterKey(BoosterType.ExtraSlash))
        {
            // The price comes from the quick item, not from inGameItemCost: costOriginal normally,
            // and cost when special.
            QuickItem saveMeQuickItem = dataManager.GetQuickItem(itemKey);
            int price = -1;
            if (saveMeQuickItem != null)
            {
                price = saveMeQuickItem.settings.costOriginal;
                if (isSpecial)
                {
                    price = saveMeQuickItem.settings.cost;
                }
            }

            // A price of -1 means no quick item was found.
            if (price == -1) { return PurchaseStatus.Error; }

            // Example: a price of 40 with 25 hard coins returns NotEnoughCoin, and no request is
            // sent.
            if (price > dataManager.hardCoin)
            {
                return PurchaseStatus.NotEnoughCoin;
            }
            else
            {
                if (itemKey == InGameItemKeys.GetSaveMeKey())
                {
                    Debug.Log("GameHelperContent >>> Buy SaveMe ");
                    success = gameAPI.BuySaveMeWithHardCoins(price, OnPurchaseSucceed, OnPurchaseFailed);
                }
                else if (itemKey == InGameItemKeys.GetBoosterKey(BoosterType.ExtraSlash))
                {
                    success = gameAPI.BuyExtraSlashWithHardCoins(price, OnPurchaseSucceed, OnPurchaseFailed);
                }

                if (!success)
                {
                    OnPurchaseError();
                }
                // WaitingForServer here only means the request started. OnPurchaseSucceed or
                // OnPurchaseFailed report the outcome.
                return success ? PurchaseStatus.WaitingForServer : PurchaseStatus.Error;
            }
        }

        if (!success)
        {
            OnPurchaseError();
        }
        return success ? PurchaseStatus.WaitingForServer : PurchaseStatus.Error;
    }

    private void OnAndroidPurchaseComplete(bool success, PurchaseCallBackVO reslut)
    {
        if (success)
        {
            OnPurchaseSucceed();
        }
        else
        {
            OnPurchaseFailed();
        }
    }

    /// <summary>
    /// Opens the shop for the coin type of the item's cost and asks for the shortfall. A cost of 50
    /// with 30 coins requests 20.
    /// </summary>
    private void PurchaseViaCoinPopup()
    {
        if (inGameItemCost.coinType == CoinType.Hard)
        {
            // Only the hard-coin shop is kept in coinBuyPopup and told that an item is waiting on
            // it.
            Popup popup = PopupManager.CreateHardCoinBuyPopup(itemKey, inGameItemCost.cost - dataManager.hardCoin);
            coinBuyPopup = (CoinBuyPopupContent)popup.content;
            coinBuyPopup.ItemWaitingForCoinPurchase();
            popup.Show(true, true);
            isWaitingCoinPurchase = true;
        }
        else
        {
            Popup popup = PopupManager.CreateSoftCoinBuyPopup(itemKey, inGameItemCost.cost - dataManager.softCoin);
            popup.Show(true, true);
            isWaitingCoinPurchase = true;
        }
    }

    // private
    private void OnPurchaseSucceed(GameAPI.HTResult res)
    {
        OnPurchaseSucceed();
    }

    /// <summary>
    /// Raises saveMeFirstBuyCount on every success, so later SaveMe purchases skip the first-buy
    /// call.
    /// </summary>
    private void OnPurchaseSucceed()
    {
        dataManager.saveMeFirstBuyCount++;
        OnItemSuccesfulyPurchased();
        // With no coin shop, the popup closes after 0.3 seconds. With a hard-coin shop, closing is
        // registered by method name on the info popup and the shop is told of success. With the
        // soft-coin shop, the popup also closes after the delay.
        if (!isWaitingCoinPurchase)
        {
            StartCoroutine(ClosePopup(0.3f));
        }
        else if (coinBuyPopup != null)
        {
            coinBuyInfoPopup.SetCloseCallBack(gameObject, "ClosePopup");
            coinBuyPopup.ItemPurchaseSuccessfuly();
        }
        else
        {
            StartCoroutine(ClosePopup(0.3f));
        }
        ClearPurchaseStatus();
        LogEvent("PurchaseComplete");
    }

    // private
    private void OnPurchaseFailed(GameAPI.HTResult res)
    {
        OnPurchaseFailed();
    }

    /// <summary>
    /// With no coin shop, an error popup is shown. With a hard-coin shop, this popup is passed to
    /// the info popup's SetNextPopup and the shop is told of the failure. With the soft-coin shop,
    /// only the state is cleared.
    /// </summary>
    private void OnPurchaseFailed()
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

    // private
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
        LogEvent("PurchaseError");
    }

    private void ClearPurchaseStatus()
    {
        isWaitingCoinPurchase = false;
        coinBuyPopup = null;
        coinBuyInfoPopup = null;
    }

    /// <summary>
    /// Any coin shop raises this while the popup is enabled. It retries the item with the carriers
    /// pay type and keeps the info popup unless the retry failed at once, so later callbacks can
    /// reach it.
    /// </summary>
    private void OnCoinPurchaseCompleted(Popup coinPopup, Popup infoPopup)
    {
        PurchaseStatus status = PurchaseItem(PayType.carriers);
        if (status != PurchaseStatus.Error)
        {
            coinBuyInfoPopup = infoPopup;
        }
    }

    private void OnCoinPurchaseFailed(Popup coinPopup, Popup infoPopup)
    {
    }

    private void OnCoinPurchaseCanceled(Popup coinPopup)
    {
    }

    /// <summary>
    /// Event names read as Purchase:&lt;item key&gt;:&lt;name&gt;, for example Purchase:&lt;item
    /// key&gt;:Open.
    /// </summary>
    private void LogEvent(string eventName)
    {
        AnalyticsManager.LogEvent("Purchase:" + itemKey + ":" + eventName);
    }

    public override void OnButtonStatusChanged(bool enabled)
    {
        SetInterractions(enabled);
    }

    public override void OnCloseButtonPressed()
    {
        base.OnCloseButtonPressed();
        LogEvent("Close");
    }

    public override void OnPhysicalBackButtonPressed()
    {
        print("OnPhysicalBackButtonPressed");
        Dismissed();
    }

    protected virtual void OnItemSuccesfulyPurchased() { }
    protected virtual void OnItemPurchaseDismissed() { }

    private void ShowErrorPopup()
    {
        Popup popup = PopupManager.CreateError();
        popup.Show(true, true);
    }

    #region START FUNCTION
    /// <summary>
    /// When purchase is forced, this hint label takes the place of the hidden skip button and shows
    /// the localized GAME_HELPER/SKIP term.
    /// </summary>
    public override void OnEnterScreen()
    {
        base.OnEnterScreen();
        if (dataManager.basicSettings.forceUserToPurchase)
        {
            skipLabel.gameObject.SetActive(true);
            skipLabel.text = LocalizationManager.GetTermTranslation("GAME_HELPER/SKIP");
        }
    }

    public override void OnWillExitScreen()
    {
        base.OnWillExitScreen();
        skipLabel.gameObject.SetActive(false);
    }

    #endregion

    #region GESTURE EVENT

    /// <summary>
    /// Touch dismissal works only while interactions are enabled and purchase is forced. Touching
    /// nothing, or an object that CanUserDismissByTouch accepts, closes the popup.
    /// </summary>
    private void On_TouchDown(Gesture gesture)
    {
        if (!interactionEnabled)
        {
            return;
        }

        if (!dataManager.basicSettings.forceUserToPurchase)
        {
            return;
        }

        GameObject obj = gesture.GetCurrentPickedObject();
        if (obj == null || CanUserDismissByTouch(obj))
        {
            Dismissed();
        }
    }

    #endregion

    #region UI EVENT

    /// <summary>
    /// Dispatches by button name. Purchase and Quick Purchase pay through the channel, Msg Purchase
    /// through carriers, and SpecialPrice uses the special price. Purchase and Skip also send a
    /// custom analytics event.
    /// </summary>
    protected virtual void On_ButtonUp(Button button)
    {
        string buttonName = button.buttonName;
        if (buttonName == "Purchase")
        {
            Yodo1SDK.CustomEvent("Revive_Cost_Coin");
            OnPurchaseButtonPressed(PayType.channel);
        }
        else if (buttonName == "Msg Purchase")
        {
            OnPurchaseButtonPressed(PayType.carriers);
        }
        else if (buttonName == "Quick Purchase")
        {
            OnPurchaseButtonPressed(PayType.channel);
        }
        else if (buttonName == "SpecialPrice")
        {
            OnSpecialPurchaseButtonPressed(PayType.channel);
        }
        else if (buttonName == "Skip")
        {
            Yodo1SDK.CustomEvent("Revive_Cancel");
            print("On_ButtonUp");
            Dismissed();
        }
    }

    /// <summary>
    /// A touch on anything without a Button component counts as dismissal. Subclasses can narrow
    /// this.
    /// </summary>
    protected virtual bool CanUserDismissByTouch(GameObject gameObject)
    {
        return gameObject.GetComponent<Button>() == null;
    }
    #endregion

    #region MONO

    /// <summary>
    /// Subscribes to static events, so each enabled instance receives every coin shop result and
    /// every touch.
    /// </summary>
    void OnEnable()
    {
        CoinBuyPopupContent.OnPurchaseCompleted += OnCoinPurchaseCompleted;
        CoinBuyPopupContent.OnPurchaseFailed += OnCoinPurchaseFailed;
        CoinBuyPopupContent.OnPurchaseCanceled += OnCoinPurchaseCanceled;
        EasyTouch.On_TouchDown += On_TouchDown;
    }

    /// <summary>
    /// Unsubscribing in both OnDisable and OnDestroy is harmless, because removing a delegate that
    /// is not attached does nothing.
    /// </summary>
    void OnDisable()
    {
        UnsubscribeEvent();
    }

    void OnDestroy()
    {
        UnsubscribeEvent();
    }

    private void UnsubscribeEvent()
    {
        CoinBuyPopupContent.OnPurchaseCompleted -= OnCoinPurchaseCompleted;
        CoinBuyPopupContent.OnPurchaseFailed -= OnCoinPurchaseFailed;
        CoinBuyPopupContent.OnPurchaseCanceled -= OnCoinPurchaseCanceled;
        EasyTouch.On_TouchDown -= On_TouchDown;
    }

    #endregion
}
