using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Loops a scale-and-fade pulse on each ring; each ring starts after its own delay, and a stop
/// request only takes effect when a ring finishes its current cycle.
/// </summary>
public class RingAnimation : MonoBehaviour {
	
	public List<RingAnimationItem> rings;     // All rings
	
	public bool autoPlay = true;              // If true, when the game begins, it will automatically play this animation
	public float totalTime = 1;               // Total time of animation
	public float appearTime = 0.375f;         // Duration to make alpha of rings equal to 'startAlpha'
	public float startAlpha = 1;              // Alpha of the rings at the start of animation
	public float startScale = 1;              // Scale of the rings at the start of animation
	public float endAlpha;                    // Alpha of the rings at the end of animation
	public float endScale;                    // Scale of the rings at the end of animation
	
	private float srt;                        // srt = appearTime / totalTime;
	private bool willStop;                    // True if dev sends a message to stop animation

	#region Monobehaviour API
	
	// Use this for initialization
	void Awake() {
		// Here we just do some initialization on but of the rings: make color transparent, etc.
		foreach(RingAnimationItem ringItem in rings) {
			// Reading .material gives this renderer its own material instance, so fading one ring
			// leaves other sprites sharing the asset untouched.
			Material material = ringItem.sprite.GetComponent<SpriteRenderer>().material;
			Color color = material.color;
			color.a = 0;
			material.color = color;
			ringItem.material = material;
			ringItem.color = color;
			
			ringItem.sprite.localScale = new Vector3(startScale, startScale, 1);
		}
		
		// Fraction of each cycle spent fading in, e.g. 0.375 / 1 = 0.375. If appearTime equals
		// totalTime, the fade-out lerp below divides by zero.
		srt = appearTime / totalTime;
		if (autoPlay) 
			Play();
	}
	
	// Update is called once per frame
	void Update () {
		foreach(RingAnimationItem ringItem in rings) {
			if (!ringItem.isPlaying) continue;
			ringItem.time += Time.deltaTime;
			// Rings keep their previous look until their delay has passed.
			if (ringItem.time > ringItem.delay) {
				// At the begining, the delay of rings are different.
				float t = (ringItem.time -ringItem.delay) / totalTime;
				if (t > 1) {
					// Sometimes, the time is overflowed but the ring shouldn't be lost its trace.
					// So, we just clamp it between 0 and 1. 
					t = 1;
				}
				
				// Handling the alpha of rings. This changes firstly to startAlpha, and after that, lerps between startAlpha and endAlpha.
				if (t < srt) {
					ringItem.color.a = Mathf.Lerp(0, startAlpha, t / srt);
				} else {
					// Fades from startAlpha to endAlpha over the rest of the cycle, remapped to
					// 0..1.
					ringItem.color.a = Mathf.Lerp(startAlpha, endAlpha, (t - srt) / (1-srt));
				}
				ringItem.material.color = ringItem.color;
				
				// Handling the scale of rings.
				float scale = Mathf.Lerp(startScale, endScale, t);
				ringItem.sprite.localScale = new Vector3(scale, scale, 1);
				
				// end of animation handling
				if (t == 1) {
					if (willStop) {
						ringItem.isPlaying = false;
					} else {
						// Restarting at the delay instead of zero means the delay only applies to
						// the first cycle, so the rings stay staggered.
						ringItem.time = ringItem.delay;
					}
				}
			}
		}
	}
	
	#endregion
	
	/// <summary>
	/// Resets every ring to time 0, so each one waits through its delay again.
	/// </summary>
	public void Play() {
		willStop = false;
		foreach(RingAnimationItem ringItem in rings) {
			ringItem.time = 0;
			ringItem.isPlaying = true;
		}
	}
	
	public void Stop() {
		willStop = true;
	}
	
	/// <summary>
	/// Hides the rings at once, unlike Stop, which lets the current cycle finish.
	/// </summary>
	public void Disable() {
		foreach(RingAnimationItem ringItem in rings) {
			ringItem.isPlaying = false;
			ringItem.color.a = 0;
			ringItem.material.color = ringItem.color;
		}
	}
}
