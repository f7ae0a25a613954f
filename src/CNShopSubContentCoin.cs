/*
 * Builds a scrolling list of hard-coin packs from DataManager settings and buys them with real
 * currency. Init creates one list item for each enabled setting that the helper allows to show,
 * stacks the items downward, and wires their clicks to OnItemButtonClick, which starts a purchase
 * unless the list is scrolling. Results arrive on two paths: OnPurchaseComplete credits coins to
 * the local balance, while the IAP validation events, matched by receipt, call PurchaseCompleted
 * to show a result popup chained with the shop popup. The error popup and channel-buy events turn
 * the scroller and shop tabs on or off together.
 */
using UnityEngine;
using System.Collections.Generic;

public class CNShopSubContentCoin : CNShopSubContent
{
    public GameObject listItemPrefab;
    public GameObject listItemPrefabAndroid;
    /// <summary>
    /// Set only between a started purchase and its IAP result; the receipt handlers ignore events
    /// while it is null.
    /// </summary>
    private HardCoinBuySettings hardCoinToPurchase;
    /// <summary>
    /// Receipt of the pending purchase; success or failure events with a different receipt are
    /// ignored.
    /// </summary>
    private string currentPurchaseReceipt;

    [Header("Hard Coin")]
    public GameObject removeAds;
    public TMPro.TextMeshPro removeAdsLabel;

    public delegate void ShopSubContentEvent();
    public ShopSubContentEvent updatePurchaseButton;
    /// <summary>
    /// False while coinScroller is moving; clicks that arrive then are ignored.
    /// </summary>
    private bool scrollStopIndex = true;

    /// <summary>
    /// Indexed by the same i passed to each item's Init, so a click index maps straight back to its
    /// setting.
    /// </summary>
    private HardCoinBuySettings[] purchaseSettings;
    protected List<CNCoinBuyPopupItem> items;
    protected List<CNCoinBuyPopupItemAndroid> itemsAndroid;

    public Scroller coinScroller;
    public GameObject scrollContent;
    public GameObject scrollMask;

    string spriteName = string.Empty;
    public CNShopSpriteLib itemSpriteLib;
    /// <summary>
    /// Looks up spriteName on each read, so PurchaseCompleted sets spriteName before reading it.
    /// </summary>
    public Sprite iconSprite { get { return itemSpriteLib.GetCoinSpriteWithName(spriteName);}}

    private HardCoinBuyButtonShowState buttonShowState;
    
    /// <summary>
    /// Result popup from the last PurchaseCompleted; destroyed before a new one is created.
    /// </summary>
    Popup infoPopup;
    HardCoinBuySettings coinItemSetting;
    /// <summary>
    /// Pack picked by the last accepted click; OnPurchaseComplete clears it after crediting the
    /// coins.
    /// </summary>
    HardCoinBuySettings curSettings;

    public override void Init(string refererInfo)
    {
        base.Init(refererInfo);
        this.purchaseSettings = DataManager.Instance.hardCoinBuySettings;
        float scrollContentSize = 1.2f;

        scrollContentSize = 1.32f;
        coinScroller.SetScrollCamera(Camera.main);
        // Based on the number of settings, not the number shown, e.g. 6 settings give 6 * 1.32 =
        // 7.92.
        coinScroller.contentSize = purchaseSettings.Length * scrollContentSize;
        // Scroller events are static and fire for every scroller, so the handlers check for
        // coinScroller.
        Scroller.OnScrollStart += OnScrollStart;
        Scroller.OnScrollStop += OnScrollStop;

        this.InitAnalyticsArgs(refererInfo);
        this.coinType = CoinType.Hard;

        this.items = new List<CNCoinBuyPopupItem>();
        this.itemsAndroid = new List<CNCoinBuyPopupItemAndroid>();
        if (!dataManager.userDidSpendMoney)
        {
            removeAdsLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/REMOVE_ADS");
        }

        SetRemoveAd();

        GameObject tempPrefab = null;

        bool isAndroid = CNUIShowHelper.isAndroidPlatform;
        tempPrefab = listItemPrefabAndroid;

        int showedItemIndex = 0;
        float tempMutiply = 1.1f;
        float tempAdjust = -1.2f;

        // Items stack downward at y = tempAdjust - shown * tempMutiply, e.g. the third shown item
        // sits at -1.28 - 2*1.32 = -3.92 on Android and -1.2 - 2*1.1 = -3.4 otherwise; skipped
        // settings leave no gap.
        if(isAndroid)
        {
            tempMutiply = 1.32f;
            tempAdjust = -1.28f;
        }

        for (int i = 0; i < purchaseSettings.Length; ++i)
        {
            Debug.LogWarning("1q84 purchaseSettings[i].enabled>>>>>" + purchaseSettings[i].enabled + "<<<<<<<<<<");
            // Skips negative amounts and disabled settings, and then any cost the helper chooses
            // not to show.
            if (purchaseSettings[i].amount >= 0 && purchaseSettings[i].enabled)
            {
                bool isShow = CNUIShowHelper.IsPurchaseItemShow(purchaseSettings[i].cost);
                if(!isShow) { continue; }

                GameObject newCoinBuyItem = Instantiate(tempPrefab);
                newCoinBuyItem.name = "hardCoinBuyItem_" + i;
                newCoinBuyItem.transform.parent = coinScroller.content.transform;
                newCoinBuyItem.transform.localPosition = new Vector3(0, tempAdjust - (showedItemIndex * tempMutiply), -0.1f);

                if (isAndroid)
                {
                    var item = newCoinBuyItem.GetComponent<CNCoinBuyPopupItemAndroid>();
                    // Receives i, the index into purchaseSettings, which the click handler gets
                    // back.
                    item.Init(i);
                    buttonShowState = CNUIShowHelper.GetShowPurchaseButtonState(purchaseSettings[i].cost);
                    item.SetButtonPositionWithState(buttonShowState);

                    // Every item listens on one shared delegate, so a single updatePurchaseButton
                    // call refreshes them all.
                    this.updatePurchaseButton += item.UpdatePurchaseButton;
                    item.onItemButtonClick += OnItemButtonClick;

                    this.itemsAndroid.Add(item);
                }
                else
                {
                    var item = newCoinBuyItem.GetComponent<CNCoinBuyPopupItem>();
                    item.Init(i);
                    this.updatePurchaseButton += item.UpdatePurchaseButton;
                    item.onItemButtonClick += OnItemButtonClick;

                    this.items.Add(item);
                }

                showedItemIndex++;
            }
        }
    }

