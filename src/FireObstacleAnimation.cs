/*
 * Fills an obstacle's shape with flame particles emitted at random points of its triangulated
 * outline. Init derives the full emission rate from the shape's area and stores the vertices in
 * shape-local space; Play restores that rate, Stop fades it to zero with a HOTween tween, and
 * Update turns the current rate into whole particles each frame. Dissipate also pushes live
 * particles along the object's rotation while the fade runs.
 */
using UnityEngine;
using Holoville.HOTween;
using miraTo;

public class FireObstacleAnimation : MonoBehaviour {

	private ParticleSystem ps;
	private Color32 flameColor = new Color32(255, 255, 255, 255);
	private Tweener tween;
	[System.NonSerialized]
	public float maxEmitCount;
	private float oMaxEmitCount;
	private float emitCount;
	private bool isPlaying;
	private ObstacleShape shape;
	private Transform shapeTransform;
	private int[] shapeTriangles;
	private Vector3[] shapeVertices;
	private bool isDissipating;
	private Direction dragonBreathDirection;
	
	void Awake () {
		ps = GetComponent<ParticleSystem>();
	}
	
	public void Init(ObstacleShape obstacleShape) {
		shape = obstacleShape;
		shapeTransform = shape.transform;
		
		var areaCoef = shape.currentArea * 6f;
		// E.g. a currentArea of 0.5 gives an areaCoef of 3 and 675 particles per second.
		oMaxEmitCount = 225f * areaCoef;
		
		Math.Triangulate(obstacleShape.shapePoints, out shapeVertices, out shapeTriangles, 0f);
		var shapeZ = shapeTransform.position.z;
		for (var i = 0; i < shapeVertices.Length; i++) {
			var v = shapeTransform.worldToLocalMatrix.MultiplyPoint(shapeVertices[i]);
			v.z = shapeZ;
			shapeVertices[i] = v;
		}
	}
	
	public void Play() {
		if (isPlaying) { return; }
		
		// Cancels a fade still in progress so it cannot keep lowering the restored rate.
		KillTweens();
		
		isPlaying = true;
		emitCount = 0;
		maxEmitCount = oMaxEmitCount;
	}
	
	public void Stop(float duration = 2) {
		if (!isPlaying) { return; }

		isPlaying = false;
		tween = HOTween.To(this, duration, new TweenParms().Prop("maxEmitCount", 0f).OnComplete(OnStopComplete));
	}
	
	void OnStopComplete() {
		tween = null;
		// Ends the wind push once the fade reaches zero.
		isDissipating = false;
	}

	void Update () {
		if (isDissipating) {
			var ps1Particles = new ParticleSystem.Particle[ps.particleCount];
			var particleCount = ps.GetParticles(ps1Particles);
			var speed = ((dragonBreathDirection == Direction.LeftSide) ? 7.5f : -7.5f) * Time.deltaTime;
			// The push uses the negated z rotation; at rotation 0, a left-side wind adds 7.5 units
			// per second to each particle's x velocity.
			var radian = (360f - transform.rotation.eulerAngles.z) * Mathf.Deg2Rad;
			var speedX = speed * Mathf.Cos(radian);
			var speedY = speed * Mathf.Sin(radian);
			for (var i = 0; i < particleCount; i++) {
				var velocity = ps1Particles[i].velocity;
				velocity.x += speedX;
				velocity.y += speedY;
				ps1Particles[i].velocity = velocity;
			}
			ps.SetParticles(ps1Particles, particleCount);
		}

		if (maxEmitCount > 0) {
			var deltaTime = Time.deltaTime;
			
			// The fraction carries over between frames: at 675 per second and 0.016 s, 10.8
			// accumulates, 10 particles are emitted and 0.8 is kept.
			emitCount += maxEmitCount * deltaTime;
			
			if (emitCount > 0) {
				var count = (int)emitCount;
				emitCount -= count;
				EmitFire(count);
			}
		}
	}
	
	void EmitFire(int count) {
		for (var i = 0; i < count; i++) {
			var p = new ParticleSystem.Particle();
			p.color = flameColor;
			p.startLifetime = p.lifetime = 0.45f;
			p.position = Math.GetRandomPointInPolygon(shapeTriangles, shapeVertices);
			p.rotation = Random.Range(0, 360f);
			p.size = Random.Range(0.3f, 0.5f);
			ps.Emit(p);
		}
	}
	
	void KillTweens() {
		if (tween != null) {
			HOTween.Kill(tween);
			tween = null;
		}
	}
	
	public void Dissipate(Direction windDirection) {
		isDissipating = true;
		dragonBreathDirection = windDirection;
		Stop(2f);
	}
	
	void OnDestroy() {
		KillTweens();
	}
}
