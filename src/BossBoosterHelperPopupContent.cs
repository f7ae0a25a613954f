/*
 * Offers a paid boss booster during a level. Init prices two options from dataManager.bossBoosters
 * entries 1 and 2, and a button press parses the booster level from the button name and tries a
 * soft-coin purchase. On success, the booster is applied through the GameController and the popup
 * closes. Otherwise the level is kept in boosterLevelToPurchase and a soft-coin popup is chained.
 * The static CoinBuyPopupContent events then retry that level or route back here, and always reset
 * it to -1.
 */
using UnityEngine;
using I2.Loc;

using TMPro;

public class BossBoosterHelperPopupContent : PopupContent
{
    private DataManager dataManager;
    private GameController gameController;
    private GameAPI gameAPI;

    [Header("Main")]
    public TextMeshPro labelTitle;
    public TextMeshPro labelDesc;
    public TextMeshPro labelBoosterTitle;
    public StandardButton btnCancel;

    [Header("Booster 1")]
    public TextMeshPro labelBooster_1_1;
    public TextMeshPro labelBooster_1_2;
    public PurchaseButton buttonBooster_1;

    [Header("Booster 2")]
    public TextMeshPro labelBooster_2_1;
    public TextMeshPro labelBooster_2_2;
    public PurchaseButton buttonBooster_2;

    /// <summary>
    /// -1 means no purchase is waiting on a coin popup; any value above -1 is retried when coins
    /// are bought.
    /// </summary>
    int boosterLevelToPurchase = -1;

	//---------------------

    private void Awake()
    {
        dataManager = DataManager.Instance;
        gameAPI = GameAPI.Instance;
    }

	public void Init(GameController controller)
    {
        gameController = controller;

        BossBoosterData[] bossBoosters = dataManager.bossBoosters;

        popup.SetTitleText(LocalizationManager.GetTermTranslation("BOSS/BOOST/HELPER_TITLE", false, 0));
        labelTitle.text = LocalizationManager.GetTermTranslation("BOSS/BOOST/HELPER_TITLE_2", false, 0);
        labelDesc.text = LocalizationManager.GetTermTranslation("BOSS/BOOST/HELPER_DESC", false, 0);
        labelBoosterTitle.text = LocalizationManager.GetTermTranslation("BOSS/BOOST/HELPER_SELECT_BOOSTER", false, 0);
        labelBooster_1_2.text = labelBooster_2_2.text = LocalizationManager.GetTermTranslation("BOSS/BOOST/DAMAGE", false, 0);

        // Entry 0 is not offered in this popup; only entries 1 and 2 get buttons.
        buttonBooster_1.SetPrice(bossBoosters[1].cost, bossBoosters[1].coinType);
        buttonBooster_2.SetPrice(bossBoosters[2].cost, bossBoosters[2].coinType);

        btnCancel.text = LocalizationManager.GetTermTranslation("BOSS/BOOST/HELPER_CANCEL_BUTTON", false, 0);

        // The controller's game object and the name "RefreshLevel" are registered with the popup
        // as its close callback.
        popup.SetCloseCallBack(controller.gameObject, "RefreshLevel");

        LogEvents("Open");
	}

    //---------------------

    private void On_ButtonUp(Button button)
    {
        string name = button.buttonName;
        // The level is the last character of the button name, so "BoosterPurchase2" means level 2.
        // Names must end in one digit from 0 to 9, or int.Parse throws.
        if (name.Contains("BoosterPurchase"))
        {
            //Purchse
            int boosterLevel = int.Parse(name[name.Length - 1].ToString());
            bool isPurchaseSucceed = PurchaseBooster(boosterLevel);
            if (isPurchaseSucceed)
            {
                popup.Close(true, true);
            }
            else
            {
                // Any false result, not only a short balance, stores the level and opens the coin
                // popup.
                boosterLevelToPurchase = boosterLevel;
                PurchaseBoosterViaCoinPopup();
            }
        }
        else if (name ==  "Cancel")
        {
            popup.Close(true, true);
            LogEvents("Cancel");
        }
    }

