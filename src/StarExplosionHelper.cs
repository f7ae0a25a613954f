/*
 * Destroys the assigned star's object, or this helper's own object, on request.
 */
using UnityEngine;

public class StarExplosionHelper : MonoBehaviour {
	
	[System.NonSerialized]
	public Star star;
	
	public void DestroyStar() {
		Destroy(star.gameObject);
	}
	
	public void AnimationDidFinish() {
		Destroy(gameObject);
	}
}
