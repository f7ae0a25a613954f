/*
 * Adds a shadow to Button that shrinks on press and eases back on release or swipe-out.
 * defaultShadowScale holds the shadow's resting scale. Awake reads it, SetPostionAndScale
 * overwrites it, and every return tween uses it.
 */
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Common features of game board button. 
/// Add scaling animation when button is touched.
/// </summary>
public class GameBoardButton : Button
{
    // shadow gameobject
    public GameObject shadow;

    // shadow scale when the button is selected
    public float shadowScale = 1;

    // shadow offset
    public Vector2 shadowOffset = Vector2.zero;

    // origin scale of shadow
    private Vector3 defaultShadowScale;

    protected override void Awake()
    {
        base.Awake();
        // Awake reads shadow without a null check, so it must be assigned, even though later
        // methods do check it.
        defaultShadowScale = shadow.transform.localScale;
    }

    public void SetPostionAndScale(Vector3 position, float scale)
    {
        transform.localPosition = position;
        // The scale is also stored in the inherited oScale.
        transform.localScale = oScale = new Vector3(scale, scale, 1);
        // Example: position (1, 2) and offset (0.1, -0.1) place the shadow at (1.1, 1.9, 0).
        shadow.transform.localPosition = new Vector3(position.x + shadowOffset.x, position.y + shadowOffset.y, 0f);
        // Example: scale 2 with shadowScale 1.2 gives a resting shadow scale of 2.4.
        shadow.transform.localScale = defaultShadowScale = new Vector3(shadowScale * scale, shadowScale * scale, 1);
    }

    protected override void OnButtonDown()
    {
        base.OnButtonDown();

        // show shadow animtaion
        if (shadow)
        {
            TweenParms parms = new TweenParms();
            // The shadow shrinks to 83.5% of its resting size, so 2.4 becomes about 2.0.
            parms.Prop("localScale",
                new Vector3(defaultShadowScale.x * 0.835f, defaultShadowScale.y * 0.835f, defaultShadowScale.z));
            parms.Ease(EaseType.EaseInSine);
            HOTween.To(shadow.transform, 0.1f, parms);
        }
    }


    protected override void OnButtonUp(bool byTouch)
    {
        base.OnButtonUp(byTouch);
        if (shadow)
        {
            TweenParms parms = new TweenParms();
            parms.Prop("localScale", defaultShadowScale);
            // The bounce ease over 0.35 s makes the release spring back.
            parms.Ease(EaseType.EaseOutBounce);
            HOTween.To(shadow.transform, 0.35f, parms);
        }
    }

    protected override void OnButtonSwipeOut()
    {
        base.OnButtonSwipeOut();
        // A swipe-out returns the shadow in 0.1 s with a smooth ease and no bounce.
        if (shadow) HOTween.To(shadow.transform, 0.1f, new TweenParms().Prop("localScale", defaultShadowScale).Ease(EaseType.EaseOutSine));
    }
}