    /// <summary>
    /// Hides the remove-ads element and moves the scroll mask to y = -0.76 with a y scale of 18.2,
    /// keeping x and z.
    /// </summary>
    private void SetRemoveAd()
    {
        removeAds.SetActive(false);

        Vector3 tempPos = scrollMask.transform.localPosition;
        Vector3 tempScale = scrollMask.transform.localScale;

        float tempRemoveAdY = -0.76f;
        float tempScrollMaskY = 18.2f;

        scrollMask.transform.localPosition = new Vector3(tempPos.x, tempRemoveAdY, tempPos.z);
        scrollMask.transform.localScale = new Vector3(tempScale.x, tempScrollMaskY, tempScale.z);
    }

    /// <summary>
    /// Returns early during a scroll. The pack must be purchasable and have a price; payment goes
    /// through the channel, or through carriers when requested, and the result comes to
    /// OnPurchaseComplete.
    /// </summary>
    void OnItemButtonClick(int index,string hardCoinCost, bool isUsingCarrires = false)
    {
        coinItemSetting = DataManager.Instance.hardCoinBuySettings[index];
        if (!scrollStopIndex) { return; }

        curSettings = purchaseSettings[index];
        var productId = curSettings.id;
        if (this.gameAPI.CanMakeIAP && hardCoinCost != CNCoinBuyPopupItem.notAvailableString)
        {
            this.hardCoinToPurchase = purchaseSettings[index];

            PayType tempPayType = PayType.appStore;
            tempPayType = PayType.channel;
            if (isUsingCarrires) { tempPayType = PayType.carriers; }

            gameAPI.BuyHardCoinWithCurrency(curSettings.name, OnPurchaseComplete, tempPayType);
            this.LogEvent("Select", productId);
        }
        else
        {
            // Disables the scroller and tabs until the error popup closes and onShopCoinErrorClose
            // enables them again.
            OnShopSubContentCoinChannelBuy(false);
            ShowCNErrorPopup();
            this.LogEvent("PurchaseNotReadyError", null);
            this.hardCoinToPurchase = null;
        }
    }
    private void OnPurchaseComplete(bool success,PurchaseCallBackVO reslut)
    {
        if (reslut != null)
        {
            Debug.LogError("OnPurchaseComplete---" + reslut.status.ToString());
        }
        if (!success)
        {
            return;
        }

        // Adds the pack amount to the local balance, plus the bonus once when the bonus flag is
        // set, which is then cleared: an amount of 100 with a bonus of 20 adds 120.
        if(curSettings != null)
        {
            int tempAmount = curSettings.amount;
            int tempBonus = curSettings.bonus;
            if(CNShopDataManager.Instance.GetHardCoinBuyWithBonus())
            {
                tempAmount += tempBonus;
                CNShopDataManager.Instance.CleanHardCoinBuyWithBonus();
            }

            dataManager.hardCoin += tempAmount;
            curSettings = null;
        }
    }

