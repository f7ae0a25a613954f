using UnityEngine;
using Holoville.HOTween;
using miraTo;

/// <summary>
/// The smoke a boss's smoke attack leaves on the board: it hides that part of the shape for its
/// duration, then clears. Dragon breath blows it away with the wind. The method given to Init is
/// called once the smoke is gone (not when a game reset removes it).
/// </summary>
public class BossSmokeBomb : MonoBehaviour
{
    public delegate void AnimActionMethod();

    #region Variables

    private const float clearTime = 0.5f;
    private const float blowTime = 1f;
    private const float blowDistance = 8f;

    private AnimActionMethod onAnimFinish;
    private bool isClearing;

    #endregion

    #region Init Methods

    /// <summary>
    /// Covers the shape with the smoke, which clears after the duration.
    /// </summary>
    /// <param name="controller">Game controller.</param>
    /// <param name="duration">Seconds the smoke stays.</param>
    /// <param name="scale">Size of the smoke.</param>
    /// <param name="onAnimFinishMethod">Called once the smoke is gone.</param>
    public void Init(GameController controller, float duration, float scale, AnimActionMethod onAnimFinishMethod)
    {
        this.onAnimFinish = onAnimFinishMethod;
        this.transform.localScale = Vector3.one * scale;

        this.Invoke("Clear", duration);
        EventManager.BossSmokeStart();
    }

    #endregion

    #region Smoke Methods

    /// <summary>
    /// The wind from the left side blows the smoke to the right, and the other way round.
    /// </summary>
    /// <param name="windDirection">Side the wind comes from.</param>
    public void Dissipate(Direction windDirection)
    {
        if (this.isClearing)
        {
            return;
        }
        this.isClearing = true;
        this.CancelInvoke("Clear");

        // Blow it off the board
        Vector3 position = this.transform.position;
        position.x += windDirection == Direction.LeftSide ? blowDistance : -blowDistance;
        HOTween.To(this.transform, blowTime, new TweenParms().IntId(Config.tweenIdGame).Prop("position", position).Ease(EaseType.EaseInSine).OnComplete(this.OnSmokeDidClear));
    }

    private void Clear()
    {
        // Shrink it away
        this.isClearing = true;
        HOTween.To(this.transform, clearTime, new TweenParms().IntId(Config.tweenIdGame).Prop("localScale", Vector3.zero).OnComplete(this.OnSmokeDidClear));
    }

    private void OnSmokeDidClear()
    {
        EventManager.BossSmokeEnd();
        if (this.onAnimFinish != null)
        {
            this.onAnimFinish();
        }
        Destroy(this.gameObject);
    }

    #endregion

    #region Event Listeners

    private void OnGameReset()
    {
        Destroy(this.gameObject);
    }

    private void OnEnable()
    {
        EventManager.OnDragonBreathPowerUpUsed += this.Dissipate;
        EventManager.OnGameReset += this.OnGameReset;
    }

    private void OnDisable()
    {
        EventManager.OnDragonBreathPowerUpUsed -= this.Dissipate;
        EventManager.OnGameReset -= this.OnGameReset;
    }

    #endregion
}
