/*
 * Acts as a static event hub: each notification has a public static event that listeners add
 * handlers to, and a static raiser method that other code calls to fire it with the given
 * arguments. Raisers check for null first because a C# event with no handlers is null, and
 * invoking it would throw. Handlers run synchronously in the order they were added; an exception
 * in one skips the rest and propagates to whoever called the raiser. The events are static, so
 * subscriptions outlive scene loads and the listening objects, and listeners must remove their
 * handlers themselves, as the music and news managers here do in OnDisable and OnDestroy.
 */
using UnityEngine;
using miraTo;

public class EventManager : MonoBehaviour
{
    // Event Actions
    public delegate void SimpleAction();
    /// <summary>
    /// Carries the player id together with the user data; NewsManager subscribes to OnUserChanged
    /// with this signature.
    /// </summary>
    public delegate void UserChangeAction(string playerId, UserData userData);
    public delegate void UserDataAction(UserData userData);
    /// <summary>
    /// Used only by OnUserLevelStatusChanged; the level set name, mode and user data are passed to
    /// handlers unchanged and unchecked.
    /// </summary>
    public delegate void LevelDataAction (string levelSetName, LevelMode levelMode, UserData userData);
    public delegate void NewLevelUnlockAction(LevelMode levelMode, int level);
    /// <summary>
    /// The slice value is forwarded as given; no range is enforced here, so handlers cannot rely on
    /// any particular scale.
    /// </summary>
    public delegate void ShapeSliceAction(float slicePercentage);
    public delegate void BonusAction(Bonus bonus);
    public delegate void BoosterAction(BoosterType boosterType);
    public delegate void DragonBreathBoosterAction(miraTo.Direction windDirection);
    /// <summary>
    /// The black fade takes an extra amount argument that the white fade lacks; in both raisers
    /// delay defaults to 0.
    /// </summary>
    public delegate void FadeToBlackAction(float amount, float time, float delay );
    public delegate void FadeToWhiteAction(float time, float delay);
    public delegate void SceneAction(string sceneName);
    public delegate void TimerStatusAction(Timer timer, bool status);
    public delegate void TimerIsUpAction(Timer timer);
    public delegate void AppVersionAction();
    public delegate void GameDataAction();
    public delegate void QualitySettingsAction(QualityManager.QualityLevelSettings settings);
    /// <summary>
    /// Pairs the obstacle with its new status, so a single subscription covers every obstacle.
    /// </summary>
    public delegate void ObstacleFireStatusAction(BaseObstacle obstacle, bool fireStatus);
    public delegate void AudioAction(bool enabled);
    public delegate void PopupAction(Popup popup);
    public delegate void TutorialEventAction(string tutorialName);
    public delegate void TutorialActionAction(TutorialAction action);
    public delegate void EnergyReceivedAction(int count);
    public delegate void StarterExpirePackAction(int id);
    public delegate void ShieldAction(int count);
    public delegate void RoadblockAction(LevelMode levelMode, string roadblockId);
    public delegate void InGameItemAction(InGameItem item);

    public delegate void SpecialEventAssetAction(string eventName);

    public delegate void ItemRecommendAction(BoosterType boosterType);
    public delegate void SameIronCollectAction(int times);

    /// <summary>
    /// LevelLoad and NewDay are delegate types despite their plain names; the events OnLevelLoad
    /// and OnNewDay use them.
    /// </summary>
    public delegate void LevelLoad(int level);
    public delegate void NewDay(int day);

    /// <summary>
    /// Takes no arguments like SimpleAction but is a separate type, used only by
    /// OnPhysicalBackButtonPressed.
    /// </summary>
    public delegate void AndroidButtonAction();

    /// <summary>
    /// Used by OnShopSubContentCoinChannelBuy, whose bool is passed through from
    /// ShopSubContentCoinChannelBuy.
    /// </summary>
    public delegate void HideScrollLevelAction(bool showIndex);

    // Event Declerations

