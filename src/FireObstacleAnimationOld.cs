/*
 * Emits two layers of particles at random points inside an obstacle's triangulated shape: larger
 * ones into this object's system and smaller ones into its first child's. Rates are per second and
 * scale with the shape's area; Update accumulates them and emits whole particles. Stop halts new
 * emission and runs the main system five times faster so its live particles expire sooner; Play
 * reverses both.
 */
using UnityEngine;
using miraTo;

public class FireObstacleAnimationOld : MonoBehaviour {
	private ParticleSystem ps1;
	private ParticleSystem ps2;
	private ObstacleShape shape;
	private Transform shapeTransform;
	private int[] shapeTriangles;
	private Vector3[] shapeVertices;
	private float maxEmitCount1;
	private float maxEmitCount2;
	private float emitCount1;
	private float emitCount2;
	/// <summary>
	/// Starts true, so emission begins with the first Update and a first Play call does nothing.
	/// </summary>
	private bool isPlaying = true;
	private Color32 bigParticleColor1 = new Color32(255, 124, 0, 155);
	private Color32 bigParticleColor2 = new Color32(255, 111, 255, 55);
	private Color32 smallParticleColor1 = new Color32(255, 213, 0, 155);
	private Color32 smallPartcileColor2 = new Color32(255, 228, 0, 100);
	
	void Awake () {
		ps1 = GetComponent<ParticleSystem>();
		ps2 = transform.GetChild(0).GetComponent<ParticleSystem>();
	}
	
	public void Init(ObstacleShape obstacleShape) {
		shape = obstacleShape;
		shapeTransform = shape.transform;
		
		var areaCoef = shape.currentArea * 6f;
		// E.g. a currentArea of 0.5 gives an areaCoef of 3, so 30 big and 9 small particles per
		// second.
		maxEmitCount1 = 10f * areaCoef;
		maxEmitCount2 = 3f * areaCoef;
		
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
		
		isPlaying = true;
		emitCount1 = emitCount2 = 0;
		ps1.playbackSpeed = 1f;
	}
	
	public void Stop() {
		if (!isPlaying) { return; }
		
		isPlaying = false;
		ps1.playbackSpeed = 5f;
	}
	
	void Update () {
		if (!isPlaying) { return; }
		
		var deltaTime = Time.deltaTime;
		
		emitCount1 += maxEmitCount1 * deltaTime;
		emitCount2 += maxEmitCount2 * deltaTime;
		
		if (emitCount1 > 0) {
			var count = (int)emitCount1;
			// Only whole particles are emitted; the fractional remainder carries to the next
			// frame.
			emitCount1 -= count;
			EmitBigParticle(count);
		}
		
		if (emitCount2 > 0) {
			var count = (int)emitCount2;
			emitCount2 -= count;
			EmitSmallParticle(count);
		}
	}
	
	void EmitBigParticle(int count) {
		for (var i = 0; i < count; i++) {
			// Colors blend across each batch by index, e.g. a batch of 4 uses ratios 0, 0.25, 0.5
			// and 0.75, so the last particle never fully reaches the second color.
			var lifeRatio = (float)i / count;
			var p = new ParticleSystem.Particle();
			p.position = Math.GetRandomPointInPolygon(shapeTriangles, shapeVertices);
			p.velocity = Vector3.zero;
			p.size = 0.1f;
			p.color = Color32.Lerp(bigParticleColor1, bigParticleColor2, lifeRatio);
			var life = Random.Range(2f, 3f);
			p.startLifetime = life;
			p.lifetime = life;
			ps1.Emit(p);
		}
	}
	
	void EmitSmallParticle(int count) {
		for (var i = 0; i < count; i++) {
			var lifeRatio = (float)i / count;
			var p = new ParticleSystem.Particle();
			var r = shapeTransform.localToWorldMatrix;
			p.position = r.MultiplyPoint(Math.GetRandomPointInPolygon(shapeTriangles, shapeVertices));
			p.velocity = new Vector3(Random.Range(0.1f, 0.1f), Random.Range(0, 0.5f), 0);
			p.size = Random.Range(0.05f, 0.1f);
			p.color = Color32.Lerp(smallParticleColor1, smallPartcileColor2, lifeRatio);
			var life = Random.Range(1f, 2f);
			p.startLifetime = life;
			p.lifetime = life;
			ps2.Emit(p);
		}
		
	}
}
