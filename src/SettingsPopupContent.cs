/*
 * Drives the settings popup. Init copies the current sound, music, language and quality state into
 * the buttons and into snapshot fields, arranges the button containers and fills the localized
 * labels. Button presses reach On_ButtonUp, which dispatches on the button's name string to
 * setting toggles, sub-popups, quality changes or key redemption. When the screen exits, each
 * snapshot is compared with its live value and an analytics event is logged only for settings that
 * changed. While enabled, the component listens for user and language change events so the version
 * label and the texts can be refreshed.
 */
using UnityEngine;
using I2.Loc;

public class SettingsPopupContent : PopupContent
{
    // PRIVATE VARIABLES
    private DataManager dataManager;
    private GameAPI gameAPI;
    
    /**
     * Whether or not we need to send analytic event on close
     */
    private bool initialSoundSet;
    private bool initialMusicSet;
    private string initialLangCodeSet;
    private QualityManager.QualityPreset initialQualityPresetSet;

    /**
     * Buttons
     */
    [Header("Button Container")]
    public Transform soundButtonContainer;
    public Transform musicButtonContainer;
    public Transform qualityButtonContainer;
    public Transform batterySaveButtonContainer;
    public Transform languageButtonContainer;
    public Transform achievementButtonContainer;
    public Transform faqButtonContainer;
    public Transform aboutButtonContainer;
    public Transform helpContainer;
    /// <summary>
    /// The getter reads activeInHierarchy, so it reports false while any parent is inactive, even
    /// after being set true; the setter shows or hides the button and its label together.
    /// </summary>
    public bool FAQEnabled {
        get
        {
            return buttonFAQ.gameObject.activeInHierarchy;
        }

        set
        {
            buttonFAQ.gameObject.SetActive (value);
            labelFAQ.gameObject.SetActive(value);
        }
    }

    public bool HelpEnabled
    {
        get
        {
            return buttonHelp.gameObject.activeInHierarchy;
        }

        set
        {
            buttonHelp.gameObject.SetActive(value);
            labelHelp.gameObject.SetActive(value);
        }
    }
    
    [Header ("Buttons")]
    public CircleButton buttonSound;
    public CircleButton buttonMusic;
    public CircleButton buttonLangugage;
    public CircleButton buttonAchievements;
    public CircleButton buttonFAQ;
    public CircleButton buttonAbout;
    public CircleButton buttonQuality;
    public CircleButton buttonBatterySaveMode;
    public CircleButton buttonHelp;
    public FacebookButton buttonFacebook;

    /**
     * Labels
     */
    [Header ("Labels")]
    public TMPro.TextMeshPro labelSound;
    public TMPro.TextMeshPro labelMusic;
    public TMPro.TextMeshPro labelLanguage;
    public TMPro.TextMeshPro labelAchievements;
    public TMPro.TextMeshPro labelFAQ;
    public TMPro.TextMeshPro labelAbout;
    public TMPro.TextMeshPro labelQuality;
    public TMPro.TextMeshPro labelBatterySaveMode;
    public TextMesh labelUserID;
    public TMPro.TextMeshPro labelHelp;

    public UnityEngine.UI.InputField inputField;
    /**
     * Others
     */
    [Header ("Others")]
    public Transform settingsConatiner;
    public StandardButton CDKeyButton;
    public Tip tip;
    // PUBLIC FUNCTIONS  

