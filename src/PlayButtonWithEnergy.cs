using UnityEngine;
using TMPro;

/// <summary>
/// Play button that also shows how much energy starting the level costs.
/// </summary>
public class PlayButtonWithEnergy : StandardButton {
	[Header("Energy")]
	public TextMeshPro energyLabel;

	public string energyCost {
		get { return energyLabel.text; }
		set { energyLabel.text = value; }
	}
}
