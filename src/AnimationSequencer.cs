/*
 * Spawns copies of configured objects after their delays, each at this object's position raised by
 * yOffset, then destroys itself after the latest of any delay, any delay plus animation clip
 * length, and any delay plus emitter maxEnergy.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class AnimationItem {
	public GameObject gameObject;
	public float delay;
	public float yOffset;
}

public class AnimationSequencer : MonoBehaviour {
	public AnimationItem[] animations;
	public AnimationItem[] particles;
	
	void Start () {
		var destroyDelay = 0f;
		
		// Find animation time
		foreach (var item in animations) {
			StartCoroutine(InstantiateDelayed(item));
			destroyDelay = Mathf.Max(destroyDelay, item.delay);
			var anim = item.gameObject.GetComponent<Animation>();
			if (anim) {
				// Length is read from the referenced object's Animation clip, e.g. delay 0.5 with
				// a 1.2 s clip keeps the sequencer alive until at least 1.7 s.
				destroyDelay = Mathf.Max(destroyDelay, item.delay + anim.clip.length);
			}
		}
		
		// find particle emmiter
		foreach (var item in particles) {
			StartCoroutine(InstantiateDelayed(item));
			destroyDelay = Mathf.Max(destroyDelay, item.delay);
			var emitter = item.gameObject.GetComponent<ParticleEmitter>();
			if (emitter) {
				destroyDelay = Mathf.Max(destroyDelay, item.delay + emitter.maxEnergy);
			}
		}
		
		Destroy(gameObject, destroyDelay);
	}
	
	IEnumerator InstantiateDelayed(AnimationItem anim) {
		yield return new WaitForSeconds(anim.delay);
		Instantiate(anim.gameObject, transform.position + Vector3.up * anim.yOffset, transform.rotation);
	}
}