    private void OnIAPReceiptReceived(DLPurchase purchase)
    {
        if (this.hardCoinToPurchase == null)
        {
            // Dont do anything if it is not from this instance
            return;
        }

        // Stored so the later validation events can be matched to this purchase.
        this.currentPurchaseReceipt = purchase.receipt;
    }

    private void OnIAPPurchaseSucceed(DLPurchase purchase)
    {
        if (this.hardCoinToPurchase == null || purchase.receipt != this.currentPurchaseReceipt)
        {
            return;
        }

        // Shows the result popup and logs it, then clears the pending state so a repeated event is
        // ignored.
        this.PurchaseCompleted(true);
        this.LogEvent("PurchaseComplete", this.hardCoinToPurchase.id);
        this.hardCoinToPurchase = null;
        this.currentPurchaseReceipt = null;
    }

    private void OnIAPPurchaseFailed(DLPurchase purchase)
    {
        if (this.hardCoinToPurchase == null || purchase.receipt != this.currentPurchaseReceipt)
        {
            return;
        }

        this.PurchaseCompleted(false);
        this.hardCoinToPurchase = null;
        this.currentPurchaseReceipt = null;
    }

    /// <summary>
    /// Reads coinItemSetting and hardCoinToPurchase, so it must run before the caller clears them.
    /// The result popup and the shop popup are set as each other's next, and the shop popup closes
    /// so the result shows.
    /// </summary>
    protected void PurchaseCompleted(bool succesfully)
    {
        // Destroy the release info popup if it is open
        if (infoPopup != null)
        {
            infoPopup.Destroy();
        }

        // Show confirmation popup
        spriteName = coinItemSetting.sprite;
        Sprite sprite = iconSprite;
        infoPopup = PopupManager.CreateItemBuyInfoPopup();
        ItemBuyInfoPopupContent content = (ItemBuyInfoPopupContent) infoPopup.content;

        // The badge marks success or failure, and the title inserts the pack amount into the
        // localized text.
        IconBadgeSettings icon = new IconBadgeSettings(succesfully ? IconBadgeType.Ok : IconBadgeType.Failed, 1);
        string name = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("STORE/X_GOLD_COIN"), this.hardCoinToPurchase.amount);
        string price = string.Empty; // Don't display price
        content.AddItem(name, sprite, icon, succesfully, price);

        // Enqueue new popup to the buy CNShopContent
        infoPopup.SetNextPopup(this.parentShopContent.popup);
        this.parentShopContent.popup.SetNextPopup(infoPopup);
        this.parentShopContent.popup.Close(succesfully, true);
    }

    void ShowCNErrorPopup()
    {
        var popup = PopupManager.CreateCNError();
        ((CNErrorPopupContent)popup.content).Init(true);
        ((CNErrorPopupContent)popup.content).onCNErrorPopupClose += onShopCoinErrorClose;
        // Closing this popup re-enables the scroller and tabs through onShopCoinErrorClose.
        popup.Show(true, true);
    }

    // Unity methods
    protected override void SubscribeEvents()
    {
        base.SubscribeEvents();
        // UnsubscribeEvents removes the same four handlers.
        GSEventManager.OnIAPReceiptReceived += OnIAPReceiptReceived;
        GSEventManager.OnIAPValidationSuccess += OnIAPPurchaseSucceed;
        GSEventManager.OnIAPValidationFail += OnIAPPurchaseFailed;
        EventManager.OnShopSubContentCoinChannelBuy += OnShopSubContentCoinChannelBuy;
    }

    protected override void UnsubscribeEvents()
    {
        base.UnsubscribeEvents();
        GSEventManager.OnIAPReceiptReceived -= OnIAPReceiptReceived;
        GSEventManager.OnIAPValidationSuccess -= OnIAPPurchaseSucceed;
        GSEventManager.OnIAPValidationFail -= OnIAPPurchaseFailed;
        EventManager.OnShopSubContentCoinChannelBuy -= OnShopSubContentCoinChannelBuy;
    }

    private void OnScrollStart(Scroller scroller)
    {
        if (scroller == coinScroller)
        {
            scrollStopIndex = false;
        }
    }

    private void OnScrollStop(Scroller scroller)
    {
        if (scroller == coinScroller)
        {
            scrollStopIndex = true;
        }
    }

    private void onShopCoinErrorClose()
    {
        this.OnShopSubContentCoinChannelBuy(true);
    }

    /// <summary>
    /// One flag drives both the shop tabs and the scroller, so they are always turned on or off
    /// together.
    /// </summary>
    private void OnShopSubContentCoinChannelBuy(bool showIndex)
    {
        parentShopContent.SetTabTouchable(showIndex);
        coinScroller.gameObject.SetActive(showIndex);
    }
}
