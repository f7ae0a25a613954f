using UnityEngine;
using TMPro;

/// <summary>
/// Badge on a hard coin pack of the store, e.g. "Most Popular".
/// </summary>
public class CNHardCoinBadge : MonoBehaviour {
	[Header("Linked Objects")]
	public TextMeshPro label;

	public void Init (string termKey) {
		label.text = I2.Loc.LocalizationManager.GetTermTranslation(termKey);
	}
}
