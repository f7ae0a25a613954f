/*
 * Decides which boosters a level offers, runs a booster when its button is pressed, charges the
 * player's item count after a use, and keeps each booster button's enabled state in step with game
 * events. Presses enter through BoosterButtonPressed. When the count is empty it opens a buy
 * popup; otherwise UseBooster hands the press to the PowerUpController. A successful use flows
 * into BoosterUsed, which lowers the stored count and reports the use. Handlers registered in
 * OnEnable refresh the buttons as explodable stars, iron objects, clouds, boss smoke and burning
 * obstacles change. Awake caches the settings limits and writes the static tuning values read from
 * item XML.
 */
using System.Collections.Generic;
using System.Xml;
using System.Globalization;
using UnityEngine;

public class BoosterController : MonoBehaviour {
    private DataManager dataManager;
    private LevelStats levelStats;
    private GameAPI gameAPI;
    /// <summary>
    /// True once the item of the pending purchase has changed; always cleared together with
    /// willBoosterPurchase.
    /// </summary>
    private bool willBoosterPurchaseOk;
    /// <summary>
    /// Booster whose buy popup was opened while its button was enabled, with None meaning nothing
    /// is pending; set in BoosterButtonPressed, matched in OnInGameItemChanged and cleared by
    /// OnBuyItem, OnPopupLayerInvisible or OnReset.
    /// </summary>
    private BoosterType willBoosterPurchase;

    private enum PurchaseStatus
    {
        Purchased,
        WaitingForServer,
        NotEnoughCoin,
        Error
    }
    /// <summary>
    /// Defaults to three; InitBoosterSettings overwrites it when the ExtraSlash item XML has an
    /// extraSlashCount node. Being static, the value is shared by every instance.
    /// </summary>
    public static int extraSlashCount = 3;

    /// <summary>
    /// True between OnCloudEnterScreen and OnCloudExitScreen; DragonBreath availability on cloud
    /// levels follows it.
    /// </summary>
    private bool isCloundOnScreen;
    private bool isWindTutorialCompleted;
    private bool isSmokeBombTutorialCompleted;
    /// <summary>
    /// Bombs used successfully since the last reset, compared against
    /// settingsMaxBombUseCountInLevel.
    /// </summary>
    private int bombUseCountInLevel;
    /// <summary>
    /// Net count of burning obstacles: plus one when an obstacle catches fire, minus one when it
    /// stops, and zero after OnReset.
    /// </summary>
    private int burningFireObstacleCount;
    private InGameItemCost inGameItemCost;

    /// <summary>
    /// Must be set before Awake runs, because Awake reads levelStats from gameController.
    /// </summary>
    public GameController gameController;
    public PowerUpController powerUpController;
    public GameBoard gameBoard;
    /// <summary>
    /// Taken from the DragonBreath item XML node obstacleFireBreakTime; stays 0 when the item or
    /// node is absent.
    /// </summary>
    public static float dragonBreathObstacleFireBreakTime;
	/// <summary>
	/// Default of 0.05, replaced by the extraBambooPercent value in the ExtraBamboo item XML.
	/// </summary>
	public static float extraBambooPercent = 0.05f;

    /// <summary>
    /// Copied from basic settings in Awake. For both maximum counts, a value of 0 or less means no
    /// cap, because the checks only apply when the setting is above zero.
    /// </summary>
    private int settingsMaxBombUseCountInLevel;
    private int settingsBombNeededMinStarCount;
    private int settingsMaxShieldUseCountSameTime;
    private BoosterType boosterType;

    #region mono
    void Awake() {
        dataManager = DataManager.Instance;
        gameAPI = GameAPI.Instance;
        levelStats = gameController.levelStats;

        settingsMaxBombUseCountInLevel = dataManager.basicSettings.bombBoosterMaxUseCountInLevel;
        settingsBombNeededMinStarCount = dataManager.basicSettings.bombBoosterNeededMinStarCount;
        settingsMaxShieldUseCountSameTime = dataManager.basicSettings.shieldBoosterMaxUseCountSameTime;

        // Start from stored progress; OnTutorialComplete updates them during play.
        isWindTutorialCompleted = dataManager.IsTutorialCompleted(Tutorial.TUTORIAL_CLOUD);
	    isSmokeBombTutorialCompleted = dataManager.IsTutorialCompleted(Tutorial.TUTORIAL_SMOKE_BOMB);  

        InitBoosterSettings();
    }