    // Core Events
    public static event SimpleAction OnGameReady;
    /// <summary>
    /// Core game-flow events; each has a matching raiser below with a verb-form name, such as
    /// GameStart for OnGameStart and GamePaused for OnGamePause.
    /// </summary>
    public static event SimpleAction OnGameStart;
    public static event SimpleAction OnGameReset;
    public static event SimpleAction OnGameLateReset;
    public static event SimpleAction OnGameLastChance;
	public static event SimpleAction OnGameOver;
	/// <summary>
	/// OnLevelComplete and OnLevelEnd are separate events with separate raisers; raising one never
	/// raises the other.
	/// </summary>
	public static event SimpleAction OnLevelComplete;
    public static event SimpleAction OnLevelEnd;
    /// <summary>
    /// Unlike the other core events, it carries the mode and level number, which NewLevelUnlocked
    /// passes through unchanged.
    /// </summary>
    public static event NewLevelUnlockAction OnNewLevelUnlocked;
	public static event SimpleAction OnGamePause;
	public static event SimpleAction OnGameResume;
	public static event SimpleAction OnPlayerCollided;

	// Slicer Events
	public static event SimpleAction OnExplodableStarCountChanged;
    public static event SimpleAction OnIronObjectCountChanged;
	public static event ShapeSliceAction OnShapeSliced;
    public static event BonusAction OnBonusThrowed;
    public static event BonusAction OnBonusUsed;
    public static event BoosterAction OnBoosterUsed;
    /// <summary>
    /// Carries an int count to its handlers, whereas the star, iron and coin count events carry no
    /// arguments at all.
    /// </summary>
    public static event ShieldAction OnShieldCountChanged;
    public static event DragonBreathBoosterAction OnDragonBreathPowerUpUsed;
    public static event SimpleAction OnCloudEnterScreen;
    public static event SimpleAction OnCloudExitScreen;
    public static event SimpleAction OnBossSmokeStart;
    public static event SimpleAction OnBossSmokeEnd;
    public static event SimpleAction OnPowerComboStart;
    public static event SimpleAction OnPowerComboEnd;
    public static event ObstacleFireStatusAction OnObstacleFireStatusChanged;

	// Menu Events
    public static event SimpleAction OnHardCoinCountChanged;
	/// <summary>
	/// The coin events carry no value, so handlers have to look up the new totals themselves.
	/// </summary>
	public static event SimpleAction OnSoftCoinCountChanged;
    public static event InGameItemAction OnInGameItemChanged;

    /// <summary>
    /// The int id is forwarded from StarterPackExpired as given.
    /// </summary>
    public static event StarterExpirePackAction OnStarterPackExpired;


    // Popup Events
    public static event PopupAction OnPopupVisible;
    /// <summary>
    /// Per-popup events pass the Popup instance; the layer events below carry no arguments.
    /// </summary>
    public static event PopupAction OnPopupInvisible;
	public static event SimpleAction OnPopupLayerVisible;
	public static event SimpleAction OnPopupLayerInvisible;

	// Wipe Event
	public static event FadeToBlackAction OnFadeToBlack;
	/// <summary>
	/// The fade events only broadcast the requested fade; any drawing happens in handlers, and with
	/// none attached the request is dropped.
	/// </summary>
	public static event FadeToWhiteAction OnFadeToWhite;

	// Audio Events
	public static event AudioAction OnMusicStatusChanged;
	/// <summary>
	/// Music and sound have separate events sharing AudioAction; MusicManager listens only to the
	/// music one.
	/// </summary>
	public static event AudioAction OnSoundStatusChanged;

	// Tutorial Events
	public static event TutorialEventAction OnTutorialStart;
	public static event TutorialEventAction OnTutorialComplete;
	/// <summary>
	/// The tutorial action events share one delegate type, so the same handler method can be
	/// attached to any of Ready, Start and End.
	/// </summary>
	public static event TutorialActionAction OnTutorialActionReady;
	public static event TutorialActionAction OnTutorialActionStart;
	public static event TutorialActionAction OnTutorialActionEnd;

