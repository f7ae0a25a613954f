/*
 * Shows one shop item (an in-game booster, a soft coin pack or an energy pack) in a popup and buys
 * it with hard coins. Init stores the item data and lays out the popup by item type. The Add and
 * Minus buttons change buyNumber, and Update keeps their look in step while they are visible.
 * Purchase calls PurchaseProp, which checks the hard-coin balance and starts a server request; if
 * coins are short, the popup hands over to a hard-coin buy popup and sets isWaitingCoinPurchase,
 * and the static coin-buy events later retry PurchaseProp. The server callbacks either switch this
 * popup to its "Continue" state or route the result through the coin-buy popups, and
 * ClearPurchaseStatus then resets the shared coin-purchase fields.
 */
using System;
using UnityEngine;

/// <summary>
/// Display all information about a booster or coin pack: sprite, title, description and price. Provides
/// a button to purchase and some UI items to change the number of purchased items (does not apply to
/// purchasing coins).
/// </summary>
public class CNShopPropPopupContent : PopupContent
{
    /// <summary>
    /// Result of PurchaseProp: On_ButtonUp only acts on NotEnoughCoin, and OnCoinPurchaseCompleted
    /// only checks for Error.
    /// </summary>
    private enum PurchaseStatus
    {
        Purchased,          // Enough coins and purchase operation started
        WaitingForServer,   // Enough coins but waiting for the server to finish operation        
        NotEnoughCoin,      // Not enough coin to purchase item
        Error,              // Something else happen
    }

    [Header("LinkedObjects")]
    public SpriteRenderer icon;
    public SpriteRenderer greenPropNumBg;
    public TMPro.TextMeshPro greenPropNum;
    public TMPro.TextMeshPro whiteBgPropNum;
    public TMPro.TextMeshPro titleLabel;
    public TMPro.TextMeshPro propItemCountLabel; // display like "1"
    public TMPro.TextMeshPro propItemSum;
    public SpriteRenderer purchaseIcon;
    public CNCoinandRmbLabel purchaseLabelComponent; // display like "icon 1000"
    public GameObject addAndMinusComponent;
    public StandardButton buttonPurchase;

    public StandardButton addBtn;
    public StandardButton minusBtn;
    public SpriteRenderer addBg;
    public SpriteRenderer minusBg;
    /// <summary>
    /// Number of packs the player buys; the Add and Minus handlers keep it between 1 and
    /// maxBuyNumber, and it multiplies both the granted amount and the price.
    /// </summary>
    int buyNumber = 1;
    /// <summary>
    /// Upper bound for buyNumber; it stays 2 unless the item data gives a positive propMaxCount.
    /// </summary>
    int maxBuyNumber = 2;

    [Header("Sprite")]
    int contentIndex;
    // This content shows info about this particular booster
    SubContentPropItemVO itemData;
    /// <summary>
    /// Discounted price of one pack in hard coins, computed in SetItemData before any price label
    /// is drawn.
    /// </summary>
    int itemPrice;
    /// <summary>
    /// When true, leaving the screen raises onShopPropClose; PurchaseViaCoinPopup clears it so the
    /// close that hands over to the coin popup does not reset the shop, and OnExitScreen sets it
    /// back afterwards.
    /// </summary>
    bool popupDestoryIndex = true;

    /// <summary>
    /// Event called when the popup is closed. The listener should reset shop UI to default state after this.
    /// </summary>
    public Action onShopPropClose;

    // These are the sprites used for icon
    public CNShopSpriteLib spriteLib;

    GameAPI gameAPI;
    DataManager dataManager;

    // Coin Purchase objects
    bool isWaitingCoinPurchase;
    /// <summary>
    /// Content of the hard-coin popup opened by PurchaseViaCoinPopup; set only while a coin top-up
    /// is pending and cleared by ClearPurchaseStatus.
    /// </summary>
    CNHardCoinBuyContent coinBuyPopup;
    /// <summary>
    /// Info popup passed in by OnCoinPurchaseCompleted; used to add the bought item on success or
    /// to return to this popup on failure.
    /// </summary>
    Popup coinBuyInfoPopup;

