using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Background tint plus particles held for the whole time attack: the iron attack's fx in purple,
/// held until Stop. The tint comes up in 0.5 seconds, when the attack appears (reported to the
/// boss by SendMessage), and goes in 0.5 after the delay given to Stop.
/// </summary>
public class BossTimeAttackFx : BossIronAttackFx
{
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="BossTimeAttackFx"/> class.
    /// </summary>
    public BossTimeAttackFx()
    {
        this.bgColor = new Color(0.6f, 0.4f, 1f, 0);

        // Held until Stop
        this.holdTime = float.MaxValue;
    }

    #endregion

    #region Fx Methods

    /// <summary>
    /// Plays the fx (tween) animation
    /// </summary>
    public override void Play()
    {
        // A tint still going after Stop is cut off
        if (!this.isPlaying)
            HOTween.Kill(this.bg);

        base.Play();
    }

    /// <summary>
    /// The tint goes in 0.5 seconds after the delay.
    /// </summary>
    /// <param name="delay">Seconds the tint stays before it goes.</param>
    public void Stop(float delay)
    {
        if (!this.isPlaying)
            return;

        this.isPlaying = false;
        this.particle.Stop();

        // The held tint goes after the delay
        this.KillTweens();
        this.bgColor.a = 0;
        HOTween.To(this.bg, this.fadeTime, new TweenParms().Delay(delay).Prop("color", this.bgColor).OnComplete(this.OnAnimDidFinish));
    }

    /// <summary>
    /// Unlike the iron fx, this one is put away also when not playing (its tint may still be going
    /// after Stop).
    /// </summary>
    public override void Reset()
    {
        HOTween.Kill(this.bg);

        // Past the iron fx's check
        this.isPlaying = true;
        base.Reset();
    }

    #endregion
}
