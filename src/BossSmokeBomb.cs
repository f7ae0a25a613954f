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

    private const float clearTime = 0.5f;
    private const float blowTime = 1f;
    private const float blowDistance = 8f;

    private AnimActionMethod onAnimFinish;
    private bool isClearing;

    public void Init(GameController controller, float duration, float scale, AnimActionMethod onAnimFinishMethod)
    {
        onAnimFinish = onAnimFinishMethod;
        transform.localScale = Vector3.one * scale;

        Invoke("Clear", duration);
        EventManager.BossSmokeStart();
    }

    /// <summary>
    /// The wind from the left side blows the smoke to the right, and the other way round.
    /// </summary>
    public void Dissipate(Direction windDirection)
    {
        if (isClearing)
        {
            return;
        }
        isClearing = true;
        CancelInvoke("Clear");

        Vector3 position = transform.position;
        position.x += windDirection == Direction.LeftSide ? blowDistance : -blowDistance;
        HOTween.To(transform, blowTime, new TweenParms().IntId(Config.tweenIdGame).Prop("position", position).Ease(EaseType.EaseInSine).OnComplete(OnSmokeDidClear));
    }

    private void Clear()
    {
        isClearing = true;
        HOTween.To(transform, clearTime, new TweenParms().IntId(Config.tweenIdGame).Prop("localScale", Vector3.zero).OnComplete(OnSmokeDidClear));
    }

    private void OnSmokeDidClear()
    {
        EventManager.BossSmokeEnd();
        if (onAnimFinish != null)
        {
            onAnimFinish();
        }
        Destroy(gameObject);
    }

    private void OnGameReset()
    {
        Destroy(gameObject);
    }

    private void OnEnable()
    {
        EventManager.OnDragonBreathPowerUpUsed += Dissipate;
        EventManager.OnGameReset += OnGameReset;
    }

    private void OnDisable()
    {
        EventManager.OnDragonBreathPowerUpUsed -= Dissipate;
        EventManager.OnGameReset -= OnGameReset;
    }
}
