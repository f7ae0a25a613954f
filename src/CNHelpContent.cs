/*
 * Shows a localized help popup: Awake fills the title and body from localization terms, and Init
 * ties the scroller to the main camera.
 */
using UnityEngine;

public class CNHelpContent : PopupContent 
{
	#region Linked objects
	[Header("Linked Objects")]
	public	Scroller		scroller;
	
	public TMPro.TextMeshPro 	labelTitle;
	public TMPro.TextMeshPro 	labelHelpContentTxt;
	#endregion
	
	public void Init() 
	{
		scroller.SetScrollCamera(Camera.main);
		
		// Fixed scroll length, set regardless of the translated help text's length.
		scroller.contentSize = 6.5f; 
	}

	// Use this for initialization
	void Awake () 
	{
		labelTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("SETTINGS/FAQ");
		labelHelpContentTxt.text = I2.Loc.LocalizationManager.GetTermTranslation("SETTINGS/HELP");
	}
}
