/*
 * A HUD icon that fills a circular progress mesh as unscaled time passes. When the timer finishes
 * or is stopped, it plays the disappear animation and sends the controller the method names given
 * to Init. Start begins the timer and the appear animation. The OnDisapearAnimDidFinish animation
 * event then asks the controller to remove the icon. While the power-slash booster tutorial runs,
 * the clock is frozen.
 */
using UnityEngine;

public class PowerUpHudTimer : PowerUpHudIcon
{
	private PowerUpTimerStatus status;
	public float time;
	public float duration;
	private string onTimerEndMethod;
	private string onTimerInterruptedMethod;

	private bool playQuickAppearAnimation;

	[SerializeField]
	private BuildCircleMesh progress;

	private Animator animator;

	private enum PowerUpTimerStatus
	{
		Stopped,
		Playing,
		Paused,
		Finished
	}

	public override Vector3 size
	{
		get
		{
			float size = progress.innerRadius + progress.circleWidth;
			return new Vector3(size, size, 1);
		}
	}


	private bool isTutorialEnabled;

	/// <summary>
	/// Inits the timer. Do not call directly. Use powerUpController.ShowPowerUpTimerInHud
	/// </summary>
	public void Init(string timerName, float timerDuration, Sprite iconSprite, PowerUpController powerUpController, string timerEndMehtod, string timerInterruptedMethod, bool quickAppearAnimation)
	{
		Init(timerName, iconSprite, powerUpController);
		duration = timerDuration;
		onTimerEndMethod = timerEndMehtod;
		onTimerInterruptedMethod = timerInterruptedMethod;
		this.playQuickAppearAnimation = quickAppearAnimation;

		// This covers a tutorial that is already running at Init; OnTutorialStart covers one that
		// starts later.
		TutorialManager tutorialManager = powerUpController.gameController.tutorialManager;
		if (tutorialManager.hasActiveTutorial && tutorialManager.currentTutorialName == Tutorial.TUTORIAL_POWER_SLASH_BOOSTER)
			isTutorialEnabled = true;
	}

	private void Awake()
	{
		animator = GetComponent<Animator>();
	}

	private void Start()
	{
		StarTimer();
		animator.SetTrigger(this.playQuickAppearAnimation ? "QuickAppear" : "Appear");
	}

	private void Update()
	{
		if (!isTutorialEnabled && status == PowerUpTimerStatus.Playing)
		{
			// Unscaled delta time keeps the countdown independent of Time.timeScale.
			time += Time.unscaledDeltaTime;
			if (time >= duration)
			{
				// Clamping keeps the arc at exactly 360 degrees when the timer ends, for example
				// time 5 of duration 10 gives 180. Once status is Finished, Update no longer
				// advances the timer.
				time = duration;
				OnTimerDidFinished();
			}
			progress.endAngle = time/duration * 360;
		}
	}

	public void StarTimer()
	{
		status = PowerUpTimerStatus.Playing;
		time = 0;
	}

	public void PauseTimer()
	{
		status = PowerUpTimerStatus.Paused;
	}

	public void ResumeTimer()
	{
		if(status != PowerUpTimerStatus.Paused) return;
		status = PowerUpTimerStatus.Playing;
	}

	public void StopTimer()
	{
		if(status == PowerUpTimerStatus.Playing || status == PowerUpTimerStatus.Paused)
		{
			status = PowerUpTimerStatus.Stopped;
			animator.SetTrigger("Disappear");
			// The message is optional: a null name skips it. SendMessage passes this icon as the
			// argument.
			if(onTimerInterruptedMethod != null)
				controller.SendMessage(onTimerInterruptedMethod, this);
		}
	}

	private void OnTimerDidFinished()
	{
		status = PowerUpTimerStatus.Finished;
		animator.SetTrigger("Disappear");
		if(onTimerEndMethod != null)
			controller.SendMessage(onTimerEndMethod, this);
	}

	/// <summary>
	/// Will be called via animation event.
	/// </summary>
	public void OnDisapearAnimDidFinish()
	{
		controller.RemoveTimer(this);
	}

	public override void DestroyGameObject()
	{
		// Only a timer still Playing or Paused reports an interruption here, and only while
		// _isActive is true. A timer already ended by StopTimer has status Stopped, so it is not
		// reported a second time.
		if(status != PowerUpTimerStatus.Finished)
		{
			if(status == PowerUpTimerStatus.Playing || status == PowerUpTimerStatus.Paused)
			{
				if(_isActive && onTimerInterruptedMethod != null)
					controller.SendMessage(onTimerInterruptedMethod, this);
			}
		}
		base.DestroyGameObject();
	}


	#region Tutorial Notification

	void OnTutorialStart(string tutorialName)
	{
		if (tutorialName == Tutorial.TUTORIAL_POWER_SLASH_BOOSTER)
			isTutorialEnabled = true;
	}
	
	void OnTutorialComplete(string tutorialName)
	{
		// Completing any tutorial clears the freeze, not only the power-slash one.
		isTutorialEnabled = false;
	}

	void OnEnable()
	{
		EventManager.OnTutorialStart += OnTutorialStart;
		EventManager.OnTutorialComplete += OnTutorialComplete;
	}
	
	void OnDisable()
	{
		UnregisterEvents();
	}
	
	void OnDestroy()
	{
		UnregisterEvents();
	}
	
	void UnregisterEvents()
	{
		EventManager.OnTutorialStart -= OnTutorialStart;
		EventManager.OnTutorialComplete -= OnTutorialComplete;
	}

	#endregion
}
