/*
 * Darkens the screen around a circular opening. A second camera renders into a half-resolution
 * RenderTexture, and a full-screen layer's material reads that texture as _Mask. Init stores the
 * alpha, circle position and size, builds the texture and hides the circle. Show then tweens the
 * camera's clear alpha and shrinks the circle onto its target. Hide returns the alpha to 1 and
 * destroys the object. Each Init frees the previous texture, and OnDestroy frees the last one.
 */
using UnityEngine;
using Holoville.HOTween;

public class TutorialMask : MonoBehaviour
{
    #region Floaf Variables
    /// <summary>
    /// backgroundAlpha is stored as given, but the camera receives 1 minus it, so 0.75 becomes a
    /// clear alpha of 0.25.
    /// </summary>
    float backgroundAlpha, circleSize;
    #endregion

    #region Header
    [Header("Linked Objects")]
    public Camera maskCamera;
    public Transform maskLayer;
    public Transform circle;
    #endregion

    #region Vector2 Variables
    Vector2 circlePosition;
    #endregion

    RenderTexture maskTexture;

    #region Methods
    public void Init(Camera renderCamera, float aBackgrounAlpha, Vector2 aCirclePosition, float aCircleSize, string sortingLayerName)
    {
        backgroundAlpha = aBackgrounAlpha;
        circlePosition = aCirclePosition;
        circleSize = aCircleSize;

        // Frees the previous Init's texture before creating a new one, so textures do not pile up.
        ReleaseMaskTexture();
        // Half the screen in each dimension, rounded down, with a 16-bit depth buffer. For
        // example, 1920x1080 gives 960x540.
        RenderTexture renderTexture = new RenderTexture(Screen.width / 2, Screen.height / 2, 16);
        maskTexture = renderTexture;
        // A matching orthographic size gives the mask camera the same vertical extent as the
        // render camera.
        maskCamera.orthographicSize = renderCamera.orthographicSize;
        maskCamera.targetTexture = renderTexture;
        // Starts opaque black. Show tweens the alpha to 1 minus backgroundAlpha, and Hide tweens
        // it back to 1.
        maskCamera.backgroundColor = new Color(0f, 0f, 0f, 1f);

		// Renderer.material returns this renderer's own instance, so setting _Mask leaves the
		// shared material unchanged.
		Material maskMaterial = maskLayer.GetComponent<Renderer>().material;

        maskMaterial.SetTexture("_Mask", renderTexture);

        maskLayer.localScale = new Vector3(Device.orthoScreenWidth, Device.orthoScreenHeight, 1f);

        if (!string.IsNullOrEmpty(sortingLayerName))
        {
            maskLayer.GetComponent<Renderer>().sortingLayerName = sortingLayerName;
        }

        // Order -1 draws the layer before objects at order 0 on the same sorting layer.
        maskLayer.GetComponent<Renderer>().sortingOrder = -1;

        // Hidden until ShowCircle, which also resets the circle's scale.
        circle.gameObject.SetActive(false);
    }

    /// <summary>
    /// A time of 0 or less sets the colour at once. The circle animates in either case.
    /// </summary>
    public void Show(float time = 0.25f)
    {
        if (maskCamera == null)
        {
            return;
        }
        if (time > 0)
        {
            HOTween.To(maskCamera, time, new TweenParms()
                    .IntId(miraTo.Config.tweenIdGame)
                    .Prop("backgroundColor", new Color(0f, 0f, 0f, 1f - backgroundAlpha))
                    .OnComplete(OnMaskShowAnimDidFinish)
               );
        }
        else
        {
            maskCamera.backgroundColor = new Color(0f, 0f, 0f, 1f - backgroundAlpha);
        }

        ShowCircle(circlePosition, circleSize);
    }

    /// <summary>
    /// Scales the circle up to cover the screen, then tweens it over 0.4 s down to circleToSize
    /// units and onto its position.
    /// </summary>
    void ShowCircle(Vector3 circleToPosition, float circleToSize)
    {
        float screenWidth = Device.orthoScreenWidth;
        float screenHeight = Device.orthoScreenHeight;

        Texture circleTexture = circle.GetComponent<SpriteRenderer>().sprite.texture;

        // Converts the texture's larger side to units at 100 pixels each, so a 256x128 texture
        // gives 2.56.
        float textureWPU = Mathf.Max(circleTexture.width, circleTexture.height) / 100f;

        // Chooses a scale at which the texture covers the larger screen dimension, plus 25%. On a
        // 10x5.6 screen, 10/2.56 is about 3.91, and times 1.25 that is about 4.88.
        float circleScale = Mathf.Max(screenWidth / textureWPU, screenHeight / textureWPU);
        circleScale *= 1.25f;
        circle.localScale = new Vector3(circleScale, circleScale, 1f);

        circle.gameObject.SetActive(true);

        float animDuration = 0.4f;
        // The target scale makes the texture's larger side circleToSize units long, for example
        // 1.75/2.56, about 0.68.
        HOTween.To(circle, animDuration, new TweenParms()
                .IntId(miraTo.Config.tweenIdGame)
                .Prop("localScale", new Vector3(circleToSize / textureWPU, circleToSize / textureWPU, 1f))
                .Ease(EaseType.EaseOutSine)
           );
        // The target is a localPosition, so it is taken relative to the circle's parent.
        HOTween.To(circle, animDuration, new TweenParms()
                .IntId(miraTo.Config.tweenIdGame)
                .Prop("localPosition", circleToPosition)
                .Ease(EaseType.EaseOutSine)
           );
    }

    void OnMaskShowAnimDidFinish()
    {
    }

    /// <summary>
    /// Fades back to opaque black and then destroys the whole mask object; a time of 0 or less
    /// destroys it at once. Without a maskCamera it returns and destroys nothing.
    /// </summary>
    public void Hide(float time = 0.2f)
    {
        if (maskCamera == null)
        {
            return;
        }
        if (time > 0)
        {
            HOTween.To(maskCamera, time, new TweenParms()
                    .IntId(miraTo.Config.tweenIdGame)
                    .Prop("backgroundColor", new Color(0f, 0f, 0f, 1f))
                    .OnComplete(OnMaskHideAnimDidFinish)
               );
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void OnMaskHideAnimDidFinish(TweenEvent e)
    {
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        ReleaseMaskTexture();
    }

    /// <summary>
    /// Detaches the texture only when the camera still targets it, then releases and destroys it.
    /// </summary>
    private void ReleaseMaskTexture()
    {
        if (maskTexture == null)
        {
            return;
        }
        if (maskCamera != null && maskCamera.targetTexture == maskTexture)
        {
            maskCamera.targetTexture = null;
        }
        maskTexture.Release();
        Destroy(maskTexture);
        maskTexture = null;
    }
    #endregion
}
