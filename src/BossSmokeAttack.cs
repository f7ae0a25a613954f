using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Script of BossSmokeAttack Prefab
/// This script is the animation of the bird throws a smoke bomb as a carpet bomb.
/// </summary>
public class BossSmokeAttack : MonoBehaviour {

    /// <summary>
    /// Flies from the start to the end position, then spawns one smoke bomb where it lands.
    /// </summary>
    [Header("Linked Objects")]
    /// <summary>
    /// Smoke Prefab
    /// </summary>
    public GameObject smokePrefab;

    /// <summary>
    /// Sets how large will be the smoke when it is created on the board
    /// </summary>
    private float smokeBombScale = 1f;

    private GameController gameController;

    private BossSmokeBomb.AnimActionMethod OnAnimFinish;
     
    #region Dragon Breath Values

    private float smokeBombDuration;

    // Dragon breath power up
    private bool isDragonBreathUsed;
    private miraTo.Direction dragonBreathDirection;
    #endregion

    #region Main Methods (Create Smoke)

    /// <summary>
    /// Moves the attack from the start to the end position and drops a smoke bomb there
    /// </summary>
    /// <param name="startPos">Start position.</param>
    /// <param name="endPos">End position.</param>
    /// <param name="smokeDuration">Smoke duration.</param>
    /// <param name="smokeScale">Smoke scale.</param>
    /// <param name="attackDelay">Attack delay in seconds.</param>
    /// <param name="controller">Game controller.</param>
    /// <param name="onAnimFinishMethod">Called when the smoke bomb animation finishes.</param>
    public void Init(
        Vector3 startPos, Vector3 endPos, float smokeDuration, float smokeScale, float attackDelay, GameController controller, BossSmokeBomb.AnimActionMethod onAnimFinishMethod)
    {
        this.gameController = controller;
        this.smokeBombDuration = smokeDuration;
        this.smokeBombScale = smokeScale;

        this.OnAnimFinish = onAnimFinishMethod;
        
        // Place at the start position
        this.transform.position = startPos;

        // Duration
        float animDistance = Vector3.Distance(startPos, endPos);
        // Travel speed is 13 units per second, with a floor of 0.4 seconds. Example: a distance of
        // 2.6 would take 0.2 seconds, so it takes 0.4 instead.
        float animDuration = Mathf.Max(animDistance/13.0f, 0.4f);
        
		HOTween.To(this.transform, animDuration, new TweenParms()
            .Delay(attackDelay)
            .Prop("position", endPos)
            .Ease(EaseType.Linear)
            .OnStart(this.OnAnimationStart)
            .OnComplete(this.OnAnimationDidFinish)
        );
    }

    private void OnAnimationStart()
    {
        this.transform.GetComponent<ParticleSystem>().Play();

        // Play child particles
        foreach (Transform child in this.transform)
            child.GetComponent<ParticleSystem>().Play();
    }

    private void OnAnimationDidFinish()
    {
        GameObject instance = GameObject.Instantiate(this.smokePrefab);
        instance.transform.position = this.transform.position;

        BossSmokeBomb smokeBomb = instance.GetComponent<BossSmokeBomb>();
        smokeBomb.Init(
            this.gameController, this.smokeBombDuration, this.smokeBombScale,
            this.OnAnimFinish
        );

        // Always called after Init
        if (this.isDragonBreathUsed)
            smokeBomb.Dissipate(this.dragonBreathDirection);

        // Shake the whole world
        this.gameController.Shake(0.1f, 0.15f);

        // Stop smoke attack system
        this.transform.GetComponent<ParticleSystem>().Stop();

        // Stop child particles
        foreach (Transform child in this.transform)
            child.GetComponent<ParticleSystem>().Stop();

        // Destroy smoke attack after N seconds
        this.GetComponent<ParticleDestroyer>().enabled = true;
    }

    private void OnDragonBreathPowerUpUsed(miraTo.Direction windDirection)
    {
        this.isDragonBreathUsed = true;
        this.dragonBreathDirection = windDirection;
    }

    #endregion

    private void DestroyGameObject()
    {
        Destroy(this.gameObject);
    }

    #region Monobehaviour

    private void OnEnable()
    {
        this.RegisterEvents();
    }

    private void OnDisable()
    {
        this.UnregisterEvents();
    }

    /// <summary>
    /// OnDisable already unsubscribes, and removing a handler that is not attached has no effect.
    /// </summary>
    private void OnDestroy()
    {
        this.UnregisterEvents();
    }

    #endregion

    #region Event Listeners

    protected virtual void RegisterEvents()
    {
        EventManager.OnDragonBreathPowerUpUsed += this.OnDragonBreathPowerUpUsed;
        // A game reset destroys attacks still in flight, so no bomb lands afterwards.
        EventManager.OnGameReset += this.DestroyGameObject;
    }

    protected virtual void UnregisterEvents()
    {
        EventManager.OnDragonBreathPowerUpUsed -= this.OnDragonBreathPowerUpUsed;
        EventManager.OnGameReset -= this.DestroyGameObject;
    }

    #endregion
}
