/*
 * Destroys its own game object once each listed animation has reported finishing through
 * OnAnimationDidFinish and each particle item, polled every half second, has stopped; both paths
 * decrement shared counters and run the same check.
 */
using UnityEngine;
using System.Collections;

public class AnimationDestroyer : MonoBehaviour {
	
	public GameObject[] animations;
	public ParticleItem[] particles;

	private int animationCount;
	private int particleCount;

	public AnimationDestroyer () {
		;
	}
	
	void Start () {
		animationCount = animations.Length;
		particleCount = particles.Length;
		
		if (particleCount > 0) {
			StartCoroutine("CheckParticles");
		}
	}
	
	IEnumerator CheckParticles () {
		while (true) {
			yield return new WaitForSeconds(0.5f);
			foreach (ParticleItem particle in particles) {
				if (particle.isAlive) {
					if (!particle.particle.IsAlive()) {
						// Clearing the flag first means a stopped particle is counted only once
						// across later polls.
						particle.isAlive = false;
						particleCount -= 1;
						Destroy(particle.particle);
						CheckAnimationStatus();
					}
				}
			}
		}
	}
	
	public void OnAnimationDidFinish () {
		animationCount -= 1;
		CheckAnimationStatus();
	}
	
	void CheckAnimationStatus () {
		// With empty arrays the polling never starts, so only an OnAnimationDidFinish call reaches
		// this check.
		if (animationCount == 0 && particleCount == 0) {
			Destroy(gameObject);
		}
	}
}
