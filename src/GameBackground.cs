/*
 * Moves, tilts, shakes and tints a background object. Init stores the base position that Pan
 * offsets along x only, while Rotate sets an absolute yaw. Shake adds a Shake component on first
 * use and reuses it afterwards. The fade methods tween the color of the first child's material and
 * keep the fading flag set until the tween completes, so Reset restores white only while a fade is
 * still running.
 */
using Holoville.HOTween;
using UnityEngine;

public class GameBackground : MonoBehaviour
{
    #region Fields

    /// <summary>
    /// Pan multiplies this by the ratio, so a ratio of 1 gives x = -0.2 and -1 gives 0.2.
    /// </summary>
    private const float MAX_PAN_POSITION = 0.2f;

    // positon of backgroundmanager
    private Vector3 pos;

    // reference of contents
    private Transform content;

    // reference of content - to change the background color
    private Renderer contentRenderer;

    // is fading animation currently run
    private bool fading = false;

    // shake component
    private Shake _shake;

    #endregion

    #region Life cycle

    void Awake()
    {
        // reference
        content = transform.GetChild(0);
        // Awake needs at least one child, and the fades need that child to have a Renderer.
        contentRenderer = content.GetComponent<Renderer>();
    }

    #endregion

    #region Methods

    public void Init(Vector3 position)
    {
        // init position
        pos = transform.position = position;
    }

    public void Pan(float ratio)
    {
        // Only x changes and y and z keep their Init values, so Init must run first. Example:
        // ratio 0.5 puts x at -0.1.
        pos.x = -MAX_PAN_POSITION * ratio;
        transform.position = pos;
    }

    public void Rotate(float ratio)
    {
        // This replaces the rotation rather than adding to it: ratio 1 gives 15 degrees of yaw and
        // 0 gives none.
        transform.rotation = Quaternion.Euler(0f, 15f * ratio, 0f);
    }

    public void Shake(float magnitude, float time, float maxMagnituteTime = 0f, bool useUnscaledTime = false)
    {
        if (_shake == null)
        {
            _shake = gameObject.AddComponent<Shake>();
        }

        _shake.StartShake(magnitude, time, maxMagnituteTime, useUnscaledTime);
    }

    private void OnShakeAnimComplete()
    {
        // reset position
        content.localPosition = Vector3.zero;
    }

    private void FadeToBlack(float amount, float time, float delay)
    {
        fading = true;
        // An amount of 0.3 gives 0.7 gray and 1 gives black, with alpha kept at 1.
        float color = 1 - amount;
        HOTween.To(contentRenderer.material, time,
            new TweenParms().IntId(miraTo.Config.tweenIdGame).Prop("color", new Color(color, color, color, 1)).Delay(delay)
                .OnComplete(OnFadeDidFinish));
    }

    private void FadeToWhite(float time, float delay)
    {
        fading = true;
        HOTween.To(contentRenderer.material, time,
            new TweenParms().IntId(miraTo.Config.tweenIdGame).Prop("color", Color.white).Delay(delay)
                .OnComplete(OnFadeDidFinish));
    }

    private void OnFadeDidFinish()
    {
        fading = false;
    }

    private void Reset()
    {
        // reset
        if (fading)
        {
            // This only runs before OnFadeDidFinish has cleared the flag.
            contentRenderer.material.color = Color.white;
            fading = false;
        }

        if (_shake != null)
        {
            _shake.Reset();
        }
    }

    #endregion

    #region Events

    void OnEnable()
    {
    }

    void OnDisable()
    {
        UnregisterEvents();
    }

    void OnDestroy()
    {
        UnregisterEvents();
    }

    private void UnregisterEvents()
    {
    }

    #endregion
}