	// Energy Events
	public static event EnergyReceivedAction OnEnergyReceivedFromFriend;

    // Roadblock Events
    public static event RoadblockAction OnRoadblockUnlocked;
    /// <summary>
    /// Both roadblock events share a signature, taking the level mode and the roadblock id string.
    /// </summary>
    public static event RoadblockAction OnRoadblockFriendPassReceived;

    // UserManager Events
    public static event UserChangeAction OnUserChanged;
	public static event UserDataAction OnUserDataChanged;
	public static event SimpleAction OnUserDataSaved;
	public static event SimpleAction OnUserDataSaveFailed;
    /// <summary>
    /// Carries the level set, mode and data for one change, while OnAnyOfUserLevelStatusChanged
    /// just below has no arguments; separate raisers fire them, so raising one does not raise the
    /// other.
    /// </summary>
    public static event LevelDataAction OnUserLevelStatusChanged;
    public static event SimpleAction OnAnyOfUserLevelStatusChanged;
    public static event SimpleAction OnUserRewardsChanged;
    public static event SimpleAction OnUserSegmentChanged;
    public static event SimpleAction OnFriendListForFriendRewardUpdated;

	// TimerManager Events
	public static event TimerStatusAction OnTimerStatusChanged;
	/// <summary>
	/// Fires for a finished timer, while OnTimerStatusChanged reports a bool status; both pass the
	/// Timer instance, so one subscription can serve every timer.
	/// </summary>
	public static event TimerIsUpAction OnTimerIsUp;

	// AppManager Events
    public static event AppVersionAction OnAppUpdateRequired;
    /// <summary>
    /// AppVersionAction and GameDataAction take no arguments just like SimpleAction, but they are
    /// distinct delegate types, so an existing SimpleAction delegate instance cannot be added to
    /// these events.
    /// </summary>
    public static event AppVersionAction OnAppUpdateRecommended;

	// DataManager Events
    public static event GameDataAction OnNewLevelDataReady;
    /// <summary>
    /// The Ready events and the Changed events are distinct and have separate raisers, so a handler
    /// that needs both situations must subscribe to both.
    /// </summary>
    public static event GameDataAction OnNewGameSettingsReady;
    public static event GameDataAction OnLevelDataChanged;
    public static event GameDataAction OnGameSettingsChanged;
    public static event QualitySettingsAction OnQualitySettingsChanged;

	// SceneManager Events
	public static event SceneAction OnSceneChanged;

    // LocalizationManager Events
    public static event SimpleAction OnLanguageChanged;

    // SpecialEventsManager Events
    public static event SimpleAction OnSpecialEventsUserDataUpdated;
    public static event SimpleAction OnSpecialEventsChanged;

    // SpecialEventAssetLoader
    public static event SpecialEventAssetAction OnSpecialEventAssetChanged;

    // OfferManager Events
    public static event SimpleAction OnOfferManagerReady;
    public static event SimpleAction OnOfferDataChanged;
    public static event SimpleAction OnStarterPackStatusChanged;

    // NewsManager Events
    public static event SimpleAction OnNewsDataUpdated;

    /// <summary>
    /// Reuses the booster type enum that OnBoosterUsed takes, so the same handler signature fits
    /// both.
    /// </summary>
    public static event ItemRecommendAction OnItemRecommend;

    public static event SimpleAction OnSliceCollidedWithIron;

    /// <summary>
    /// The int is forwarded from SameIronCollect unchanged.
    /// </summary>
    public static event SameIronCollectAction OnSameIronCollect;

    public static event SimpleAction OnTipHide;

    public static event SimpleAction OnLevelModeButtonUp;

    /// <summary>
    /// Raised by LevelLoadStart, not by a method named LevelLoad; the int level is passed through.
    /// </summary>
    public static event LevelLoad OnLevelLoad;

