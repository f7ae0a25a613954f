/*
 * Shows a localized notice popup with one confirm button. Init sets the title, body and button
 * text from translation terms and hides the close button, so dismissal goes through the button
 * handler.
 */
using UnityEngine;
using TMPro;

public class CNAndroidWeiXinNoticeContent : PopupContent
{
	#region Public Variables
	public TextMeshPro contentLabel;
	public TextMeshPro iSeeLabel;
	#endregion

	#region UI Functions

	/// <summary>
	/// Init
	/// </summary>
	public void Init()
	{
		string title = I2.Loc.LocalizationManager.GetTermTranslation("ANDROID_CHANNEL/NOTICE_TITLE");
		popup.SetTitleText(title);

		contentLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ANDROID_CHANNEL/NOTICE_CONTENT");
		iSeeLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ANDROID_CHANNEL/I_SEE");

		popup.ShowCloseButton(false);
	}

	/// <summary>
	/// On button up events.
	/// </summary>
	/// <param name="button">Button.</param>
	void On_ButtonUp(Button button)
	{
		string buttonName = button.buttonName;

		// Only a button named exactly "Confirn Button" closes the popup; any other name is
		// ignored.
		if (buttonName == "Confirn Button")
		{
			popup.Close();
		}
	}
	#endregion
}
