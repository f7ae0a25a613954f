/*
 * Shows the base error popup and, when Init got true, calls onCNErrorPopupClose once the popup
 * exits the screen.
 */
using UnityEngine;

public class CNErrorPopupContent : ErrorPopupContent {

	public System.Action onCNErrorPopupClose;

	private bool callBackIndex;
	
	public void Init(bool argCallBackIndex) {

		Init();

		callBackIndex = argCallBackIndex;
	}

	public override void OnExitScreen() {
		base.OnExitScreen ();

		if (callBackIndex && onCNErrorPopupClose != null)
			onCNErrorPopupClose ();
	}
}
