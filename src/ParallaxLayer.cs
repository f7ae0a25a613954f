using UnityEngine;

/// <summary>
/// One layer of the main menu scene. It slides away from its start position as the device tilts;
/// nearer layers are given a larger range.
/// </summary>
public class ParallaxLayer : MonoBehaviour {
	[Header("Settings")]
	public Vector2 range;		// offset from the start position at full tilt

	Vector3 startPosition;

	void Awake () {
		startPosition = transform.localPosition;
	}

	/// <summary>
	/// x and y run from -1 to 1; 0 puts the layer back at its start position.
	/// </summary>
	public void Pan (float x, float y) {
		transform.localPosition = startPosition + new Vector3(x * range.x, y * range.y, 0);
	}
}
