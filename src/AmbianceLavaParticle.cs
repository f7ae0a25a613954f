/*
 * Destroys the whole lava ambiance at Low particle quality; at Medium, halves only the linked
 * ember system's emission rate.
 */
using UnityEngine;

public class AmbianceLavaParticle : MonoBehaviour {

	public ParticleSystem ember;
	
	
	void Start () {
		var quality = QualityManager.qualitySettings.particleQuality;
		if (quality == QualityManager.QualityLevel.Low) {
			Destroy(gameObject);
		}
		else if (quality == QualityManager.QualityLevel.Medium) {
			ember.emissionRate *= 0.5f;
		}
	}
}
