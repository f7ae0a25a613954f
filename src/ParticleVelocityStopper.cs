/*
 * Once per frame, after other updates, scales every live particle's velocity by velocityBreak and
 * pulls particles that are not rising downward at 2 units per second squared.
 */
using UnityEngine;

public class ParticleVelocityStopper : MonoBehaviour {
	
	ParticleSystem particleSystem;
	ParticleSystem.Particle[] p;
	int l;

	public float velocityBreak = 0.9f;
	
	void Awake () {
		particleSystem = GetComponent<ParticleSystem>();
	}

	void LateUpdate () {
		p = new ParticleSystem.Particle[particleSystem.particleCount + 1];
		l = particleSystem.GetParticles(p);
		float deltaTime = Time.deltaTime;
		for (int i = 0; i < l; i++) {
			// The damping is applied per frame: at 0.9, a speed of 1 drops to about 0.35 after ten
			// frames.
			Vector3 velocity = p[i].velocity * velocityBreak;
			if (velocity.y < 0.001f) velocity.y -= 2f * deltaTime;
			p[i].velocity = velocity;
		}
		particleSystem.SetParticles(p, l);
	}
	
}
