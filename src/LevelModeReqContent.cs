/*
 * Shows a notice that ninja mode is locked, with the minimum level from basic settings, and closes
 * on Ok.
 */
using UnityEngine;

public class LevelModeReqContent : PopupContent {
	
	public TMPro.TextMeshPro textLabel;
	public StandardButton buttonOk;
	
	public void Init(string levelSetName, LevelMode levelMode) {
		
		// The unlock text is the format string, so a {0} in it receives ninjaModeMinLevel; the
		// mode name is wrapped in colour and size tags.
		textLabel.text = string.Format("<#ffd800><size=+1>" + I2.Loc.LocalizationManager.GetTermTranslation("LEVEL_MODE/NINJA_MODE") + "</size></color>\\n\\n" + I2.Loc.LocalizationManager.GetTermTranslation("LEVEL_MODE/NINJA_MODE_TO_UNLOCK_TEXT"), DataManager.Instance.basicSettings.ninjaModeMinLevel);

		buttonOk.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/OK");

		popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("LEVEL_MODE/LOCKED_TITLE"));
		
	} // Init
	
	void On_ButtonUp(StandardButton button) {
		
		switch(button.buttonName) {
		case "Ok":
			popup.Close(true);
			break;
		} // button.name

	} // On_ButtonUp
	
	// popup content events
	public override void OnButtonStatusChanged(bool enabled) {
		
		buttonOk.isActive = enabled;
		
	} // OnButtonStatusChanged
	
} // Class
