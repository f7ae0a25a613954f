/*
 * Keeps a list of Timer objects and, while the component is enabled, polls them from a coroutine
 * about once per second of unscaled time, passing each the current GMT seconds and removing those
 * whose time is up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Ixtefen;

public class MainTimer : MonoBehaviour {
	
	static MainTimer _instance;
	public static MainTimer Instance {
		get {return _instance;}
	}
	
	List<Timer> timers = new List<Timer>();
	float _timerInterval = 1.0f;
	public float timerInterval {
		get { return _timerInterval; }
	}

	void Awake() {
		// Only the first instance to wake becomes the shared instance; later ones leave it
		// unchanged.
		if (_instance == null) {
			_instance = this;
			Init();
		}
	}

	void Init() {
	}
	
	/// <summary>
	/// A timer already in the list is neither restarted nor added twice.
	/// </summary>
	public void Add(Timer timer) {
		if (timers.Contains(timer)) return;
		timer.StartTimer();
		timers.Add(timer);
	}
	
	public void Remove(Timer timer) {
		if (!timers.Contains(timer)) return;
		timer.StopTimer();
		timers.Remove(timer);
	}
	
	public void RemoveAll() {
		if (timers.Count == 0) return;
		foreach(Timer timer in timers) {
			timer.StopTimer();
		}
		timers.Clear();
	}
	
	/// <summary>
	/// Returns the first timer whose name matches, or null.
	/// </summary>
	public Timer GetTimer(string name) {
		foreach(Timer timer in timers) {
			if (timer.name == name) {
				return timer;
			}
		}
		return null;
	}
	
	IEnumerator CheckTimer() {
		while (true) {
			if (timers.Count > 0) {
				long time =  Utils.GetGMTInSeconds();
				for (int i = 0; i < timers.Count; i++) {
					Timer timer = timers[i];
					if (!timer.isTimeUp) {
						timer.Update(time);
					} else {
						Remove(timer);
					}
				}
			}
			yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(_timerInterval));
		}
	}

	void OnEnable() {
		StartCoroutine("CheckTimer");
	}
	
	void OnDisable() {
		StopCoroutine("CheckTimer");
	}
}