    /// <summary>
    /// Every subscription here is mirrored in UnregisterEvents. A handler added to one list and not
    /// the other would stay attached to the static event after the object is disabled.
    /// </summary>
    void OnEnable() {
        EventManager.OnGameReady += OnGameReady;
	    EventManager.OnGameLateReset += OnReset;
        EventManager.OnExplodableStarCountChanged += OnExplodableStarCountChanged;
        EventManager.OnIronObjectCountChanged += OnIronObjectCountChanged;
        EventManager.OnCloudEnterScreen += OnCloudEnterScreen;
        EventManager.OnCloudExitScreen += OnCloudExitScreen;
        EventManager.OnBossSmokeStart += OnBossSmokeStart;
        EventManager.OnBossSmokeEnd += OnBossSmokeEnd;
        EventManager.OnObstacleFireStatusChanged += OnObstacleFireStatusChanged;

        EventManager.OnInGameItemChanged += OnInGameItemChanged;
		EventManager.OnShieldCountChanged += OnShieldCountChanged;
		EventManager.OnPopupLayerInvisible += OnPopupLayerInvisible;
	    EventManager.OnTutorialComplete += OnTutorialComplete;
	    EventManager.OnTutorialActionReady += OnTutorialActionReady;
    }

    void OnDisable() {
        UnregisterEvents();
    }

    /// <summary>
    /// Unregistering a second time here does nothing extra, since removing a delegate that is not
    /// attached leaves a C# event unchanged.
    /// </summary>
    void OnDestroy() {
        UnregisterEvents();
    }

    private void UnregisterEvents() {
        EventManager.OnGameReady -= OnGameReady;
	    EventManager.OnGameLateReset -= OnReset;
        EventManager.OnExplodableStarCountChanged -= OnExplodableStarCountChanged;
        EventManager.OnIronObjectCountChanged -= OnIronObjectCountChanged;
        EventManager.OnCloudEnterScreen -= OnCloudEnterScreen;
        EventManager.OnCloudExitScreen -= OnCloudExitScreen;
        EventManager.OnBossSmokeStart -= OnBossSmokeStart;
        EventManager.OnBossSmokeEnd -= OnBossSmokeEnd;
        EventManager.OnObstacleFireStatusChanged -= OnObstacleFireStatusChanged;

        EventManager.OnInGameItemChanged -= OnInGameItemChanged;
        EventManager.OnShieldCountChanged -= OnShieldCountChanged;
        EventManager.OnPopupLayerInvisible -= OnPopupLayerInvisible;
	    EventManager.OnTutorialComplete -= OnTutorialComplete;
		EventManager.OnTutorialActionReady -= OnTutorialActionReady;
    }

    private void DisPost()
    {
        gameController = null;
        powerUpController = null;
        gameBoard = null;
    }
    /// <summary>
    /// Reads per-booster tuning values from the children of each item's extraDataXML into the
    /// static fields. A missing item keeps the default, and if a node repeats, the last one wins.
    /// For example, a child extraSlashCount with text 5 sets extraSlashCount to 5.
    /// </summary>
    private void InitBoosterSettings()
    {
        // DragonBreath
        InGameItem item = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(BoosterType.DragonBreath));
        if (item != null)
        {
            XmlNode xml = item.settings.extraDataXML;
            foreach (XmlNode node in xml.ChildNodes)
            {
                if (node.Name == "obstacleFireBreakTime")
                {
                    // Invariant culture makes a value such as 1.5 parse the same on devices whose
                    // locale uses a comma as the decimal separator.
                    dragonBreathObstacleFireBreakTime = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
                }
            }
        }

