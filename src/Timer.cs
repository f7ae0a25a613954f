/*
 * A countdown to an absolute end time in GMT seconds. StartTimer and Update recompute the
 * remaining seconds, and Update uses the clock value the caller passes in. Reaching zero calls
 * OnTimeIsUp, and status and time-up changes are reported through EventManager.
 */
using UnityEngine;
using Ixtefen;

public class Timer {
	protected	string		_name;

	protected	bool		_isRunning;
	protected	bool		_isTimeUp;

	private		long		_endTime;
	private		long		_remainingTime;
	
	public Timer(string name, long endTime) {
		_name = name;
		_endTime = endTime;
	}

	public string name {
		get {
			return _name;
		}
	}
	
	public bool isRunning {
		get {
			return _isRunning;
		}
	}
	
	public bool isTimeUp {
		get {
			return _isTimeUp;
		}
	}

	public long endTime {
		get {
			return _endTime;
		}
	}
	
	public void SetEndTime(long time) {
		_endTime = time;
	}
	
	public void StartTimer() {
		_isRunning = true;
		_isTimeUp = false;
		
		// Clamped at 0, so an end time already past gives zero remaining; the time-up call still
		// waits for the next Update.
		_remainingTime = _endTime - Utils.GetGMTInSeconds();
		if (_remainingTime < 0) {
			_remainingTime = 0;
		}

		EventManager.TimerStatusChanged(this, true);
	}
	
	public void StopTimer() {
		_isRunning = false;

		EventManager.TimerStatusChanged(this, false);
	}
	
	public void Update(long gtmInSeconds) {
		if (_isRunning == false) {
			return;
		}

		// For example, an end time of 1300 leaves 50 at 1250; at 1300 or later the remainder
		// reaches 0 and the time-up call fires.
		_remainingTime = _endTime - gtmInSeconds;
		
		if (_remainingTime <= 0) {
			_remainingTime = 0;
			OnTimeIsUp();
		}
	}
	
	public void GetTimeWithDay(out int days, out int hours, out int minutes) {
		Utils.GetTimeWithDay(_remainingTime, out days, out hours, out minutes);
	}
	
	public void GetTime(out int hours, out int minutes, out int seconds) {
		Utils.GetTime(_remainingTime, out hours, out minutes, out seconds);
	}

	protected virtual void OnTimeIsUp() {
		// The base order is the flag, then the stop (status false), then the time-up event.
		_isTimeUp = true;
		StopTimer();

		EventManager.TimerIsUp(this);
	}
}