    /// <summary>
    /// Fired only through PhysicalBackButtonPressed; nothing in this class reads input itself.
    /// </summary>
    public static event AndroidButtonAction OnPhysicalBackButtonPressed;

    /// <summary>
    /// Raised by ANewDay with the day number.
    /// </summary>
    public static event NewDay OnNewDay;

    public static event HideScrollLevelAction OnShopSubContentCoinChannelBuy;

    /// <summary>
    /// Each raiser tests its event for null and then invokes it; with no handlers attached the call
    /// does nothing, so a raiser can be called before any listener has subscribed.
    /// </summary>
    public static void GameReady() { if (OnGameReady != null) OnGameReady(); }
    public static void GameStart() { if (OnGameStart != null) OnGameStart(); }
    public static void GameLateReset() { if (OnGameLateReset != null) OnGameLateReset(); }
    /// <summary>
    /// When no handler is attached, this raiser, unlike the others, writes "null" to the Unity
    /// console through MonoBehaviour.print.
    /// </summary>
    public static void GameLastChance() { if (OnGameLastChance != null) OnGameLastChance(); else print("null"); }
    public static void GameReset() { if (OnGameReset != null) OnGameReset(); }
	public static void GameOver() { if (OnGameOver != null) OnGameOver(); }
	public static void PlayerCollided() { if (OnPlayerCollided != null) OnPlayerCollided(); }
	public static void LevelComplete() { if (OnLevelComplete != null) OnLevelComplete(); }
    public static void LevelEnd() { if (OnLevelEnd != null) OnLevelEnd(); }
	public static void NewLevelUnlocked(LevelMode levelMode, int level) { if (OnNewLevelUnlocked != null) OnNewLevelUnlocked(levelMode, level); }
	public static void GamePaused() { if (OnGamePause != null) OnGamePause(); }
	public static void GameResumed() { if (OnGameResume != null) OnGameResume(); }

	public static void ExplodableStarCountChanged() { if (OnExplodableStarCountChanged != null) OnExplodableStarCountChanged(); }
    public static void IronObjectCountChanged() { if (OnIronObjectCountChanged != null) OnIronObjectCountChanged(); }
	public static void ShapeSliced(float slicePercentage) { if (OnShapeSliced != null) OnShapeSliced(slicePercentage); }
    public static void BonusThrowed(Bonus bonus) { if (OnBonusThrowed != null) OnBonusThrowed(bonus); }
    public static void BonusUsed(Bonus bonus) { if (OnBonusUsed != null) OnBonusUsed(bonus); }
    public static void BoosterUsed(BoosterType boosterType) { if (OnBoosterUsed != null) OnBoosterUsed(boosterType); }
    public static void ShieldCountChanged(int count) { if (OnShieldCountChanged != null) OnShieldCountChanged(count); }
    public static void DragonBreathPowerUpUsed(miraTo.Direction windDirection) { if (OnDragonBreathPowerUpUsed != null) OnDragonBreathPowerUpUsed(windDirection); }
    public static void CloudEnterScreen() { if (OnCloudEnterScreen != null) OnCloudEnterScreen(); }
    public static void CloudExitScreen() { if (OnCloudExitScreen != null) OnCloudExitScreen(); }
    public static void BossSmokeStart() { if (OnBossSmokeStart != null) OnBossSmokeStart(); }
    public static void BossSmokeEnd() { if (OnBossSmokeEnd != null) OnBossSmokeEnd(); }
    public static void PowerComboStart() { if (OnPowerComboStart != null) OnPowerComboStart(); }
    public static void PowerComboEnd() { if (OnPowerComboEnd != null) OnPowerComboEnd(); }
    public static void ObstacleFireStatusChanged(BaseObstacle obstacle, bool fireStatus) { if (OnObstacleFireStatusChanged != null) OnObstacleFireStatusChanged(obstacle, fireStatus); }

