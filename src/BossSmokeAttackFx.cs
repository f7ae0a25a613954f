using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Background flash plus particles for the smoke attack: the flash comes up in 0.5 seconds, when
/// the attack appears (reported to the boss by SendMessage), holds for a second and goes in 0.5.
/// </summary>
public class BossSmokeAttackFx : MonoBehaviour
{
    private bool isPlaying = false;

    private Sequence bgSeq;

    /// <summary>
    /// The object that has method to invoke eg. Boss.
    /// </summary>
    [System.NonSerialized]
    public GameObject onAnimAppearRecevier;

    /// <summary>
    /// Method to invoke when the attack appears.
    /// </summary>
    [System.NonSerialized]
    public string onAnimAppearMethod;

    [Header("Linked Objects")]
    public ParticleSystem particle;
    public SpriteRenderer bg;

    private Color bgColor = new Color(0.35f, 0.35f, 0.35f, 0);

    public void Play()
    {
        // A Play during a running flash is ignored, so the attack appears once.
        if (this.isPlaying)
            return;

        this.isPlaying = true;
        this.gameObject.SetActive(true);
        this.particle.Play();

        this.bgColor.a = 0;
        this.bg.color = this.bgColor;

        this.bgColor.a = 0.6f;
        Tweener bgTweenShow = HOTween.To(this.bg, 0.5f, new TweenParms().Prop("color", this.bgColor).OnComplete(this.OnAnimAppear));
        this.bgColor.a = 0;
        Tweener bgTweenHide = HOTween.To(this.bg, 0.5f, new TweenParms().Prop("color", this.bgColor));

        this.bgSeq = new Sequence(new SequenceParms().OnComplete(this.OnAnimDidFinish));
        this.bgSeq.Append(bgTweenShow);
        this.bgSeq.AppendInterval(1);
        this.bgSeq.Append(bgTweenHide);
        this.bgSeq.Play();
    }

    private void OnAnimAppear()
    {
        if (this.onAnimAppearRecevier != null && this.onAnimAppearMethod != null)
            this.onAnimAppearRecevier.SendMessage(this.onAnimAppearMethod);
    }

    private void OnAnimDidFinish()
    {
        this.isPlaying = false;
        this.gameObject.SetActive(false);
    }

    private void KillTweens()
    {
        if (this.bgSeq != null)
        {
            HOTween.Kill(this.bgSeq);
            this.bgSeq = null;
        }
    }

    public void Reset()
    {
        if (!this.isPlaying)
            return;

        this.isPlaying = false;
        this.particle.Stop();
        this.KillTweens();
        this.gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        this.KillTweens();
    }
}