    // Unity methods
    protected virtual void Awake()
    {
        // Cached here because PurchaseProp uses both for the balance check and the server
        // requests.
        this.gameAPI = GameAPI.Instance;
        this.dataManager = DataManager.Instance;
    }

    /// <summary>
    /// Init the content with the selected item's VO.
    /// </summary>
    public void Init(SubContentPropItemVO aItemData)
    {
        this.contentIndex = aItemData.index;
        this.itemData = aItemData;
        SetItemData();
        print(itemData.propName);
        // Sends an analytics view event only for the prop names listed in SendEventPointView; any
        // other name sends nothing.
        SendEventPointView();
    }

    /// <summary>
    /// Fills the popup from itemData and lays it out by type. SetItemDescription runs last, so it
    /// overrides the titleLabel text assigned a few lines above.
    /// </summary>
    public void SetItemData()
    {
        string tempTitle = string.Empty;
        tempTitle = itemData.propTitle;
        // Set the title and label of popup
        popup.SetTitleText(tempTitle);
        // * Set the description of the prize somewhere on this popup
        titleLabel.text = itemData.propDesc;
        // Set price
        this.itemPrice = itemData.propCost * itemData.propDiscount / 100;

        // A zero or negative propMaxCount keeps the current limit, so the default of 2 applies.
        if(itemData.propMaxCount > 0) { maxBuyNumber = itemData.propMaxCount; }

        // Set the sprite of the prize somewhere on this popup
        icon.sprite = spriteLib.GetPropSpriteWithName(itemData.propName);

        // Shows the count and total based on itemPrice, which was computed above with integer
        // division: a cost of 250 at discount 80 gives 250*80/100 = 200, while 99 at 50 gives
        // 4950/100 = 49.
        SetPropCountAndTotalPrice();
        SetProNumShow();
        SetUIWithPropType();
        SetItemDescription();
    }

    /// <summary>
    /// Soft coin and energy packs blank titleLabel and put the description in the white-background
    /// label; other types use titleLabel instead. In both branches it replaces the whiteBgPropNum
    /// text that SetProNumShow wrote.
    /// </summary>
    private void SetItemDescription()
    {
        string tempText = itemData.propDesc;
        switch(itemData.propType)
        {
            case PropType.SoftCoin:
            case PropType.EnergyPack:
                titleLabel.text = string.Empty;
                whiteBgPropNum.text = tempText;
                break;
            default:
                titleLabel.text = tempText;
                whiteBgPropNum.text = string.Empty;
                break;
        }
    }

    /// <summary>
    /// Show propCount num with green bg and number or white bg.
    /// </summary>
    private void SetProNumShow()
    {
        // In-game items show the amount in the green badge; every other type hides the badge and
        // titleLabel and puts the amount in the white label instead.
        if(itemData.propType == PropType.InGameItem)
        {
            greenPropNum.text = itemData.propAmount.ToString();
            whiteBgPropNum.text = string.Empty;
            whiteBgPropNum.gameObject.SetActive(false);
        }
        else
        {
            whiteBgPropNum.text = itemData.propAmount.ToString();
            greenPropNum.text = string.Empty;
            greenPropNum.gameObject.SetActive(false);
            greenPropNumBg.gameObject.SetActive(false);
            titleLabel.gameObject.SetActive(false);

            // Coin packs hide the quantity controls, so buyNumber stays 1 and Update stops
            // checking the buttons. The purchase button moves to x = 0 and keeps its y and z.
            if(itemData.propType == PropType.HardCoin || itemData.propType == PropType.SoftCoin)
            {
                addAndMinusComponent.gameObject.SetActive(false);

                float tempX = 0;
                float tempY = buttonPurchase.transform.localPosition.y;
                float tempZ = buttonPurchase.transform.localPosition.z;
                buttonPurchase.transform.localPosition = new Vector3(tempX, tempY, tempZ);
            }
        }
    }