    public void Init (string refererInfo)
    {
        Yodo1SDK.CustomEvent("CDKey_Content_Show", null, null);
        dataManager = DataManager.Instance;
        gameAPI = GameAPI.Instance;

        // Sound & Music
        initialSoundSet = buttonSound.isOn = dataManager.isSoundEnabled;
        initialMusicSet = buttonMusic.isOn = dataManager.isMusicEnabled;

        // Language
        initialLangCodeSet = LocalizationManager.CurrentLanguageCode;
        // The language button selects the item whose name is the current language code;
        // ChangeLanguage later reads that name back as the code.
        buttonLangugage.SetSelectedItem (initialLangCodeSet);

        QualityManager.QualityPreset qualityPreset = QualityManager.selectedQualityPreset;
        initialQualityPresetSet = qualityPreset;
        
        // Battery Save Mode
        batterySaveButtonContainer.gameObject.SetActive(false);
        
        FAQEnabled = true;
        // Reads the getter just after the set, so Help is hidden when the FAQ button is active in
        // the hierarchy at this point and shown otherwise.
        HelpEnabled = !FAQEnabled;

        // Quality - Android
        Vector3 tempPosition = qualityButtonContainer.localPosition;
        // Quality sits at x 1.5, with sound at -1.5 and music at 0 below, giving three buttons 1.5
        // apart at 0.9 scale.
        tempPosition.x = 1.5f;
        qualityButtonContainer.localPosition = tempPosition;
        qualityButtonContainer.localScale = new Vector3(0.9f, 0.9f, 1f);
        qualityButtonContainer.gameObject.SetActive(true);
        // The preset enum's name is the item key; QualityButtonPressed passes the selected name
        // back to QualityManager.
        buttonQuality.SetSelectedItem(qualityPreset.ToString());

        // The quality container was just activated, so this branch runs; battery save was hidden
        // above and cannot trigger it by itself here.
        if (batterySaveButtonContainer.gameObject.activeSelf || qualityButtonContainer.gameObject.activeSelf)
        {
            tempPosition = soundButtonContainer.localPosition;
            tempPosition.x = -1.5f;
            soundButtonContainer.localPosition = tempPosition;
            soundButtonContainer.localScale = new Vector3(0.9f, 0.9f, 1f);
            tempPosition = musicButtonContainer.localPosition;
            tempPosition.x = 0f;
            musicButtonContainer.localPosition = tempPosition;
            musicButtonContainer.localScale = new Vector3(0.9f, 0.9f, 1f);

            tempPosition = languageButtonContainer.localPosition;
            // Offsets are added to the current positions, so each further Init call on the same
            // instance raises these rows another 0.125.
            tempPosition.y += 0.125f;
            languageButtonContainer.localPosition = tempPosition;
            tempPosition = achievementButtonContainer.localPosition;
            tempPosition.y += 0.125f;
            achievementButtonContainer.localPosition = tempPosition;
            tempPosition = faqButtonContainer.localPosition;
            tempPosition.y += 0.125f;
            faqButtonContainer.localPosition = tempPosition;
            tempPosition = aboutButtonContainer.localPosition;
            tempPosition.y += 0.125f;
            aboutButtonContainer.localPosition = tempPosition;
            tempPosition = helpContainer.localPosition;
            tempPosition.y += 0.125f;
            helpContainer.localPosition = tempPosition;
        }

        labelUserID.gameObject.SetActive(false);

        // Labels are filled after the layout is set; the same method runs again on each language
        // change.
        UpdateTexts();

        // The referrer string is appended, e.g. refererInfo "MainMenu" logs
        // "UI:Settings:Open:MainMenu".
        AnalyticsManager.LogEvent("UI:Settings:Open:" + refererInfo);
    }

    // PRIVATE FUNCTIONS

    private void UpdateTexts ()
    {
        // Sets every visible text from the current language; the FAQ label shows the contact-us
        // term, and the help label shows the FAQ term.
        popup.titleText = LocalizationManager.GetTermTranslation ("SETTINGS/TITLE");
        labelSound.text = LocalizationManager.GetTermTranslation ("SETTINGS/SOUND");
        labelMusic.text = LocalizationManager.GetTermTranslation ("SETTINGS/MUSIC");
        labelLanguage.text = LocalizationManager.GetTermTranslation ("SETTINGS/LANGUAGE");
        labelAchievements.text = LocalizationManager.GetTermTranslation ("SETTINGS/ACHIEVEMENTS");
        labelFAQ.text = LocalizationManager.GetTermTranslation ("SETTINGS/CONTACT_US");
        labelAbout.text = LocalizationManager.GetTermTranslation ("SETTINGS/ABOUT");
        labelHelp.text = LocalizationManager.GetTermTranslation("SETTINGS/FAQ");
        // The input field's placeholder text is reached through its Text component.
        this.inputField.placeholder.transform.GetComponent<UnityEngine.UI.Text>().text = LocalizationManager.GetTermTranslation("CDKEY/INPUT_KEY");
        CDKeyButton.text = LocalizationManager.GetTermTranslation("CDKEY/CONFIRM_KEY");
        labelQuality.text = LocalizationManager.GetTermTranslation("SETTINGS/QUALITY");
    }

