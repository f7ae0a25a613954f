/*
 * Base class for store popups that sell one coin type. Init stores the coin type, referer and
 * needed coin amount, sets the title, lets the subclass fill the list through SetItemList, and
 * logs "Open". When a purchase ends, PurchaseCompleted replaces any earlier info popup and raises
 * the static completed or failed event. It then closes this popup into the info popup, unless the
 * purchase succeeded while another item waits for the coins. In that case a later call to
 * ItemPurchaseSuccessfuly or ItemPurchaseFailed makes the switch.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;

public class CoinBuyPopupContent : PopupContent {
    /// <summary>
    /// coinPopup is this store popup; infoPopup is the popup that reports the result.
    /// </summary>
    public delegate void PurchaseAction(Popup coinPopup, Popup infoPopup);
    public delegate void PurchaseCancelAction(Popup coinPopup);

    public static event PurchaseAction OnPurchaseCompleted;
    public static event PurchaseAction OnPurchaseFailed;
    public static event PurchaseCancelAction OnPurchaseCanceled;
    
    // Contents
    public GameObject listItemPrefab;
	public GameObject listItemPrefabAndroid;

    // Coin related
    public List<SpriteListItem> coinSprites;
    public Sprite purchasedCoinSprite;

    protected DataManager dataManager;

    protected List<CoinBuyPopupItem> items;

    protected CoinType coinType;
    protected string refererInfo;
    private Popup infoPopup;

    /// <summary>
    /// Set by ItemWaitingForCoinPurchase and never cleared in this class, so it holds for the rest
    /// of this content's life.
    /// </summary>
    private bool _isOtherItemWaitingForPurchase;
    private int _neededCoin;

    public int neededCoin {
        get {
            return _neededCoin;
        }
    }

    protected void Init(CoinType aCoinType, string aRefererInfo, int neededCoin = 0)
    {
        coinType = aCoinType;
        refererInfo = aRefererInfo;
        _neededCoin = neededCoin;

        dataManager = DataManager.Instance;
        popup.SetTitleText(LocalizationManager.GetTermTranslation("STORE/TITLE"));

        SetItemList(neededCoin);
        LogEvent("Open", null);
    }

    protected virtual void SetItemList(int neededCoin) { }

    protected void PurchaseCompleted(bool succesfully, string coinPopupTitle, Sprite coinPurchaseSprite)
    {
        // The earlier info popup is destroyed so that only one result popup exists at a time.
        if (infoPopup != null)
        {
            infoPopup.Destroy();
        }
        infoPopup = PopupManager.CreateItemBuyInfoPopup();
        ItemBuyInfoPopupContent content = (ItemBuyInfoPopupContent)infoPopup.content;
        content.AddItem(coinPopupTitle, coinPurchaseSprite, new IconBadgeSettings(succesfully ? IconBadgeType.Ok : IconBadgeType.Failed, 1), succesfully);

        if (succesfully) {
            RaisePurchaseCompletedEvent(infoPopup);
        } else {
            // On failure the info popup leads back to this store popup, so the player returns to
            // the list.
            infoPopup.SetNextPopup(popup);
            RaisePurchaseFailedEvent(infoPopup);
        }

        // The popup closes now on every failure, and on a success when nothing is waiting. After a
        // success while an item waits, this popup stays open until the waiting item reports its
        // result.
        if (!_isOtherItemWaitingForPurchase || !succesfully) {
            popup.SetNextPopup(infoPopup);
            popup.Close(succesfully, true);
        }
    }

    // Share common starter pack purchase process
    public void OnStarterPackPurchaseCompleted(bool succesfully, Popup anInfoPopup) {
        // Keeps the starter pack's info popup so that ItemPurchaseSuccessfuly or
        // ItemPurchaseFailed can chain to it. Unlike PurchaseCompleted, this method does not close
        // the popup.
        infoPopup = anInfoPopup;

        if (succesfully) {
            RaisePurchaseCompletedEvent(infoPopup);
        } else {
            RaisePurchaseFailedEvent(infoPopup);
        }
    }

    public bool isOtherItemWaitingForPuchase {
        get {
            return _isOtherItemWaitingForPurchase;
        }
    }

    public void ItemWaitingForCoinPurchase() {
        _isOtherItemWaitingForPurchase = true;
    }

    public void ItemPurchaseSuccessfuly() {
        popup.SetNextPopup(infoPopup);
        popup.Close(true, true);
    }

    public void ItemPurchaseFailed() {
        // Handled the same way as a success: the popup closes with true and switches to the stored
        // info popup.
        popup.SetNextPopup(infoPopup);
        popup.Close(true, true);
    }

    #region PopupContent implementation

    public override void OnCloseButtonPressed() {
        // The cancel event is raised before the base close handling runs.
        RaisePurchaseCanceledEvent();
        base.OnCloseButtonPressed();
        
        LogEvent("Close", null);
    }

    #endregion

    protected void LogEvent(string eventName, string itemName)
    {
        // Example: a hard-coin store with item "Pack1", event "Buy" and referer "Shop" logs
        // "Purchase:HardCoin:Pack1:Buy:Shop". With no item name it logs
        // "Purchase:HardCoin:Buy:Shop".
        string logStr = "Purchase:" + (coinType == CoinType.Hard ? "HardCoin" : "SoftCoin") + ":";
        if (!string.IsNullOrEmpty(itemName)) {
            logStr += itemName + ":";
        }
        logStr += eventName + ":" + refererInfo;
        AnalyticsManager.LogEvent(logStr);
    }

    #region PopupContent impl

    public override void OnButtonStatusChanged(bool enabled) {
        // Relies on SetItemList having filled items before the button state changes.
        foreach (CoinBuyPopupItem item in items) {
            item.SetActive(enabled);
        }
    }

    #endregion

    protected void RaisePurchaseCompletedEvent(Popup infoPopup) {
        // The null check skips the call when nothing is subscribed.
        if (OnPurchaseCompleted != null) {
            OnPurchaseCompleted(popup, infoPopup);
        }
    }

    protected void RaisePurchaseFailedEvent(Popup infoPopup) {
        if (OnPurchaseFailed != null) {
            OnPurchaseFailed(popup, infoPopup);
        }
    }

    protected void RaisePurchaseCanceledEvent() {
        if (OnPurchaseCanceled != null) {
            OnPurchaseCanceled(popup);
        }
    }

    protected virtual void OnEnable() {
        SubscribeEvents();
    }

    protected virtual void OnDisable() {
        UnsubscribeEvents();
    }

    protected virtual void OnDestroy() {
        UnsubscribeEvents();
    }

    protected virtual void SubscribeEvents() {}

    protected virtual void UnsubscribeEvents() {}
}
