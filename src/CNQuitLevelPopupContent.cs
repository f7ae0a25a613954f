/*
 * Asks the player to confirm leaving a level. Init fills the texts and picks a Casual or Ninja
 * character sprite by the current mode; Ok sends the player back to the map, while Cancel and the
 * close button just close the popup. Every step is logged under UI:Quit.
 */
using UnityEngine;
using I2.Loc;
using TMPro;

public class CNQuitLevelPopupContent : PopupContent
{
    GameController gameController;

    #region Linked Objects
    [Header("Linked Objects")]
    public TextMeshPro titleLabel;
    public TextMeshPro descLabel;
    public SpriteRenderer master;

    public StandardButton buttonOk;
    public StandardButton buttonCancel;
    #endregion

    /// <summary>
    /// Must be called before any button press, since On_ButtonUp uses gameController.
    /// </summary>
    public void Init(GameController controller)
    {
        gameController = controller;
        DataManager dataManager = DataManager.Instance;
        AssetManager assetManager = gameController.assetManager;

        titleLabel.text = LocalizationManager.GetTermTranslation("QUIT_LEVEL/TITLE");
        descLabel.text = LocalizationManager.GetTermTranslation("QUIT_LEVEL/TEXT");
        // Any mode other than Casual uses the Ninja Quit sprite.
        master.sprite =(dataManager.currentLevelMode== LevelMode.Casual) ? assetManager.GetSprite("Master Quit") : assetManager.GetSprite("Ninja Quit");
        buttonOk.text = LocalizationManager.GetTermTranslation("BUTTON/GIVE_UP");
        buttonCancel.text = LocalizationManager.GetTermTranslation("BUTTON/PLAY_ON");
        popup.SetTitleText(LocalizationManager.GetTermTranslation("QUIT_LEVEL/TITLE"));

        LogEvent("Open");
    }

    void On_ButtonUp(StandardButton button)
    {
        string name = button.buttonName;
        if (name == "Ok")
        {
            // GoBackToMap(false) is called directly, without closing this popup first.
            gameController.GoBackToMap(false);
            LogEvent("Ok");
        }
        else if (name == "Cancel")
        {
            popup.Close();
            LogEvent("Cancel");
        }
    }

    public override void OnButtonStatusChanged(bool enabled)
    {
        buttonOk.isActive = enabled;
        buttonCancel.isActive = enabled;
    }

    public override void OnCloseButtonPressed()
    {
        base.OnCloseButtonPressed();
        LogEvent("Close");
    }

    void LogEvent(string eventName)
    {
        AnalyticsManager.LogEvent("UI:Quit:" + eventName);
    }
}
