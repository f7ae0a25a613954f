/*
 * Forwards BornStar to star.BurnStars and destroys itself on AnimationDidFinish.
 */
using UnityEngine;

public class DoomStarExplosionHelper : MonoBehaviour {
	[System.NonSerialized]
	public DoomStar star;
	
	public void BornStar() {
		star.BurnStars();
	}
	
	public void AnimationDidFinish() {
		Destroy(gameObject);
	}
}