    private void UpdateUserLabel ()
    {
        // Fills the label only while it is active; otherwise its text is left as it was.
        if (!labelUserID.gameObject.activeSelf)
        {
            return;
        }

        string versionNumber = "version " + BundleInfo.version + "." + BundleInfo.buildNumber;
        string userDataVersion =  " (" + dataManager.settingsVersion + "," + dataManager.levelDataVersion + ")";
        // Produces two lines: e.g. version "1.2", build 34, settings version 5 and level data
        // version 7 give "version 1.2.34 (5,7)", with the player id below.
        labelUserID.text = versionNumber + userDataVersion + System.Environment.NewLine + dataManager.currentPlayerId;
    }

    private void On_ButtonUp (Button button)
    {
        // Null presses are ignored.
        if (button == null)
        {
            return;
        }

        // Dispatch is by string, so a button whose buttonName matches none of these literals does
        // nothing.
        string buttonName = button.buttonName;
        
        if (buttonName == "Sound")
        {
            // Flips the stored flag rather than reading the button's state, so each press inverts
            // whatever DataManager holds.
            dataManager.isSoundEnabled = !dataManager.isSoundEnabled;
        }
        else if (buttonName == "Music")
        {
            dataManager.isMusicEnabled = !dataManager.isMusicEnabled;
        }
        else if (buttonName == "Language")
        {
            // The cast assumes the button named "Language" is a CircleButton; its current item
            // name is used as the language code.
            ChangeLanguage(((CircleButton)button).currentItemName);
        }
        else if (buttonName == "Achievements")
        {
            AchievementManager.ShowAchievementsViewController();
            AnalyticsManager.LogEvent("UI:Settings:Achievements");
        }
        else if (buttonName == "FAQ")
        {
            Popup contactUsPopup = PopupManager.CreateContactUs();
            contactUsPopup.Show (true, true);
            AnalyticsManager.LogEvent("UI:Settings:FAQ");
        }
        else if (buttonName == "About")
        {
            Popup aboutPopup = PopupManager.CreateAbout();
            aboutPopup.Show (true, true);
            AnalyticsManager.LogEvent("UI:Settings:About");
        }
        else if (buttonName == "Quality")
        {
            QualityButtonPressed();
        }
        else if (buttonName == "BatterySave")
        {
            BatterySaveButtonPressed();
        }
        else if (buttonName == "Help")
        {
            Popup campaignPopup = PopupManager.CreateHelp();
            campaignPopup.Show(true, true);
        }
        else if (buttonName == "CDKey")
        {
            Yodo1SDK.CustomEvent("CDKey_Click_Submit", null, null);
            // Only non-empty input is sent to the SDK; empty input goes straight to the callback
            // as "0", which contains no "1" and so takes the wrong-key path.
            if (!string.IsNullOrEmpty(inputField.text))
            {
                Yodo1SDK.Instance.AskCDKey(inputField.text, CDKeyCallBack);
            }
            else
            {
                CDKeyCallBack("0");
            }
        }
    }

    private void CDKeyCallBack(string backMsg)
    {
        Debug.Log("Unity>>>>>>>>>>>> CDKeyCallBack: " + backMsg);
        // Success is a substring test: any reply containing the character "1" opens the reward
        // popup, and anything else shows the wrong-key tip and logs a failure event.
        if (backMsg.Contains ("1"))
            {
            Popup popup = PopupManager.CreateCDKeyReward();
            popup.Show(true, true);
        }
        else
        {
            tip.ChangeTipText(LocalizationManager.GetTermTranslation("CDKEY/WRONG_KEY"));
            Yodo1SDK.CustomEvent("CDKey_Get_Failure", null, null);
        }
    }

    private void ChangeLanguage (string languageCode)
    {
        // The code is set first, so the event handlers, including this popup's OnLanguageChanged,
        // read the new language when they rebuild their texts.
        LocalizationManager.CurrentLanguageCode = languageCode;
        EventManager.LanguageChanged();
    }

    private void ContactUs ()
    {

    }

    private void QualityButtonPressed ()
    {
        string selectedKey = buttonQuality.currentItemName;
        // The selected item's name is applied as given; only the High preset also shows a reminder
        // popup, which has no popup title.
        QualityManager.SetQuality(selectedKey);
        if (selectedKey == QualityManager.QualityPreset.High.ToString())
        {
            ShowTextInfoPopup(null, LocalizationManager.GetTermTranslation("SETTINGS/QUALITY/ANDROID_HIGH/REMINDER_TITLE"), LocalizationManager.GetTermTranslation("SETTINGS/QUALITY/ANDROID_HIGH/REMINDER_TEXT"), LocalizationManager.GetTermTranslation("BUTTON/OK"));
        }
    }
    
