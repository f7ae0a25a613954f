/*
 * Presents a level's boss before play with three boss booster choices, priced from
 * dataManager.bossBoosters entries 0 to 2, and starts the level with the chosen one. A button
 * press parses the entry index from the button name. A free or affordable soft-coin choice is
 * debited, logged and loaded; a short balance chains a soft-coin popup instead. Every
 * CoinBuyPopupContent event handler here routes back to this popup without retrying, so the player
 * presses a booster again after buying coins. Closing sets the level start popup given to Init as
 * the next popup.
 */
using UnityEngine;
using I2.Loc;

using TMPro;

public class BossBoosterPopupContent : PopupContent
{
    private DataManager dataManager;
    private GameAPI gameAPI;

    private AssetManager assetManager;

    private int level;
    private Popup levelStartPopup;

    [Header("Boss")]
    public SpriteRenderer avatar;
    public TextMeshPro titleLabel;
    public TextMeshPro descLabel;
    public TextMeshPro descLabel2;

    [Header("Booster 1")]
    public TextMeshPro boosterLabel1_1;
    public TextMeshPro boosterLabel1_2;
    public PurchaseButton boosterButton1;

    [Header("Booster 2")]
    public TextMeshPro boosterLabel2_1;
    public TextMeshPro boosterLabel2_2;
    public PurchaseButton boosterButton2;

    [Header("Booster 3")]
    public TextMeshPro boosterLabel3_1;
    public TextMeshPro boosterLabel3_2;
    public PurchaseButton boosterButton3;

    //---------------------

    private void Awake()
    {
        dataManager = DataManager.Instance;
        gameAPI = GameAPI.Instance;

        // Found by searching the scene once in Awake; Init needs it for the boss avatar sprite.
        assetManager = (AssetManager)GameObject.FindObjectOfType(typeof(AssetManager));
    }

    public void Init(string levelSetName, int levelNumber, Popup aLevelStartPopup)
    {
        level = levelNumber;
        levelStartPopup = aLevelStartPopup;

        LevelData levelData = dataManager.GetLevelData(levelSetName, levelNumber);

        BossBoosterData[] bossBoosters = dataManager.bossBoosters;

        BossType bossType = levelData.boss.type;

        popup.SetTitleText(LocalizationManager.GetTermTranslation("BOSS/TITLE", false, 0));
        // The sprite name is "Boss Avatar - " followed by the boss type's name.
        avatar.sprite = assetManager.GetSprite("Boss Avatar - " + bossType.ToString());

        titleLabel.text = Boss.GetLocalizedName(bossType);
        descLabel.text = Boss.GetLocalizedInfo(bossType);

        descLabel2.text = LocalizationManager.GetTermTranslation("BOSS/BOOST/NEED_EXTRA", false, 0);
        boosterLabel1_1.text = LocalizationManager.GetTermTranslation("BOSS/BOOST/NO_BOOST_LINE_1", false, 0);
        boosterLabel1_2.text = LocalizationManager.GetTermTranslation("BOSS/BOOST/NO_BOOST_LINE_2", false, 0);
        boosterLabel2_2.text = boosterLabel3_2.text = LocalizationManager.GetTermTranslation("BOSS/BOOST/DAMAGE", false, 0);

        // Button 1 uses entry 0, button 2 entry 1 and button 3 entry 2. On_ButtonUp picks its
        // entry from the last digit of the pressed button's name.
        boosterButton1.SetPrice(bossBoosters[0].cost, bossBoosters[0].coinType);
        boosterButton2.SetPrice(bossBoosters[1].cost, bossBoosters[1].coinType);
        boosterButton3.SetPrice(bossBoosters[2].cost, bossBoosters[2].coinType);

        LogUIEvents("Open");
    }

    //---------------------

