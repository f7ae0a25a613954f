/*
 * Shows one requirement as an icon and a text label, and reports its combined world-space width,
 * from the icon's left edge to the label's right edge, so the popup can lay out the row.
 */
using UnityEngine;
using Ixtefen;

public class LevelStartReqItem : MonoBehaviour {
	
	public SpriteRenderer icon;
	public TMPro.TextMeshPro label;
	
	public void Init (Sprite iconSprite, string text) {
		icon.sprite = iconSprite;
		label.text = text;
	}
	
	public Vector3 GetSize () {
		Vector3 iconSize = icon.bounds.size;
		float textWidth = Utils.GetTextWidth(label, true);
		
		return new Vector3(
			(label.transform.position.x + textWidth * 0.5f) - (icon.transform.position.x - iconSize.x * 0.5f),
			iconSize.y,
			1f);
	}
}
