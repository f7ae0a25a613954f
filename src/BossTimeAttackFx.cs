using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Background tint plus particles held for the whole time attack: the tint comes up in 0.5
/// seconds, when the attack appears (reported to the boss by SendMessage), and stays until Stop.
/// </summary>
public class BossTimeAttackFx : MonoBehaviour
{
    private bool isPlaying = false;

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

    private Color bgColor = new Color(0.6f, 0.4f, 1f, 0);

    public void Play()
    {
        if (this.isPlaying)
            return;

        this.isPlaying = true;
        this.gameObject.SetActive(true);
        this.particle.Play();

        HOTween.Kill(this.bg);
        this.bgColor.a = 0;
        this.bg.color = this.bgColor;
        this.bgColor.a = 0.6f;
        HOTween.To(this.bg, 0.5f, new TweenParms().Prop("color", this.bgColor).OnComplete(this.OnAnimAppear));
    }

    /// <summary>
    /// The tint goes in 0.5 seconds after the delay.
    /// </summary>
    public void Stop(float delay)
    {
        if (!this.isPlaying)
            return;

        this.isPlaying = false;
        this.particle.Stop();

        HOTween.Kill(this.bg);
        this.bgColor.a = 0;
        HOTween.To(this.bg, 0.5f, new TweenParms().Delay(delay).Prop("color", this.bgColor).OnComplete(this.OnAnimDidFinish));
    }

    private void OnAnimAppear()
    {
        if (this.onAnimAppearRecevier != null && this.onAnimAppearMethod != null)
            this.onAnimAppearRecevier.SendMessage(this.onAnimAppearMethod);
    }

    private void OnAnimDidFinish()
    {
        this.gameObject.SetActive(false);
    }

    public void Reset()
    {
        this.isPlaying = false;
        this.particle.Stop();
        HOTween.Kill(this.bg);
        this.gameObject.SetActive(false);
    }
}
