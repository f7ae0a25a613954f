/*
 * Leaves a trail behind a moving object: while shown, on each frame the object's x or y changes,
 * flame particles from this system and smoke from its first child are laid along the segment from
 * the last position to the new one. Show and Hide toggle this. After Hide, leftover particles can
 * finish before the object goes away.
 */
using UnityEngine;

public class PowerSlashParticle : MonoBehaviour {

	ParticleSystem ps1, ps2;
	ParticleDestroyer particleDestroyer;
	bool isVisible;
	Vector3 lastPos = Vector3.zero;
	
	Color32 flameColor1 = new Color32(255, 255, 255, 255);
	Color32 flameColor2 = new Color32(160, 000, 000, 255);
	
	Color32 smokeColor1 = new Color32(134, 135, 135, 255);
	Color32 smokeColor2 = new Color32(096, 096, 096, 75);
	
	void Awake () {
		ps1 = GetComponent<ParticleSystem>();
		ps2 = transform.GetChild(0).GetComponent<ParticleSystem>();
		particleDestroyer = GetComponent<ParticleDestroyer>();
	}
	
	void Update () {
		if (!isVisible) return;
		
		Vector3 position = transform.position;
		
		// Only x and y are compared, so movement along z alone draws nothing.
		if ((position.x != lastPos.x) || (position.y != lastPos.y)) {
			Draw(lastPos, position);
			lastPos = position;
		}
	}

	public void Show () {
		if (isVisible) return;
		
		isVisible = true;
		gameObject.SetActive(true);
		particleDestroyer.enabled = false;
		// Resetting lastPos keeps the first segment from stretching back to where the trail was
		// last hidden.
		lastPos = transform.position;
	}
	
	public void Hide () {
		if (!isVisible) return;
		
		isVisible = false;
		// With both systems empty, the object is hidden now; otherwise ParticleDestroyer
		// deactivates or destroys it once the particles die out, depending on its OnlyDeactivate
		// setting.
		if ((ps1.particleCount == 0) && (ps2.particleCount == 0)) {
			gameObject.SetActive(false);
		}
		else {
			particleDestroyer.enabled = true;
		}
	}
	
	public void Draw (Vector3 point1, Vector3 point2) {
		// System 1
		float distance = Vector3.Distance(point1, point2);

		// Example: a 1 unit step gives 15 flame particles at fractions 0, 1/15 up to 14/15, and 3
		// smoke particles; very short steps still get 5 and 2. The end point is skipped and
		// becomes the next segment's start.
		int count = Mathf.Max(5, (int)(distance * 15f));
		for (int i = 0; i < count; ++i) {
			ps1.Emit(new ParticleSystem.Particle() {
				color = Color.Lerp(flameColor1, flameColor2, Random.Range(0f, 1f)),
				startLifetime = 0.5f,
				position = Vector3.Lerp(point1, point2, (float)i / count),
				rotation = Random.Range(0f, 360f),
				size = Random.Range(0.9f, 1.2f),
				lifetime = 0.5f,
			});
		}

		// System 2
		count = Mathf.Max(2, (int)(distance * 3f));
		for (int i = 0; i < count; ++i) {
			ps2.Emit(
				Vector3.Lerp(point1, point2, (float)i / count), 
				Vector3.zero,
				Random.Range(0.8f ,1f), 
				0.8f, 
				Color32.Lerp(smokeColor1, smokeColor2, Random.Range(0f, 1f)));
		}
	}

}
