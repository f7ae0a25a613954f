/*
 * Places a wind particle effect at the left or right screen edge and stops its emission half a
 * second after an optional timer ends or a cloud leaves the screen; a game reset destroys it.
 */
using UnityEngine;

public class DragonBreathWind : MonoBehaviour {

	bool _isTImerRunning;
	float _duration;
	float _time;

	/// <summary>
	/// Any duration of zero or below, including the default -1, leaves the timer off.
	/// </summary>
	public void Init(miraTo.Direction direction, float duration = -1) {
		if (duration > 0) {
			_isTImerRunning = true;
			_duration = duration;
			_time = 0;
		}
		
		var camera = GameController.cameraPerspective;
		Vector3 point;
		if (direction == miraTo.Direction.LeftSide) {
			// ScreenToWorldPoint treats z as distance from the camera, so negating the camera's z
			// puts the point on world z 0 for an unrotated camera.
			point = new Vector3(0, Screen.height * 0.5f, -camera.transform.position.z);
		}
		else {
			point = new Vector3(Screen.width, Screen.height * 0.5f, -camera.transform.position.z);
			transform.Rotate(0, 180, 0);
		}
		transform.position = camera.ScreenToWorldPoint(point);
	}

	void Update () {
		if (!_isTImerRunning) { return; }

		_time += Time.deltaTime;
		if (_time >= _duration) {
			_isTImerRunning = false;
			OnTimeIsUp();
		}
	}
	
	void StopWindAnimation(float delay) {
		StartCoroutine(_StopWindAntimation (delay));
	}
	
	System.Collections.IEnumerator _StopWindAntimation (float delay) {
		yield return new WaitForSeconds(delay);
		GetComponent<ParticleSystem>().Stop(true);
	}
	
	private void OnTimeIsUp() {
		StopWindAnimation(0.5f);
	}
	
	private void OnCloudExitScreen() {
		StopWindAnimation(0.5f);
	}
	
	void Reset() {
		Destroy(gameObject);
	}
	
	// Manage Events
	void OnEnable() {
		EventManager.OnCloudExitScreen += OnCloudExitScreen;
		EventManager.OnGameReset += Reset;
	}
	
	void OnDisable() {
		// Removing a handler that is not subscribed leaves a C# event unchanged, so calling this
		// from both OnDisable and OnDestroy adds no side effect.
		UnregisterEvents();
	}
	
	void OnDestroy() {
		UnregisterEvents();
	}
	
	private void UnregisterEvents() {
		EventManager.OnCloudExitScreen -= OnCloudExitScreen;
		EventManager.OnGameReset -= Reset;
	}
}
