using UnityEngine;
using TMPro;

/// <summary>
/// One line of the level complete score details: a title and its score.
/// </summary>
public class CNCompleteScoreLabel : MonoBehaviour {
	[Header("Linked Objects")]
	public TextMeshPro titleLabel;
	public TextMeshPro scoreLabel;

	public void Init (string titleTermKey, int score) {
		titleLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(titleTermKey);
		scoreLabel.text = score.ToString("n0");
	}
}
