/*
 * Plays a short electric burst over an obstacle shape: Init fills triangle data from the shape
 * points with miraTo.Math.Triangulate and scales particle counts by the shape's area, then Update
 * fires up to three timed emission steps across three particle systems. Every emission position
 * comes from GetRandomPointInPolygon over that triangle data. After the last step, cleanup passes
 * to the ParticleDestroyer. Init must run before the first Update, since it sets step to -1.
 */
using UnityEngine;

public class ObstacleElectricity : MonoBehaviour {
	
	[Header("Linked Objects")]
	public ParticleSystem sparkle;
	public ParticleSystem glow;
	
	// Collected Data
	int[]		electricityCount = new int[] { 20, 20, 10 };
	/// <summary>
	/// glowCount and sparkleCount hold only two steps, so step 2 emits electricity alone; every
	/// base count is multiplied by shapeAreaFactor.
	/// </summary>
	int[]		glowCount = new int[] { 40, 30 };
	int[]		sparkleCount = new int[] { 30, 20 };
	/// <summary>
	/// Elapsed seconds after which each step fires: step 0 on the first frame, step 1 after 0.15 s,
	/// step 2 after 0.3 s.
	/// </summary>
	float[]		stepTimes = new float[] { 0f, 0.15f, 0.3f };

	int			step = 0;
	float		animTime = 0f;
	
	int[]		shapeTriangles;
	Vector3[]	shapeVertices;
	float		shapeAreaFactor;

	bool		isPlaying = true;

	ParticleSystem
				electricity;
	ParticleDestroyer
				destoryer;

	Color32 sparkleColor1 = new Color32(94, 255, 255, 255);
	Color32 sparkleColor2 = new Color32(255, 255, 255, 55);
	Color32 glowColor1 = new Color32(0, 205, 255, 185);
	Color32 glowColor2 = new Color32(37, 255, 255, 55);
	
	void Awake() {
		electricity = GetComponent<ParticleSystem>();
		destoryer = GetComponent<ParticleDestroyer>();
	}

	public void Init (ObstacleShape obstacleShape) {
		miraTo.Math.Triangulate(obstacleShape.shapePoints, out shapeVertices, out shapeTriangles);
		// Example: an area of 0.5 gives a factor of 1, so step 0 emits 20 electricity, 30 sparkle
		// and 40 glow particles; the int cast truncates fractional counts.
		shapeAreaFactor = obstacleShape.currentArea * 2f;

		animTime = 0f;
		step = -1;
		isPlaying = true;
	}
	
	void Update () {
		if (!isPlaying) return;
		
		animTime += Time.deltaTime;
		// At most one step advances per frame, even after a long frame.
		if (stepTimes[step + 1] < animTime) {
			++step;
			if (step < electricityCount.Length) EmitElectiricty((int)(shapeAreaFactor * electricityCount[step]));
			if (step < sparkleCount.Length) EmitSparkle((int)(shapeAreaFactor * sparkleCount[step]));
			if (step < glowCount.Length) EmitGlow((int)(shapeAreaFactor * glowCount[step]));
			// After the last step, playing stops so stepTimes is not read past its end, and
			// enabling destoryer starts its wait for the particles to die.
			if (step == stepTimes.Length - 1) OnAnimationDidFinish();
		}

	}

	void OnAnimationDidFinish () {
		isPlaying = false;
		destoryer.enabled = true;
	}
	
	void EmitElectiricty (int count) {
		for (int i = 0; i < count; ++i) {
			electricity.Emit(
				miraTo.Math.GetRandomPointInPolygon(shapeTriangles, shapeVertices), 
				new Vector3(
					Random.Range(0.05f, 0.1f) * (Random.Range(0, 2) == 0 ? 1f : -1f), 
					Random.Range(0.05f, 0.1f) * (Random.Range(0, 2) == 0 ? 1f : -1f), 
					-Random.Range(0.05f, 0.1f)
				), 
				Random.Range(0.25f, 1f), 
				Random.Range(0.5f, 1f), 
				new Color32(83, 255, 255, 255));
		}
		
		// Rotation is reassigned for every live electricity particle, including ones left from
		// earlier steps, not just the ones emitted above.
		ParticleSystem.Particle[] particles = new ParticleSystem.Particle[electricity.particleCount];
		int l = electricity.GetParticles(particles);
		for (int i = 0; i < l; i++)
			particles[i].rotation =  Random.Range(0f, 360f);
		electricity.SetParticles(particles, l);
	}

	void EmitSparkle (int count) {
		for (int i = 0; i < count; ++i) {
			// i / count runs from 0 toward 1, so the first particle gets sparkleColor1 and later
			// ones blend toward sparkleColor2; with count 0 the body never runs.
			float lerp = (float)i / count;

			sparkle.Emit(
				miraTo.Math.GetRandomPointInPolygon(shapeTriangles, shapeVertices), 
				new Vector3(
					Random.Range(0.1f, 0.5f) * (Random.Range(0, 2) == 0 ? 1f : -1f), 
					Random.Range(0.1f, 0.5f) * (Random.Range(0, 2) == 0 ? 1f : -1f), 
					-Random.Range(0.1f, 1f)
				), 
				Random.Range(0.05f, 0.2f), 
				Random.Range(1f, 2.5f), 
				Color32.Lerp(sparkleColor1, sparkleColor2, lerp));
		}
	}

	void EmitGlow (int count) {
		for (int i = 0; i < count; ++i) {
			float lerp = (float)i / count;

			glow.Emit(
				miraTo.Math.GetRandomPointInPolygon(shapeTriangles, shapeVertices), 
				new Vector3(
					Random.Range(0f, 0.3f) * (Random.Range(0, 2) == 0 ? 1f : -1f), 
					Random.Range(0f, 0.3f) * (Random.Range(0, 2) == 0 ? 1f : -1f), 
					-Random.Range(0f, 0.3f)
				), 
				Random.Range(0.25f, 0.5f), 
				Random.Range(1f, 2f), 
				Color32.Lerp(glowColor1, glowColor2, lerp));
		}
	}

	void DestroyGameObject () {
		Object.Destroy(gameObject);
	}

}
