/*
 * Emits two streams of particles along the straight segment between two points, one from this
 * object's particle system and one from its first child's, with a particle count proportional to
 * the segment length.
 */
using UnityEngine;

public class ShapeRegeneraionFx : MonoBehaviour 
{
	ParticleSystem ps1;
	ParticleSystem ps2;

	Color32 c11 = new Color32 (247, 255, 000, 185);
	Color32 c12 = new Color32 (136, 255, 000, 255);
	
	Color32 c21 = new Color32 (247, 255, 000, 125);
	Color32 c22 = new Color32 (136, 255, 000, 125);

	void Awake()
	{
		ps1 = GetComponent<ParticleSystem>();
		ps2 = transform.GetChild(0).GetComponent<ParticleSystem>();
	}

	public void Play(Vector3 point1, Vector3 point2)
	{
		gameObject.SetActive(true);
		
		float distance = Vector3.Distance(point1, point2);
		
		// At least 5 particles, and about 2% are skipped at each end; e.g. a distance of 2 gives
		// count 60 and stepCount 1, so indices 1 to 58 are emitted.
		int count = Mathf.Max(5, (int)(distance * 30));
		int stepCount = (int) (count * 0.02f);
		for (int i = stepCount; i < count-stepCount; i++)
		{
			this.ps1.Emit(Vector3.Lerp(point1, point2, (float) i / count),
			              Vector3.zero, Random.Range(0.05f, 0.1f), Random.Range(0.3f, 0.6f), Color32.Lerp(c11,c12,Random.Range(0f,1f)));
		}
		
		int count2 = Mathf.Max(5, (int)(distance * 20));
		int stepCount2 = (int) (count2 * 0.02f);
		for (int i = stepCount2; i < count2-stepCount2; i++)
		{
			this.ps2.Emit(Vector3.Lerp(point1, point2, (float) i / count2),
			              new Vector3(Random.Range(-0.25f, 0.25f), Random.Range(-0.25f, 0.25f), 0), Random.Range(0.1f, 0.3f), Random.Range(0.75f, 1.5f), Color32.Lerp(c21,c22,Random.Range(0f,1f)));
		}
	}
}
