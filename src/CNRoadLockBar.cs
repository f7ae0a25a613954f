/*
 * Shows star progress toward a road unlock as green count over required count on two text layers,
 * and scales the fill bar by their ratio.
 */
using UnityEngine;
using TMPro;

public class CNRoadLockBar : MonoBehaviour {

	public GameObject fillBar ;
	public TextMeshPro barText;
	public TextMeshPro barTextbg;

	// Use this for initialization
	public void Init (int starCount , int needStars) {
		string showText = "<#00ff00>" +starCount + "</color>/" + needStars;
		barText.text = showText;
		barTextbg.text = showText;

		Vector3 temp = fillBar.transform.localScale;
		// Capped at 1: 3 of 6 stars gives 0.5, and 8 of 6 gives 1.0.
		temp.x = Mathf.Min((float)starCount / needStars,1.0f);
		fillBar.transform.localScale = temp;
	}
}
