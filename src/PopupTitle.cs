/*
 * Stretches a three-part title background to fit its label, keeping the width between minWidth and
 * maxWidth and shrinking text that would be wider.
 */
using UnityEngine;
using I2.Loc;
using TMPro;
using ArabicSupport;

public class PopupTitle : MonoBehaviour 
{
	private SpriteRenderer midRenderer;
	
	private float leftW;
	private float rightW;
	private float midW;
	
	#region EXPOSED VARIABLES
	
	[Header("Linked Objects")]
	public TextMeshPro label;
	
	public Transform bgLeft;
	public Transform bgMid;
	public Transform bgRight;
	
	[Header("Settings")]

	public float minWidth = 2f;
	public float maxWidth = 3.5f;

	#endregion
	
	#region INITIALIZE

	private void Awake()
	{
		// Widths are measured once at their original scale; SetText depends on midW being the
		// unscaled width.
		midRenderer = bgMid.GetComponent<SpriteRenderer>();
		leftW = bgLeft.GetComponent<SpriteRenderer>().bounds.size.x;
		rightW = bgRight.GetComponent<SpriteRenderer>().bounds.size.x;
		
		midW = midRenderer.bounds.size.x;
	}

	#endregion

	public void SetText(string text)
	{
		label.text = text;
		
		// Center left and right
		float width = Ixtefen.Utils.GetTextWidth(label, true);
		
		float wantedWidth = 0f;

		// Example: a width of 1.2 becomes minWidth 2, while 4 is fitted down to maxWidth 3.5.
		if (width > maxWidth)
		{
			Ixtefen.Utils.FitTextToWidth(label, maxWidth);
			wantedWidth = maxWidth;
		}
		else
		{
			wantedWidth = Mathf.Max(width, minWidth);
		}

		float midScale = wantedWidth / midW;

		bgMid.localScale = new Vector3(midScale, 1f, 1f);

		float currentCenterWidth = midW * midScale;
		
		Vector3 leftTransform = bgLeft.transform.localPosition;
		// The end caps sit just outside the middle part and overlap it by 0.01. With a middle
		// width of 2.5 and leftW 0.4, the left cap goes to x = -1.25 - 0.2 + 0.01 = -1.44.
		leftTransform.x = -currentCenterWidth * 0.5f - leftW * 0.5f + 0.01f;
		bgLeft.transform.localPosition = leftTransform;
		
		Vector3 rightTransform = bgRight.transform.localPosition;
		rightTransform.x = currentCenterWidth * 0.5f + rightW * 0.5f - 0.01f;
		bgRight.transform.localPosition = rightTransform;
	}
}
