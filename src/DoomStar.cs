/*
 * Counts up to a random explode time, then beeps with a pulsing glow whose pulse quickens over 7.5
 * s. After that it slows down, spawns an explosion effect, shakes the game and detaches. BurnStars
 * replaces the star with three DoomChild stars spaced 120 degrees apart. The countdown pauses
 * while the star is frozen or a tutorial is running, tracked through tutorial events subscribed in
 * OnEnable. Start sets the explode time from the time other doom stars still have left, so their
 * explosions fall apart from each other.
 */
using UnityEngine;

public class DoomStar : Star
{
	/// <summary>
	/// The beeping phase lasts this long before the slow-down and explosion are triggered.
	/// </summary>
	private const float TOTAL_BEEP_TIME = 7.5f;
	
	public float elapsedExplodeTime
	{
		get
		{
			return _elapsedExplodeTime;
		}
	}
	
	public float explodeTime
	{
		get
		{
			return _explodeTime;
		}
	}
	
	[Header("Doom Star Settings")]
	public GlowPlane glowPlane;
	public GameObject glowLight;
	public float minLightOpacity;
	public float maxLightOpacity = 1f;
	
	[SerializeField]
	[Header("Doom Star Sounds")]
	private AudioClip soundBeep;
	
	[SerializeField]
	private AudioClip soundExplode;
	
	private DoomStarStatus status;
	
    private float _elapsedExplodeTime;
    private float _explodeTime;
    private float beepTime;
	private float lastBeepTime;
    private float beepGlowRatio;
    private bool glowAnimBack;

    /// <summary>
    /// This is cleared while a tutorial runs and restored when it completes.
    /// </summary>
    private bool isActionsEnable = true;
	
	private Material beeperMaterial;
	
	protected override void Awake ()
	{
		base.Awake();
		_type = StarType.Doom;
		// Renderer.material gives this renderer its own material instance, so the alpha changes
		// below affect only this star.
		beeperMaterial = glowLight.GetComponent<Renderer>().material;
	}
	
	protected override void Start ()
	{
		base.Start();
		SetExplodeTime();
	}
	
	protected override void UpdateLogic (float delta)
	{
		base.UpdateLogic(delta);
        // Movement still updates, but the countdown and beeping pause while the star is frozen or
        // actions are disabled.
        if (_coreStatus == StarStatus.Freezed || !isActionsEnable)
            return;

		if (status == DoomStarStatus.Normal) {
			_elapsedExplodeTime += delta;
			if (_explodeTime <= _elapsedExplodeTime) {
				StartBeeping();
			}
		} else {
			beepTime += delta;
			
			// The per-update glow step grows with beep time, from 0 toward 1/3. At beepTime 3.75 s
			// it is 0.5/3, about 0.167, so one ramp takes about six updates.
			float fadeTime = Mathf.Min(beepTime / TOTAL_BEEP_TIME, 1f) / 3f;

			if (glowAnimBack){
				beepGlowRatio = Mathf.Max(beepGlowRatio - fadeTime, 0f);
				if (beepGlowRatio == 0f) glowAnimBack = false;
			} else {
				beepGlowRatio = Mathf.Min(beepGlowRatio + fadeTime, 1f);
				// A beep plays at the top of each pulse, no more often than once every 0.1 s.
				if (beepGlowRatio == 1f && Time.time - lastBeepTime > 0.1f) {
					glowAnimBack = true;
					lastBeepTime = Time.time;
                    _soundManager.Play(soundBeep, 1f);
				}
			}

			SetGlow(beepGlowRatio);
			// Setting the status to WillExplode makes this trigger only once, and only while the
			// core status is Normal.
			if (_coreStatus == StarStatus.Normal && status != DoomStarStatus.WillExplode && beepTime >= TOTAL_BEEP_TIME) {
				SlowDownAndExplode();
			}
		}
	}
	
	private void SetExplodeTime ()
	{
		float maxTime = 0f;
		
		foreach (Star star in _gameController.stars) {
			if (star.type == StarType.Doom) {
				DoomStar doom = (DoomStar)star;
				// Each doom star's remaining time is explodeTime minus elapsed time. This star
				// still has 0 and 0, and a star already beeping gives a negative value, so neither
				// raises the maximum.
				maxTime = Mathf.Max(maxTime, (doom.explodeTime - doom.elapsedExplodeTime));
			}
		}
		
		// doom stars cannot be exploded at once at the same time
		_explodeTime = (maxTime == 0f) ? 
			Random.Range(20f, 35f) : 
				(maxTime + TOTAL_BEEP_TIME + Random.Range(1f, 3.3f));
	}
	
	private void StartBeeping ()
	{
		status = DoomStarStatus.Beeping;

		glowPlane.gameObject.SetActive(true);
		glowLight.SetActive(true);
		
		beepGlowRatio = 0f;
		glowAnimBack = false;
		SetGlow(beepGlowRatio);
		beepTime = 0f;
		lastBeepTime = 0f;
	}
	
	private void SetGlow (float ratio)
	{
		glowPlane.SetGlow(ratio);
		// The glow plane follows the ratio directly, while the light's alpha is clamped to the min
		// and max opacity.
		beeperMaterial.color = new Color(1f, 1f, 1f, Mathf.Clamp(ratio, minLightOpacity, maxLightOpacity));
	}
	
	private void SlowDownAndExplode ()
	{
		status = DoomStarStatus.WillExplode;
		// The name StartExplodeAnim is handed over as a string; nothing else here calls that
		// method.
		_SetInnerSpeedFactor(0f, 1f, "StartExplodeAnim");
	}
	
	private void StartExplodeAnim ()
	{
		GameObject originalExplosion = _gameController.assetManager.GetGameObject("Doom Star Explosion");
		GameObject explosion = GameObject.Instantiate(originalExplosion);
		Transform explosionTransform = explosion.transform;
		
		explosionTransform.parent = _boundaryShape.fxContainer;
		explosionTransform.localPosition = position;
		explosionTransform.localRotation = Quaternion.Euler(0f, 0f, Random.Range(0f, 360f));
		
		DoomStarExplosionHelper helper = explosion.GetComponent<DoomStarExplosionHelper>();
		helper.star = this;
		
		_gameController.Shake(0.125f, 0.75f, true);
		_soundManager.Play(soundExplode, 1f);
		
		// Detach runs after the explosion effect and sound are set up.
		Detach();
	}
	
	public void BurnStars ()
	{
		// The children spawn at the local position and share one random base angle, each turned
		// 120 degrees from the last.
		Vector2 pos = (Vector2)this.gameObject.transform.localPosition;
		float randAngle = Random.Range(0f, 360f);
		
		for (int i = 0; i < 3; i++) {
			_gameController.AddStar(StarType.DoomChild, pos, randAngle + i * 120, 
			                        null, false, 1f);
		}
		
		// The star's own object is destroyed once its three children are added.
		GameObject.Destroy(this.gameObject);
	}
	
    private void OnTutorialStart(string tutorialName)
    {
        this.isActionsEnable = false;
    }

    private void OnTutorialComplete(string tutorialName)
    {
        this.isActionsEnable = true;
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

    /// <summary>
    /// Both OnDisable and OnDestroy call this; removing a handler that is not subscribed does
    /// nothing, so repeated calls are harmless.
    /// </summary>
    private void UnregisterEvents()
    {
        EventManager.OnTutorialStart -= OnTutorialStart;
        EventManager.OnTutorialComplete -= OnTutorialComplete;
    }

	private enum DoomStarStatus
	{
		Normal,
		Beeping,
		WillExplode
	}
}
