/*
 * Sets a price label and, optionally, the badge color, label color and a uniform x/y scale.
 */
using UnityEngine;
using TMPro;

public class PriceBadge : MonoBehaviour 
{

	#region EXPOSED VARIABLES
	
	[Header("Linked Objects")]
	public TextMeshPro label;

	public SpriteRenderer badgeRenderer;
	#endregion

	public void Init(string text)
	{
		label.text = text;
	}

	public void Init(string text, float scale, Color badgeColor, Color labelColor)
	{
		label.text = text;
		label.faceColor = labelColor;
		badgeRenderer.color = badgeColor;

		transform.localScale = new Vector3(scale, scale, 1f);
	}
}