    private void On_ButtonUp(PurchaseButton button)
    {
        string name = button.buttonName;
        if (name.Contains("BoosterPurchase"))
        {
            bool isSucceed = false;
            
            // "BoosterPurchase1" selects entry 1. Names must end in one digit, or int.Parse
            // throws.
            int boosterLevel = int.Parse(name[name.Length - 1].ToString());
            BossBoosterData data = dataManager.bossBoosters[boosterLevel];
            int cost = data.cost;
            CoinType coinType = data.coinType;
            string boosterKey = data.key;

            // A cost of zero or less is free. A soft cost needs cost <= softCoin: a cost of 25
            // with 20 coins opens a coin popup and debits nothing. A hard cost only logs a
            // warning, and nothing loads.
            if (cost > 0)
            {
                if (coinType == CoinType.Soft)
                {
                    //purchas via Soft Coin
                    if (cost <= dataManager.softCoin)
                    {
                        gameAPI.BoughtBossHelpWithSoftCoins(boosterKey, cost);
                        dataManager.softCoin -= cost;
                        
                        LogPurchaseEvents("PurchaseComplete", boosterKey);
                        AnalyticsManager.LoseResource(AnalyticsManager.ResourceCurrency.SoftCoin, cost, AnalyticsManager.ResourceItemType.BossBooster, boosterKey);

                        isSucceed = true;
                    }
                    else
                    {
                        // The coin popup is given 0 as the amount, not the shortfall.
                        Popup popShoudlOpen = PopupManager.CreateSoftCoinBuyPopup("BossBoosterPopup", 0);
                        popup.SetNextPopup(popShoudlOpen);
                        popup.Close(false, true);

                        LogPurchaseEvents("CoinPopupOpen", boosterKey);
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
                LogPurchaseEvents("Free", boosterKey);
            }


            if (isSucceed)
            {
                // Indexes 0 to 2 each send one SDK custom event. Any other index sends none but
                // still loads the level.
                switch (boosterLevel)
                {
                    case 0:
                        Yodo1SDK.CustomEvent("Choose_BossFree");
                        break;
                    case 1:
                        Yodo1SDK.CustomEvent("Choose_BossKatana1");
                        break;
                    case 2:
                        Yodo1SDK.CustomEvent("Choose_BossKatana2");
                        break;
                }

                LoadLevel(boosterLevel);
            }
        }
    }

    private void LoadLevel(int boosterLevel)
    {
        // Loads the level number saved by Init with the chosen booster index.
        SceneManager.LoadGame(level, boosterLevel);
    }

    private void OnCoinPurchaseCompleted(Popup coinPopup, Popup infoPopup)
    {
        // No retry happens here; whether the coin purchase succeeded or failed, the info popup
        // leads back to this popup.
        infoPopup.SetNextPopup(popup);
    }

    private void OnCoinPurchaseFailed(Popup coinPopup, Popup infoPopup)
    {
        infoPopup.SetNextPopup(popup);
    }

    private void OnCoinPurchaseCanceled(Popup coinPopup)
    {
        coinPopup.SetNextPopup(popup);
    }

    //---------------------

    public override void OnButtonStatusChanged(bool enabled)
    {
        boosterButton1.isActive = enabled;
        boosterButton2.isActive = enabled;
        boosterButton3.isActive = enabled;
    }

    public override void OnCloseButtonPressed()
    {
        base.OnCloseButtonPressed();
        // Makes the level start popup follow this one's close.
        popup.SetNextPopup(levelStartPopup);
        LogUIEvents("Close");
    }

    private void LogUIEvents(string eventName)
    {
        // "d4" pads the level to four digits: level 7 gives "Level0007", e.g.
        // "UI:BossBooster:<mode>:Level0007:Open".
        AnalyticsManager.LogEvent("UI:BossBooster:" + dataManager.currentLevelMode + ":Level" + level.ToString("d4") + ":" + eventName);
    }

    private void LogPurchaseEvents(string eventName, string boosterName = null)
    {
        AnalyticsManager.LogEvent("Purchase:BossBooster:" + dataManager.currentLevelMode + ":Level" + level.ToString("d4") + ":" + eventName + ":" + boosterName);
    }

    //---------------------

    private void OnEnable()
    {
        // The static events reach every enabled subscriber, so each subscription is removed in
        // both OnDisable and OnDestroy.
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
