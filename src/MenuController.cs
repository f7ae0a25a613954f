/*
 * Controls the Menu scene. Awake reads the scene arguments to show either the map or the main
 * menu, then starts menu music and either previews an available screen recording or may show a
 * fullscreen ad. ShowMainMenu instantiates the menu prefab once and hides the map; ShowMap shows
 * the map, destroys the menu and schedules the review check. App-update notices are shown at once,
 * or deferred until the popup layer closes. Music is muted while a rewarded video plays.
 */
using UnityEngine;
using System.Collections;
using CNMainMenu = MainMenu;

public class MenuController : MonoBehaviour
{
    [Header("Linked Objects")]
    public Dashboard dashboard;
    public MapMenu mapMenu;

    [Header("Prefabs")]
    public GameObject mainMenuPrefab;

    private DataManager dataManager;
    /// <summary>
    /// Static, so it keeps counting across loads of this scene; while it is still 0 (the first
    /// Awake) no fullscreen ad is shown.
    /// </summary>
    public static int initTime = 0;
    private CNMainMenu mainMenu;
    private bool isPopupLayerVisible = false;
    private bool isAppUpdateNoticeWaiting = false;

    #region UNITY
    private void Awake ()
    {
        dataManager = DataManager.Instance;
        
        CheckAppUpdateNotice();
        CacheObjects();

        // Check arguments passed when scene was loaded...
        string showWhat = null;
        Hashtable sceneArgs = SceneManager.GetSceneArguments();

        // With no arguments, or any "show" value other than "map", the main menu is shown.
        if (sceneArgs != null)
        {
            showWhat = (string)sceneArgs["show"];
        }

        if (showWhat == "map")
        {
            // Show map...
            int lvlToShow = (int)sceneArgs["level_to_show"];
            bool allowPopup = (bool)sceneArgs["open_new_level"];
            MapMenu.ShowReason reason = (MapMenu.ShowReason)((int)sceneArgs["show_reason"]);
            ShowMap(lvlToShow, allowPopup, reason);
        }
        else
        {
            ShowMainMenu();
        }

        AchievementManager.GameInittedToHomeScreen();
        
        // Even in the menu we still need to play...
        MusicManager.Instance.Play("Menu");
        // When a recording is available it is previewed after 1 s, and the ad check below is
        // skipped entirely.
        if(UReplayKit.IsRecordingAvailable)
        {
            Invoke("DelayShowPreview",1f);
        }
        else
        {
            int activeLevel = dataManager.adSettings.fullscreenActiveCount;
            // For example, with fullscreenActiveCount 3 and continuousDieTimes 3, an ad is shown
            // if this is not the first Awake and ads are enabled. The counter is reset to 0 either
            // way.
            if (dataManager.userData.continuousDieTimes >= activeLevel)
            {
                if(initTime != 0 && dataManager.IsFullscreenAdEnabled == true)
                {
                    Yodo1SDK.ShowFullScreenAds();
                }
                dataManager.userData.continuousDieTimes = 0;
            }
        }
        initTime++;
    }

    private void DelayShowPreview()
    {
        if(UReplayKit.IsRecordingAvailable)
        {
            UReplayKit.Preview();
        }
    }

    public void ShowMainMenu()
    {
        // An existing menu is reused; a new one is placed at the origin and given this controller
        // so it can call ShowMap.
        if (mainMenu == null)
        {
            GameObject go = Instantiate(mainMenuPrefab);
            mainMenu = go.GetComponent<CNMainMenu>();
            go.transform.localPosition = Vector3.zero;
            mainMenu.Init(this);
        }
        
        mapMenu.gameObject.SetActive(false);
        dashboard.Hide(true);
    }

    public void ShowMap(int levelToShow, bool allowPopupAtStart, MapMenu.ShowReason openReason)
    {
        // ShowAppleReview, invoked half a second later, reads the flag on DataManager and clears
        // it after prompting, so the review is asked for only once.
        DataManager.Instance.UserJustKickAssTheBossThenBackMap();

        if (KTManager.IsIOSDeviceRuntime)
        {
            KTPlay.SetNotificationEnabled(true);            
        }
        
        mapMenu.gameObject.SetActive(true);
        mapMenu.ShowMap(levelToShow, allowPopupAtStart, openReason);
        dashboard.Show(true);
        
        if (mainMenu != null)
        {
            // Destroying the menu means the next ShowMainMenu creates a fresh instance.
            Destroy(mainMenu.gameObject);
            mainMenu = null;
        }

        Invoke("ShowAppleReview", 0.5f);
    }

