/*
 * Queues and plays power-up show animations: each request instantiates the prefab matching its
 * booster type, or waits in animQueue while any animation is still playing. Each animation reports
 * when it has appeared, when it reaches its place and when it is killed. These callbacks start the
 * next queued item, stop the speed liner, and tell PowerUpController when all are done. After
 * that, the controller destroys itself once the speed liner has no particles left. OnGameReset
 * destroys it and every playing animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Coroutines = Ixtefen.Utils;

public class PowerUpShowController : MonoBehaviour
{
	[System.NonSerialized]
	public PowerUpController controller;
	/// <summary>
	/// When false, the next queued item starts as soon as the current one has appeared, so flights
	/// overlap; when true, it waits until an animation finishes or is killed.
	/// </summary>
	[System.NonSerialized]
	public bool playNextAnimationWhenCurrentFinish = false;
	
	List<PowerUpShowItem> animQueue;
	bool destroyWhenAllAnimsFinished;

	public ParticleSystem speedLiner;

	[Header("Animations")]
	[SerializeField]
	List<PowerUpShowItem>	prefabs;
	
	List<PowerUpShowAnimation> playingAnims = new List<PowerUpShowAnimation>();
	
	public void PlayAnimation (BoosterType type, Vector3 targetPosition, bool fastIntro = false, bool slowFinal = false) {
		PowerUpShowItem item = new PowerUpShowItem(type, GetAnimationPrefab(type), targetPosition, fastIntro, slowFinal);
		// Example with three quick requests A, B and C and the flag false: A plays while B and C
		// wait; B starts when A has appeared, C when B has appeared, and the speed liner stops
		// when C has appeared.
		if (playingAnims.Count > 0) {
			if(animQueue == null) animQueue = new List<PowerUpShowItem>();
			animQueue.Add(item);
			return;
		} 
		// removeFromList is false because this item was never queued.
		PlayAnimation(item, 0f, false);
	}
	
	void PlayAnimation (PowerUpShowItem animationItem, float delay = 0f, bool removeFromList = true) {
		GameObject animObject = Instantiate(animationItem.prefab, Vector3.zero, Quaternion.identity);

		PowerUpShowAnimation animation = animObject.GetComponent<PowerUpShowAnimation>();
		animation.boosterType = animationItem.type;
		playingAnims.Add(animation);

		if (delay > 0f) {
			StartCoroutine(PlayAnimation(animation, animationItem.target, animationItem.fastIntro, animationItem.slowFinal, delay));
		} else {
			animation.Play(this, animationItem.target, animationItem.fastIntro, animationItem.slowFinal);
		}

		// Queued items are always played from animQueue[0], which is the item removed here.
		if (removeFromList) animQueue.Remove(animationItem);
	}
	
	IEnumerator PlayAnimation (PowerUpShowAnimation animation, Vector3 targetPosition, bool fastIntro, bool slowFinal, float delay) {
		yield return StartCoroutine(Coroutines.WaitForSecondsIgnoreTimeScale(delay));
		animation.Play(this, targetPosition, fastIntro, slowFinal);
	}

	public void RemoveAnimation (BoosterType boosterType) {
		if (animQueue != null) {
			// Only the first queued item of that type is removed; returning right after the
			// removal keeps the loop from continuing over the changed list.
			foreach (PowerUpShowItem item in animQueue) {
				if (item.type == boosterType) {
					animQueue.Remove(item);
					return;
				}
			}
		}
		
		foreach (PowerUpShowAnimation anim in playingAnims) {
			// A queued match takes priority; otherwise the first playing animation of that type
			// not already marked is killed.
			if (anim.boosterType == boosterType && !anim.willKill) {
				anim.KillAnimation();
				return;
			}
		}
	}
	
	void Update () {
		// Waits for the speed liner's particles to fade after the last animation, so they are not
		// cut off.
		if (destroyWhenAllAnimsFinished && speedLiner.particleCount == 0) {
			Destroy(gameObject);
		}
	}

	GameObject GetAnimationPrefab (BoosterType type) {
		foreach (PowerUpShowItem i in prefabs) {
			if (i.type == type) return i.prefab;
		}
		
		// A type with no matching prefab yields null.
		return null;
	}
	
	public void OnPowerUpShowAnimAppearAnimDidFinish (PowerUpShowAnimation anim) {
		if (animQueue == null || animQueue.Count == 0) speedLiner.Stop();
		else if (!playNextAnimationWhenCurrentFinish) PlayAnimation(animQueue[0]);
	}
	
	public void OnPowerUpShowAnimGotoPlaceAnimDidFinish (PowerUpShowAnimation anim) {
		// Only the normal finish reports to PowerUpController; a kill only updates the queue.
		controller.OnPowerUpShowAnimDidFinish(anim);
		OnPowerUpShowAnimDidFinish(anim);
	}

	public void OnPowerUpShowAnimKilled (PowerUpShowAnimation anim) {
		OnPowerUpShowAnimDidFinish(anim);
	}
	
	void OnPowerUpShowAnimDidFinish (PowerUpShowAnimation anim) {
		playingAnims.Remove(anim);
		if (playingAnims.Count == 0) {
			if (animQueue == null || animQueue.Count <= 0) {
				controller.OnPowerUpShowAllAnimDidFinish();
				destroyWhenAllAnimsFinished = true;
				return;
			}
		}
		
		// Reached when animations are still playing or items are still queued.
		if (playNextAnimationWhenCurrentFinish || playingAnims.Count == 0) PlayAnimation(animQueue[0]);
	}
		
	void Reset () {
		foreach (PowerUpShowAnimation p in playingAnims) {
			Destroy(p.gameObject);
		}
		Destroy(gameObject);
	}
	
	#region "Events"
	void OnEnable () {
		EventManager.OnGameReset += Reset;
	}
	
	void OnDisable () {
		UnregisterEvents();
	}
	
	void OnDestroy () {
		UnregisterEvents();
	}
		
	void UnregisterEvents () {
		EventManager.OnGameReset -= Reset;
	}
	#endregion
	
}

[System.Serializable]
public class PowerUpShowItem {
	
	public BoosterType type;
	public GameObject prefab;
	public bool fastIntro;
	public bool slowFinal;

	// Non-serialized fields
	[System.NonSerialized]
	public Vector3 target;
	
	public PowerUpShowItem (BoosterType boosterType, GameObject animation, Vector3 targetPosition, bool fastIntro, bool slowFinal) {
		type = boosterType;
		prefab = animation;
		target = targetPosition;
		this.fastIntro = fastIntro;
		this.slowFinal = slowFinal;
	}

}