    public static void HardCoinCountChanged() { if (OnHardCoinCountChanged != null) OnHardCoinCountChanged(); }
	public static void SoftCoinCountChanged() { if (OnSoftCoinCountChanged != null) OnSoftCoinCountChanged(); }
    public static void InGameItemChanged(InGameItem item) { if (OnInGameItemChanged != null) OnInGameItemChanged(item); }
    public static void StarterPackExpired(int id) { if(OnStarterPackExpired != null) OnStarterPackExpired(id); }


    public static void PopupVisible(Popup popup) { if (OnPopupVisible != null) OnPopupVisible(popup); }
    public static void PopupInvisible(Popup popup) { if (OnPopupInvisible != null) OnPopupInvisible(popup); }
	public static void PopupLayerVisible() { if (OnPopupLayerVisible != null) OnPopupLayerVisible(); }
	public static void PopupLayerInvisible() { if (OnPopupLayerInvisible != null) OnPopupLayerInvisible(); }
	/// <summary>
	/// delay defaults to 0, so FadeToBlack(amount, time) passes 0 for it; C# fills the default in
	/// at each call site.
	/// </summary>
	public static void FadeToBlack(float amount, float time, float delay = 0f) { if (OnFadeToBlack != null) OnFadeToBlack(amount, time, delay); }
	public static void FadeToWhite(float time, float delay = 0f) { if (OnFadeToWhite != null) OnFadeToWhite(time, delay); }
	public static void MusicStatusChanged(bool enabled) { if (OnMusicStatusChanged != null) OnMusicStatusChanged(enabled); }
	public static void SoundStatusChanged(bool enabled) { if (OnSoundStatusChanged != null) OnSoundStatusChanged(enabled); }
	public static void TutorialStart(string tutorialName) { if (OnTutorialStart != null) OnTutorialStart(tutorialName); }
	public static void TutorialComplete(string tutorialName) { if (OnTutorialComplete != null) OnTutorialComplete(tutorialName); }
	public static void TutorialActionReady(TutorialAction action) { if (OnTutorialActionReady != null) OnTutorialActionReady(action); }
	public static void TutorialActionStart(TutorialAction action) { if (OnTutorialActionStart != null) OnTutorialActionStart(action); }
	public static void TutorialActionEnd(TutorialAction action) { if (OnTutorialActionEnd != null) OnTutorialActionEnd(action); }
	public static void EnergyReceivedFromFriend(int count) { if (OnEnergyReceivedFromFriend != null) OnEnergyReceivedFromFriend(count); }
    public static void RoadblockUnlocked(LevelMode levelMode, string roadblockId) { if (OnRoadblockUnlocked != null) OnRoadblockUnlocked(levelMode, roadblockId); }
    public static void RoadblockFriendPassReceived(LevelMode levelMode, string roadblockId) { if (OnRoadblockFriendPassReceived != null) OnRoadblockFriendPassReceived(levelMode,roadblockId); }

    /// <summary>
    /// Passes both the player id and the user data; NewsManager's handler ignores both and only
    /// refreshes.
    /// </summary>
    public static void UserChanged(string playerId, UserData userData) { if (OnUserChanged != null) OnUserChanged(playerId, userData); }
	public static void UserDataChanged(UserData userData) { if (OnUserDataChanged != null) OnUserDataChanged(userData); }
	public static void UserDataSaved() { if (OnUserDataSaved != null) OnUserDataSaved(); }
	public static void UserDataSaveFailed() { if (OnUserDataSaveFailed != null) OnUserDataSaveFailed(); }
    /// <summary>
    /// Does not raise AnyOfUserLevelStatusChanged; a caller that wants both events must call both
    /// raisers.
    /// </summary>
    public static void UserLevelStatusChanged(string levelSetName, LevelMode levelMode, UserData userData) { if (OnUserLevelStatusChanged != null) OnUserLevelStatusChanged(levelSetName, levelMode, userData); }
    public static void AnyOfUserLevelStatusChanged() { if (OnAnyOfUserLevelStatusChanged != null) OnAnyOfUserLevelStatusChanged(); }
    public static void UserRewardsChanged() { if (OnUserRewardsChanged != null) OnUserRewardsChanged(); }
    public static void UserSegmentChanged() { if (OnUserSegmentChanged != null) OnUserSegmentChanged(); }
    public static void FriendListForFriendRewardUpdated() { if (OnFriendListForFriendRewardUpdated != null) OnFriendListForFriendRewardUpdated(); }
    
