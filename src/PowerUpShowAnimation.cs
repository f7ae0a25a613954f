/*
 * Base show animation for a collected power-up: it pops in while turning from 60 degrees and
 * swells. It then either flies and shrinks to a target position or is killed, reporting each stage
 * to PowerUpShowController. Play must be given the controller before any callback fires; willKill
 * lets the controller cancel the animation while it is still appearing. Subclasses extend
 * PlayAnimation.
 */
using Holoville.HOTween;
using UnityEngine;
using miraTo;

public class PowerUpShowAnimation : MonoBehaviour {

	[System.NonSerialized]
	public bool willKill;
	[System.NonSerialized]
	public BoosterType boosterType;

	protected PowerUpShowController controller;
	protected SoundManager soundManager;

	Vector3 targetPosition;
	bool isAppearAnimDidFinish;

	[Header("Sounds")]
	public AudioClip introSound;

	public Vector3 targetScale = new Vector3(0.175f, 0.175f, 1f);
	public float showCaseDuration = 0.75f;
	public float showCaseShortDuration = 0.5f;

	// Use this for initialization
	void Start () {
		// Starts invisible until the appear tween scales it to one.
		transform.localScale = Vector3.zero;
	}
	
	public void Play (PowerUpShowController aController, Vector3 aTargetPosition, bool fastIntro, bool slowFinal) {
		controller = aController;
		targetPosition = aTargetPosition;
		soundManager = SoundManager.Instance;

		PlayAnimation(fastIntro, slowFinal);
		
		if (introSound != null) soundManager.Play(introSound);
	}

	protected virtual void PlayAnimation (bool fastIntro, bool slowFinal) {
		float startDuration;
		float showDuration;
		if (!fastIntro) {
			startDuration = 0.35f;
			showDuration = showCaseDuration;
		}
		else {
			startDuration = 0.3f;
			showDuration = showCaseShortDuration;
		}

		HOTween.From(transform, startDuration, new TweenParms()
			.IntId(Config.tweenIdGame)
			.Prop("localRotation", new Vector3(0f, 60f, 0f))
			.Ease(EaseType.EaseOutSine)
			);
		
		Tweener appear = HOTween.To(transform, startDuration, new TweenParms()
			.Prop("localScale", Vector3.one)
			);

		// appear and idle are chained in one Sequence, so idle starts only when appear ends; the
		// rotation tween runs alongside.
		Tweener idle  = HOTween.To(transform, showDuration, new TweenParms()
			.Prop("localScale", Vector3.one * 1.2f)
			);

		// slowFinal is passed as a callback parameter and read back from e.parms[0] in
		// OnAppearAnimDidFinish.
		Sequence s = new Sequence(new SequenceParms()
			.IntId(Config.tweenIdGame)
			.OnComplete(OnAppearAnimDidFinish, slowFinal)
			);
		
		s.Append(appear);
		s.Append(idle);
		s.Play();
	}

	void OnAppearAnimDidFinish (TweenEvent e) {
		isAppearAnimDidFinish = true;
		// The controller hears of the appear before the object moves on, so it can start the next
		// queued animation.
		controller.OnPowerUpShowAnimAppearAnimDidFinish(this);
		// If willKill was set earlier, KillAnimation now sees the appear flag and destroys at
		// once.
		if (!willKill) GotoThePlace((bool)e.parms[0]);
		else KillAnimation();
	}

	void GotoThePlace (bool slow = false) {
		// Example timing with fastIntro and no slowFinal: 0.3 s appear, 0.5 s idle at the default
		// short duration and 0.2 s move make 1 s.
		float dura = slow ? 0.5f : 0.2f;

		HOTween.To(transform, dura, new TweenParms()
			.IntId(Config.tweenIdGame)
			.Prop("localScale", targetScale)
			.Ease(EaseType.EaseOutSine)
			);
		HOTween.To(transform, dura, new TweenParms()
			.IntId(Config.tweenIdGame)
			.Prop("position", targetPosition)
			.Ease(EaseType.EaseOutSine)
			.OnComplete(OnGotoThePlaceAnimDidFinish)
			);
	}

	void OnGotoThePlaceAnimDidFinish () {
		controller.OnPowerUpShowAnimGotoPlaceAnimDidFinish(this);
		DestroyGameObject();
	}

	void DestroyGameObject () {
		Object.Destroy(gameObject);
	}
	
	public void KillAnimation () {
		// Before the appear stage ends, only the flag is set, and OnAppearAnimDidFinish completes
		// the kill.
		if (isAppearAnimDidFinish) {
			controller.OnPowerUpShowAnimKilled(this);
			DestroyGameObject();
		}
		else {
			willKill = true;
		}
	}
	
	#region "Events"
	void OnEnable () {
		EventManager.OnGameReset += DestroyGameObject;
	}
	
	void OnDisable () {
		// Kills the HOTween tweens targeting this transform before the object goes away.
		HOTween.Kill(transform);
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
