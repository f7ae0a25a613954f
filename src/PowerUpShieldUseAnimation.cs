/*
 * Plays the shield power-up in use: the shield grows in while turning back from 60 degrees, then
 * is swapped for hit particles and pieces that move apart. One piece scales up instead of moving,
 * and all pieces fade out. When every piece's fade has completed, the object destroys itself;
 * OnGameReset destroys it at once. Awake shrinks the shield to zero, and the animation starts in
 * Start.
 */
using Holoville.HOTween;
using UnityEngine;
using miraTo;

public class PowerUpShieldUseAnimation : MonoBehaviour {

	#region "Params"
	[Header("Sounds")]
	public AudioClip fxSound;
	
	[Header("Linked Objects")]
	public GameObject shield;
	public Transform[] pieces;
	public GameObject hitParticles;
	#endregion
	
	#region "Internal"
	int completedAnimCount = 0;
	#endregion

	// Use this for initialization
	void Awake () {
		// Zero scale hides the shield until the delayed scale tween grows it.
		shield.transform.localScale = Vector3.zero;
	}
	
	void Start () {
		PlayAnimation();
	}

	void PlayAnimation () {
		HOTween.From(shield.transform, 0.25f, new TweenParms()
			.Delay(0.2f)
			.Prop("localRotation", new Vector3(0f, 60f, 0f))
			.Ease(EaseType.EaseOutSine)
		);
		HOTween.To(shield.transform, 0.25f, new TweenParms()
			.Delay(0.2f)
			.Prop("localScale", new Vector3(1f, 1f, 1f))
			.Ease(EaseType.EaseOutSine)
			.OnComplete(ExplodeShield)
		);
		
		// The sound plays at once, 0.2 s before the shield tweens begin.
		SoundManager.Instance.Play(fxSound);
	}

	void ExplodeShield () {
		hitParticles.SetActive(true);
		shield.SetActive(false);
		Color color = new Color(1f, 1f, 1f, 0f);
		for (int i = 0, c = pieces.Length; i < c; ++i) {
			Transform t = pieces[i];

			t.gameObject.SetActive(true);
			Vector3 localPos = t.localPosition;
			// The Angle2D result is treated as degrees; the piece then moves 0.7 units along that
			// angle from where it sits.
			float angle = miraTo.Math.Angle2D(1f, 0f, localPos.x, localPos.y) * Mathf.Deg2Rad;
			localPos.x += Mathf.Cos(angle) * 0.7f;
			localPos.y += Mathf.Sin(angle) * 0.7f;
			// The last piece in the array is scaled to 1.4 instead of being moved.
			if (i < c - 1) {
				HOTween.To(t, 0.75f, new TweenParms()
					.Prop("localPosition", localPos)
					.Ease(EaseType.EaseOutExpo)
				);
			}
			else {
				HOTween.To(t, 0.75f, new TweenParms()
					.Prop("localScale", new Vector3(1.4f, 1.4f, 1f))
					.Ease(EaseType.EaseOutExpo)
				);
			}
			// Fades to white with zero alpha; each completion counts once toward
			// completedAnimCount.
			HOTween.To(t.GetComponent<Renderer>().material, 0.5f, new TweenParms()
				.Delay(0.25f)
				.Prop("color", color)
				.OnComplete(OnAnimationComplete)
			);
		}
	}
	
	void OnAnimationComplete () {
		++completedAnimCount;
		// With an empty pieces array no fade runs, so only a game reset removes the object.
		if (completedAnimCount == pieces.Length) {
			DestroyGameObject();
		}
	}
	
	void DestroyGameObject () {
		Object.Destroy(gameObject);
	}
	
	#region "Events"
	void OnEnable () {
		EventManager.OnGameReset += DestroyGameObject;
	}
	
	void OnDisable () {
		UnregisterEvents();
	}
	
	void OnDestroy () {
		UnregisterEvents();
	}
		
	void UnregisterEvents () {
		EventManager.OnGameReset -= DestroyGameObject;
	}
	#endregion
	
}
