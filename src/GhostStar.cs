/*
 * Star variant that, after the base movement each update, emits a faint white particle at its
 * position, leaving a fading trail.
 */
using UnityEngine;

public class GhostStar : Star {
	private Color32 particleColor = new Color32(255, 255, 255, 17);
	private float particleTime;
	//=========================

	[Header("Ghost Star Linked Objects")]
	public ParticleSystem particle;

	//=========================
	public GhostStar() {
	}

	protected override void Awake() {
		base.Awake();

		_type = StarType.Ghost;
	}

	protected override void UpdateLogic(float delta) {
		base.UpdateLogic(delta);

		particleTime += delta;
		// Resetting to zero rather than subtracting caps emission at one particle per update,
		// however large delta is.
		if (particleTime > 0.015f) {
			particleTime = 0f;
			var param = new ParticleSystem.Particle();
			param.color = particleColor;
			param.lifetime = param.startLifetime = 0.8f;
			param.position = _position;
			param.rotation = -_rotationAngle;
			param.size = 0.8f;
			particle.Emit(param);
		}
	}
}
