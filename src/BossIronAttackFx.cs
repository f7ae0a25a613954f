/*
 * Plays an iron-attack backdrop: a particle burst plus a sprite that fades in, holds, and fades
 * out through one HOTween sequence. When the fade-in ends it notifies the receiver object by
 * SendMessage; when the sequence ends it deactivates itself, and Reset or OnDisable kill any
 * running sequence.
 */
using UnityEngine;
using Holoville.HOTween;

public class BossIronAttackFx : MonoBehaviour
{
    protected bool isPlaying = false;

    protected Sequence bgSeq;

    #region Events
    
    /// <summary>
    /// The object that has method to invoke eg. Boss.
    /// </summary>
    [System.NonSerialized]
    public GameObject onAnimAppearRecevier;

    /// <summary>
    /// Method to invoke when set of animations is out (appear).
    /// </summary>
    [System.NonSerialized]
    public string onAnimAppearMethod;

    #endregion
    
    #region Linked Objects
    
	[Header("Linked Objects")]
    public ParticleSystem particle;
    public SpriteRenderer bg;

    #endregion

    #region Fx Settings

    // The smoke and time fxs set their own
    protected Color bgColor = new Color(0.149f, 0.972f, 1f, 0);
    /// <summary>
    /// With these defaults the receiver is notified at 0.5 s, and the whole sequence lasts 0.5 + 1
    /// + 0.5 = 2 s.
    /// </summary>
    protected float fadeTime = 0.5f;
    protected float holdTime = 1;

    #endregion

    #region Fx Methods

    /// <summary>
    /// Plays the fx (tween) animation
    /// </summary>
    public virtual void Play()
    {
        if (this.isPlaying)
            return;

        this.isPlaying = true;

        this.gameObject.SetActive(true);

        this.particle.Play();

        // Turn bg transparent
        this.bgColor.a = 0;
        this.bg.color = this.bgColor;

        // Color is a value type, so each Prop call keeps the alpha set just before it: 0.6 for the
        // fade-in, 0 for the fade-out.
        this.bgColor.a = 0.6f;

        // Animate
        Tweener bgTweenHide = HOTween.To(this.bg, this.fadeTime, new TweenParms().Prop("color", bgColor)
            .OnComplete(this.OnAnimAppear));

        this.bgColor.a = 0;

        Tweener bgTweenDisappear = HOTween.To (this.bg, this.fadeTime, new TweenParms ().Prop ("color", this.bgColor));

        // Create sequence
        this.bgSeq = new Sequence(new SequenceParms().OnComplete(this.OnAnimDidFinish));

        this.bgSeq.Append(bgTweenHide);
        this.bgSeq.AppendInterval(this.holdTime);
        this.bgSeq.Append(bgTweenDisappear);

        this.bgSeq.Play();
    }

    private void OnAnimAppear()
    {
        // Nothing is sent until both fields are set, as the boss does in its Init.
        if (this.onAnimAppearRecevier != null && this.onAnimAppearMethod != null)
            this.onAnimAppearRecevier.SendMessage(this.onAnimAppearMethod);
    }

    protected void OnAnimDidFinish()
    {
        this.isPlaying = false;
        // Deactivating fires OnDisable, which kills and clears the finished sequence.
        this.gameObject.SetActive(false);
    }

    protected void KillTweens()
    {
        if (this.bgSeq != null)
        {
            HOTween.Kill(this.bgSeq);
            this.bgSeq = null;
        }
    }

    public virtual void Reset()
    {
        // Reset on an idle fx does nothing.
        if (!this.isPlaying)
            return;

        this.isPlaying = false;

        this.particle.Stop();

        this.KillTweens();
        this.gameObject.SetActive(false);
    }
    #endregion

    private void OnDisable()
    {
        this.KillTweens();
    }
}
