/*
 * Places an object at a given position and z rotation, makes its pieces bob with two endless
 * HOTween yoyo loops, and slides it along its angle each time Move is called. Awake tints the
 * pieces; Init must run before Move, because Init sets the stored position, radian and sign that
 * Move uses.
 */
using Holoville.HOTween;
using UnityEngine;
using miraTo;

public class LevelCompleteFlag : MonoBehaviour {
	
	[Header("Linked Objects")]
	public Transform pieces;
	
	[Header("Visual")]
	public float brightness = 1f;

	[Header("Animation")]
	public float scaleRangeMin = 0.95f;
	public float scaleRangeMax = 0.97f;
	public float posRangeMin = -0.1f;
	public float posRangeMax = -0.1f;
	
	Vector3 pos;
	float radian;
	float sign = 1f;

	void Awake () {
		// Every direct child of pieces needs a Renderer; brightness sets R, G and B alike, giving
		// a grey of that level with full alpha.
		foreach (Transform child in pieces) {
			child.GetComponent<Renderer>().material.color = new Color(brightness, brightness, brightness, 1f);
		}
	}

	public void Init (Vector3 position, float angle) {
		pos = transform.position = position;
		transform.rotation = Quaternion.Euler(0f, 0f, angle);
		radian = angle * Mathf.Deg2Rad;
		// sign only flips the step along the angle; see the example in Move.
		if (angle < 0f) sign = -1f;
		
		pieces.localScale = new Vector3(1f, scaleRangeMin, 1f);
		// Each loop gets its own random duration, so the scale and position loops drift out of
		// phase; IntId tags both with the game tween id so HOTween can address them as a group.
		HOTween.To(pieces, Random.Range(0.75f, 1.4f), new TweenParms()
			.IntId(Config.tweenIdGame)
			.Prop("localScale", new Vector3(1f, scaleRangeMax, 1f))
			.Ease(EaseType.EaseInOutSine)
			.Loops(-1, LoopType.Yoyo));

		pieces.localPosition = new Vector3(0f, posRangeMin, 0f);
		HOTween.To(pieces, Random.Range(0.75f, 1.4f), new TweenParms()
			.IntId(Config.tweenIdGame)
			.Prop("localPosition", new Vector3(0f, posRangeMax, 0f))
			.Ease(EaseType.EaseInOutSine)
			.Loops(-1, LoopType.Yoyo));
	}

	public void Move (float diff) {
		// Example: angle 30 and diff 1 subtract about 0.87 from x and 0.5 from y; angle -30 has
		// sign -1, so x grows by 0.87 while y still drops by 0.5.
		pos.x -= Mathf.Cos(radian) * diff * sign;
		pos.y -= Mathf.Sin(radian) * diff * sign;
		transform.position = pos;
	}

}