    /// <summary>
    /// Energy and soft coin icons are moved down 0.31 local units from their current position, so
    /// each call moves them again.
    /// </summary>
    private void SetUIWithPropType()
    {
        Vector3 iconPos = icon.transform.localPosition;
        float moveDistance = -0.31f;
        if(itemData.propType == PropType.EnergyPack || itemData.propType == PropType.SoftCoin)
        {
            icon.transform.localPosition = new Vector3(iconPos.x, iconPos.y + moveDistance, iconPos.z);
        }
    }

    /// <summary>
    /// Units requested from the server, e.g. propAmount 5 with buyNumber 3 sends a quantity of 15.
    /// </summary>
    private int GetTotalNumber()
    {
        return itemData.propAmount * buyNumber;
    }

    private string GetBuyNumber()
    {
        return buyNumber.ToString();
    }

    /// <summary>
    /// Hard-coin cost of the current selection, e.g. 3 packs at an itemPrice of 200 cost 600;
    /// PurchaseProp compares this value with the balance.
    /// </summary>
    private int GetTotalPrice()
    {
        int totalPrice = buyNumber * itemPrice;
        return totalPrice;
    }

    /// <summary>
    /// Refreshes the count label and the hard-coin price label; it is called each time buyNumber
    /// changes.
    /// </summary>
    private void SetPropCountAndTotalPrice()
    {
        propItemCountLabel.text = GetBuyNumber();
        purchaseLabelComponent.Init(CoinType.Hard, GetTotalPrice().ToString(), false);
    }

    /// <summary>
    /// Set purchaseLabelComponent(burn - crystal num) to content center.
    /// </summary>
    private void SetPurchaseLabelComponentToCenter()
    {
        float tempX = 0;
        float temoY = purchaseLabelComponent.transform.localPosition.y;
        float tempZ =  purchaseLabelComponent.transform.localPosition.z;
        purchaseLabelComponent.transform.localPosition = new Vector3(tempX, temoY, tempZ);
    }

    // Event handler for buttons
    private void On_ButtonUp(Button button)
    {
        // Dispatches on buttonName, not on the GameObject name. BuySuccess sets buttonName to
        // "Continue", so the same button closes the popup after a purchase.
        string buttonName = button.buttonName;
        if(buttonName == "Purchase")
        {
            var result = PurchaseProp();
            // Only NotEnoughCoin leads to the coin top-up; other results get no further handling
            // here, because the server callbacks or OnPurchaseError deal with them.
            if (result == PurchaseStatus.NotEnoughCoin)
            {
                PurchaseViaCoinPopup();
            }
            // Logged for every press of Purchase, whatever the result.
            LogEvent("Select");
        }
        else if (buttonName == "Add")
        {
            // Keeps buyNumber within [1, maxBuyNumber] on its own, separately from the button
            // state that CheckAddAndMinusBtn sets.
            if (buyNumber < maxBuyNumber)
            {
                ++buyNumber;
                SetPropCountAndTotalPrice();
            }
        }
        else if (buttonName == "Minus")
        {
            if(buyNumber > 1)
            {
                --buyNumber;
                SetPropCountAndTotalPrice();
            }
        }
        else if(buttonName == "Continue")
        {
            // Reached after BuySuccess; with popupDestoryIndex true, OnExitScreen then raises
            // onShopPropClose.
            popup.Close(true, true);
        }
    }

    /// <summary>
    /// Runs every frame from Update while the quantity controls are visible: add is enabled below
    /// the maximum and minus above 1, so with maxBuyNumber 2 and buyNumber 2 only minus is enabled.
    /// </summary>
    private void CheckAddAndMinusBtn()
    {
        if(buyNumber < maxBuyNumber)
        {
            SetAddOrMinusButtonTouch("addBtn", true);
        }
        else
        {
            SetAddOrMinusButtonTouch("addBtn", false);
        }

        if(buyNumber > 1)
        {
            SetAddOrMinusButtonTouch("minusBtn", true);
        }
        else
        {
            SetAddOrMinusButtonTouch("minusBtn", false);
        }
    }

