/*
 * Requests a 60 fps target and, every GUI pass, draws the smoothed frame rate in white 20-point
 * text at the top left, or "-.--" whenever the time scale isn't 1.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour 
{
    private GUIStyle style = new GUIStyle();

    private void Awake()
    {
        style.fontSize = 20;
        style.normal.textColor = Color.white;

        Application.targetFrameRate = 60;
    }
 
    private void OnGUI()
    {
        if (Time.timeScale == 1)
        {
            float fps = 1.0f / Time.smoothDeltaTime;
            GUI.Label(new Rect(10, 5, 50, 20), fps.ToString("#,##0.0 fps"), style);
        }
        else
            GUI.Label(new Rect(10, 5, 50, 20), "-.--", style);
    }
}
