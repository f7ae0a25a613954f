/*
 * Runs the main menu view: lays out the scenery and buttons for the current screen width, pans
 * parallax layers from smoothed accelerometer tilt, and routes button presses to starting the
 * game, exiting, popups and services. MenuController instantiates it and calls Init, which lays
 * out the scene, hides btnFacebook without animation, shows btnMoreGame only when
 * IsShowBtnMoreGame allows it, and sets the logo for the current language. Input is switched off
 * by either a visible popup layer or a screen lock; the two flags are tracked separately so input
 * comes back only when both are clear. Event handlers are added in OnEnable and removed, together
 * with any running btnFacebook tween, in OnDisable and OnDestroy.
 */
using UnityEngine;
using Holoville.HOTween;

public class MainMenu : MonoBehaviour 
{
    [Header("Parallax Layers")]
    public ParallaxLayer[] parallaxes;

    [Header("Linked Objects")]
    public StandardButton btnPlay;
    public StandardButton btnExit;
    public FacebookButton btnFacebook;
    public Button btnMoreGame;
    public Button btnSettings;
    public Button btnAbout;
    public Button btnHelp;
    public Button btnGooglePlay;

    public Transform frontfPlantLeft;
    public Transform frontfPlantRight;
    public Transform plantsOnRock;
    public Transform bigRock;
    public ParticleSystem particleFog;
    public ParticleSystem particleLeafsRear;
    public ParticleSystem particleLeafsMid;
    public ParticleSystem particleLeafsFront;
    public ParticleSystem particleEmberRear;
    public ParticleSystem particleEmberFront;
    public SpriteRenderer logo;
    public CNMiscSpriteLib spriteLib;
    public GameObject UIRoot;

    [Header("Settings")]
    public float accelerationLimit = 0.5f;
    public float accelerometerFilteringFactor = 0.3f;      // This is used for filtering accelerometer input

    private MenuController menuController;
    /// <summary>
    /// Low-pass filtered tilt; because it starts at 0 and mixes clamped readings, it stays within
    /// plus or minus accelerationLimit.
    /// </summary>
    private float ax = 0;       // Accelerometer value

    private bool inputEnabled = true;
    private bool isPopupLayerVisible = false;
    private bool isScreenLocked = false;
    /// <summary>
    /// Starts true so the HideFacebookButton(false) call in Init gets past its early-return guard
    /// and actually hides the button.
    /// </summary>
    private bool facebookButtonVisible = true;
    
    /// <summary>
    /// The show or hide sequence currently running on btnFacebook; kept so a new one, or disabling,
    /// can kill it first, and cleared when a sequence completes.
    /// </summary>
    private Sequence facebookBtnSeq;

    /// <summary>
    /// Seconds SetCoverOnIOS waits before calling PlayGame.
    /// </summary>
    private float coverStayTime = 5f;

    #region Init
    void Awake () {
    }

    /// <summary>
    /// The controller is stored for PlayGame, which asks it to show the map.
    /// </summary>
    public void Init(MenuController aMenuController)
    {
        menuController = aMenuController;
        InitScene();
        HideFacebookButton(false);
        btnMoreGame.gameObject.SetActive(IsShowBtnMoreGame());
        SetLogoWithCurrentLanguage();
    }

    /// <summary>
    /// Hides the whole UI root and starts the game automatically after coverStayTime seconds.
    /// </summary>
    private void SetCoverOnIOS()
    {
        UIRoot.SetActive(false);
        Invoke("PlayGame", coverStayTime);
    }

    private void InitScene()
    {
        float orthoWidth = Device.orthoScreenWidth;
        float halfOrthoWidth = orthoWidth * 0.5f;

        // On extra wide screens (which is mostly tablets) the rock is scaled up to fill the screen width...
        Sprite rockSprite = bigRock.GetComponent<SpriteRenderer>().sprite;
        float rockWidth = rockSprite.bounds.size.x;

        // Only widens the rock; for example a rock 10 units wide on a 13-unit-wide view gets scale
        // 1.3, and the plants on it get the same scale so they stay aligned. Narrower screens keep
        // the authored scale.
        if (rockWidth < orthoWidth)
        {
            float rockScale = orthoWidth / rockWidth;
            bigRock.localScale = new Vector3(rockScale, rockScale, 1);
            plantsOnRock.localScale = new Vector3(rockScale, rockScale, 1);
        }

        // Reposition leaves in the front.. Front plants overlaps a bit for better organization...
        float x = UnityEngine.Mathf.Max(halfOrthoWidth + 0.4f, 3.8f);
        Vector3 postion = frontfPlantLeft.position;
        postion.x = -x;
        frontfPlantLeft.position = postion;
        postion = frontfPlantRight.position;
        postion.x = x;
        frontfPlantRight.position = postion;

        SetQuality(QualityManager.qualitySettings);

        btnFacebook.SetAsConnectButton();

        UpdateButtons();
        UpdateTexts();
    }

