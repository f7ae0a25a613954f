/*
 * Rises two units per unscaled second until DestroyGameObject removes it.
 */
using UnityEngine;

public class EnergyLose : MonoBehaviour {
	void Update () {
		var deltaTime = Time.unscaledDeltaTime;
		transform.Translate(0f, 2.0f * deltaTime, 0f);
	}
	
	void DestroyGameObject() {
		Destroy(gameObject);
	}
}
