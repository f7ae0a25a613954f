/*
 * Non-closable error content that retries the user-data save each time its button is pressed, and
 * closes the popup only once EventManager reports a successful save.
 */
using UnityEngine;
using Holoville.HOTween;
using I2.Loc;

public class UserDataSaveFailedPopupContent : PopupContent 
{
	[Header("Linked Objects")]
	public TMPro.TextMeshPro descLabel;

	public StandardButton button;
	
	#region INITIALIZE

	public void Init()
	{	
		// Popup.SetTitleText also makes the title visible.
		popup.SetTitleText(LocalizationManager.GetTermTranslation("ERROR/CANT_SAVE", false, 0));
		descLabel.text = LocalizationManager.GetTermTranslation("ERROR/CANT_SAVE_TEXT", false, 0);
		button.text = LocalizationManager.GetTermTranslation("BUTTON/RETRY", false, 0);

		// Bu popup closable olamaz,kullanıcı illaki recover edicek.
		popup.closeButtonVisible = false;
	}
	#endregion
	
	#region EVENTS

	private void On_ButtonUp(Button button)
	{
		UserData data = DataManager.Instance.userData;
		
		// If there is no user data, pressing the button does nothing, and the popup stays open.
		if (data != null)
		{
			data.Save();
		}
	}

	public override void OnButtonStatusChanged(bool enabled)
	{
		button.isActive = enabled;
	}

	private void OnUserDataSaved()
	{
		// A successful save by any caller closes the popup, not only a retry from here.
		popup.Close();
	}
	#endregion
	
	#region CALLBACK

	private void OnEnable()
	{
		// Subscribed only while enabled, so a save finishing while the object is disabled is
		// missed.
		EventManager.OnUserDataSaved += OnUserDataSaved;
	}
	
	private void OnDisable()
	{
		UnsubscribeEvent();
	}

	private void OnDestroy()
	{
		UnsubscribeEvent();
	}

	private void UnsubscribeEvent()
	{
		EventManager.OnUserDataSaved -= OnUserDataSaved;
	}
	#endregion
}