    /// <summary>
    /// Matches on the localization language name; "Chinese" and "Chinese (Simplified)" share one
    /// logo, and any other language falls back to the English logo.
    /// </summary>
    private void SetLogoWithCurrentLanguage()
    {
        string sysLanguage = I2.Loc.LocalizationManager.CurrentLanguage;
        Debug.LogWarning("1q84 Current sysLanguage: " + sysLanguage);
        
        if (sysLanguage == "Chinese (Simplified)" || sysLanguage == "Chinese")
        {
            logo.sprite = spriteLib.GetMainMenuSpriteWithName("Logo CN");
        }
        else if (sysLanguage == "Chinese (Traditional)")
        {
            logo.sprite = spriteLib.GetMainMenuSpriteWithName("Logo CN TW");
        }
        else
        {
            logo.sprite = spriteLib.GetMainMenuSpriteWithName("Logo EN");
        }
    }

    private void UpdateButtons()
    {
        // Usable half-width inside the margin; with ortho width 10 and a margin of 0.5 it is 4.5,
        // so a button 1 unit wide is centred at plus or minus 4.0 and its outer edge sits on the
        // margin. Help and About go to the left edge, Settings and MoreGame to the right.
        float halfScreenWidth = Device.orthoScreenWidth * 0.5f - miraTo.Config.uiContentMargin;
        Vector3 position = btnHelp.transform.position;

        position.x = -halfScreenWidth + btnHelp.size.x * 0.5f;
        btnHelp.transform.position = position;

        position = btnSettings.transform.position;
        position.x = halfScreenWidth - btnSettings.size.x * 0.5f;
        btnSettings.transform.position = position;

        position = btnAbout.transform.position;
        position.x = -halfScreenWidth + btnAbout.size.x * 0.5f;
        btnAbout.transform.position = position;

        position = btnMoreGame.transform.position;
        position.x = halfScreenWidth - btnMoreGame.size.x * 0.5f;
        btnMoreGame.transform.position = position;

        // UpdateButtons always hides this button, including when it is called again after a game
        // service login.
        btnGooglePlay.gameObject.SetActive(false);
    }

    private void UpdateTexts()
    {
        btnPlay.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/PLAY");
        btnExit.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/QUIT");
    }
    #endregion
    #region UNITY
    private void Update() 
    {
        if (inputEnabled)
        {
            float prevAx = ax;
            
            // Exponential smoothing: with limit 0.5, factor 0.3 and ax 0, a reading of 0.9 is
            // clamped to 0.5, giving ax 0.15, then 0.255 on the next frame, drifting toward 0.5.
            ax = Mathf.Clamp(Input.acceleration.x, -accelerationLimit, accelerationLimit) * accelerometerFilteringFactor +
                 (1 - accelerometerFilteringFactor) * ax;
            
            // Layers are panned only when the filtered value actually changed.
            if (prevAx != ax)
            {
                // Scales to the range -1..1; for example 0.255 / 0.5 = 0.51.
                float normalizedAx = ax / accelerationLimit;
                
                foreach (ParallaxLayer layer in parallaxes)
                {
                    layer.Pan(normalizedAx, 0);
                }
            }
        }
    }
    #endregion
    #region UI Events
    /// <summary>
    /// Dispatches on the button's buttonName; names not listed here are ignored.
    /// </summary>
    private void On_ButtonUp(Button button)
    {
        string name = button.buttonName;

        switch (name)
        {
            case "Play":
                PlayGame();
                break;

            case "Exit":
                ExitGame();
                break;

            case "Settings":
                ShowSettings();
                break;

            case "MoreGame":
                ShowMoreGame();
                break;

            case "Help":
                ShowHelp();
                break;

            case "About":
                ShowAbout();
                break;

            case "Facebook":
                LoginFacebook();
                break;

            case "GooglePlay":
                LoginGooglePlay();
                break;
        }
    }

    /// <summary>
    /// The early return skips reassigning all the buttons when the state is unchanged. btnMoreGame
    /// is toggled only when it is shown, and btnGooglePlay is never toggled here.
    /// </summary>
    private void SetInputEnabled(bool enabled)
    {   
        if (inputEnabled == enabled)
        {
            return;
        }

        inputEnabled = enabled;
        btnPlay.isActive        = enabled;
        btnExit.isActive        = enabled;
        btnSettings.isActive    = enabled;
        btnFacebook.isActive    = enabled;

        if (IsShowBtnMoreGame())
        {
            btnMoreGame.isActive = enabled;
        }

        btnAbout.isActive       = enabled;
        btnHelp.isActive        = enabled;
    }