    private void BatterySaveButtonPressed()
    {
        // Battery save counts as on when the item name equals the shared string form of true; the
        // second argument is passed as true.
        QualityManager.SetBatterySaveMode(buttonBatterySaveMode.currentItemName == Ixtefen.Utils.ConvertToString(true), true);
    }

    private void OnUserChanged (string playerId, UserData userData)
    {
        // Refreshes the version and player label when the user changes; the label stays unchanged
        // while it is hidden.
        UpdateUserLabel ();
    }

    private void OnLanguageChanged ()
    {
        UpdateTexts ();
    }

    private void ShowTextInfoPopup (string popupTitle, string textTitle, string text, string buttonText)
    {
        Popup textInfoPopup = PopupManager.CreateTextInfo (popupTitle, textTitle, text, buttonText, true);
        textInfoPopup.Show (true, true);
    }

    public override void OnButtonStatusChanged(bool enabled)
    {
        // Sets the interactive state of the popup's buttons together, including the social and
        // key-confirm buttons.
        buttonSound.isActive = enabled;
        buttonMusic.isActive = enabled;
        buttonLangugage.isActive = enabled;
        buttonAchievements.isActive = enabled;
        buttonFAQ.isActive = enabled;
        buttonAbout.isActive = enabled;
        buttonFacebook.isActive = enabled;
        buttonQuality.isActive = enabled;
        buttonHelp.isActive = enabled;
        CDKeyButton.isActive = enabled;
    }

    #region Overrides

    public override void OnEnterScreen()
    {
        base.OnEnterScreen();
        SetLabelUserIDActive(true);
        UpdateUserLabel();
    }

    public override void OnWillExitScreen()
    {
        base.OnWillExitScreen();
        SetLabelUserIDActive(false);
    }

    private void SetLabelUserIDActive(bool index)
    {
        labelUserID.gameObject.SetActive(false);
    }

    public override void OnExitScreen()
    {
        base.OnExitScreen();

        // E.g. sound on at Init and toggled twice gives equal values and no event; toggled once,
        // it logs the new value's string form.
        bool soudValue = dataManager.isSoundEnabled;

        if (initialSoundSet != soudValue)
        {
            AnalyticsManager.LogEvent("UI:Settings:Sound:" + Ixtefen.Utils.ConvertToString(soudValue));
        }

        bool musicValue = dataManager.isMusicEnabled;

        if (initialMusicSet != musicValue)
        {
            AnalyticsManager.LogEvent ("UI:Settings:Music:" + Ixtefen.Utils.ConvertToString (musicValue));
        }

        string langCode = LocalizationManager.CurrentLanguageCode;

        // Only the final language code is logged, not codes picked along the way during the visit.
        if (initialLangCodeSet != langCode)
        {
            AnalyticsManager.LogEvent ("UI:Settings:Language:" + langCode);
        }

        QualityManager.QualityPreset qualityPreset = QualityManager.selectedQualityPreset;

        if (initialQualityPresetSet != qualityPreset)
        {
            AnalyticsManager.LogEvent("UI:Settings:Quality:" + qualityPreset.ToString());
        }
    }

    public override void OnCloseButtonPressed()
    {
        base.OnCloseButtonPressed();
        // Only the close button adds this event; the change events come from OnExitScreen.
        AnalyticsManager.LogEvent ("UI:Settings:Close");
    }

    #endregion

    #region MonoBehaviours

    void OnEnable ()
    {
        // Handlers are subscribed on enable, so a disabled popup does not react to these events.
        EventManager.OnUserChanged += OnUserChanged;
        EventManager.OnLanguageChanged += OnLanguageChanged;
    }

    void OnDisable ()
    {
        // Removal runs in both OnDisable and OnDestroy; removing a handler that is not attached
        // leaves a C# event unchanged, so the second call is harmless.
        UnregisterEvents ();
    }

    void OnDestroy ()
    {
        UnregisterEvents ();
    }

    private void UnregisterEvents ()
    {
        EventManager.OnUserChanged -= OnUserChanged;
        EventManager.OnLanguageChanged -= OnLanguageChanged;
    }

    #endregion
}
