/*
 * Drives the level-selection map screen. ShowMap(int,bool,ShowReason) resets readiness and decides
 * which tutorials, ads and energy animations to start, then lays out the menu buttons. It passes
 * the chosen level set and mode to the private ShowMap overload, which switches between the main
 * map and a cached event map and writes the selection back to DataManager. Input stays off until
 * the map reports ready through OnMapReady, unless a tutorial or a pending news popup keeps it
 * off. Events subscribed in OnEnable drive the popup-layer, news, user and map-action reactions,
 * all routed through SetInputEnabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Random = UnityEngine.Random;

using Holoville.HOTween;

using static KTPlay;

[AddComponentMenu("Scripts/Map/MapMenu")]

public class MapMenu : MonoBehaviour
{
	/// <summary>
	/// Tracks a deferred popup: WillOpen means it was requested before the map was ready, Fired
	/// means its opening is underway, and None means nothing is pending.
	/// </summary>
	enum PopupOpenStatus
	{
		None,
		WillOpen,
		Fired
	}

	/// <summary>
	/// Picks the ad location in ShowMap; only PlayerStartsGame makes the menu buttons and level
	/// mode buttons animate in.
	/// </summary>
	public enum ShowReason
	{
		PlayerStartsGame,
		PlayerCompleteLevel,
		PlayerQuitLevel 
	}

	//===========================================================
	//	Declarations
	//===========================================================
	DataManager dataManager;

	/// <summary>
	/// False from the start of ShowMap until the map calls OnMapReady; while false,
	/// OnNewsDataUpdated queues the news popup instead of opening it.
	/// </summary>
	bool isMapReady;
	/// <summary>
	/// The main map gets InitMap only once per component; later shows only call SetMap or
	/// ChangeLevelMode on it.
	/// </summary>
	bool isMainMapInited;
	/// <summary>
	/// Event map for a non-main level set; ShowMap destroys it when a different event set is
	/// requested and falls back to the main map when it is null.
	/// </summary>
	EventMap eventMap;

	TutorialMapNinjaMode ninjaModeTutorial;
	TutorialMapFirstLevel firstLevelTutorial;
	/// <summary>
	/// Set when either tutorial starts; while true, OnMapReady leaves input disabled and
	/// UpdateLevelModeButtons keeps the ninja mode button locked.
	/// </summary>
	bool isTutorialModeEnabled;
	/// <summary>
	/// Set before the coroutine's delay, so repeated CheckCollectedEnergy calls during the wait
	/// don't spawn a second animation.
	/// </summary>
	bool isCollectedEnergyAnimPlaying;
	
	bool isPopupLayerVisible;
	/// <summary>
	/// Fired while the starter pack popup is open and reset by its close callback; any value other
	/// than None blocks the idle news popup.
	/// </summary>
	PopupOpenStatus starterPackPopupOpenStatus;
	PopupOpenStatus newsPopupOpenStatus;
	/// <summary>
	/// Set on the first news popup and never reset anywhere in this class, so idle news opens at
	/// most once per component instance.
	/// </summary>
	bool isAnyNewsShowed;
	/// <summary>
	/// True only when ShowMap was last called with allowPopupAtStart false, including when the
	/// ninja tutorial forced it to false.
	/// </summary>
	bool canOpensNewsPopupInIdle;

	/// <summary>
	/// Mirrors DataManager's current level set and mode; the private ShowMap writes both together.
	/// </summary>
	string selectedLevelSetName;
	LevelMode selectedLevelMode;

	[Header("Linked Objects")]
	public AssetManager assetManager;
	public Dashboard dashboard;
	public MenuController menuController;
	public Map mainMap;
	
	public Button btnHome;
	public Button btnSettings;
	public Button btnShop;
	public Button btnStarterPack; 
	public Button btnAdVideo;
	public Button btnGMG;
	public FriendInviteButton btnSNS;

	public LevelModeButtonController levelModeButtonCtrl;
	public CNStarterPackButton cnStarterPackButton;
	public CNShopButton cnShopButton;
	public CNButtonAdVideo cnButtonAdVideo;
	public Tip tip3;

	[Header("Sprites")]
	public Sprite spriteCasualLevelButtonOn;
	public Sprite spriteCasualLevelButtonOff;
	public Sprite spriteNinjaLevelButtonOn;
	public Sprite spriteNinjaLevelButtonOff;
	
	[Header("Prefab")]
	public GameObject eventMapPrefab;
	
	//===========================================================
	//	Methods
	//===========================================================
	void Awake()
	{
		// Game data is refreshed from documents only when the config flag is set and the app is
		// not running in the editor. The map-ready callback is bound by method name, so renaming
		// OnMapReady silently breaks the input release.
		dataManager = DataManager.Instance;

		if (miraTo.Config.LOAD_DATA_FROM_DOCUMENTS)
		{
			if (!Application.isEditor)
			{
				dataManager.UpdateGameData();
			}
		}

		// enable map ready callback
		mainMap.SetMapReadyCallback(gameObject, "OnMapReady");

		// set up visibilty
		btnGMG.gameObject.SetActive(false);
	}
		
	/// <summary>
	/// Entry point each time the map is shown. Order matters: tutorials are decided first because
	/// they set isTutorialModeEnabled and may clear allowPopupAtStart. ShowUI, the private ShowMap,
	/// canOpensNewsPopupInIdle and UpdateLevelModeButtons all read those values afterwards.
	/// </summary>
	public void ShowMap(int levelToShow, bool allowPopupAtStart, ShowReason showReason)
	{	
		// Update Statuses
		isMapReady = false;
		// Cleared on each show so a tutorial from an earlier show doesn't keep input locked; the
		// checks below set it again when needed.
		isTutorialModeEnabled = false;

		// set state
		string levelSetName = dataManager.currentLevelSetName;
		// The previous selection is reopened; the private ShowMap may replace it with the main map
		// in casual mode.
		LevelMode levelMode = dataManager.currentLevelMode;

		// reset selection
		SetInputEnabled(false);


		print("StartNinjaModeTutorial" + dataManager.IsLevelModeAvailable(Level.mainLevelSetName, LevelMode.Ninja) + "  " + !dataManager.isNinjaLevelsTutorialShowed);
		// Check if should start the ninja mode tutorial
		if(levelMode == LevelMode.Casual && dataManager.IsLevelModeAvailable(Level.mainLevelSetName, LevelMode.Ninja) && !dataManager.isNinjaLevelsTutorialShowed)
		{
			// The ninja tutorial applies only in casual mode, with ninja available and not yet
			// tutored. The unlocked popup appears after 0.5 s with input off, and start popups are
			// suppressed so they don't stack on it.
			StartCoroutine(ShowLevelModeUnlockedPopup(LevelMode.Ninja, 0.5f));
			isTutorialModeEnabled = true;

			allowPopupAtStart = false;
		}


		// The first level tutorial runs only while level 1 in casual mode is unfinished and
		// StopFirstLevelTutorial has never raised the play counter.
		if (dataManager.playLevelOneFirstCount == 0 && !dataManager.IsLevelFinished(Level.mainLevelSetName, LevelMode.Casual, 1))
		{
			StartFirstLevelTutorial();
		}


		{
			Debug.LogWarning("TODO: There is a newsPopup show checking! ");

			// May start the collected energy animation; the method returns at once unless its
			// conditions hold.
			CheckCollectedEnergy();
		}

		// The layout hides btnSNS; its final visibility is set at the end of this method.
		ShowUI(showReason, isTutorialModeEnabled);

		// Start Show Map
		ShowMap (levelSetName, levelMode, levelToShow, allowPopupAtStart, true);

		// When start popups are allowed the map handles them and idle news is blocked; otherwise
		// OnNewsDataUpdated may open news later.
		canOpensNewsPopupInIdle = !allowPopupAtStart;

		AdManager admanager = AdManager.Instance;
		// Each reason maps to its own ad location, and the ad shows only if the ad manager allows
		// it for that location.
		if (showReason == ShowReason.PlayerStartsGame)
		{
			if (admanager.ShouldShowAdInLocation(AdManager.AdLocation.Map))
			{
				admanager.ShowAdInLocation(AdManager.AdLocation.Map);					
			}
		}
		else if (showReason == ShowReason.PlayerCompleteLevel)
		{
			if (admanager.ShouldShowAdInLocation(AdManager.AdLocation.LevelComplete))
			{
				admanager.ShowAdInLocation(AdManager.AdLocation.LevelComplete);					
			}
		}
		else if (showReason == ShowReason.PlayerQuitLevel)
		{
			if (admanager.ShouldShowAdInLocation(AdManager.AdLocation.LevelQuit))
			{
				admanager.ShowAdInLocation(AdManager.AdLocation.LevelQuit);					
			}
		}
		// Buttons animate in only when the map is shown from game start; otherwise they are placed
		// without animation.
		UpdateLevelModeButtons(showReason == ShowReason.PlayerStartsGame);

		// CNAD Controll btnSNS visible
		btnSNS.gameObject.SetActive(KTManager.IsKTEnabled);
	}
	
	/// <summary>
	/// Returns true when the requested set and mode were applied. Example: asking for an event set
	/// with no loaded eventMap rewrites the request to the main map in casual mode and shows it,
	/// but sets result. The selection is then not saved and false is returned, so
	/// OnLevelModeButtonUp skips its follow-up.
	/// </summary>
	bool ShowMap (string levelSetName, LevelMode levelMode, int levelToShow, bool allowPopupAtStart, bool forceInit = false)
	{
		bool result = false;
		
		// Without forceInit, re-requesting the current level set only switches the mode, and only
		// on the main map.
		if (forceInit || selectedLevelSetName != levelSetName)
		{
			// It's an Event Map
			if (levelSetName != Level.mainLevelSetName)
			{
				// destroy event map if it exist but not for this level set
				if (eventMap != null && eventMap.levelSetName != levelSetName)
				{
					// A cached event map belongs to one level set; requesting another set destroys
					// it so the old map isn't shown.
					GameObject.Destroy(eventMap.gameObject);
					eventMap = null;
				}

				// has loaded a map for this level set
				if (eventMap != null)
				{
					// hide main map
					mainMap.gameObject.SetActive(false);

					// Update event map
					eventMap.SetMap(levelMode, levelToShow, allowPopupAtStart);
				}
				else
				{
					// No event map is loaded for this set, so the main map in casual mode is shown
					// instead.
					levelSetName = Level.mainLevelSetName;
					levelMode = LevelMode.Casual;
					
					result = true;
				}
			}
			
			// MAIN MAP
			if (levelSetName == Level.mainLevelSetName)
			{
				// set event map invisible
				if (eventMap != null)
				{
					eventMap.gameObject.SetActive(false);
				}
				
				mainMap.gameObject.SetActive(true);
				
				// another level set might have initiated the map or not
				if (!isMainMapInited)
				{
					// Runs once; later calls, even for another level set, only update the map
					// through SetMap.
					mainMap.InitMap(levelSetName, levelMode, assetManager);
					isMainMapInited = true;
				}
				
				// update map
				mainMap.SetMap(levelMode, levelToShow, allowPopupAtStart);
			}
		}
		else
		{
			// Same level set as before: an event map is left as it is, though the new mode is
			// still saved below.
			if (levelSetName == Level.mainLevelSetName)
			{
				mainMap.ChangeLevelMode(levelMode);
			}
		}
		
		// set new state
		if (!result)
		{
			// Both the local selection and DataManager are written, so the next public ShowMap
			// reopens this set and mode.
			dataManager.currentLevelSetName = selectedLevelSetName = levelSetName;
			dataManager.currentLevelMode = selectedLevelMode = levelMode;
		}
		
		return !result;
	}

	private void OnShowAdVideoCDTip()
	{
		// The cooldown tip text is read from the localization term each time the ad button raises
		// its event.
		tip3.ChangeTipText (I2.Loc.LocalizationManager.GetTermTranslation ("GENERAL/AD_COOL_DOWN_TIP"));
	}
	
	void OnMapReady()
	{
		// Input is enabled here only when no news popup is pending and no tutorial holds input; a
		// pending news popup keeps input off through its coroutine.
		isMapReady = true;
		
		if (newsPopupOpenStatus == PopupOpenStatus.WillOpen)
		{
			newsPopupOpenStatus = PopupOpenStatus.Fired;
			StartCoroutine(ShowNewsPopup(0.5f));
		}
		else if (!isTutorialModeEnabled)
		{
			SetInputEnabled(true);
		}
	}
	
	// Welcome popup
	static bool welcomeSocialPopupCheckedAtThisSession = false;
	bool CanShowWelcomeSocialPopup()
	{
		return false;

	}

	void AutoShwoGMG()
	{
		// The more-games screen opens only when the data manager allows auto show, and the showing
		// is recorded.
		if (dataManager.IsGMGAutoShowEnabled)
		{
			Yodo1SDK.ShowMoreGames();
			dataManager.DidShowGMGOnce = true;
		}
	}
	
	void ShowUI(ShowReason reason, bool isNinjaTutorialEnabled)
	{

		// The layout slides in only when arriving from game start.
		bool showWithAnimation = reason == ShowReason.PlayerStartsGame;

		// set buttons
		Vector3 levelModeButtonPos = levelModeButtonCtrl.transform.position;
		// The level mode buttons keep their y and get an x of half the orthographic screen width.
		levelModeButtonPos.x = Device.orthoScreenWidth * 0.5f;
		levelModeButtonCtrl.transform.position = levelModeButtonPos;

		SetCNMapMenuLayout(showWithAnimation);

		// setup social button
		UpdateSocialButtons();
	}

	/// <summary>
	/// Places settings at the right inner margin and home at the left inner margin, with the social
	/// button raised above home. When fromMainMenu is set, HOTween.From slides home and the social
	/// button in from off screen.
	/// </summary>
	void SetOldMapMenuLayout(bool fromMainMenu)
	{
		float h = Device.orthoScreenWidth * 0.5f;
		float x = h - miraTo.Config.uiContentMargin;
		
		Vector3 settingsPos = btnSettings.transform.position;
		settingsPos.x = x - btnSettings.size.x * 0.5f;
		btnSettings.transform.position = settingsPos;
		
		float menuCoinWidth = btnHome.size.x * 0.5f;
		Vector3 menuCoinPos = btnHome.transform.position;
		menuCoinPos.x = - (h + menuCoinWidth );
		
		
		
		Vector3 menuCoinPosTo = menuCoinPos;
		menuCoinPosTo.x =  -x + menuCoinWidth;
		btnHome.transform.position = menuCoinPosTo;
		
		if (fromMainMenu)
		{
			HOTween.From(btnHome.transform, 0.25f, new TweenParms().Delay(0.15f).Prop("position", menuCoinPos).Ease(EaseType.EaseInOutBack));
		}
		
		
		float  heatWidth           = btnSNS.size.x * 0.5f;
		Vector3 friendInvitePosTo   = menuCoinPos;
		friendInvitePosTo.y        += 0.05f + menuCoinWidth + heatWidth;
		
		Vector3 friendInvitePos     = friendInvitePosTo;
		friendInvitePos.x           = -x + heatWidth;
		btnSNS.transform.position  = friendInvitePos;
		
		if (fromMainMenu)
		{
			HOTween.From(btnSNS.transform, 0.25f, new TweenParms().Delay(0.25f).Prop("position", friendInvitePosTo).Ease(EaseType.EaseInOutBack));
		}
	}

	/// <summary>
	/// Always uses the Android layout.
	/// </summary>
	void SetCNMapMenuLayout( bool fromMainMenu)
	{
		AndroidMapMenuLayout(fromMainMenu);
	}

	/// <summary>
	/// Hides home, puts the social button at the left inner margin and settings at the right inner
	/// margin, and slides each in from just past its screen edge.
	/// </summary>
	void IOSMapMenuLayout( bool fromMainMenu)
	{
		float h = Device.orthoScreenWidth * 0.5f;
		float margin = h - miraTo.Config.uiContentMargin;

		btnHome.SetActive(false);

		float newBtnWidth = btnSNS.size.x * 0.5f;
		float settBtnWidth = btnSettings.size.x * 0.5f;
		float homeBtnWidth = btnHome.size.x * 0.5f;


		Vector3 newBtnFromPos = btnSNS.transform.position;
		newBtnFromPos.x = - (h + newBtnWidth );

		Vector3 newBtnToPos = newBtnFromPos;
		newBtnToPos.x =  - margin + newBtnWidth;
		btnSNS.transform.position = newBtnToPos;

		if (fromMainMenu)
		{
			HOTween.From(btnSNS.transform, 0.25f, new TweenParms().Delay(0.15f).Prop("position", newBtnFromPos).Ease(EaseType.EaseInOutBack));
		}


		Vector3 settPos = btnSettings.transform.position;
		settPos.x = h + settBtnWidth;

		Vector3 settPosTo = settPos;
		settPosTo.x =  margin - settBtnWidth;
		btnSettings.transform.position = settPosTo;

		if (fromMainMenu)
		{
			HOTween.From(btnSettings.transform, 0.25f, new TweenParms().Delay(0.15f).Prop("position", settPos).Ease(EaseType.EaseInOutBack));
		}

	}

	/// <summary>
	/// Final positions are assigned before HOTween.From, which animates from the given off-screen
	/// position back to the current one. Example: an orthographic width of 10, uiContentMargin 0.5
	/// and a home half-width of 0.4 give h = 5 and margin = 4.5, so home slides from x = -5.4 to x
	/// = -4.1.
	/// </summary>
	void AndroidMapMenuLayout(bool fromMainMenu)
	{
		float h = Device.orthoScreenWidth * 0.5f;
		float margin = h - miraTo.Config.uiContentMargin;

		// Hidden here; ShowMap later sets its visibility from KTManager.IsKTEnabled.
		btnSNS.SetActive(false);

		float homeBtnWidth = btnHome.size.x * 0.5f;
		float settBtnWidth = btnSettings.size.x * 0.5f;

		float moreGameBtnWidth = btnSNS.size.x * 0.5f;


		Vector3 homePos = btnHome.transform.position;
		homePos.x = - (h + homeBtnWidth );

		Vector3 homePosTo = homePos;
		homePosTo.x =  - margin + homeBtnWidth;
		btnHome.transform.position = homePosTo;

		if (fromMainMenu)
		{
			HOTween.From(btnHome.transform, 0.25f, new TweenParms().Delay(0.15f).Prop("position", homePos).Ease(EaseType.EaseInOutBack));
		}


		Vector3 settPos = btnSettings.transform.position;
		// Settings uses the same left-edge formula as home, so both share the left margin and
		// differ only in their existing y.
		settPos.x = -(  h + settBtnWidth );

		Vector3 settPosTo = settPos;
		settPosTo.x =  - margin + settBtnWidth;
		btnSettings.transform.position = settPosTo;

		if (fromMainMenu)
		{
			HOTween.From(btnSettings.transform, 0.25f, new TweenParms().Delay(0.15f).Prop("position", settPos).Ease(EaseType.EaseInOutBack));
		}

		// The social button sits to the right of home: its x moves by both half widths less 0.016,
		// and it slides in from home's off-screen start.
		homePosTo.x += -0.016f + homeBtnWidth + moreGameBtnWidth;
		btnSNS.transform.position = homePosTo;

		if (fromMainMenu)
		{
			HOTween.From(btnSNS.transform, 0.25f, new TweenParms().Delay(0.05f).Prop("position", homePos).Ease(EaseType.EaseInOutBack));
		}
	}
	
	/// <summary>
	/// Buttons are created on the first call and reused afterwards. The ninja button is unlocked
	/// only when no tutorial runs and the mode is available, and the stored selection is reapplied
	/// on every call.
	/// </summary>
	void UpdateLevelModeButtons(bool withAnimation = true)
	{
		LevelModeButton casualModeButton = levelModeButtonCtrl.GetButton(Level.mainLevelSetName, LevelMode.Casual);
		if (casualModeButton == null) 
		{
			levelModeButtonCtrl.AddButton(Level.mainLevelSetName, LevelMode.Casual, true, !withAnimation, spriteCasualLevelButtonOn, spriteCasualLevelButtonOff);
		}

		LevelModeButton ninjaModeButton = levelModeButtonCtrl.GetButton(Level.mainLevelSetName, LevelMode.Ninja);
		if (ninjaModeButton == null) 
		{
			levelModeButtonCtrl.AddButton(Level.mainLevelSetName, LevelMode.Ninja, 
			                              isTutorialModeEnabled == false && 
			                              		dataManager.IsLevelModeAvailable(Level.mainLevelSetName, LevelMode.Ninja), 
			                              !withAnimation, 
			                              spriteNinjaLevelButtonOn, spriteNinjaLevelButtonOff);
		}
		// just unlock it
		else 
		{
			ninjaModeButton.Unlocked(isTutorialModeEnabled == false && 
			                         dataManager.IsLevelModeAvailable(Level.mainLevelSetName, LevelMode.Ninja));
		}

		// set level mode
		levelModeButtonCtrl.SetButtonSelected(selectedLevelSetName, selectedLevelMode, withAnimation);
	
		// holder animation
		if (withAnimation)
		{
			levelModeButtonCtrl.ShowButtons(true);
		}
	}

	void UpdateSocialButtons()
	{
	}
	
	/// <summary>
	/// Sets the tutorial flag at once, so input stays locked before the coroutine runs.
	/// </summary>
	void StartNinjaModeTutorial()
	{
		isTutorialModeEnabled = true;
		StartCoroutine(StartNinjaModeTutorial(0));
	}

	IEnumerator StartNinjaModeTutorial(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		SetInputEnabled(false);
		mainMap.SetInputEnabled(false);

		// highligt ninja mode
		dashboard.SetActive(false);

		// Only the ninja button is made active and unlocked, since SetInputEnabled(false) has just
		// turned all level mode buttons off.
		levelModeButtonCtrl.SetButtonActive(Level.mainLevelSetName, LevelMode.Ninja, true);
		levelModeButtonCtrl.UnlockButton(Level.mainLevelSetName, LevelMode.Ninja);

		StartCoroutine(StarterNinjaModeTutorailAction(1));
	}

	IEnumerator StarterNinjaModeTutorailAction(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		// Marked as shown when the overlay spawns, one second after start, so later ShowMap calls
		// don't restart the tutorial.
		dataManager.isNinjaLevelsTutorialShowed = true;
		ninjaModeTutorial = Instantiate(assetManager.GetGameObject("Tutorial Ninja Mode")).GetComponent<TutorialMapNinjaMode>();
		// The overlay is pointed at the ninja button's world position using the main camera.
		ninjaModeTutorial.Init(levelModeButtonCtrl.GetButton(Level.mainLevelSetName, LevelMode.Ninja).transform.position, Camera.main);
		AnalyticsManager.LogEvent("Tutorial:NinjaMode:Start");
	}

	void StopNinjaModeTutorial()
	{
		// Returns without change when no tutorial overlay exists.
		if (ninjaModeTutorial == null) 
		{
			return;
		}
		
		// disable
		isTutorialModeEnabled = false;

		ninjaModeTutorial.Hide();
		ninjaModeTutorial = null;
		
		AnalyticsManager.LogEvent("Tutorial:NinjaMode:Complete");
	}

	void StartFirstLevelTutorial()
	{
		isTutorialModeEnabled = true;
		StartCoroutine(StartFirstLevelTutorial(0));
	}

	IEnumerator StartFirstLevelTutorial(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		SetInputEnabled(false);
		mainMap.SetInputEnabled(false);

		dashboard.SetActive(false);
		
		// The first map point is activated on its own as the tutorial target, after map input has
		// been turned off.
		mainMap.points[0].SetActive(true);

		StartCoroutine(StarterFirstLevelTutorailAction(0.1f));
	}

	IEnumerator StarterFirstLevelTutorailAction(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		firstLevelTutorial = Instantiate(assetManager.GetGameObject("Tutorial First Level")).GetComponent<TutorialMapFirstLevel>();
		firstLevelTutorial.Init(mainMap.points[0].transform.position, Camera.main);
		AnalyticsManager.LogEvent("Tutorial:NinjaMode:Start");
	}

	public void StopFirstLevelTutorial()
	{
		// Point 0 is deactivated even when no tutorial overlay exists.
		mainMap.points[0].SetActive(false);

		if (firstLevelTutorial == null) 
		{
			return;
		}
		
		// disable
		isTutorialModeEnabled = false;

		firstLevelTutorial.Hide();
		firstLevelTutorial = null;

		// Raising the counter above zero keeps ShowMap from starting this tutorial again.
		++dataManager.playLevelOneFirstCount;
		
		AnalyticsManager.LogEvent("Tutorial:NinjaMode:Complete");
	}
	
	void ShowLevelModeRequirementsPopup(string levelSetName, LevelMode levelMode)
	{
		Popup popup = PopupManager.CreateLevelModeRequiretments(levelSetName, levelMode);
		popup.Show(true, true);
		
		AnalyticsManager.LogEvent("UI:Map:LevelMode:NinjaRequirementPopup");
	}

	IEnumerator ShowLevelModeUnlockedPopup(LevelMode mode, float delay)
	{
		// Input goes off before the wait, so nothing can be tapped during the delay.
		SetInputEnabled(false);
		mainMap.SetInputEnabled (false);
		yield return new WaitForSeconds(delay);
		ShowLevelModeUnlockedPopup(mode);
	}
	
	void ShowLevelModeUnlockedPopup(LevelMode mode)
	{
		Popup popup = PopupManager.CreateLevelModeUnlocked(this, mode);
		popup.Show(true, true);
	}
	
	void ShowMessagesPopup()
	{
	}
	
	void ShowNewsPopup()
	{
		// Status returns to None, but isAnyNewsShowed then keeps OnNewsDataUpdated from opening
		// another.
		isAnyNewsShowed = true;
		NewsManager.Instance.ShowCurrentNews ();
		
		newsPopupOpenStatus = PopupOpenStatus.None;
	}

	IEnumerator ShowNewsPopup(float delay)
	{
		SetInputEnabled(false);
		mainMap.SetInputEnabled (false);
		yield return new WaitForSeconds(delay);
		ShowNewsPopup();
	}

	void ShowCoinStarterPackPopup()
	{
		// Marked Fired before showing, so news stays blocked while this popup is open.
		starterPackPopupOpenStatus = PopupOpenStatus.Fired;
		Popup popup = PopupManager.CreateCoinStarterPack();
		// The close callback is bound by method name, so renaming OnStarterPackPopupClosed breaks
		// the status reset.
		popup.SetCloseCallBack(gameObject, "OnStarterPackPopupClosed");
		popup.Show(true, true);
	}

	void OnStarterPackPopupClosed()
	{
		starterPackPopupOpenStatus = PopupOpenStatus.None;
	}

	void ShowSettingsPopup()
	{
		Popup popup = PopupManager.CreateSettings("Map");
		popup.Show(true, true);
	}

	void ShowFriendInvitePopup()
	{

	}

	/// <summary>
	/// Toggle for the menu buttons and the level mode buttons; popups, map actions, tutorials and
	/// map readiness all go through it.
	/// </summary>
	void SetInputEnabled(bool enabled)
	{
		levelModeButtonCtrl.SetAllButtonsActive(enabled);

		btnShop.isActive		= enabled;
		btnStarterPack.isActive	= enabled;
		btnAdVideo.isActive		= enabled;
		btnHome.isActive		= enabled;
		btnGMG.isActive			= enabled;
		btnSNS.isActive			= enabled;
		btnSettings.isActive	= enabled;
	}
	
	void On_ButtonUp(Button button)
	{
		// Dispatch relies on each button's buttonName matching these strings; unknown names are
		// ignored.
		string name = button.buttonName;
		
		// Home
		if (name == "Home")
		{
			ShowHomeMenu();
		}
		// Settings
		else if (name == "Settings")
		{
			ShowSettingsPopup(); 
			Yodo1SDK.CustomEvent("Menu_Click_Setting", string.Empty);
		}
		// Messages
		else if (name == "Messages")
		{
			ShowMessagesPopup(); 
		}
		// CoinStarterPack
		else if (name == "CoinStarterPack")
		{
			ShowCoinStarterPackPopup();
		}
		// Friend Invite
		else if (name == "FriendInvite")
		{
			Yodo1SDK.CustomEvent("Menu_Click_KT", null);
			// The social overlay opens only on iOS or Android devices, while the click event is
			// logged everywhere.
			if (KTManager.IsIOSAndroidDeviceRuntime) {
				KTPlay.Show();
			}
		}
		else if (name == "MoreGame") 
		{
			Yodo1SDK.CustomEvent("Menu_Click_GMG", null);
			// More games open only on iOS devices.
			if (KTManager.IsIOSDeviceRuntime) 
			{
				Yodo1SDK.ShowMoreGames();
			}
		}
	}
	
	// Level mode
	public void OnLevelModeButtonUp(string levelSetName, LevelMode levelMode)
	{
		// Tapping the mode that is already selected does nothing.
		if (selectedLevelSetName == levelSetName && selectedLevelMode == levelMode)
		{
			return;
		}
		
		if (dataManager.IsLevelModeAvailable (levelSetName, levelMode))
		{
			EventManager.LevelModeButtonUp();
			// Uses -1 with no start popups; the block runs only if the private ShowMap applied the
			// selection.
			if (ShowMap(levelSetName, levelMode, -1, false))
			{ 
				if (levelMode == LevelMode.Ninja) 
				{
					Yodo1SDK.CustomEvent("Menu_Master_Mode", null);
				}
				else if (levelMode == LevelMode.Casual)
				{
					Yodo1SDK.CustomEvent("Menu_Panda_Mode", null);
				}
				
				// Ninja Mode Tutorial
				if(isTutorialModeEnabled && levelMode == LevelMode.Ninja)
				{
					// Choosing ninja while its tutorial is active ends the tutorial.
					StopNinjaModeTutorial();
				}
				
				levelModeButtonCtrl.SetButtonSelected(levelSetName, levelMode, true, true);

				AnalyticsManager.LogEvent("UI:Map:" + levelSetName + ":LevelMode:" + levelMode.ToString());
			}
		}
		else
		{
			// An unavailable mode shows its requirements instead of switching.
			ShowLevelModeRequirementsPopup(levelSetName, levelMode);
		}
	}
	
	void ShowHomeMenu()
	{
		menuController.ShowMainMenu();
		AnalyticsManager.LogEvent("UI:Map:Home");
	}
	
	
	
	//===========================================================
	//	Displaying donated energy and messages
	//===========================================================
	
	void CheckCollectedEnergy()
	{
		// Example: an energy count of 0 and a collected count of 3 start the animation; any energy
		// left, nothing collected or an animation already playing returns at once.
		if (isCollectedEnergyAnimPlaying || dataManager.energyItem.count != 0 || dataManager.collectedEnergyCount == 0)
		{
			return;
		}
		
		StartCoroutine(UseCollectedEnergy(0.5f));
	}
	
	IEnumerator UseCollectedEnergy(float delay)
	{
		isCollectedEnergyAnimPlaying = true;
		yield return new WaitForSeconds(delay);
		
		CollectedEnergyUse collectdEnergyUse = Instantiate(assetManager.GetGameObject("Collected Energy Use")).GetComponent<CollectedEnergyUse>();

		Vector3 startPosition = dashboard.energyCell.transform.position;
		// The animation starts 1.25 units below the energy cell and ends at its icon.
		startPosition.y -= 1.25f;
		Vector3 endPosition = dashboard.energyCell.icon.transform.position;
		
		// The finish is reported by method name to OnCollectedEnergyAnimDidFinish, which clears
		// the playing flag.
		collectdEnergyUse.Init(startPosition, endPosition, 0.8f, 101, gameObject, null, "OnCollectedEnergyAnimDidFinish");
	}
	
	void OnCollectedEnergyAnimDidFinish()
	{
		isCollectedEnergyAnimPlaying = false;
	}
	
	
	
	//===========================================================
	//	Events 
	//===========================================================
	
	// UI
	void OnPopupLayerVisible()
	{
		isPopupLayerVisible = true;
		SetInputEnabled(false);
	}
	
	void OnPopupLayerInvisible()
	{
		isPopupLayerVisible = false;
		// Re-enables input regardless of tutorial state, then rechecks collected energy.
		SetInputEnabled(true);
		
		CheckCollectedEnergy();
	}
	
	void OnMapActionStart()
	{
		// A map action locks both the menu and the dashboard until OnMapActionDidFinish.
		SetInputEnabled(false);
		dashboard.isActive = false;
	}
	
	void OnMapActionDidFinish()
	{
		SetInputEnabled(true);
		dashboard.isActive = true;
	}
	
	void OnUserChanged(string playerId, UserData userData) 
	{ 
		// Without forceInit, an unchanged level set only switches the mode.
		ShowMap(userData.currentLevelSetName, userData.currentLevelMode, -1, false, false);
	}
	
	void OnAnyOfUserLevelStatusChanged()
	{
		UpdateLevelModeButtons(true);
	}
	
	void OnSpecialEventAssetChanged (string eventName)
	{
		UpdateLevelModeButtons(true);
	}
	
	void OnFacebookStatusChange(bool status)
	{
		UpdateSocialButtons();
	}
	
	void OnNewsDataUpdated()
	{
		// Idle news opens only once, only with no popup layer, only when start popups were not
		// allowed and only with no news or starter pack popup pending. Before the map is ready, it
		// is queued as WillOpen for OnMapReady.
		if (isAnyNewsShowed) return;
		
		if (isPopupLayerVisible) return;
		
		if (!canOpensNewsPopupInIdle) return;
		
		if(newsPopupOpenStatus != PopupOpenStatus.None) return;
		if(starterPackPopupOpenStatus != PopupOpenStatus.None) return;

		if (NewsManager.Instance.ShouldShowNews ())
		{

			if (isMapReady)
			{
				ShowNewsPopup ();
			}
			else
			{
				newsPopupOpenStatus = PopupOpenStatus.WillOpen;
			}
		}
	}

	void OnPhysicalBackButtonPressed()
	{
		// The back button acts only while input is enabled, using btnHome's active state as the
		// signal.
		if (btnHome.isActive)
		{
			ShowHomeMenu();
		}
	}
	
	void OnEnable()
	{
		// Subscriptions follow the enable state; the extra unsubscribe in OnDestroy is harmless,
		// because removing a handler that isn't attached does nothing.
		SubscribeEvents();
	}
	
	void OnDisable()
	{
		UnsubscribeEvents();
	}
	
	void OnDestroy()
	{
		UnsubscribeEvents();
	}
	
	//===========================================================
	//	Other  
	//===========================================================
	void SubscribeEvents () {
		EventManager.OnPopupLayerVisible += OnPopupLayerVisible;
		EventManager.OnPopupLayerInvisible += OnPopupLayerInvisible;
		EventManager.OnUserChanged += OnUserChanged;
		EventManager.OnAnyOfUserLevelStatusChanged += OnAnyOfUserLevelStatusChanged;
		EventManager.OnSpecialEventAssetChanged += OnSpecialEventAssetChanged;
		EventManager.OnNewsDataUpdated += OnNewsDataUpdated;
		EventManager.OnPhysicalBackButtonPressed += OnPhysicalBackButtonPressed;
		
		Map.OnMapActionStart += OnMapActionStart;
		Map.OnMapActionDidFinish += OnMapActionDidFinish;
		
		GSEventManager.OnFacebookAuthChange += OnFacebookStatusChange;
		GSEventManager.OnFacebookLoginPossibleChanged += OnFacebookStatusChange;

		// CNAD
		cnButtonAdVideo.OnMoveMapMenuBtnPos += cnStarterPackButton.OnMoveMapMenuBtnPos;
		cnButtonAdVideo.OnMoveMapMenuBtnPos += cnShopButton.OnMoveMapMenuBtnPos;

		// CNAD Tip
		cnButtonAdVideo.OnShowAdVideoCDTip += OnShowAdVideoCDTip;
	}
	
	void UnsubscribeEvents () {
		EventManager.OnPopupLayerVisible -= OnPopupLayerVisible;
		EventManager.OnPopupLayerInvisible -= OnPopupLayerInvisible;
		EventManager.OnUserChanged -= OnUserChanged;
		EventManager.OnAnyOfUserLevelStatusChanged -= OnAnyOfUserLevelStatusChanged;
		EventManager.OnSpecialEventAssetChanged -= OnSpecialEventAssetChanged;
		EventManager.OnNewsDataUpdated -= OnNewsDataUpdated;
		EventManager.OnPhysicalBackButtonPressed -= OnPhysicalBackButtonPressed;
		
		Map.OnMapActionStart -= OnMapActionStart;
		Map.OnMapActionDidFinish -= OnMapActionDidFinish;
		
		GSEventManager.OnFacebookAuthChange -= OnFacebookStatusChange;
		GSEventManager.OnFacebookLoginPossibleChanged -= OnFacebookStatusChange;

		// CNAD
		cnButtonAdVideo.OnMoveMapMenuBtnPos -= cnStarterPackButton.OnMoveMapMenuBtnPos;
		cnButtonAdVideo.OnMoveMapMenuBtnPos -= cnShopButton.OnMoveMapMenuBtnPos;

		// CNAD Tip
		cnButtonAdVideo.OnShowAdVideoCDTip -= OnShowAdVideoCDTip;
	}
}
