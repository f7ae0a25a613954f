/*
 * Drives the in-game pause popup: localized captions, sound and music toggles, and the Resume,
 * Restart and End Game actions. Init must run first because it stores the game controller and data
 * manager that every action uses. It also records the starting sound and music settings, so
 * OnExitScreen logs only settings that changed. Restart costs energy outside the tutorial, and
 * with zero energy it chains an out-of-energy popup instead. Analytics events are prefixed
 * "UI:Pause:".
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class PausePopupContent : PopupContent
{
	private GameController gameController;

	private DataManager dataManager;

	private bool firstSoundSet;

	private bool firstMusicSet;

	public CircleButton btnMusic;

	public CircleButton btnSound;

	public StandardButton btnRestart;

	public StandardButton btnResume;

	public StandardButton btnEndGame;

	public TextMeshPro scoreLabel;

	public void Init(int level, GameController controller)
	{
		this.gameController = controller;
		this.dataManager = DataManager.Instance;
		// The level number fills the {0} slot of the translated "GAMEPLAY/LEVEL_X" term.
		base.popup.titleText = string.Format(LocalizationManager.GetTermTranslation("GAMEPLAY/LEVEL_X", false, 0), level);
		this.btnRestart.text = LocalizationManager.GetTermTranslation("BUTTON/RESTART", false, 0);
		this.btnResume.text = LocalizationManager.GetTermTranslation("BUTTON/RESUME", false, 0);
		this.btnEndGame.text = LocalizationManager.GetTermTranslation("BUTTON/GIVE_UP", false, 0);
		bool isSoundEnabled = this.dataManager.isSoundEnabled;
		this.btnSound.isOn = isSoundEnabled;
		this.firstSoundSet = isSoundEnabled;
		bool isMusicEnabled = this.dataManager.isMusicEnabled;
		this.btnMusic.isOn = isMusicEnabled;
		this.firstMusicSet = isMusicEnabled;
	}

	private void On_ButtonUp(Button button)
	{
		if (button != null)
		{
			string buttonName = button.buttonName;
			if (buttonName == "Restart")
			{
				this.RestartLevel();
			}
			else if (buttonName == "Resume")
			{
				this.popup.Close(true, true);
				this.LogEvent("Resume");
			}
			else if (buttonName == "End Game")
			{
				this.EndGame();
			}
			else if (buttonName == "Sound")
			{
				// The stored setting flips directly, so later reads of the data manager see the
				// new value.
				this.dataManager.isSoundEnabled = !this.dataManager.isSoundEnabled;
			}
			else if (buttonName == "Music")
			{
				this.dataManager.isMusicEnabled = !this.dataManager.isMusicEnabled;
			}
		}
	}

	public override void OnButtonStatusChanged(bool enabled)
	{
		this.btnMusic.isActive = enabled;
		this.btnSound.isActive = enabled;
		this.btnRestart.isActive = enabled;
		this.btnResume.isActive = enabled;
		this.btnEndGame.isActive = enabled;
	}

	public override void OnExitScreen()
	{
		base.OnExitScreen();
		bool isSoundEnabled = this.dataManager.isSoundEnabled;
		// Compares against the value from Init, so toggling twice and ending where it started logs
		// nothing.
		if (this.firstSoundSet != isSoundEnabled)
		{
			this.LogEvent("Sound:" + Ixtefen.Utils.ConvertToString(isSoundEnabled));
		}
		bool isMusicEnabled = this.dataManager.isMusicEnabled;
		if (this.firstMusicSet != isMusicEnabled)
		{
			this.LogEvent("Music:" + Ixtefen.Utils.ConvertToString(isMusicEnabled));
		}
	}

	private void RestartLevel()
	{
		bool canRestart = true;
		// Tutorial levels skip the energy check and cost entirely.
		if (!this.gameController.isTutorialEnabled)
		{
			InGameItem energyItem = this.dataManager.energyItem;
			// Only an exact count of 0 blocks the restart.
			if (energyItem.count == 0)
			{
				canRestart = false;
			}
			else
			{
				// The new count passed is current minus the exit cost; for example, 3 energy with
				// a cost of 1 becomes 2.
				this.dataManager.ChangeInGameItemCount(energyItem, energyItem.count - miraTo.Config.levelExitEnergyLose, true);
				AnalyticsManager.LoseResource(AnalyticsManager.ResourceCurrency.Energy, miraTo.Config.levelExitEnergyLose, AnalyticsManager.ResourceItemType.Continuity, "RestartGame");
			}
		}
		if (canRestart)
		{
			this.gameController.Reset();
			// Hands the controller's GameObject and the method name "ReStartGame" to the popup as
			// its close callback. The controller is reset first.
			base.popup.SetCloseCallBack(this.gameController.gameObject, "ReStartGame");
			base.popup.Close(true, true);
			this.LogEvent("Restart");
		}
		else
		{
			// The out-of-energy popup is queued as the next popup before this one closes.
			Popup popup = PopupManager.CreateOutOfEnergyPopup(base.popup, "PauseRestart", this.gameController);
			base.popup.SetNextPopup(popup);
			base.popup.Close(false, true);
		}
	}

	private void EndGame()
	{
		// Outside the tutorial a quit-confirmation popup follows, and energy is charged there. In
		// the tutorial the player returns to the map directly.
		if (!this.gameController.isTutorialEnabled)
		{
			Popup popup = PopupManager.CreateQuitLevelPopup(this.gameController);
			base.popup.SetNextPopup(popup);
			base.popup.Close(true, true);
		}
		else
		{
			this.gameController.GoBackToMap(false);
			this.LogEvent("EndGame");
		}
	}

	public override void OnCloseButtonPressed()
	{
		base.OnCloseButtonPressed();
		this.LogEvent("Close");
	}

	private void LogEvent(string eventName)
	{
		AnalyticsManager.LogEvent("UI:Pause:" + eventName);
	}
}
