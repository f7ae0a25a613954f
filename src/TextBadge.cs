using UnityEngine;
using TMPro;

/// <summary>
/// Badge showing a short text such as "NEW" or "-80%"; the short Init keeps its current colours
/// and scale.
/// </summary>
public class TextBadge : MonoBehaviour {
	[Header("Linked Objects")]
	public TextMeshPro label;
	public SpriteRenderer badgeRenderer;

	public void Init (string text) {
		label.text = text;
	}

	public void Init (string text, float scale, Color badgeColor, Color labelColor) {
		label.text = text;
		label.faceColor = labelColor;
		badgeRenderer.color = badgeColor;
		transform.localScale = new Vector3(scale, scale, 1f);
	}
}