    /// <summary>
    /// A true touchIndex gives plain white; false dims the background to opaque grey at 107/255 per
    /// channel. Any name other than addBtn or minusBtn does nothing.
    /// </summary>
    private void SetAddOrMinusButtonTouch(string btnName, bool touchIndex)
    {
        float tempR = 0;
        float tempG = 0;
        float tempB = 0;
        float tempA = 0;
        if(touchIndex)
        {
            tempR = 1.0f;
            tempG = 1.0f;
            tempB = 1.0f;
            tempA = 1.0f;
        }
        else
        {
            tempR = 107.0f/255.0f;
            tempG = 107.0f/255.0f;
            tempB = 107.0f/255.0f;
            tempA = 1.0f;
        }

        if(btnName == "addBtn")
        {
            addBtn.SetActive(touchIndex);
            addBg.color = new Color(tempR, tempG, tempB, tempA);
        }
        else if(btnName == "minusBtn")
        {
            minusBtn.SetActive(touchIndex);
            minusBg.color = new Color(tempR, tempG, tempB, tempA);
        }
    }

    /// <summary>
    /// Stops polling once the quantity controls are hidden, either for coin packs or after
    /// BuySuccess.
    /// </summary>
    void Update()
    {
        if(addAndMinusComponent.activeSelf)
        {
            CheckAddAndMinusBtn();
        }
    }

    /// <summary>
    /// Skips onShopPropClose once after a hand-over to the coin popup, then re-arms the flag so the
    /// next exit notifies the listener.
    /// </summary>
    public override void OnExitScreen()
    {
        base.OnExitScreen();
        if(popupDestoryIndex)
        {
            if(onShopPropClose != null)
            {
                onShopPropClose();
            }
        }
        else
        {
            popupDestoryIndex = true;
        }
    }

    /// <summary>
    /// Change the popup to reflect a successful purchase.
    /// </summary>
    private void BuySuccess()
    {
        // Turns the popup into a confirmation: the quantity controls and price icon are hidden,
        // the button is centred and renamed Continue, and the localized Continue and
        // purchase-complete texts are shown. Both name and buttonName change, because On_ButtonUp
        // checks buttonName.
        SendEventPointBuy();
        addAndMinusComponent.gameObject.SetActive(false);

        float tempX = 0;
        float tempY = buttonPurchase.transform.localPosition.y;
        float tempZ =  buttonPurchase.transform.localPosition.z;
        buttonPurchase.transform.localPosition = new Vector3(tempX, tempY, tempZ);
        buttonPurchase.name = "Continue";
        buttonPurchase.buttonName = "Continue";

        purchaseIcon.gameObject.SetActive(false);
        SetPurchaseLabelComponentToCenter();
        propItemSum.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/CONTINUE");
        propItemSum.alignment = TMPro.TextAlignmentOptions.Center;
        float temoX = 0;

        float temoY = propItemSum.transform.localPosition.y;
        float tempZ2 = propItemSum.transform.localPosition.z;
        propItemSum.transform.localPosition = new Vector3(temoX, temoY, tempZ2);
        titleLabel.gameObject.SetActive(true);
        titleLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/PURCHASE_COMPLETE");
        whiteBgPropNum.gameObject.SetActive(false);
    }

    
    /// <summary>
    /// Opens a hard-coin popup for the shortfall, e.g. a total of 600 with 450 coins on hand asks
    /// for 150. This popup closes with the coin popup queued as next, and isWaitingCoinPurchase
    /// routes later results through the coin popup.
    /// </summary>
    private void PurchaseViaCoinPopup()
    {
        Popup popup = PopupManager.CreateHardCoinBuyPopup("BoosterPopup", GetTotalPrice() - dataManager.hardCoin);
        coinBuyPopup = (CNHardCoinBuyContent)popup.content;
        coinBuyPopup.ItemWaitingForCoinPurchase();
        // Lets OnDragContent queue this popup again when the info popup is dragged.
        coinBuyPopup.OnSendBuyInfoPopupItemToOthers += OnSendBuyInfoPopupItemToOthers;

        this.popup.SetNextPopup(popup);
        this.popup.Close(false, true);
        popupDestoryIndex = false;

        isWaitingCoinPurchase = true;
    }

