/*
 * Shows the level-complete banner: localized labels, three flag wings placed from screen-width
 * geometry, and a 1.5 s eased tween that slides the wings. Play tweens _animPos to totalDistance,
 * and each update passes the step since the previous update to every flag's Move; the text
 * animation trigger fires 0.75 s after the tween's delay, on unscaled time. Tween start plays the
 * sound, OnTextHitTheFloor shakes the camera, completion notifies the GameController, and a game
 * reset destroys the object.
 */
using UnityEngine;
using Holoville.HOTween;
using TMPro;
using Ixtefen;
using miraTo;

public class LevelCompleteAnimation : MonoBehaviour {
	public LevelCompleteFlag[] flags;
	[Header("Labels")]
	public TextMeshPro labelLevel;
	public TextMeshPro labelLevelWhite;
	public TextMeshPro labelComplete;
	public TextMeshPro labelCompleteWhite;
	[Header("Sounds")]
	public AudioClip soundFx;
	[System.NonSerialized]
	public float _animPos;
	
	private GameController gameController;
	private float totalDistance;
	private float oldAnimPos;
	private Animator animator;

	void Awake () {
		animator = GetComponent<Animator>();

		labelLevel.text = labelLevelWhite.text = I2.Loc.LocalizationManager.GetTermTranslation("GAMEPLAY/LEVEL_COMPLETED_1").ToUpper();
		labelComplete.text = labelCompleteWhite.text = I2.Loc.LocalizationManager.GetTermTranslation("GAMEPLAY/LEVEL_COMPLETED_2").ToUpper();

		// Wings' positions
		// Wing A
		// an angle to have the width of the flag be a bit wider than the screen's
		float e = 2.40f; // enlargement length added to the rects in each direction to make the flags wider
		float rectWidth = Device.orthoScreenWidth;
		var rotationA = 5f;
		float rotationScreen = 2f;
		var rotationC = 10f;
		var rotationScreenRad = rotationScreen * Mathf.Deg2Rad;
		var xPointS = rectWidth * 0.5f + e;
		// E.g. a screen 6 units wide gives an xPointS of 5.4, a yPointS of about 0.19 and a distOA
		// of about 5.40.
		var yPointS = Mathf.Tan(rotationScreenRad) * xPointS;
		var distOA = Mathf.Sqrt(yPointS * yPointS + xPointS * xPointS);
		var pointO = new Vector3(-distOA, yPointS, 0f);

		// Wing C
		var rotationCRad = rotationC * Mathf.Deg2Rad;
		// C mirrors O through the screen center: right instead of left, lowered instead of raised.
		var pointC = new Vector3(distOA, -yPointS, 0);
			
		// Wing A
		var rotationARad = rotationA * Mathf.Deg2Rad;
		var xPointA = rectWidth + e;
		var yPointA = Mathf.Atan(rotationARad) * xPointA;
		var distA = Mathf.Sqrt(yPointA * yPointA + xPointA * xPointA);
    
		var pointA = new Vector3(pointO.x + distA, pointO.y + yPointA, 0f);
    
		// Find positions
		var distAO = Vector2.Distance(pointA, pointO);
		var distOC = Vector2.Distance(pointO, pointC);
		var wingADistance = 3.0f + e; // flag's width
		// totalDistance is how far the tween moves every flag in total.
		totalDistance = distAO + distOC + wingADistance;
		var wingAPosition = new Vector3(pointA.x, pointA.y + 1.25f, -0.1f); // +1.25f to same positon as cocos2d
		// Wing B starts distAO back from O along the 2° line, and wing C starts distAO + distOC
		// beyond C along the 10° line, one unit lower.
		var wingBPosition = new Vector3(pointO.x - Mathf.Cos(rotationScreenRad) * distAO, pointO.y + Mathf.Sin(rotationScreenRad) * distAO, -0.2f);
		var wingCPosition = new Vector3(pointC.x + Mathf.Cos(rotationCRad) * (distAO + distOC), pointC.y + Mathf.Sin(rotationCRad) * (distAO + distOC) - 1, -0.3f);
		flags[0].Init(wingAPosition, rotationA); // (1)
		flags[1].Init(wingBPosition, -rotationScreen); // (2)
		flags[2].Init(wingCPosition, rotationC); // (3)
	}
	
	public void Play(float delay, GameController controller) {
		gameController = controller;
    
		// IntId tags the tween with Config.tweenIdGame so HOTween can address it together with
		// other game tweens by that id.
		HOTween.To(this, 1.5f, new TweenParms().IntId(Config.tweenIdGame).Delay(delay).Prop("_animPos", totalDistance).Ease(EaseType.EaseInOutCubic).OnStart(OnAnimationStart).OnUpdate(OnPositionUpdate).OnComplete(OnAnimationDidFinish));
    
		StartCoroutine(PlayTextAnim(delay + 0.75f));
	}
	
	System.Collections.IEnumerator PlayTextAnim(float delay) {
    yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));
    animator.SetTrigger("Text Anim");
	}
	
	void OnAnimationStart() {
		gameController.soundManager.Play(soundFx);
	}

	void OnPositionUpdate() {
		// E.g. if _animPos moved from 1.6 to 2.0 in this update, each flag moves 0.4.
		var delta = _animPos - oldAnimPos;
		for (var i = 0; i < flags.Length; i++) {
			flags[i].Move(delta);
		}
		oldAnimPos = _animPos;
	}
	
	void OnTextHitTheFloor() {
		if (gameController != null) {
			gameController.Shake(0.15f, 0.25f, true);
		}
	}
	
	void OnAnimationDidFinish() {
		if (gameController != null) {
			gameController.SendMessage("OnLevelCompleteAnimationDidFinish");
		}
	}
	
	void Reset() {
		Destroy(gameObject);
	}
	
	// Manage Events
	void OnEnable() {
		EventManager.OnGameReset += Reset;
	}
	
	void OnDisable() {
		UnregisterEvents();
	}
	
	void OnDestroy() {
		UnregisterEvents();
	}
	
	private void UnregisterEvents() {
		EventManager.OnGameReset -= Reset;
	}
}