        // ExtraSlash
        item = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(BoosterType.ExtraSlash));
        if (item != null)
        {
            XmlNode xml = item.settings.extraDataXML;
            foreach (XmlNode node in xml.ChildNodes)
            {
                if (node.Name == "extraSlashCount")
                {
                    extraSlashCount = int.Parse(node.InnerText);
                }
            }
        }
		
		// ExtraBamboo
		item = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(BoosterType.ExtraBamboo));
		if (item != null)
		{
			XmlNode xml = item.settings.extraDataXML;
			foreach (XmlNode node in xml.ChildNodes)
			{
				if (node.Name == "extraBambooPercent")
				{
					extraBambooPercent = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
				}
			}
		}
    }
    #endregion

    #region getBoosters
    /// <summary>
    /// Builds the booster list for a level in GameBoard.boosterDisplayOrder and then appends the
    /// level's special booster. Unlocked boosters are always included. At most one locked booster
    /// whose unlock level is at or below the given level is added and reported as nowUnlocked, and
    /// it is stored as unlocked only when unlock is true. Example: with Bomb unlocking at 5 and
    /// Thunderbolt at 8, both still locked, level 10 adds whichever comes first in display order.
    /// </summary>
    public void GetBoosters(string levelSetName, int level, out List<BoosterType> boosters, out BoosterType nowUnlocked, bool unlock=true) {
        LevelData levelData = dataManager.GetLevelData(levelSetName, level);
        boosters = new List<BoosterType>();
        nowUnlocked = BoosterType.None;
        foreach (BoosterType type in GameBoard.boosterDisplayOrder) {
            if (dataManager.IsBoosterUnlocked(type)) {
                boosters.Add(type);
            } else if (nowUnlocked == BoosterType.None &&
                       dataManager.GetBoosterUnlockLevel(type) <= level) {
                boosters.Add(type);
                nowUnlocked = type;
            }
        }
        // The special booster is added after the regular ones. It can become nowUnlocked only when
        // no regular booster already took that single slot.
        BoosterType specialBooster = GetSpecialBooster(levelData);
        if (specialBooster != BoosterType.None && dataManager.IsBoosterUnlocked(specialBooster)) {
            boosters.Add(specialBooster);
        } else if (nowUnlocked == BoosterType.None &&
                   dataManager.GetBoosterUnlockLevel(specialBooster) <= level) {
            boosters.Add(specialBooster);
            nowUnlocked = specialBooster;
        }
        if (nowUnlocked != BoosterType.None && unlock) {
            dataManager.BoosterUnlocked(nowUnlocked);
        }
    }

    /// <summary>
    /// DragonBreath is offered when the level has clouds, a Smoke or General boss, or a fire
    /// obstacle; otherwise the result is None.
    /// </summary>
    public BoosterType GetSpecialBooster(LevelData levelData) {
        if (levelData.settings.cloudEnabled ||
            (levelData.boss != null && (levelData.boss.type == BossType.Smoke || levelData.boss.type == BossType.General)) ||
            LevelData.HasFireObstacle(levelData)) {
            return BoosterType.DragonBreath;
        }
        return BoosterType.None;
    }
    #endregion

    #region booster
    #region use
    /// <summary>
    /// Sends a press to the booster's own handler. On success, BoosterUsed charges the item outside
    /// tutorials, while inside tutorials a first-use analytics event is sent instead;
    /// EventManager.BoosterUsed is raised in both cases. ExtraSlash has no handler here and returns
    /// false; it is used through UseExtraSlashPreBooster.
    /// </summary>
    private bool UseBooster(BoosterType type, bool isTutorialMode = false) {
        bool result = false;
        switch (type) {
        case BoosterType.Shield:
            result = ShieldBoosterButtonPressed();
            break;
        case BoosterType.Bomb:
            result = BombBoosterButtonPressed();
            break;
        case BoosterType.Thunderbolt:
            result = ThunderboltBoosterButtonPressed(isTutorialMode);
            break;
        case BoosterType.PowerSlash:
            result = PowerSlashBoosterButtonPressed();
            break;
        case BoosterType.DragonBreath:
            result = DragonBreathBoosterButtonPressed();
            break;
		case BoosterType.ExtraSlash:
            break;
        }
        if (result) {
			print("BoosterController :" + type);
			
            if (!isTutorialMode) {
                BoosterUsed(type);
	        } else {
	            switch (type) {
		            case BoosterType.Shield:
                        AnalyzeManager.SendAnalyzeWithLimitTimes("Tutorial_FirstUseShield");
                        break;
		            case BoosterType.Bomb:
                        AnalyzeManager.SendAnalyzeWithLimitTimes("Tutorial_FirstUseBomb");
                        break;
		            case BoosterType.Thunderbolt:
                        AnalyzeManager.SendAnalyzeWithLimitTimes("Tutorial_FirstUseThunderbolt");
                        break;
		            case BoosterType.PowerSlash:
                        AnalyzeManager.SendAnalyzeWithLimitTimes("Tutorial_FirstUsePowerSlash");
                        break;
		            case BoosterType.DragonBreath:
                        AnalyzeManager.SendAnalyzeWithLimitTimes("Tutorial_FirstUseDragonrbeath");
                        break;
	            }
	        }
            EventManager.BoosterUsed(type);
        }
        // The tutorial step also completes for Thunderbolt, because its handler returns false even
        // after selection has started.
        if (isTutorialMode) {
            if (result || type == BoosterType.Thunderbolt) {
                gameController.tutorialManager.CurrentActionCompleted();
            }
        }
        return result;
    }

    private bool ShieldBoosterButtonPressed() {
        return powerUpController.AddShieldPowerUp(false);
    }

    /// <summary>
    /// Only successful bombs are counted; the count feeds the per-level cap in UpdateBombButton and
    /// IsBoosterUseEnable.
    /// </summary>
    private bool BombBoosterButtonPressed() {
        bool ret = powerUpController.UseBombPowerUp(false);
        if (ret) {
            bombUseCountInLevel++;
        }
        return ret;
    }

    /// <summary>
    /// Starts target selection and, outside tutorials, opens the confirm popup. It returns false in
    /// every case, so UseBooster never charges the item at press time. The charge happens in
    /// OnConfirmPopupOkButtonPressed once the target is confirmed.
    /// </summary>
    private bool ThunderboltBoosterButtonPressed(bool isTutorialMode = false) {
        if (isTutorialMode) {
            AnalyzeManager.SendAnalyzeWithLimitTimes("Tutorial_FirstUseThunderbolt");
        }
        bool ret = powerUpController.UseThunderboltPowerUp();
        if (ret && !isTutorialMode) {
            ShowThunderboltConfirmPopup();
        }
        return false;
    }

    /// <summary>
    /// Undoes the selection and closes the popup, which also removes the temporary handlers.
    /// Cancel, a slice, level completion or game over all lead here.
    /// </summary>
    private void CancelThunderbolt() {
        powerUpController.CancelThunderboltPowerUp();
        CloseThunderboltConfirmPopup();
    }

    private bool PowerSlashBoosterButtonPressed()
    {
        return powerUpController.UsePowerSlashPowerUp();
    }

    /// <summary>
    /// After a successful breath the button is turned off; a later cloud, smoke or fire event turns
    /// it back on.
    /// </summary>
    private bool DragonBreathBoosterButtonPressed() {
        bool ret = powerUpController.UseDragonBreathPowerUp();
        if (ret) {
            gameBoard.SetBoosterButtonEnabled(BoosterType.DragonBreath, false);
        }
        return ret;
    }

    private bool UseExtraSlashBooster() {
        return UseExtraSlashBooster(false, Vector3.zero);
    }

    public bool UseExtraSlashPreBooster(Vector3 slashCounterPosition) {
        return UseExtraSlashBooster(true, slashCounterPosition);
    }

    /// <summary>
    /// On success the ExtraSlash item is charged through BoosterUsed.
    /// </summary>
    private bool UseExtraSlashBooster(bool isPreBooster, Vector3 slashCounterPosition) {
        bool ret = powerUpController.UseExtraSlashPowerUp(isPreBooster, slashCounterPosition);
        if (ret) {
            BoosterUsed(BoosterType.ExtraSlash);
        }
        return ret;
    }


    /// <summary>
    /// Unlike the ExtraSlash and ExtraBamboo pre-boosters, this does not charge an item through
    /// BoosterUsed.
    /// </summary>
    public void UseShieldPreBooster()
    {
        powerUpController.UsePreShieldPowerUp();
    }
    public void UseThunderPreBooster()
    {
        powerUpController.UseThunderboltPowerUp();
    }
    /// <summary>
    /// On success the ExtraBamboo item is charged through BoosterUsed.
    /// </summary>
    public bool UseExtraBambooPreBooster(Vector3 ribbonPosition) {
        bool ret = powerUpController.UseExtraBambooPowerUp(ribbonPosition);
        if (ret) {
            BoosterUsed(BoosterType.ExtraBamboo);
        }
        return ret;
    }
    #endregion

    #region common
    /// <summary>
    /// The three temporary handlers stay subscribed only while the popup is open.
    /// CloseThunderboltConfirmPopup removes the same three, so the two methods must stay paired or
    /// the handlers would keep firing on later slices.
    /// </summary>
    private void ShowThunderboltConfirmPopup(bool isTutorialMode=false)
    {
        gameBoard.ShowConfirmPopup(BoosterType.Thunderbolt, isTutorialMode);
        EventManager.OnShapeSliced += OnShapeSliced;
        EventManager.OnLevelComplete += CancelThunderbolt;
        EventManager.OnGameOver += CancelThunderbolt;
    }

    private void CloseThunderboltConfirmPopup() {
        gameBoard.CloseConfirmPopup();
        EventManager.OnShapeSliced -= OnShapeSliced;
        EventManager.OnLevelComplete -= CancelThunderbolt;
        EventManager.OnGameOver -= CancelThunderbolt;
    }

    private void ShowPurchasePopup(BoosterType type) {
        Popup popup = PopupManager.CreateBoosterBuyPopup(type, false, false, true);
        popup.Show();
    }

    /// <summary>
    /// Matches the GameAPI callback signature; the result is ignored and handling passes to the
    /// overload below.
    /// </summary>
    private void OnPurchaseSucceed(GameAPI.HTResult result, BoosterType type) {
        OnPurchaseSucceed(type);
    }

    /// <summary>
    /// A purchased booster is used at once only if the current board still allows it; isPreBooster
    /// is never read.
    /// </summary>
    private void OnPurchaseSucceed(BoosterType type, bool isPreBooster=false)
    {
        if (IsBoosterUseEnable(type))
        {
            UseBooster(type);
        }
    }

    private void OnPurchaseFailed(GameAPI.HTResult result, BoosterType type) {
        Popup popup = PopupManager.CreateError();
        popup.Show();
    }

    private void OnPurchaseFailed() {
        Popup popup = PopupManager.CreateError();
        popup.Show();
    }

    /// <summary>
    /// Charges a booster use. It lowers the stored item count by amount, floored at 0, then reports
    /// the use to the server API, the level stats when present, DataManager and analytics. Example:
    /// a count of 1 with amount 1 stores 0, and a count of 0 also stores 0. An amount of 0 returns
    /// before anything is recorded.
    /// </summary>
    private void BoosterUsed(BoosterType type, int amount = 1) {
        if (amount == 0) {
            return;
        }

        // This event always reports one item, whatever amount is.
        Yodo1SDK_iOS.EventUseItem(type.ToString(), 1, 0);
        
        InGameItem item = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(type));
        int itemCount = item.count;
        itemCount -= amount;
        if (itemCount < 0) {
            itemCount = 0;
        }
        dataManager.ChangeInGameItemCount(item,itemCount);
        gameAPI.BoosterUsed(type.ToString(), amount);

        if (levelStats != null) {
            levelStats.BoosterUsed(type);
        }
        dataManager.BoosterUsed(type);

        switch (type) {
            case BoosterType.Shield:
                Yodo1SDK.CustomEvent("Use_Shield", null, null);
                break;
            case BoosterType.Bomb:
                Yodo1SDK.CustomEvent("Use_Bomb", null, null);
                break;
            case BoosterType.Thunderbolt:
                Yodo1SDK.CustomEvent("Use_Thunderbolt", null, null);
                break;
            case BoosterType.PowerSlash:
                Yodo1SDK.CustomEvent("Use_PowerSlash", null, null);
                break;
            case BoosterType.DragonBreath:
                Yodo1SDK.CustomEvent("Use_Dragonrbeath", null, null);
                break;
        }
    }
    #endregion
    #endregion

    #region update status
    /// <summary>
    /// Off when the per-level cap has been reached or the board has fewer explodable stars than the
    /// configured minimum. Example: with a cap of 2 and two bombs used, the button stays off
    /// however many stars remain.
    /// </summary>
    private void UpdateBombButton() {
        bool isEnabled = true;
        if (settingsMaxBombUseCountInLevel > 0 && bombUseCountInLevel >= settingsMaxBombUseCountInLevel) {
            isEnabled = false;
        } else if (gameController.explodableStarCount < settingsBombNeededMinStarCount) {
            isEnabled = false;
        }
        gameBoard.SetBoosterButtonEnabled(BoosterType.Bomb, isEnabled);
    }

    private void UpdateThunderboltButton() {
        if (gameController.ironObjectCount > 0)
        {
            gameBoard.SetBoosterButtonEnabled(BoosterType.Thunderbolt, true);
        }
        else
        {
            gameBoard.SetBoosterButtonEnabled(BoosterType.Thunderbolt, false);
        }
    }

    /// <summary>
    /// Off while PowerSlash is the active booster, as well as when no iron objects remain.
    /// </summary>
    private void UpdatePowerSlashButton()
    {
        if (gameController.ironObjectCount > 0 && powerUpController.activeBooster != BoosterType.PowerSlash)
        {
            gameBoard.SetBoosterButtonEnabled(BoosterType.PowerSlash, true);
        }
        else
        {
            gameBoard.SetBoosterButtonEnabled(BoosterType.PowerSlash, false);
        }
    }

    /// <summary>
    /// Off once the number of active shields reaches the same-time cap. For example, with a cap of
    /// 1 and one shield up, it stays off until OnShieldCountChanged reports a change.
    /// </summary>
    private void UpdateShieldButton() {
        bool isEnabled = true;
        if (settingsMaxShieldUseCountSameTime > 0 && powerUpController.shieldCount >= settingsMaxShieldUseCountSameTime) {
            isEnabled = false;
        } else {
            isEnabled = true;
        }
        gameBoard.SetBoosterButtonEnabled(BoosterType.Shield, isEnabled);
    }

    /// <summary>
    /// Acts only when the extra button holds DragonBreath. Levels with a fire obstacle keep it on,
    /// cloud levels follow isCloundOnScreen, and other levels turn it off; boss smoke is handled by
    /// its own events.
    /// </summary>
    private void UpdateDragonBreathButton() {
        BoosterButton boosterButton = gameBoard.extraBoosterButton;
        if (boosterButton.boosterType == BoosterType.DragonBreath) {
            LevelData levelData = gameController.levelData;
            if (LevelData.HasFireObstacle(levelData)) {
                boosterButton.SetBoosterEnabled(true);
            } else if (levelData.settings.cloudEnabled) {
                boosterButton.SetBoosterEnabled(isCloundOnScreen);
            } else {
                boosterButton.SetBoosterEnabled(false);
            }
        }
    }

    private void UpdateButtonsStatus() {
        UpdateBombButton();
        UpdateThunderboltButton();
        UpdatePowerSlashButton();
        UpdateShieldButton();
        UpdateDragonBreathButton();
    }

    /// <summary>
    /// Repeats the Bomb, Shield, Thunderbolt and PowerSlash button checks without touching the UI.
    /// OnPurchaseSucceed uses it to decide whether to use a bought booster right away. Types
    /// without a case, such as ExtraSlash, return false.
    /// </summary>
    public bool IsBoosterUseEnable(BoosterType type) {
        bool isEnabled = true;
        switch (type) {
            case BoosterType.Shield: {
                    if (settingsMaxShieldUseCountSameTime > 0 && powerUpController.shieldCount >= settingsMaxShieldUseCountSameTime) {
                        isEnabled = false;
                    }
                    break;
                }
            case BoosterType.Bomb: {
                    if (settingsMaxBombUseCountInLevel > 0 && bombUseCountInLevel >= settingsMaxBombUseCountInLevel) {
                        isEnabled = false;
                    } else if (gameController.explodableStarCount < settingsBombNeededMinStarCount) {
                        isEnabled = false;
                    }
                    break;
                }
            case BoosterType.Thunderbolt: {
                    isEnabled = gameController.ironObjectCount > 0;
                    break;
                }
            case BoosterType.PowerSlash: {
                    isEnabled = gameController.ironObjectCount > 0 && powerUpController.activeBooster != BoosterType.PowerSlash;
                    break;
                }
            case BoosterType.DragonBreath: {
                    isEnabled = LevelData.HasFireObstacle(gameController.levelData) || isCloundOnScreen;
                    break;
                }
            default:
                return false;
        }
        return isEnabled;
    }

    private void SetDragonBreathEnabled(bool enabled) {
        gameBoard.SetBoosterButtonEnabled(BoosterType.DragonBreath, enabled);
    }
    #endregion

    #region button
    /// <summary>
    /// With no items left and not in a tutorial, a buy popup opens. The booster is remembered as
    /// the pending purchase only if its button was enabled. Otherwise an enabled button uses the
    /// booster. Tutorials skip the count check, so a zero count can still be used there. A disabled
    /// button with items does nothing.
    /// </summary>
    public void BoosterButtonPressed(BoosterButton button, bool isTutorialMode = false) {
        BoosterType type = button.boosterType;
        InGameItem item = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(type));
        int count = item.count;
        if (count <= 0 && !isTutorialMode) {
            ShowPurchasePopup(type);
            willBoosterPurchase = button.isBoosterEnabled ? type : BoosterType.None;
        } else if (button.isBoosterEnabled) {
            UseBooster(type, isTutorialMode);
        }
    }

    /// <summary>
    /// Charges costOriginal unless isDiscount selects the discounted cost. When hard coins fall
    /// short, a coin-buy popup asks for the difference: a cost of 30 with 12 coins asks for 18.
    /// Otherwise GameAPI buys the quick item's amount and reports back through OnPurchaseSucceed or
    /// OnPurchaseFailed.
    /// </summary>
    private void BuyQuickItem(BoosterType type,bool isDiscount = false) {
        QuickItem qItem = dataManager.GetQuickItem(type);
        int coin = qItem.settings.costOriginal;
		if (isDiscount)
		{
        	coin = qItem.settings.cost;
		}
        if (dataManager.hardCoin < coin) {
            Popup popup = PopupManager.CreateHardCoinBuyPopup("BoosterPopup", coin - dataManager.hardCoin);
            popup.Show();
        } else {
            gameAPI.BuyBoosterWithHardCoins( type, qItem.settings.amount, coin, OnPurchaseSucceed, OnPurchaseFailed);
        }
    }

    /// <summary>
    /// Confirming a thunderbolt target is where its item is charged, since the press path returns
    /// false; tutorials confirm without charging. Other booster types are ignored.
    /// </summary>
    public void OnConfirmPopupOkButtonPressed(BoosterType boosterType, bool isTutorialMode) {
        if (boosterType == BoosterType.Thunderbolt) {
            powerUpController.ConfirmThunderboltPowerUpSelection();
            if (!isTutorialMode)
            {
                BoosterUsed(BoosterType.Thunderbolt);
            }
            CloseThunderboltConfirmPopup();
        }
    }

    public void OnConfirmPopupCancelButtonPressed(BoosterType type) {
        CancelConfirmPopup(type);
    }

    public void CancelConfirmPopup(BoosterType type) {
        if (type == BoosterType.Thunderbolt) {
            CancelThunderbolt();
        }
    }
    #endregion

    #region event
    private void OnGameReady() {
        UpdateButtonsStatus();
    }

    private void OnExplodableStarCountChanged() {
        UpdateBombButton();
    }

    private void OnIronObjectCountChanged() {
        UpdateThunderboltButton();
        UpdatePowerSlashButton();
    }

    // Cloud
    private void OnCloudEnterScreen() {
        // The on-screen flag is always recorded, but the button turns on only once the cloud
        // tutorial is complete.
        isCloundOnScreen = true;
        if (isWindTutorialCompleted) {
            SetDragonBreathEnabled(true);
        }
    }

    private void OnCloudExitScreen() {
        isCloundOnScreen = false;
        SetDragonBreathEnabled(false);
    }

    // BossSmoke
    private void OnBossSmokeStart() {
        // If the DragonBreath booster tutorial is active, enabling waits for OnTutorialStart; any
        // other active tutorial leaves the button as it is. With no tutorial running, or no
        // TutorialManager found in the scene, the button turns on at once.
        TutorialManager tutorialManager = (TutorialManager)FindObjectOfType(typeof(TutorialManager));
        if (tutorialManager != null) {
            if (tutorialManager.hasActiveTutorial) {
                if (tutorialManager.currentTutorialName == Tutorial.TUTORIAL_DRAGON_BREATH_BOOSTER) {
                    EventManager.OnTutorialStart += OnTutorialStart;
                }
            } else {
                SetDragonBreathEnabled(true);
            }
        } else {
            SetDragonBreathEnabled(true);
        }
    }

    private void DelaySetDragonBreathEnabled() {
        SetDragonBreathEnabled(true);
    }

    private void OnBossSmokeEnd() {
        SetDragonBreathEnabled(false);
    }

    /// <summary>
    /// Turns the button on only when the count goes from zero to one; a falling count does not turn
    /// it off here. Two obstacles catching fire turn it on once and leave the count at 2.
    /// </summary>
    private void OnObstacleFireStatusChanged(BaseObstacle obstacle, bool fireStatus) {
        if (fireStatus && burningFireObstacleCount == 0) {
            SetDragonBreathEnabled(true);
        }
        burningFireObstacleCount += fireStatus ? 1 : -1;
    }

    public void OnPowerSlashPowerUpStart()
    {
        gameBoard.SetBoosterButtonEnabled(BoosterType.PowerSlash, false);
    }

    public void OnPowerSlashPowerUpDidFinished()
    {
        gameBoard.SetBoosterButtonEnabled(BoosterType.PowerSlash, true);
    }
    private void OnShapeSliced(float slicePercentage) {
        CancelThunderbolt();
    }

    /// <summary>
    /// Reacts only when the changed item matches the booster key of the pending purchase.
    /// </summary>
    private void OnInGameItemChanged(InGameItem item) {
        if (willBoosterPurchase != BoosterType.None && InGameItemKeys.GetBoosterKey(willBoosterPurchase) == item.settings.key) {
            willBoosterPurchaseOk = true;
			Debug.Log("---OnInGameItemChanged");
            OnBuyItem();
        }
    }
	
    private void OnShieldCountChanged(int count) {
        UpdateShieldButton();
    }

    /// <summary>
    /// Clears a completed pending purchase once the popup layer is hidden.
    /// </summary>
    private void OnPopupLayerInvisible() {
        if (willBoosterPurchaseOk && willBoosterPurchase != BoosterType.None) {
            willBoosterPurchaseOk = false;
            willBoosterPurchase = BoosterType.None;
        }
    }

    /// <summary>
    /// Clears the pending purchase and unlocks the screen; the bought booster is not used here.
    /// </summary>
    private void OnBuyItem() {
        BoosterType boosterType = willBoosterPurchase;
        willBoosterPurchase = BoosterType.None;
        if (willBoosterPurchaseOk && boosterType != BoosterType.None) {
            willBoosterPurchaseOk = false;
        }
		GSEventManager.ScreenUnlock();
    }

    private void OnTutorialComplete(string tutorialName) {
        if (tutorialName == Tutorial.TUTORIAL_CLOUD) {
            isWindTutorialCompleted = true;
        } else if (tutorialName == Tutorial.TUTORIAL_SMOKE_BOMB) {
            isSmokeBombTutorialCompleted = true;
        }
    }

    /// <summary>
    /// A tutorial action named ThunderboltConfirm opens the confirm popup in tutorial mode; the
    /// normal press path skips the popup in tutorials.
    /// </summary>
    private void OnTutorialActionReady(TutorialAction action) {
        if (action.name == "ThunderboltConfirm") {
            ShowThunderboltConfirmPopup( true);
        }
    }

    /// <summary>
    /// The counters are zeroed before UpdateButtonsStatus, so the bomb button is recomputed with no
    /// uses in the new level.
    /// </summary>
    void OnReset() {
        bombUseCountInLevel = 0;
        burningFireObstacleCount = 0;

        gameBoard.CloseConfirmPopup();
        UpdateButtonsStatus();
        willBoosterPurchase = BoosterType.None;
        willBoosterPurchaseOk = false;
    }

    /// <summary>
    /// One-shot handler: it removes itself after the first tutorial start, whichever tutorial that
    /// is.
    /// </summary>
    private void OnTutorialStart(string tutorialName) {
        if (tutorialName == Tutorial.TUTORIAL_DRAGON_BREATH_BOOSTER) {
            DelaySetDragonBreathEnabled();
        }
        EventManager.OnTutorialStart -= OnTutorialStart;
    }
    #endregion
}
