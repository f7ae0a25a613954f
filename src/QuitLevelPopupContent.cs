/*
 * Confirms leaving a level. Init fills localized texts and logs "Open". It shows the "Master Quit"
 * sprite in Casual mode and "Ninja Quit" otherwise. Ok deducts the configured exit energy cost and
 * returns to the map. Cancel only closes the popup. Init must run before any press because it
 * stores the game controller used by Ok.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class QuitLevelPopupContent : PopupContent
{
	private GameController gameController;

	[Header("Linked Objects")]
	public TextMeshPro titleLabel;

	public TextMeshPro descLabel;

	public SpriteRenderer master;

	public StandardButton buttonOk;

	public StandardButton buttonCancel;

	public void Init(GameController controller)
	{
		this.gameController = controller;
		DataManager dataManager = DataManager.Instance;
		AssetManager assetManager = this.gameController.assetManager;
		this.titleLabel.text = LocalizationManager.GetTermTranslation("QUIT_LEVEL/TITLE", false, 0);
		this.descLabel.text = LocalizationManager.GetTermTranslation("QUIT_LEVEL/TEXT", false, 0);
		// Any level mode other than Casual gets the "Ninja Quit" sprite.
		this.master.sprite = ((LevelMode.Casual != dataManager.currentLevelMode) ? assetManager.GetSprite("Ninja Quit") : assetManager.GetSprite("Master Quit"));
		this.buttonOk.text = LocalizationManager.GetTermTranslation("BUTTON/GIVE_UP", false, 0);
		this.buttonCancel.text = LocalizationManager.GetTermTranslation("BUTTON/PLAY_ON", false, 0);
		base.popup.SetTitleText(LocalizationManager.GetTermTranslation("QUIT_LEVEL/TITLE", false, 0));
		this.LogEvent("Open");
	}

	private void On_ButtonUp(StandardButton button)
	{
		string buttonName = button.buttonName;
		if (buttonName == "Ok")
		{
			DataManager dataManager = DataManager.Instance;
			InGameItem energyItem = dataManager.energyItem;
			// Charges the exit cost without checking the current count; for example, 5 energy with
			// a cost of 1 becomes 4.
			dataManager.ChangeInGameItemCount(energyItem, energyItem.count - miraTo.Config.levelExitEnergyLose, true);
			this.gameController.GoBackToMap(false);
			this.LogEvent("Ok");
		}
		else if (buttonName == "Cancel")
		{
			base.popup.Close(true, true);
			this.LogEvent("Cancel");
		}
	}

	public override void OnButtonStatusChanged(bool enabled)
	{
		this.buttonOk.isActive = enabled;
		this.buttonCancel.isActive = enabled;
	}

	public override void OnCloseButtonPressed()
	{
		base.OnCloseButtonPressed();
		this.LogEvent("Close");
	}

	private void LogEvent(string eventName)
	{
		// Every event from this popup is prefixed "UI:Quit:", for example "UI:Quit:Cancel".
		AnalyticsManager.LogEvent("UI:Quit:" + eventName);
	}
}
