/*
 * Shows the quit-level popup. Init sends level-finish analytics tagged by mode, fills the
 * localized texts and the mode's quit sprite, and hides the close button. Ok restarts the level
 * after a 0.5 s wait, and Cancel closes the popup and returns to the map.
 */
using I2.Loc;
using System.Collections;
using TMPro;
using UnityEngine;
using Yodo1SDKJson;

public class CNLevelFailedPopupContent : PopupContent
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
		System.Collections.Generic.IDictionary<string,string> dicParam = new System.Collections.Generic.Dictionary<string , string>();
		// The tag is "L_", the level, "_S_" and 0; e.g. level 7 gives "L_7_S_0".
		dicParam.Add("level" , "L_" + controller.level.ToString() + "_S_" + 0);
		// Casual mode reports Panda events; every other mode reports Master events.
		if(controller.levelMode == LevelMode.Casual)
		{
			Yodo1SDK_iOS.EventFinishLevel("Panda_Level_" + controller.level.ToString() + "_starts" + 0);
			Yodo1SDK.CustomEvent("Panda_Level_Completed" , null , Yodo1JSON.Serialize(dicParam));

		}
		else
		{
			Yodo1SDK_iOS.EventFinishLevel("Master_Level_" + controller.level.ToString() + "_starts" + 0);
			Yodo1SDK.CustomEvent("Master_Level_Completed" , null , Yodo1JSON.Serialize(dicParam));
		}
		this.gameController = controller;
		DataManager dataManager = DataManager.Instance;
		AssetManager assetManager = this.gameController.assetManager;
		titleLabel.text = LocalizationManager.GetTermTranslation("QUIT_LEVEL/TITLE", false);
		descLabel.text = LocalizationManager.GetTermTranslation("QUIT_LEVEL/TEXT", false);
		// Casual uses the "Master Quit" sprite, other modes "Ninja Quit".
		this.master.sprite = ((dataManager.currentLevelMode == LevelMode.Casual) ? assetManager.GetSprite("Master Quit") : assetManager.GetSprite("Ninja Quit"));
		this.buttonCancel.text = LocalizationManager.GetTermTranslation("BUTTON/GIVE_UP", false);
		this.buttonOk.text = LocalizationManager.GetTermTranslation("BUTTON/RESTART", false);
		this.popup.SetTitleText(LocalizationManager.GetTermTranslation("QUIT_LEVEL/TITLE", false));
		this.popup.ShowCloseButton(false);
		this.LogEvent("Open");
	}
	/// <summary>
	/// Only the "Ok" and "Cancel" names act; any other button is ignored.
	/// </summary>
	private void On_ButtonUp(StandardButton button)
	{
		string buttonName = button.buttonName;
		if (buttonName == "Ok")
		{
			base.StartCoroutine(this.RestartGame(0.5f));
			this.LogEvent("Ok");
			Yodo1SDK.CustomEvent("Exit_Click_Restart", string.Empty, null);
		}
		else if (buttonName == "Cancel")
		{
			this.popup.Close(true, true);
			this.gameController.GoBackToMap(false);
			Yodo1SDK.CustomEvent("Exit_Click_Giveup", string.Empty, null);
			this.LogEvent("Cancel");
		}
	}
	/// <summary>
	/// Sets the controller's ReStartGame as the close callback before Close, so the restart is tied
	/// to this popup closing.
	/// </summary>
	private IEnumerator RestartGame(float delay)
	{
		yield return base.StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(delay));
		this.gameController.GoBackToMap(this.gameController.level, true, false);
		this.popup.SetCloseCallBack(this.gameController.gameObject, "ReStartGame");
		this.popup.Close(true, true);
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
	/// <summary>
	/// Events are prefixed "UI:Quit:", e.g. "UI:Quit:Ok".
	/// </summary>
	private void LogEvent(string eventName)
	{
        AnalyticsManager.LogEvent("UI:Quit:" + eventName);
	}
}
