using UnityEngine;

/// <summary>
/// Shakes its object about the local position it had when the shake started: full magnitude until
/// maxMagnitudeTime, then fading to nothing at time. Then the object is back where it was and gets
/// OnShakeAnimDidFinish.
/// </summary>
public class Shake : MonoBehaviour {
	private bool shaking;
	private Vector3 origin;
	private float magnitude;
	private float time;
	private float maxMagnitudeTime;
	private bool useUnscaledTime;
	private float elapsed;

	public void StartShake(float magnitude, float time, float maxMagnitudeTime, bool useUnscaledTime)
	{
		// A shake started during another one keeps the first origin.
		if(!shaking) {
			origin = transform.localPosition;
		}

		shaking = true;
		this.magnitude = magnitude;
		this.time = time;
		this.maxMagnitudeTime = maxMagnitudeTime;
		this.useUnscaledTime = useUnscaledTime;
		elapsed = 0;
	}

	void Update()
	{
		if(!shaking) {
			return;
		}

		elapsed += useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
		if(elapsed >= time) {
			Reset();
			gameObject.SendMessage("OnShakeAnimDidFinish", SendMessageOptions.DontRequireReceiver);
			return;
		}

		float current = elapsed <= maxMagnitudeTime ? magnitude : magnitude * (time - elapsed) / (time - maxMagnitudeTime);
		transform.localPosition = origin + new Vector3(Random.Range(-current, current), Random.Range(-current, current), 0);
	}

	/// <summary> Stops a shake and puts the object back. </summary>
	public void Reset()
	{
		if(shaking) {
			transform.localPosition = origin;
		}
		shaking = false;
	}
}
