/*
 * Runs the in-game pause popup. Init labels the buttons and mirrors the sound and music flags from
 * DataManager, and button presses resume, restart, give up, or flip those flags directly in
 * DataManager. The flag values seen at Init are kept so that OnExitScreen logs only the settings
 * the player actually changed. Restart and give-up hand control to GameController, either straight
 * away or through a follow-up popup.
 */
using UnityEngine;
using I2.Loc;
using Ixtefen;
using TMPro;

public class CNPausePopupContent : PopupContent
{

    GameController gameController;
    DataManager dataManager;

    #region Linked Objects
    public CircleButton btnMusic;
    public CircleButton btnSound;
    public StandardButton btnRestart;
    public StandardButton btnResume;
    public StandardButton btnEndGame;
    public TextMeshPro scoreLabel;
    #endregion

    /// <summary>
    /// Sound and music states at Init, compared against the live flags when the popup leaves the
    /// screen.
    /// </summary>
    bool firstSoundSet;
    bool firstMusicSet;

    public void Init(int level, GameController controller)
    {
        gameController = controller;
        dataManager = DataManager.Instance;
        popup.titleText = string.Format(LocalizationManager.GetTermTranslation("GAMEPLAY/LEVEL_X"), level);
        btnRestart.text = LocalizationManager.GetTermTranslation("BUTTON/RESTART");
        btnResume.text = LocalizationManager.GetTermTranslation("BUTTON/RESUME");
        btnEndGame.text= LocalizationManager.GetTermTranslation("BUTTON/GIVE_UP");

        firstSoundSet = btnSound.isOn = dataManager.isSoundEnabled;
        firstMusicSet = btnMusic.isOn = dataManager.isMusicEnabled;

    }

    void On_ButtonUp(Button button)
    {
        if (button == null)
            return;

        string name = button.buttonName;
        if (name == "Restart")
        {
            Yodo1SDK.CustomEvent("Pause_Click_Restart", "");
            RestartLevel();
        }
        else if (name == "Resume")
        {
            Yodo1SDK.CustomEvent("Pause_Click_Returngame", "");
            popup.Close();
            LogEvent("Resume");
        }
        else if (name == "End Game")
        {
            Yodo1SDK.CustomEvent("Pause_Click_Giveup","");
            EndGame();
        }
        else if (name == "Sound")
        {
            // Only the stored flag is flipped here; the change is logged once on exit rather than
            // on every press.
            dataManager.isSoundEnabled = !dataManager.isSoundEnabled;
        }
        else if (name == "Music")
        {
            dataManager.isMusicEnabled = !dataManager.isMusicEnabled;
        }
    }

    public override void OnButtonStatusChanged(bool enabled)
    {
        btnMusic.isActive = enabled;
        btnSound.isActive = enabled;
        btnRestart.isActive = enabled;
        btnResume.isActive = enabled;
        btnEndGame.isActive = enabled;
    }

    public override void OnExitScreen()
    {
        base.OnExitScreen();

        // Logs a setting only if it differs from its value at Init, so toggling twice logs
        // nothing.
        bool soundSet = dataManager.isSoundEnabled;
        if (firstSoundSet != soundSet)
        {
            LogEvent("Sound:" + Utils.ConvertToString(soundSet));
        }

        bool musicSet = dataManager.isMusicEnabled;
        if (firstMusicSet != musicSet)
        {
            LogEvent("Music:" + Utils.ConvertToString(musicSet));
        }
    }

    void RestartLevel()
    {
        // Test is always true, so the restart path below is the one taken.
        bool Test = true;
        if (Test)
        {
            int level = gameController.level;
            // Records which level to retry before returning to the map.
            dataManager.userRetryLevel = level;
            gameController.GoBackToMap(level, true, false);
            // Once the popup has closed, the ReStartGame message is sent to the controller's
            // GameObject.
            popup.SetCloseCallBack(gameController.gameObject, "ReStartGame");
            popup.Close();
            LogEvent("Restart");
        }
        else
        {
            Popup noEnergyPopup = PopupManager.CreateOutOfEnergyPopup(popup, "PauseRestart", gameController);
            popup.SetNextPopup(noEnergyPopup);
            popup.Close(false);
        }
    }

    void EndGame()
    {
        // Outside the tutorial, giving up first asks for confirmation in a quit popup that opens
        // after this one closes; in the tutorial it returns to the map at once.
        if (!gameController.isTutorialEnabled)
        {
            Popup quitPopup = PopupManager.CreateQuitLevelPopup(gameController);
            popup.SetNextPopup(quitPopup);
            popup.Close();
        }
        else
        {
            gameController.GoBackToMap(false);
            LogEvent("EndGame");
        }
        
    }

    public override void OnCloseButtonPressed()
    {
        print("OnCloseButtonPressed");
        base.OnCloseButtonPressed();
        Yodo1SDK.CustomEvent("Pause_Click_Close", "");
        LogEvent("Close");
    }

    void LogEvent(string eventName)
    {
        AnalyticsManager.LogEvent("UI:Pause:" + eventName);
    }
}