    public static void TimerStatusChanged(Timer timer, bool status) { if (OnTimerStatusChanged != null) OnTimerStatusChanged(timer, status); }
	public static void TimerIsUp(Timer timer) { if (OnTimerIsUp != null) OnTimerIsUp(timer); }

    public static void AppUpdateRequired() { if (OnAppUpdateRequired != null) OnAppUpdateRequired(); }
    public static void AppUpdateRecommended() { if (OnAppUpdateRecommended != null) OnAppUpdateRecommended(); }

    public static void NewLevelDataReady() { if (OnNewLevelDataReady != null) OnNewLevelDataReady(); }
    public static void NewGameSettingsReady() { if (OnNewGameSettingsReady != null) OnNewGameSettingsReady(); }
    public static void LevelDataChanged() { if (OnLevelDataChanged != null) OnLevelDataChanged(); }
    public static void GameSettingsChanged() { if (OnGameSettingsChanged != null) OnGameSettingsChanged(); }
    public static void QualitySettingsChanged(QualityManager.QualityLevelSettings settings) { if (OnQualitySettingsChanged != null) OnQualitySettingsChanged(settings); }

    public static void SceneChanged(string sceneName) { if (OnSceneChanged != null) OnSceneChanged(sceneName); }

    public static void LanguageChanged() { if (OnLanguageChanged != null) OnLanguageChanged(); }

    public static void SpecialEventsUserDataUpdated() { if (OnSpecialEventsUserDataUpdated != null) OnSpecialEventsUserDataUpdated(); }
    public static void SpecialEventsChanged() { if (OnSpecialEventsChanged != null) OnSpecialEventsChanged(); }

    public static void SpecialEventAssetChanged(string eventName) { if (OnSpecialEventAssetChanged != null) OnSpecialEventAssetChanged(eventName); }

    public static void OfferManagerReady() { if (OnOfferManagerReady != null) OnOfferManagerReady(); }
    public static void OfferDataChanged() { if (OnOfferDataChanged != null) OnOfferDataChanged(); }
    public static void StarterPackStatusChanged() { if (OnStarterPackStatusChanged != null) OnStarterPackStatusChanged(); }

    public static void NewsDataUpdated() { if (OnNewsDataUpdated != null) OnNewsDataUpdated(); }

    public static void ItemRecommend(BoosterType boosterType) { if (OnItemRecommend != null) OnItemRecommend(boosterType); }

    public static void SliceCollidedWithIron() { if (OnSliceCollidedWithIron != null) OnSliceCollidedWithIron(); }

    public static void SameIronCollect(int times) { if (OnSameIronCollect != null) OnSameIronCollect(times); }

    public static void LevelModeButtonUp() { if (OnLevelModeButtonUp != null) OnLevelModeButtonUp(); }

    public static void TipHide() { if (OnTipHide != null) OnTipHide(); }

    public static void LevelLoadStart(int level) { if (OnLevelLoad != null) OnLevelLoad(level); }

    public static void PhysicalBackButtonPressed() { if (OnPhysicalBackButtonPressed != null) OnPhysicalBackButtonPressed(); }

    public static void ANewDay(int day) { if (OnNewDay != null) OnNewDay(day); }

    public static void ShopSubContentCoinChannelBuy(bool showIndex) { if (OnShopSubContentCoinChannelBuy != null) OnShopSubContentCoinChannelBuy(showIndex); }
}
