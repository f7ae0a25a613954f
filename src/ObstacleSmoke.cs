/*
 * Emits a one-off puff of grey smoke over an obstacle shape, with the particle count scaled by the
 * shape's area and positions taken from GetRandomPointInPolygon over its triangulated points.
 */
using UnityEngine;

public class ObstacleSmoke : MonoBehaviour {

	ParticleSystem ps;
	
	void Awake () {
		ps = GetComponent<ParticleSystem>();
	}
	
	public void Play (ObstacleShape obstacleShape) {
		int[] shapeTriangles;
		Vector3[] shapeVertices;
		miraTo.Math.Triangulate(obstacleShape.shapePoints, out shapeVertices, out shapeTriangles);
	
		// At least 50 particles: area 0.5 gives 100, while area 0.1 gives 20 and is raised to 50.
		int count = Mathf.Max(50, (int)(obstacleShape.currentArea * 200f));
		for (int i = 0; i < count; ++i) {
			float lerp = Random.Range(0f, 1f);
			float lifetime = Random.Range(0.75f, 1.5f);
			// x speed is 1 to 1.5 to the right or 0.5 to 0.75 to the left, z is always -2, and
			// grey level is 0 to 120 per channel.
			ps.Emit(new ParticleSystem.Particle() {
				position = miraTo.Math.GetRandomPointInPolygon(shapeTriangles, shapeVertices),
				velocity = new Vector3(
					Random.Range(0.5f, 0.75f) * (Random.Range(0, 2) == 0 ? 2f : -1f),
					Random.Range(0.5f, 0.75f) * (Random.Range(0, 2) == 0 ? 1f : -1f), 
					-2f),
				size = Random.Range(0.15f, 0.3f),
				lifetime = lifetime,
				startLifetime = lifetime,
				color = new Color32((byte)(120f * lerp), (byte)(120f * lerp), (byte)(120f * lerp), 255),
				rotation = Random.Range(0f, 360f)
			});
		}
	
	}

}