    private void ShowAppleReview()
    {
        if(dataManager.isUserJustKickAssTheBossThenBackMap)
        {
            Debug.Log(">>> ShowAppleReview");
            AppleReviewManager.Review();
            dataManager.UserJustKickAssTheBossThenBackMapPassed();
        }     
    }

    private void CacheObjects()
    {
        // A PopupController must exist in the scene; if none is found, the call on the null result
        // throws.
        PopupController popupController = MonoBehaviour.FindObjectOfType<PopupController>();
        popupController.CachePopup(PopupType.Big);
    }
    #endregion
    #region SYSTEM EVENTS
    private void OnPopupLayerVisible()
    {
        isPopupLayerVisible = true;
    }

    private void OnPopupLayerInvisible()
    {
        isPopupLayerVisible = false;

        if (isAppUpdateNoticeWaiting == true)
        {
            // A deferred notice is rebuilt from the DataManager flags rather than from the
            // original event, and a required update takes priority over a recommended one.
            CheckAppUpdateNotice();
            isAppUpdateNoticeWaiting = false;
        }
    }

    private void OnRewardedVideoStart()
    {
        MusicManager.Instance.Mute();
    }
    
    void OnRewardedVideoDidFinish(AdManager.RewardedVideoStatus status, AdManager.RewardedVideoWatchStatus watchStatus)
    {
        MusicManager.Instance.UnMute();
    }

    /// <summary>
    /// While a popup is open, the notice only sets the waiting flag so the popups do not stack.
    /// </summary>
    private void OnAppUpdateRequired()
    {
        if (!isPopupLayerVisible)
        {
            ShowAppUpdatePopup(true);
        }
        else
        {
            isAppUpdateNoticeWaiting = true;
        }
    }

    private void OnAppUpdateRecommended()
    {
        if (!isPopupLayerVisible)
        {
            ShowAppUpdatePopup(false);
        }
        else
        {
            isAppUpdateNoticeWaiting = true;
        }
    }

    private void CheckAppUpdateNotice()
    {
        if (dataManager.appUpdateRequried)
        {
            ShowAppUpdatePopup(true);
        }
        else if (dataManager.appUpdateRecommended)
        {
            ShowAppUpdatePopup(false);
        }
    }

    private void ShowAppUpdatePopup(bool isMajorUpdate)
    {
        Popup popup = PopupManager.CreateAppUpdate (isMajorUpdate);
        popup.Show(true, true);
    }
    #endregion
    #region Init & Destroy Events
    private void OnEnable()
    {
        EventManager.OnPopupLayerVisible += OnPopupLayerVisible;
        EventManager.OnPopupLayerInvisible += OnPopupLayerInvisible;
        EventManager.OnAppUpdateRequired += OnAppUpdateRequired;
        EventManager.OnAppUpdateRecommended += OnAppUpdateRecommended;

        AdManager.OnRewardedVideoStart += OnRewardedVideoStart;
        AdManager.OnRewardedVideoDidFinish += OnRewardedVideoDidFinish;
    }

    private void OnDisable()
    {
        UnsubscribeEvent();
    }

    private void OnDestroy()
    {
        UnsubscribeEvent();
    }

    private void UnsubscribeEvent()
    {
        EventManager.OnPopupLayerVisible -= OnPopupLayerVisible;
        EventManager.OnPopupLayerInvisible -= OnPopupLayerInvisible;
        EventManager.OnAppUpdateRequired -= OnAppUpdateRequired;
        EventManager.OnAppUpdateRecommended -= OnAppUpdateRecommended;

        AdManager.OnRewardedVideoStart -= OnRewardedVideoStart;
        AdManager.OnRewardedVideoDidFinish -= OnRewardedVideoDidFinish;
    }
    #endregion
}
