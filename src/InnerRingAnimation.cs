/*
 * Loops a fade and scale cycle on a sprite's material: after delay, alpha rises from 0 to
 * startAlpha, then falls to endAlpha, while scale lerps from startScale to endScale. Stop lets the
 * current cycle finish; Stop(true) hides it at once.
 */
using UnityEngine;

public class InnerRingAnimation : MonoBehaviour {
	public float appearTime = 0.375f;
	public float totalTime = 0.75f;
	
	[Header("Alpha")]
	public float startAlpha = 1f;
	public float endAlpha;
	
	[Header("Scale")]
	public float startScale = 1f;
	public float endScale;
	
	[Header("Timming")]
	public float delay;
	
	[Header("Rotaion")]
	public float rotateSpeed;
	
	[Header("Settings")]
	public bool useAdditeSprite;
	public bool autoPlay;
	
	// variables
	Material material;
	Color color;
	bool isPlaying;
	bool willStop;
	private float srt;
	private float time;
	private float rotation;

	// Unity Message
	void Awake () {
		material = GetComponent<SpriteRenderer>().material;

		// Additive sprite materials carry their color in _TintColor; alpha starts at zero, so
		// nothing shows before Play.
		if (!useAdditeSprite) {
			color = material.color;
			color.a = 0;
			material.color = color;
		}
		else {
			color = material.GetColor("_TintColor");
			color.a = 0;
			material.SetColor("_TintColor", color);
		}
		transform.localScale = new Vector3(startScale, startScale, 1f);
	}
	
	void Start() {
		// The share of each cycle spent fading in, e.g. 0.375 / 0.75 = 0.5.
		srt = appearTime / totalTime;
		
		if (autoPlay) {
			Play();
		}
	}
	
	void Update () {
		if (!isPlaying) { return; }
		
		var deltaTime = Time.deltaTime;
		time += deltaTime;
		
		if (time < delay) { return; }
		
		var t = (time - delay) / totalTime;
		if (t > 1f) {
			t = 1f;
		}
		// E.g. with srt 0.5 and startAlpha 1, t 0.25 gives alpha 0.5, and t 0.75 gives 0.5 on the
		// way down to endAlpha 0.
		if (t < srt) {
			color.a = Mathf.Lerp(0f, startAlpha, t / srt);
		}
		else {
			color.a = Mathf.Lerp(startAlpha, endAlpha, (t - srt) / (1f - srt));
		}
		
		if (useAdditeSprite) {
			material.SetColor("_TintColor", color);
		}
		else {
			material.color = color;
		}

    // Scale
		var s = Mathf.Lerp(startScale, endScale, t);
		transform.localScale = new Vector3(s, s, 1f);
    
		if (rotateSpeed > 0f) {
			rotation += rotateSpeed * deltaTime;
			transform.localRotation = Quaternion.Euler(0f, 0f, rotation);
		}
		
		if (t == 1) {
			// t was clamped to exactly 1, so this equality holds at the cycle's end; resetting
			// time to delay starts the next cycle without waiting for the delay again.
			time = delay;
			if (willStop) {
				willStop = false;
				isPlaying = false;
			}
		}
	}
	
	public void Play() {
		if (isPlaying) { return; }
		
		isPlaying = true;
		willStop = false;
		time = 0f;
	}
	
	public void Stop(bool immediately = false) {
		if (!isPlaying) { return; }
		
		willStop = true;
		if (immediately) {
			isPlaying = false;
			color.a = 0f;
			if (useAdditeSprite) {
				material.SetColor("_TintColor", color);
			}
			else {
				material.color = color;
			}
		}
	}
}