    private bool PurchaseBooster(int boosterLevel)
    {
        bool isSucceed = false;

        BossBoosterData data = dataManager.bossBoosters[boosterLevel];
        int cost = data.cost;
        CoinType coinType = data.coinType;
        string boosterKey = data.key;

        // A cost of zero or less succeeds with no debit. A soft cost needs cost <= softCoin: a
        // cost of 40 with 100 coins leaves 60. A hard cost only logs a warning and returns false.
        if (cost > 0)
        {
            if (coinType == CoinType.Soft)
            {
                //purchas via Soft Coin
                if (cost <= dataManager.softCoin)
                {
                    gameAPI.BoughtBossHelpWithSoftCoins(boosterKey, cost);
                    dataManager.softCoin -= cost;
                    isSucceed = true;
                }
            }
            else if (coinType == CoinType.Hard)
            {
                Debug.LogWarning("User trying purchase Boss Bosster by Hard Coin!");
            }
        }
        else
        {
            //free succeed
            isSucceed = true;
            LogEvents("Free", boosterKey);
        }

        // The booster is applied only when Init supplied a controller; the coin debit above
        // happens either way.
        if (isSucceed && gameController != null)
        {
            gameController.SetBossBooster(boosterLevel);
        }

        return isSucceed;
    }

    private void PurchaseBoosterViaCoinPopup()
    {
        // The coin popup is given 0 as the amount, not the shortfall.
        Popup popupToBeTriged = PopupManager.CreateSoftCoinBuyPopup("BossBoosterPopup", 0); //No enough coin dodn't not count

        popup.SetNextPopup(popupToBeTriged);
        popup.Close(false, true);
        LogEvents("CoinPopupOpen");
    }

    private void OnCoinPurchaseCompleted(Popup coinPopup, Popup infoPopup)
    {
        bool isSucceed = false;
        // The retry runs only if a level was stored by On_ButtonUp.
        if (boosterLevelToPurchase > -1)
        {
            isSucceed = PurchaseBooster(boosterLevelToPurchase);
        }

        // After a successful retry, the popup is destroyed instead of closed. After a failed
        // retry, the info popup leads back here.
        if (isSucceed)
        {
            //since we know that the booster level chosen, there is no need toshow info popup.
            popup.Destroy();
        }
        else
        {
            infoPopup.SetNextPopup(popup);
        }
        boosterLevelToPurchase = -1;
    }

    private void OnCoinPurchaseFailed(Popup coinPopup, Popup infoPopup)
    {
        infoPopup.SetNextPopup(popup);
        boosterLevelToPurchase = -1;
    }

    private void OnCoinPurchaseCanceled(Popup coinPopup)
    {
        coinPopup.SetNextPopup(popup);
        boosterLevelToPurchase = -1;
    }

    //---------------------

    public override void OnButtonStatusChanged(bool enabled)
    {
        buttonBooster_1.isActive = enabled;
        buttonBooster_2.isActive = enabled;
        btnCancel.isActive = enabled;
    }

    public override void OnCloseButtonPressed()
    {
        base.OnCloseButtonPressed();
        LogEvents("Close");
    }

    private void LogEvents(string eventName, string boosterName = null)
    {
        // When boosterName is null, the event ends in a colon, e.g.
        // "Purchase:BossBooster:InGame:Open:".
        AnalyticsManager.LogEvent("Purchase:BossBooster:InGame:" + eventName + ":" + boosterName);
    }



    //---------------------

    private void OnEnable()
    {
        // The events are static, so subscribing only while enabled keeps this popup from reacting
        // to coin popups opened elsewhere.
        CoinBuyPopupContent.OnPurchaseCompleted += OnCoinPurchaseCompleted;
        CoinBuyPopupContent.OnPurchaseFailed += OnCoinPurchaseFailed;
        CoinBuyPopupContent.OnPurchaseCanceled += OnCoinPurchaseCanceled;
    }

    private void OnDisable()
    {
        UnregisterEvents();
    }

    private void OnDestroy()
    {
        UnregisterEvents();
    }

    private void UnregisterEvents()
    {
        CoinBuyPopupContent.OnPurchaseCompleted -= OnCoinPurchaseCompleted;
        CoinBuyPopupContent.OnPurchaseFailed -= OnCoinPurchaseFailed;
        CoinBuyPopupContent.OnPurchaseCanceled -= OnCoinPurchaseCanceled;
    }
}
