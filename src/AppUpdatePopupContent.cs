/*
 * Fills an app-update prompt and handles its buttons. Init picks a sprite by the current level
 * mode, then sets the localized title and text for either a major or an ordinary update. A major
 * update shows only the update button. An ordinary update also turns on a "later" cancel button
 * and moves the update button left to make room. The update button opens the store page, the
 * cancel button closes the popup, and both follow the popup's enable state through
 * OnButtonStatusChanged.
 */
using UnityEngine;
using I2.Loc;
using TMPro;

public class AppUpdatePopupContent : PopupContent {

    [Header("Linked Objects")]
    public SpriteRenderer imageRenderer;
    public TextMeshPro titleLabel;
    public TextMeshPro descLabel;
    public StandardButton updateButton;
    public StandardButton cancelButton;

    [Header("Sprites Objects")]
    public Sprite spriteMaster;
    public Sprite spriteNinja;

    #region Implementation

    public void Init(bool isMajorUpdate)
    {
        popup.closeButtonVisible = false;
        imageRenderer.sprite = DataManager.Instance.currentLevelMode == LevelMode.Casual ? spriteMaster : spriteNinja;
        if (isMajorUpdate)
        {
            titleLabel.text = LocalizationManager.GetTermTranslation("UPDATE_APP/MAJOR_UPDATE");
            descLabel.text = LocalizationManager.GetTermTranslation("UPDATE_APP/MAJOR_UPDATE_TEXT");
        }
        else
        {
            titleLabel.text = LocalizationManager.GetTermTranslation("UPDATE_APP/NEW_UPDATE");
            descLabel.text = LocalizationManager.GetTermTranslation("UPDATE_APP/NEW_UPDATE_TEXT");
            cancelButton.text = LocalizationManager.GetTermTranslation("UPDATE_APP/LATER");
            cancelButton.gameObject.SetActive(true);
            Vector3 pos = updateButton.transform.localPosition;
            // Moves the update button to x = -1.18 so it sits beside the newly shown cancel
            // button.
            pos.x = -1.18f;
            updateButton.transform.localPosition = pos;
        }

        updateButton.text = LocalizationManager.GetTermTranslation("UPDATE_APP/UPDATE");
    }

    void On_ButtonUp(Button button)
    {
        string name = button.buttonName;
        if (name == "Update")
        {
            Application.OpenURL("market://details?id=" + miraTo.Config.googlePlayId);
        }
        else if (name == "Cancel")
        {
            popup.Close();
        }
    }

    public override void OnButtonStatusChanged(bool enabled)
    {
        updateButton.isActive = enabled;
        cancelButton.isActive = enabled;
    }

    #endregion
}
