/*
 * Adapts the snow ambiance to particle quality, then seeds flakes at random screen positions
 * before starting playback; Medium halves both the emission rate and the seeded count.
 */
using UnityEngine;

public class AmbianceSnowParticle : MonoBehaviour {
	public int firstEmitCount;

	void Start () {
		var particleSystem = GetComponent<ParticleSystem>();
		var quality = QualityManager.qualitySettings.particleQuality;
		var emitCount = 0;
		if (quality == QualityManager.QualityLevel.Low) {
			// Destroy is deferred to the end of the frame, so Start keeps running; emitCount stays
			// 0, so no flakes are seeded.
			Destroy(gameObject);
		}
		else if (quality == QualityManager.QualityLevel.Medium) {
			particleSystem.emissionRate *= 0.5f;
			// The cast truncates toward zero, e.g. a firstEmitCount of 25 gives 12 seeded flakes.
			emitCount = (int)(firstEmitCount * 0.5f);
		}
		else {
			emitCount = firstEmitCount;
		}

		var halfScreenWidth = Device.orthoScreenWidth * 0.5f;
		var halfScreenHeight = Device.orthoScreenHeight * 0.5f;
		// Emit first particles to fill screen
		for (var i = 0; i < emitCount; i++) {
			var p = new ParticleSystem.Particle();
			p.size = Random.Range(0.05f, 0.07f);
			p.rotation = Random.Range(0f, 360f);
			p.color = new Color(1f, 1f, 1f, 0.5f);
			p.startLifetime = p.lifetime = 6f;
			p.position = new Vector3(Random.Range(-halfScreenWidth, halfScreenWidth), Random.Range(-halfScreenHeight, halfScreenHeight), transform.position.z + Random.Range(-3.5f, 3.5f));
			particleSystem.Emit(p);
		}
		particleSystem.Play();
	}
}
