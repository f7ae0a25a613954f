/*
 * Watches the particle system on the same object and, once neither it nor its children have live
 * particles, optionally sends a message to a receiver and then deactivates or destroys the object.
 * Checking starts each time the component is enabled; with AlsoDoWhenGameReset, the same action
 * also runs on OnGameReset.
 */
using System.Collections;
using UnityEngine;

public class ParticleDestroyer : MonoBehaviour {

	ParticleSystem particleSystem;
	
	public bool OnlyDeactivate = false;
	public bool AlsoDoWhenGameReset = false;
	[System.NonSerialized]
	public GameObject onCompleteReceiver;
	[System.NonSerialized]
	public string onCompleteMethod;
	
	// Use this for initialization
	void Awake () {
		particleSystem = GetComponent<ParticleSystem>();
	}
	
	IEnumerator CheckIfAlive () {
		while (true) {
			// Polls every half second of scaled time rather than every frame.
			yield return new WaitForSeconds(0.5f);
			if (!particleSystem.IsAlive(true)) {
				OnParticleAnimDidFinish();
				break;
			}
		}
	}

	void OnParticleAnimDidFinish () {
		// The message goes out only when both receiver and method name are set; DoAction runs
		// either way.
		if ((onCompleteReceiver != null) && (onCompleteMethod != null)) onCompleteReceiver.SendMessage(onCompleteMethod);
		DoAction();
	}
	
	void DoAction () {
		if (OnlyDeactivate)	gameObject.SetActive(false);
		else				Destroy(gameObject);
	}
	
	void OnEnable () {
		StartCoroutine("CheckIfAlive");
		
		if (AlsoDoWhenGameReset) {
			EventManager.OnGameReset += DoAction;
		}
	}
	
	void OnDisable () {
		UnregisterEvents();
	}
	
	void OnDestroy () {
		UnregisterEvents();
	}
		
	void UnregisterEvents () {
		if (AlsoDoWhenGameReset) {
			EventManager.OnGameReset -= DoAction;
		}
	}
	
}
