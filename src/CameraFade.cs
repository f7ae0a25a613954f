/*
 * Adds an iTween full-screen fade overlay built from a white texture during Awake. FadeTo and
 * FadeFrom tween that overlay's amount over a duration that ignores the time scale, and FadeColor
 * swaps in a texture of another color.
 */
using UnityEngine;

public class CameraFade : MonoBehaviour
{
    private Color defaultColor;
    private GUITexture guiTex;

    private void Awake()
    {
        var blackTexture = iTween.CameraTexture(Color.white);
        var fadeGameObject = iTween.CameraFadeAdd(blackTexture);
        guiTex = fadeGameObject.GetComponent<GUITexture>();
        defaultColor = Color.white;
        defaultColor.a = 0;
    }

    public void FadeTo(float amount, float duration)
    {
        iTween.CameraFadeTo(iTween.Hash("amount", amount, "time", duration, "ignoretimescale", true));
    }

    public void FadeFrom(float amount, float duration)
    {
        // Resets the overlay to transparent white before fading, so the fade starts from the
        // stored defaultColor and not the last tint.
        guiTex.color = defaultColor;
        iTween.CameraFadeFrom(iTween.Hash("amount", amount, "time", duration, "ignoretimescale", true));
    }

    public void FadeColor(Color color)
    {
        var image = iTween.CameraTexture(color);
        iTween.CameraFadeSwap(image);
    }
}