    /// <summary>
    /// Used only when no coin top-up is pending; otherwise the coin popup reports the error.
    /// </summary>
    private void ShowErrorPopup()
    {
        Popup popup = PopupManager.CreateError();
        popup.Show(true, true);
    }

    // Initiate a purchase coming from the booster popup. The player must have enough coins to do that.
    private PurchaseStatus PurchaseProp()
    {
        // Each branch compares the discounted total with the hard-coin balance before sending any
        // request, and an equal amount passes. Any other prop type, including HardCoin, falls
        // through to Error without a request.
        if(itemData.propType == PropType.InGameItem)
        {
            if(GetTotalPrice() <= dataManager.hardCoin)
            {
                // Send request to server.
                string tempBoosterType = itemData.propBoosterType.ToString();
                int quantity = GetTotalNumber();
                int price = GetTotalPrice();
                // The outcome arrives later in OnPurchaseSucceed or OnPurchaseFailed; a false
                // return means the request never started, and OnPurchaseError reports it at once.
                bool started = gameAPI.BuyBoosterWithHardCoins(tempBoosterType, quantity, price, OnPurchaseSucceed, OnPurchaseFailed);

                if (!started)
                {
                    OnPurchaseError();
                }

                // Unlike the other branches, this one maps the start result to WaitingForServer or
                // Error.
                return started ? PurchaseStatus.WaitingForServer : PurchaseStatus.Error;
            }
            else
            {
                return PurchaseStatus.NotEnoughCoin;
            }
        }
        else if(itemData.propType == PropType.SoftCoin)
        {
            // Soft coins send propCost, propAmount and the item name rather than GetTotalPrice and
            // GetTotalNumber.
            if(GetTotalPrice() <= dataManager.hardCoin)
            {
                // Send request to server.
                bool started = gameAPI.BuySoftCoinsWithHardCoins((int)(itemData.propCost), (int)(itemData.propAmount), itemData.propName, OnPurchaseSucceed, OnPurchaseFailed);

                if (!started)
                {
                    OnPurchaseError();
                }

                return PurchaseStatus.Purchased;
            }
            else
            {
                return PurchaseStatus.NotEnoughCoin;
            }
        }
        else if(itemData.propType == PropType.EnergyPack)
        {
            if(GetTotalPrice() <= dataManager.hardCoin)
            {
                // Send request to server.
                int quantity = GetTotalNumber();
                int price = GetTotalPrice();
                // Energy packs send the item name together with the scaled quantity and total
                // price.
                bool started = gameAPI.BuyEnergyPackWithHardCoins(itemData.propName, quantity, price, OnPurchaseSucceed, OnPurchaseFailed);

                if (!started)
                {
                    OnPurchaseError();
                }

                return PurchaseStatus.Purchased;
            }
            else
            {
                return PurchaseStatus.NotEnoughCoin;
            }
        }

        return PurchaseStatus.Error;
    }

    // Callback for purchase and coin purchase
    private void OnPurchaseSucceed(GameAPI.HTResult result)
    {
        // With no top-up pending, the popup switches to its confirmation view. After a top-up, the
        // item is added to the coin info popup when coinBuyPopup is set, and this popup is
        // destroyed. ClearPurchaseStatus comes after, because this branch reads the coin-purchase
        // fields.
        if (isWaitingCoinPurchase == false)
        {
            // The player had enough currency to purchase the item
            this.BuySuccess();
        }
        else
        {                
            // 玩家没有足够的货币去购买商品. 当玩家购买积分成功后会发生的事情. 
            if (coinBuyPopup != null)
            {
                this.PurchaseSuccessAfterOnCoinPurchaseCompleted();
            }

            popup.Destroy();
        }

        this.ClearPurchaseStatus();
        LogEvent("PurchaseComplete");
    }

