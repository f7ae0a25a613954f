/*
 * Destroys or deactivates the child named by namedChild, destroys itself, or destroys itself after
 * sending OnAnimationDidFinish with animationName to callbackReceiver.
 */
using UnityEngine;

public class AnimationHelper : MonoBehaviour {
	public string animationName;
	public string namedChild;
	public GameObject callbackReceiver;
	
	void DestroyChildGameObject() {
		if (transform.Find(namedChild).gameObject != null) {
			Destroy(transform.Find(namedChild).gameObject);
		}
	}
	
	void DisableChildGameObject() {
		if (transform.Find(namedChild).gameObject.activeSelf) {
			transform.Find(namedChild).gameObject.SetActive(false);
		}
	}
	
	void Destroy () {
		Destroy(gameObject);
	}
	
	void DestroyAndCallFunction() {
		// DontRequireReceiver means a receiver without an OnAnimationDidFinish method raises no
		// error.
		callbackReceiver.SendMessage("OnAnimationDidFinish", animationName, SendMessageOptions.DontRequireReceiver);
		Destroy(gameObject);
	}
}