    private void PlayGame()
    {
        // Game data is refreshed before the map is shown; the map arguments go to
        // MenuController.ShowMap unchanged.
        DataManager.Instance.CheckAndUpdateGameData();
        menuController.ShowMap(-1, false, MapMenu.ShowReason.PlayerStartsGame);
    }

    private void ExitGame()
    {
        MainController.OnExitGame();
    }

    private void ShowSettings()
    {
        Popup popup = PopupManager.CreateSettings("Home");
        popup.Show(true, true);
    }

    private void ShowMoreGame()
    {
        Yodo1SDK.ShowMoreGames();
    }

    private void ShowHelp()
    {
        Popup popup = PopupManager.CreateHelp();
        popup.Show(true, true);
    }

    private void ShowAbout()
    {
        Popup popup = PopupManager.CreateAbout();
        popup.Show(true, true);
    }

    private void LoginFacebook()
    {
        AnalyticsManager.LogEvent("Social:Facebook:Connect:Home");
    }

    private void LoginGooglePlay()
    {
        AchievementManager.GooglePlayLogin();
        AnalyticsManager.LogEvent("Social:GooglePlay:Connect:Home");
    }

    /// <summary>
    /// Does nothing if the button is already visible. Any running sequence is killed first so a
    /// show and a hide never both drive localScale. With animation the button grows from zero to
    /// 1.2 in 0.25 s, then settles at 1 in another 0.25 s.
    /// </summary>
    private void ShowFacebookButton(bool withAnimation = true)
    {
        if (facebookButtonVisible)
        {
            return;
        }

        facebookButtonVisible = true;
        btnFacebook.isActive = true;
        btnFacebook.gameObject.SetActive(true);

        if (facebookBtnSeq != null)
        {
            HOTween.Kill(facebookBtnSeq);
            facebookBtnSeq = null;
        }

        Transform tempTranform = btnFacebook.transform;
        if(withAnimation)
        {         
            tempTranform.localScale = Vector3.zero;
            Tweener tween1 = HOTween.To(tempTranform, 0.25f, new TweenParms().Prop("localScale", new Vector3(1.2f, 1.2f)).Ease(EaseType.EaseOutQuad));
            Tweener tween2 = HOTween.To(tempTranform, 0.25f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutQuad));   
            facebookBtnSeq = new Sequence(new SequenceParms().OnComplete(OnFacebookShowAnimDidFinish));
            facebookBtnSeq.Append(tween1);
            facebookBtnSeq.Append(tween2);
            facebookBtnSeq.Play();  
        }
        else
        {
            tempTranform.localScale = Vector3.one;
        }
       
    }

    /// <summary>
    /// Dropping the finished sequence means later show or hide calls do not try to kill it.
    /// </summary>
    private void OnFacebookShowAnimDidFinish()
    {
        facebookBtnSeq = null;
    }

    /// <summary>
    /// Mirrors ShowFacebookButton. With animation the button stops taking input at once and is
    /// deactivated only when the shrink to zero completes; without animation it is deactivated
    /// immediately.
    /// </summary>
    private void HideFacebookButton(bool withAnimation = true)
    {
        if (facebookButtonVisible == false)
        {
            return;
        }

        facebookButtonVisible = false;

        if (facebookBtnSeq != null)
        {
            HOTween.Kill(facebookBtnSeq);
            facebookBtnSeq = null;
        }

        if (withAnimation)
        {
            btnFacebook.isActive = false;

            Transform tempTranform = btnFacebook.transform;

            Tweener tween1 = HOTween.To(tempTranform, 0.25f, new TweenParms().Prop("localScale", new Vector3(1.2f, 1.2f)).Ease(EaseType.EaseOutQuad));
            Tweener tween2 = HOTween.To(tempTranform, 0.25f, new TweenParms().Prop("localScale", Vector3.zero).Ease(EaseType.EaseOutQuad));   
            facebookBtnSeq = new Sequence(new SequenceParms().OnComplete(OnFacebookHideAnimDidFinish));
            facebookBtnSeq.Append(tween1);
            facebookBtnSeq.Append(tween2);
            facebookBtnSeq.Play();
        }
        else
        {
            btnFacebook.gameObject.SetActive(false);
        }
    }

    private void OnFacebookHideAnimDidFinish()
    {
        facebookBtnSeq = null;
        btnFacebook.gameObject.SetActive(false);
    }
    #endregion
    #region System Event Handlers
    /// <summary>
    /// Both the auth change and the login-possible change route here, and the button is hidden
    /// whatever the status value is.
    /// </summary>
    private void OnFacebookStatusChange(bool status)
    {
        HideFacebookButton();
    }

    private void OnPopupLayerVisible()
    {
        isPopupLayerVisible = true;
        SetInputEnabled(false);
    }

    private void OnPopupLayerInvisible()
    {
        isPopupLayerVisible = false;

        // Input stays off while a screen lock is still in force.
        if(!isScreenLocked)
        {
            SetInputEnabled(true);
        }
    }

    //Screen Lock
    private void ScreenLock()
    {
        isScreenLocked = true;
        SetInputEnabled(false);
    }

    private void ScreenUnlock()
    {
        isScreenLocked = false;

        // Input stays off while a popup layer is still visible.
        if(!isPopupLayerVisible)
        {
            SetInputEnabled(true);
        }
    }

    //Quality Settings were changed...
    private void OnQualitySettingsChanged(QualityManager.QualityLevelSettings settings)
    {
        SetQuality(settings);
    }

    /// <summary>
    /// Only fog emission depends on quality: Low turns it off, Medium emits 5 per second and High
    /// 10. Any other level leaves the fog as it was, and the leaf and ember systems are never
    /// changed here.
    /// </summary>
    private void SetQuality(QualityManager.QualityLevelSettings qualitySettings) 
    {
        QualityManager.QualityLevel particleQuality = qualitySettings.particleQuality;

        if (particleQuality == QualityManager.QualityLevel.Low)
        {
            particleFog.enableEmission = false;
        }
        else if (particleQuality == QualityManager.QualityLevel.Medium)
        {
            particleFog.enableEmission = true;
            particleFog.emissionRate = 5;
        }
        else if (particleQuality == QualityManager.QualityLevel.High)
        {
            particleFog.enableEmission = true;
            particleFog.emissionRate = 10;
        }
    }

    private void KillTweens()
    {
        if (facebookBtnSeq != null)
        {
            HOTween.Kill(facebookBtnSeq);
            facebookBtnSeq = null;
        }
    }
    #endregion
    #region LanguageChanged
    private void OnLanguageChanged()
    {
        UpdateTexts();
    }
    #endregion
    #region System Event Handlers
    /// <summary>
    /// Exits the game only when no popup layer is visible; otherwise the press is ignored here.
    /// </summary>
    private void OnPhysicalBackButtonPressed()
    {
        if (!isPopupLayerVisible)
        {
            MainController.OnExitGame();
        }
    }

    private void OnGameServiceLoggedIn()
    {
        UpdateButtons();
    }
    #endregion
    #region INIT, REMOVE & DESTROY EVENTS
    /// <summary>
    /// Each handler added here has a matching removal in UnregisterEvents.
    /// </summary>
    private void OnEnable ()
    {
        EventManager.OnPopupLayerVisible += OnPopupLayerVisible;
        EventManager.OnPopupLayerInvisible += OnPopupLayerInvisible;
        EventManager.OnQualitySettingsChanged += OnQualitySettingsChanged;
        EventManager.OnLanguageChanged += OnLanguageChanged;
        EventManager.OnPhysicalBackButtonPressed += OnPhysicalBackButtonPressed;

        GSEventManager.OnScreenLock += ScreenLock;
        GSEventManager.OnScreenUnlock += ScreenUnlock;
        GSEventManager.OnFacebookAuthChange += OnFacebookStatusChange;
        GSEventManager.OnFacebookLoginPossibleChanged += OnFacebookStatusChange;

        AchievementManager.OnGameServiceLoggedIn += OnGameServiceLoggedIn;
    }

    /// <summary>
    /// Disable and destroy both unregister; removing a handler that is no longer attached has no
    /// effect, so running this twice is harmless.
    /// </summary>
    private void OnDisable ()
    {
        KillTweens();
        UnregisterEvents();
    }

    private void OnDestroy()
    {
        KillTweens();
        UnregisterEvents();
    }

    private void UnregisterEvents()
    {
        EventManager.OnPopupLayerVisible -= OnPopupLayerVisible;
        EventManager.OnPopupLayerInvisible -= OnPopupLayerInvisible;
        EventManager.OnQualitySettingsChanged -= OnQualitySettingsChanged;
        EventManager.OnLanguageChanged -= OnLanguageChanged;
        EventManager.OnPhysicalBackButtonPressed -= OnPhysicalBackButtonPressed;

        GSEventManager.OnScreenLock -= ScreenLock;
        GSEventManager.OnScreenUnlock -= ScreenUnlock;
        GSEventManager.OnFacebookAuthChange -= OnFacebookStatusChange;
        GSEventManager.OnFacebookLoginPossibleChanged -= OnFacebookStatusChange;

        AchievementManager.OnGameServiceLoggedIn -= OnGameServiceLoggedIn;
    }
    #endregion

    #region Utils

    /// <summary>
    /// More games is hidden only for the CU publish channel.
    /// </summary>
    private bool IsShowBtnMoreGame()
    {
        bool isShow = true;
        if (Yodo1SDK.publishChannelCode == PublishChannelCode.CU)
        {
            isShow = false;
        }

        return isShow;
    }

    #endregion
}
