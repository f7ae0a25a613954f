/*
 * Shows a tappable marker on an obstacle while the player chooses which obstacles to kick. Init
 * scales the marker in with HOTween after a delay, starts three ring animations and dims it to 0.4
 * alpha; a tap passes the marker itself to a receiver method through SendMessage. Selected and
 * Deselected tween the shared _alpha field between full and dim, show or hide the ok sign, and set
 * the button's isDisabled flag. Dissapear stops any running tweens on the marker and the ok sign,
 * then scales the marker out and destroys it.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using miraTo;

/// <summary>
/// Used to select/deselect obstacles before Kick Obstacle
/// </summary>
public class ObstacleSelectPoint : Button
{
    const float deselectAlpha = 0.4f;

    // Properties
    //------------------------------------------------------
    private BaseObstacle _obstacle;
    public BaseObstacle obstacle { get { return _obstacle; } }
    //------------------------------------------------------

    // Private Variables
    //------------------------------------------------------    
    private GameObject touchReceiverObject;
    private string touchDownMethodName;
    private Color bgColor, glowColor;
    //------------------------------------------------------


    [Header("Linked Objects")]
    public SpriteRenderer circleBg;
    public SpriteRenderer circleGlow;
    public GameObject okSign;
    public InnerRingAnimation ring1;
    public InnerRingAnimation ring2;
    public InnerRingAnimation ring3;

    /// <summary>
    /// Public and unserialized because HOTween animates it by the name "_alpha"; renaming it breaks
    /// the tweens in Selected and Deselected.
    /// </summary>
    [System.NonSerialized] public float _alpha = 1.0f;

    // ** Methods: MonoBeaviors
    //------------------------------------------------------

    protected override void Awake()
    {
        base.Awake();

        this.bgColor = this.circleBg.color;
        // Saves the starting colours once; UpdateAlpha then changes only the alpha on these
        // copies.
        this.glowColor = this.circleGlow.material.GetColor("_TintColor");
    }
   

	// Use this for initialization
    public void Init(BaseObstacle anObstacle, GameObject touchReceiver, float appearDelay, string touchMethodName = "OnIronEdgeTouched")
	{
        _obstacle = anObstacle;
        this.touchReceiverObject = touchReceiver;
        this.touchDownMethodName = touchMethodName;

        // Starts at zero width and height but keeps z at 1 while the scale tween pops it in.
        this.transform.localScale = new Vector3(0, 0, 1);

        // HOTween
        HOTween.To(this.transform, 0.3f, new TweenParms().IntId(Config.tweenIdGame).Prop("localScale", new Vector3(1f, 1f, 1)).Delay(appearDelay).Ease(EaseType.EaseOutBack));

        this.ring1.Play();
        this.ring2.Play();
        this.ring3.Play();

        // Set the alpha
        this.SetAlpha(deselectAlpha);
	}

    protected override void Update()
    {
        base.Update();
        // Resets rotation every frame so the marker stays upright even if its parent turns.
        this.transform.rotation = Quaternion.identity;
    }



    protected override void OnButtonDown()
    {
        base.OnButtonDown();

        if (this.touchReceiverObject != null && this.touchDownMethodName != null)
        {
            // The receiver gets this marker as the argument, and a missing method is ignored
            // instead of logging an error.
            this.touchReceiverObject.SendMessage(this.touchDownMethodName, this, SendMessageOptions.DontRequireReceiver);
        }
    }
    //------------------------------------------------------


    // *** Public methods
    //------------------------------------------------------
    public void Selected()
    {
        // OnUpdate pushes each tweened alpha step to the renderers, since the tween changes only
        // the field.
        HOTween.To(this, 0.3f, new TweenParms().
                                IntId(Config.tweenIdGame).
                                Prop("_alpha", 1f).OnUpdate(this.UpdateAlpha));

        // Show the "Ok" sign
        this.okSign.SetActive(true);
        // Resets the scale to zero so the ok sign pops in from nothing each time.
        this.okSign.transform.localScale = Vector3.zero;
        HOTween.To(this.okSign.transform, 0.3f, new TweenParms().IntId(Config.tweenIdGame).Prop("localScale", new Vector3(1f, 1f, 1f)));

        this.ring1.Stop(true);
        this.ring2.Stop(true);
        this.ring3.Stop(true);

        this.isDisabled = true;
    }


	/// <summary>
	/// Mirrors Selected: fades to the dim alpha, shrinks the ok sign and hides it when the shrink
	/// ends, then restarts the rings.
	/// </summary>
	public void Deselected()
	{
        HOTween.To(this, 0.3f, new TweenParms().
                        IntId(Config.tweenIdGame).
                        Prop("_alpha", deselectAlpha).OnUpdate(this.UpdateAlpha));

		// Hide the "Ok" sign
        HOTween.To(this.okSign.transform, 0.2f, new TweenParms().
                                                    IntId(Config.tweenIdGame).
                                                    Prop("localScale", new Vector3(0f, 0f, 1f)).
                                                    OnComplete(this.CircleDotAnimationDidFinish));

        this.ring1.Play();
        this.ring2.Play();
        this.ring3.Play();

        this.isDisabled = false;
	}


    public void Dissapear()
    {
        // Kills the alpha and ok-sign tweens first so they cannot keep running after the object is
        // destroyed.
        HOTween.Kill(this);
        HOTween.Kill(this.okSign.transform);
        HOTween.To(this.transform, 0.3f, 
                   new TweenParms().IntId(Config.tweenIdGame).Prop("localScale", new Vector3(0f, 0f, 1f)).Ease(EaseType.EaseInBack).
                   OnComplete(this.DestroyGameObject));
    }
    //------------------------------------------------------


    // *** Private methods
    //------------------------------------------------------
    private void SetAlpha(float alpha)
    {
        this._alpha = alpha;
        this.UpdateAlpha();
    }
    private void UpdateAlpha()
    {
        // Background and glow always share the same alpha.
        this.bgColor.a = this.glowColor.a = this._alpha;
        this.circleBg.color = this.bgColor;
        this.circleGlow.material.SetColor("_TintColor", this.glowColor);
    }

	private void CircleDotAnimationDidFinish()
	{
        this.okSign.SetActive(false);
	}
    private void DestroyGameObject()
    {
        Destroy(this.gameObject);
    }
    //------------------------------------------------------
}