    private void OnPurchaseFailed(GameAPI.HTResult result)
    {
        // During a top-up, this popup is queued after the info popup when one is known, and the
        // coin popup reports the failure.
        if (isWaitingCoinPurchase == false)
        {
            this.ShowErrorPopup();
        }
        else if (coinBuyPopup != null)
        {
            // Unlike the shop, we do not show a error popup... the Coin Buy popup will show it
            // instead
            if (coinBuyInfoPopup != null)
            {
                this.coinBuyInfoPopup.SetNextPopup(popup);
            }
            coinBuyPopup.ItemPurchaseFailed();
        }

        this.ClearPurchaseStatus();
        LogEvent("PurchaseFail");
    }

    /// <summary>
    /// Same routing as OnPurchaseFailed, for a request that never started; it may run inside
    /// PurchaseProp before that method returns.
    /// </summary>
    private void OnPurchaseError()
    {
        if (isWaitingCoinPurchase == false)
        {
            this.ShowErrorPopup();
        }
        else
        {
            if (coinBuyPopup)
            {
                // Unlike the shop, we do not show a error popup... the Coin Buy popup will show it
                // instead
                coinBuyPopup.ItemPurchaseFailed();
            }

            if (coinBuyInfoPopup)
            {
                coinBuyInfoPopup.SetNextPopup(popup);
            }
        }

        this.ClearPurchaseStatus();
        LogEvent("PurchaseError");
    }

    // Coin Buy popup closed successfully, including purchase.
    public void OnCoinPurchaseCompleted(Popup coinPopup, Popup infoPopup)
    {
        // try to get back to the Booster info
        PurchaseStatus result = this.PurchaseProp();

        // Store the Coin info popup in case the purchase fails later
        if (result != PurchaseStatus.Error)
        {
            // Kept only when PurchaseProp did not return Error, because the success and failure
            // handlers read it later.
            this.coinBuyInfoPopup = infoPopup;
        }
    }

    // Coin Buy popup failed because the purchase failed
    public void OnCoinPurchaseFailed(Popup coinPopup, Popup infoPopup)
    {
        // Queues this popup after the coin popup so the player returns to the item.
        coinPopup.SetNextPopup(popup);
    }

    // Coin Buy popup closed because the player canceled the purchase
    public void OnCoinPurchaseCanceled(Popup coinPopup)
    {
        // Cancelling ends the pending top-up; if the popup that closed is not this one, this popup
        // is queued after it.
        ClearPurchaseStatus();

        // If the pop opened was not the Booster buy, show it instead of quitting
        if (coinPopup != popup)
        {
            coinPopup.SetNextPopup(popup);
        }
    }

    // Unity methods
    void OnEnable()
    {
        // These are static events, so every enabled instance receives them. They are removed in
        // OnDisable and OnDestroy, and removing a handler that is not attached has no effect.
        CoinBuyPopupContent.OnPurchaseCompleted += OnCoinPurchaseCompleted;
        CoinBuyPopupContent.OnPurchaseFailed    += OnCoinPurchaseFailed;
        CoinBuyPopupContent.OnPurchaseCanceled  += OnCoinPurchaseCanceled;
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
        CoinBuyPopupContent.OnPurchaseFailed    -= OnCoinPurchaseFailed;
        CoinBuyPopupContent.OnPurchaseCanceled  -= OnCoinPurchaseCanceled;
    }

    // Set all variables used for coin or item purchase to the cancel state and broadcast it using event
    private void ClearPurchaseStatus()
    {
        // Afterwards, success and failure follow the direct path again.
        this.isWaitingCoinPurchase = false;
        this.coinBuyPopup = null;
        this.coinBuyInfoPopup = null;
    }

    private void PurchaseSuccessAfterOnCoinPurchaseCompleted()
    {
        // Adds the bought item to the coin info popup with a count badge showing the total units,
        // then tells the coin popup the item purchase succeeded. It needs coinBuyInfoPopup, which
        // OnCoinPurchaseCompleted sets.
        string itemName = Booster.GetLocalizedName(itemData.propBoosterType);
        Sprite itemSprite = spriteLib.GetPropSpriteWithName(itemData.propName);
        IconBadgeSettings itemIcon = new IconBadgeSettings(IconBadgeType.ItemCount, GetTotalNumber());

        ItemBuyInfoPopupContent infoPopup = (ItemBuyInfoPopupContent)coinBuyInfoPopup.content;
        infoPopup.AddItem(itemName, itemSprite, itemIcon, true);

        this.coinBuyPopup.ItemPurchaseSuccessfuly();
    }

