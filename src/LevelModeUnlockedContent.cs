/*
 * Shows that ninja mode is unlocked and sends limited analytics events. Closing starts the ninja
 * mode tutorial on the map menu through the close callback. Entering the screen reports the ninja
 * achievement when the mode given to Init is Ninja.
 */
using UnityEngine;


public class LevelModeUnlockedContent : PopupContent {
	
	private MapMenu mapMenu;
	private LevelMode levelMode;
	
	public TMPro.TextMeshPro textLabel;
	public StandardButton buttonOk;
	
	public void Init(MapMenu aMapMenu, LevelMode aLevelMode) {
		
		AnalyzeManager.SendAnalyzeWithLimitTimes("Tutorial_Unlocked_Level45", 1);

		levelMode = aLevelMode;
		
		textLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("LEVEL_MODE/NINJA_MODE_UNLOCK_TEXT");

		buttonOk.text = I2.Loc.LocalizationManager.GetTermTranslation("LEVEL_MODE/TRY_IT_NOW");

		popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("LEVEL_MODE/UNLOCKED_TITLE"));
		
		// Closing the popup, including through Ok, calls StartNinjaModeTutorial on the map menu's
		// GameObject.
		popup.SetCloseCallBack(aMapMenu.gameObject, "StartNinjaModeTutorial");

	} // Init
	
	void On_ButtonUp(StandardButton button) {
		
		switch(button.buttonName) {
		case "Ok":
			AnalyzeManager.SendAnalyzeWithLimitTimes("Tutorial_TryNow", 1);
			popup.Close(true);
			break;
		} // button.name

	} // On_ButtonUp
	
	// popup content events
	public override void OnButtonStatusChanged(bool enabled) {
		
		buttonOk.isActive = enabled;
		
	} // OnButtonStatusChanged
	
	// popup content events
	public override void OnEnterScreen() {
		
		base.OnEnterScreen();
		
		// levelMode is stored by Init only for this check.
		if(levelMode == LevelMode.Ninja) {
			AchievementManager.ReportAchievement(Achievement.NINJA);
		}
	
	} // OnEnterScreen
	
} // LevelModeUnlockedContent
