using UnityEngine;
using TMPro;

/// <summary>
/// Label on a hard coin pack showing the coins given on top, e.g. "Bonus +50".
/// </summary>
public class CNBonusCoin : MonoBehaviour {
	[Header("Linked Objects")]
	public TextMeshPro label;

	public void Init (int bonus, string termKey) {
		label.text = I2.Loc.LocalizationManager.GetTermTranslation(termKey) + " +" + bonus;
	}
}
