/*
 * Spins two light sprites at separate speeds and pulses each one's scale around its starting x
 * scale along a sine wave, optionally on unscaled time.
 */
using UnityEngine;

public class GlowAnimation : MonoBehaviour {
	public float rotationSpeed1 = 30; // degree per second
	public float rotationSpeed2 = -30;
	public float scaleSpeed = 8;
	public float scaleAmount = 0.075f;
	public Transform light1;
	public Transform light2;
	public bool ignoreTimeScale;
	private float lightScale1;
	private float lightScale2;
	private float animTime;
	
	void Awake () {
		light1.Rotate(new Vector3(0, 0, Random.Range(0f, 360f)));
		light2.Rotate(new Vector3(0, 0, Random.Range(0f, 360f)));
		lightScale1 = light1.localScale.x;
		lightScale2 = light2.localScale.x;
	}
	
	void Update () {
		// Unscaled time keeps the glow moving while the time scale is zero.
		var deltaTime = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
	
		light1.Rotate(0, 0, rotationSpeed1 * deltaTime);
		light2.Rotate(0, 0, rotationSpeed2 * deltaTime);
		
		animTime += deltaTime;
		// E.g. a base of 1 with a scaleAmount of 0.075 swings between 0.925 and 1.075, with one
		// cycle every 2π/8, about 0.785 s.
		var scale = lightScale1 + Mathf.Sin(animTime * scaleSpeed) * scaleAmount;
		light1.localScale = new Vector3(scale, scale, 1f);
		
		var scale2 = lightScale2 + Mathf.Sin((animTime + 90f)* scaleSpeed) * scaleAmount;
		light2.localScale = new Vector3(scale2, scale2, 1f);
	}
}