    private void LogEvent(string eventName)
    {
        // Names are prefixed, e.g. "Select" is logged as "Purchase Prop: Select".
        AnalyticsManager.LogEvent("Purchase Prop: " + eventName);
    }

    /// <summary>
    /// Send a infoPopItem to other popup instead of PurchaseSuccessAfterOnCoinPurchaseCompleted
    /// if purchase successfully.
    /// </summary>
    private void OnSendBuyInfoPopupItemToOthers(ItemBuyInfoPopupContent buyInfoPopupItem)
    {
        buyInfoPopupItem.OnDragContent += OnDragContent;
    }

    /// <summary>
    /// Drag info popup and change to shopScene whichever popopContetn.
    /// </summary>
    private void OnDragContent(Popup argPopup)
    {
        // Queues this popup after the dragged one and ends the pending top-up; a drag on this
        // popup itself is ignored.
        if(argPopup != popup)
        {
            argPopup.SetNextPopup(popup);
            ClearPurchaseStatus();
        }
    }

    private void SendEventPointView()
    {
        // Only the nine listed names send a view event; any other name sends none.
        switch(itemData.propName)
        {
            case "Shield":
                Yodo1SDK.CustomEvent("View_Shield", null, null);
                break;
            case "Bomb":
                Yodo1SDK.CustomEvent("View_Bomb", null, null);
                break;
            case "Thunderbolt":
                Yodo1SDK.CustomEvent("View_Thunderbolt", null, null);
                break;
            case "DragonBreath":
                Yodo1SDK.CustomEvent("View_Dragonrbeath", null, null);
                break;
            case "PowerSlash":
                Yodo1SDK.CustomEvent("View_PowerSlash", null, null);
                break;
            case "SoftCoinMediumPack":
                Yodo1SDK.CustomEvent("View_Yinyang10000", null, null);
                break;
            case "SoftCoinLargePack":
                Yodo1SDK.CustomEvent("View_Yinyang50000", null, null);
                break;
            case "EnergyPackMid":
                Yodo1SDK.CustomEvent("View_EnergyPackMid", null, null);
                break;
            case "EnergyPackLarge":
                Yodo1SDK.CustomEvent("View_EnergyPackLarge", null, null);
                break;
        }
    }

    private void SendEventPointBuy()
    {
        print(itemData.propName);
        // Called only from BuySuccess, so only purchases without a coin top-up send these; it
        // covers the same nine names as SendEventPointView.
        switch(itemData.propName)
        {
            case "Shield":
                Yodo1SDK.CustomEvent("Buy_Shield", null, null);
                break;
            case "Bomb":
                Yodo1SDK.CustomEvent("Buy_Bomb", null, null);
                break;
            case "Thunderbolt":
                Yodo1SDK.CustomEvent("Buy_Thunderbolt", null, null);
                break;
            case "DragonBreath":
                Yodo1SDK.CustomEvent("Buy_Dragonrbeath", null, null);
                break;
            case "PowerSlash":
                Yodo1SDK.CustomEvent("Buy_PowerSlash", null, null);
                break;
            case "SoftCoinMediumPack":
                Yodo1SDK.CustomEvent("Buy_Yinyang10000", null, null);
                break;
            case "SoftCoinLargePack":
                Yodo1SDK.CustomEvent("Buy_Yinyang50000", null, null);
                break;
            case "EnergyPackMid":
                Yodo1SDK.CustomEvent("Buy_EnergyPackMid", null, null);
                break;
            case "EnergyPackLarge":
                Yodo1SDK.CustomEvent("Buy_EnergyPackLarge", null, null);
                break;
        }
    }
}
