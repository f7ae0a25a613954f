/*
 * Removes the ember effect at Low particle quality and halves its emission rate at Medium; other
 * levels leave it unchanged.
 */
using UnityEngine;

public class AmbianceEmberParticle : MonoBehaviour {
	void Start () {
		var particleSystem = GetComponent<ParticleSystem>();
		var quality = QualityManager.qualitySettings.particleQuality;
		if (quality == QualityManager.QualityLevel.Low) {
			Destroy(gameObject);
		}
		else if (quality == QualityManager.QualityLevel.Medium) {
			particleSystem.emissionRate *= 0.5f;
		}
	}
}
