/*
 * Sells soft coins for hard coins from a generated list of packs. A press looks up the pack by the
 * button's name. If the hard-coin balance covers the cost, it asks GameAPI to buy the pack and
 * waits for the success or failure callback. When the balance is short, it opens a hard-coin popup
 * for the shortfall, closes itself and sets a waiting flag. Static purchase events from that popup
 * then retry the buy, or on cancel or drag requeue this popup. The pack, the waiting flag and both
 * linked popups are shared state, reset by ClearPurchaseStatus after each outcome.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class SoftCoinBuyPopupContent : CoinBuyPopupContent
{
    // Types
    private enum PurchaseStatus
    {
        Purchased,
        WaitingForServer,
        NotEnoughCoin,
        Error
    }

    // PRIVATE VARIABLES
    private GameAPI                 gameAPI = null;
    /// <summary>
    /// The pack chosen by the last press; it is set before PurchaseItem runs and cleared after
    /// every result callback.
    /// </summary>
    private SoftCoinPurchaseSettings willPurchaseSoftCoinSettings = null;

    // Waiting external coin purchase info
    private bool isWaitingCoinPurchase = false;

    private CNHardCoinBuyContent coinBuyPopup = null;
    private Popup coinBuyInfoPopup = null;

    // PUBLIC METHODS

    void Awake ()
    {
        gameAPI = GameAPI.Instance;
    }

    public void Init(string aRefererInfo, int neededCoin = 0)
    {
        Init (CoinType.Soft, aRefererInfo, neededCoin);
    }

    protected override void SetItemList (int neededCoin)
    {
        // Packs whose amount does not exceed neededCoin are left out, e.g. with neededCoin 500 a
        // 500 pack is skipped and a 1000 pack is listed.
        items = new List<CoinBuyPopupItem> ();
        SoftCoinPurchaseSettings[] coins = dataManager.softCoinSettings;
        SoftCoinPurchaseSettings coinSettings;

        int itemIndex = 0;

        for (int index = 0; index < coins.Length; index++)
        {
            coinSettings = coins [index];

            if (coinSettings.amount <= neededCoin)
            {
                continue;
            }

            GameObject listItem = Instantiate (listItemPrefab);
            listItem.transform.parent = transform;
            // itemIndex counts only listed packs, so rows stay evenly spaced: the first at y 2.18,
            // the second at 0.89, the third at -0.40.
            listItem.transform.localPosition = new Vector3 (0f, 2.18f - itemIndex * 1.29f, -0.1f);
            CoinBuyPopupItem softCoinListItem = listItem.GetComponent<CoinBuyPopupItem>();
            softCoinListItem.SetAsSoftCoin (SpriteListItem.GetSprite (coinSprites, coinSettings.spriteName), coinSettings.amount, coinSettings.cost, coinSettings.id, this.gameObject);
            softCoinListItem.purchaseButton.downSoundName = null;
            items.Add (softCoinListItem);
            itemIndex++;
        }
    }

    private void On_ButtonUp (Button button)
    {
        if (button == null)
        {
            return;
        }

        // The button's name doubles as the pack id used for the lookup.
        willPurchaseSoftCoinSettings = SoftCoinPurchaseSettings.GetCoinSettings (dataManager.softCoinSettings, button.buttonName);
        PurchaseStatus buyStatus = PurchaseItem ();

        if (buyStatus == PurchaseStatus.NotEnoughCoin)
        {
            PurchaseViaCoinPopup();
        }
    }

    private PurchaseStatus PurchaseItem()
    {
        // A cost equal to the balance is affordable. A false return from GameAPI runs the error
        // handler at once and reports Error; true means the outcome arrives later through a
        // callback.
        if (willPurchaseSoftCoinSettings.cost <= dataManager.hardCoin)
        {
            bool result = gameAPI.BuySoftCoinsWithHardCoins (willPurchaseSoftCoinSettings.cost, willPurchaseSoftCoinSettings.amount, willPurchaseSoftCoinSettings.id, OnSoftCoinPurchaseSucceed, OnSoftCoinPurchaseFailed);

            if (result == false)
            {
                OnSoftCoinPurchaseError ();
            }

            return result ? PurchaseStatus.WaitingForServer : PurchaseStatus.Error;
        }

        return PurchaseStatus.NotEnoughCoin;
    }

    private void PurchaseViaCoinPopup()
    {
        // Requests only the shortfall, e.g. a cost of 50 with 30 hard coins asks for 20; the new
        // popup is queued to open after this one closes.
        Popup popup = PopupManager.CreateHardCoinBuyPopup ("SoftCoinPopup", willPurchaseSoftCoinSettings.cost - dataManager.hardCoin);
        coinBuyPopup = (CNHardCoinBuyContent)popup.content;
        coinBuyPopup.ItemWaitingForCoinPurchase();
        coinBuyPopup.OnSendBuyInfoPopupItemToOthers += OnSendBuyInfoPopupItemToOthers;
        this.popup.SetNextPopup(popup);
        this.popup.Close(false, true);

        isWaitingCoinPurchase = true;
    }

    #region Soft Coin results

    private void OnSoftCoinPurchaseSucceed(GameAPI.HTResult result)
    {
        if (isWaitingCoinPurchase == false)
        {
            // On a direct purchase, shows the completion with the localized amount and plays the
            // purchase sound.
            PurchaseCompleted(true, string.Format(LocalizationManager.GetTermTranslation("STORE/X_YING_YANGS"), willPurchaseSoftCoinSettings.amount), purchasedCoinSprite);
            SoundManager.Instance.Play("Coin Purchase", 1f);
        }
        else
        {
            // After a hard-coin top-up, the item is added to the info popup from that purchase,
            // the hard-coin popup is told of success, and this popup is destroyed instead of
            // shown.
            if (coinBuyPopup != null)
            {
                ((ItemBuyInfoPopupContent)coinBuyInfoPopup.content).AddItem(string.Format(LocalizationManager.GetTermTranslation("STORE/X_YING_YANGS"), willPurchaseSoftCoinSettings.amount), purchasedCoinSprite, new IconBadgeSettings(IconBadgeType.Ok, 1), true, null, 1f);
                coinBuyPopup.ItemPurchaseSuccessfuly();
            }

            RaisePurchaseCompletedEvent(coinBuyInfoPopup);
            this.popup.Destroy();
        }

        // The id is read before the settings are cleared below, because logging needs it.
        string itemName = willPurchaseSoftCoinSettings.id;

        LogEvent("PurchaseComplete", itemName);
        AnalyticsManager.LoseResource (AnalyticsManager.ResourceCurrency.HardCoin, willPurchaseSoftCoinSettings.cost, AnalyticsManager.ResourceItemType.SoftCoin, itemName);

        ClearPurchaseStatus();
        willPurchaseSoftCoinSettings = null;
    }

    private void OnSoftCoinPurchaseFailed(GameAPI.HTResult result)
    {
        if (isWaitingCoinPurchase == false)
        {
            ShowErrorPopup();
        }
        else
        {
            if (coinBuyPopup != null)
            {
                if (coinBuyInfoPopup != null)
                {
                    // On failure after a top-up, this popup is queued to reopen after the info
                    // popup.
                    coinBuyInfoPopup.SetNextPopup(popup);
                }

                coinBuyPopup.ItemPurchaseFailed();
            }
        }

        LogEvent("PurchaseFail", willPurchaseSoftCoinSettings.id);
        ClearPurchaseStatus();
        willPurchaseSoftCoinSettings = null;
    }

    private void OnSoftCoinPurchaseError()
    {
        if (isWaitingCoinPurchase == false)
        {
            ShowErrorPopup ();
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
            
        LogEvent("Error", willPurchaseSoftCoinSettings.id);
        ClearPurchaseStatus();
        willPurchaseSoftCoinSettings = null;
    }

    private void ClearPurchaseStatus()
    {
        isWaitingCoinPurchase = false;
        coinBuyPopup = null;
        coinBuyInfoPopup = null;
    }

    #endregion

    #region CoinBuyPopup

    public void OnCoinPurchaseCompleted(Popup coinPopup, Popup infoPopup)
    {
        // The events are static, so this ignores events from its own popup and retries the buy now
        // that hard coins were added; the info popup is kept unless the retry failed at once.
        if (coinPopup != this.popup)
        {
            PurchaseStatus buyStatus = PurchaseItem();

            if (buyStatus != PurchaseStatus.Error)
            {
                this.coinBuyInfoPopup = infoPopup;
            }
        }
    }

    public void OnCoinPurchaseFailed(Popup coinPopup, Popup infoPopup)
    {
            
    }

    public void OnCoinPurchaseCanceled(Popup coinPopup)
    {
        // A cancelled top-up clears the waiting state and queues this popup to reopen after the
        // hard-coin popup.
        if (coinPopup != this.popup)
        {
            ClearPurchaseStatus();

            if (coinPopup != this.popup)
            {
                coinPopup.SetNextPopup(this.popup);
            }
        }
    }

    #endregion

    private void ShowErrorPopup ()
    {
        Popup errorPopup = PopupManager.CreateError ();
        errorPopup.Show (true, true);
    }

    protected override void SubscribeEvents ()
    {
        base.SubscribeEvents ();
        // The events are static and hold references to this instance, so the matching removal in
        // UnsubscribeEvents is needed.
        CoinBuyPopupContent.OnPurchaseCompleted += OnCoinPurchaseCompleted;
        CoinBuyPopupContent.OnPurchaseFailed += OnCoinPurchaseFailed;
        CoinBuyPopupContent.OnPurchaseCanceled += OnCoinPurchaseCanceled;
    }

    protected override void UnsubscribeEvents ()
    {
        base.UnsubscribeEvents ();
        CoinBuyPopupContent.OnPurchaseCompleted -= OnCoinPurchaseCompleted;
        CoinBuyPopupContent.OnPurchaseFailed -= OnCoinPurchaseFailed;
        CoinBuyPopupContent.OnPurchaseCanceled -= OnCoinPurchaseCanceled;
    }

    #region OnSendBuyInfoPopupItemToOthers

    private void OnSendBuyInfoPopupItemToOthers(ItemBuyInfoPopupContent buyInfoPopupItem)
    {
        buyInfoPopupItem.OnDragContent += OnDragContent;
    }

    private void OnDragContent(Popup argPopup)
    {
        // Dragging away another popup's info content queues this popup next and drops the waiting
        // state.
        if (argPopup != this.popup)
        {
            argPopup.SetNextPopup(this.popup);
            ClearPurchaseStatus();
        }
    }

    #endregion
}
