/*
 * Fills an error popup with localized texts, starting from the purchase-cancelled message and
 * refining the description from the failure result DataManager holds; pressing the button closes
 * it.
 */
using UnityEngine;
using TMPro;

using Normerix1;

public class ErrorPopupContent : PopupContent {
	#region Linked Objects
	[Header("Linked Objects")]	
	public TextMeshPro titleLabel;
	public TextMeshPro descLabel;
	public StandardButton button;
	#endregion
	
	public void Init() {
		popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("ERROR/TITLE"));
		
		titleLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ERROR/OPS");
		descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/PURCHASE_CANCEL");

		button.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/OK");

		// A cancelled status keeps the cancel text, otherwise the message depends on the publish
		// channel; the result is cleared afterwards so a later error popup does not reuse it.
		PurchaseCallBackVO t_reslut = DataManager.Instance.failReslut;
		if(t_reslut != null) {
			if(t_reslut.status == PurchaseStatus.Cancel) {
				descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/PURCHASE_CANCEL");
			} else if(Normerix1SDK.publishChannelCode == PublishChannelCode.Others) {
				descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/PURCHASE_WRONG");
			} else {
				descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/PURCHASE_FAILED");
			}
			
			DataManager.Instance.failReslut = null;			
		}
	}
	
	#region Button Callbacks
	private void On_ButtonUp(Button button) {
		// Any button press closes the popup.
		popup.Close(true, true);
	}
	#endregion
}
