/*
 * Controls a plane's glow through its material's _TintColor. Awake fetches the material and caches
 * glowColor. SetColor and SetAlpha update the cached colour and rewrite the tint, and SetGlow maps
 * a ratio onto the minGlow–maxGlow alpha range. Gizmos outline the plane in the editor.
 */
using UnityEngine;

public class GlowPlane : MonoBehaviour {
	public float minGlow;
	public float maxGlow = 1f;
	//-------------

	public Color glowColor = Color.white;
	//-------------

	private Material mat;
	private Color color;
	//-------------

	private void Awake() {
		mat = GetComponent<Renderer>().material;
		color = glowColor;
		mat.SetColor("_TintColor", glowColor);
	}

	public void SetColor(Color c) {
		color = c;
		mat.SetColor("_TintColor", color);
	}

	public void SetAlpha(float alpha) {
		color.a = alpha;
		mat.SetColor("_TintColor", color);
	}

	public void SetGlow(float ratio) {
		// Example: minGlow 0.2, maxGlow 1 and ratio 0.5 give alpha 0.6; the ratio is not clamped.
		SetAlpha(minGlow + (maxGlow - minGlow) * ratio);
	}

	private void OnDrawGizmos() {
		Color c = glowColor;
		c.a = maxGlow * 0.1f;
		
		Gizmos.color = c;
		Gizmos.matrix = transform.localToWorldMatrix;

		Vector3 ps = Vector3.Scale(Vector3.one, new Vector3(1f, 0f, 1f));
		Gizmos.DrawCube(Vector3.zero, ps);
		Gizmos.matrix = Matrix4x4.identity;
	}

	private void OnDrawGizmosSelected() {
		Color c = glowColor;
		c.a = maxGlow * 0.25f;
		
		Gizmos.color = c;
		Gizmos.matrix = transform.localToWorldMatrix;

		Vector3 ps = Vector3.Scale(Vector3.one, new Vector3(1f, 0f, 1f));
		Gizmos.DrawCube(Vector3.zero, ps);
		Gizmos.matrix = Matrix4x4.identity;
	}
}
