using System;
using Holoville.HOTween;

/// <summary>
/// Small helpers on top of HOTween.
/// </summary>
public static class HOTweenTools {
	/// <summary>
	/// Calls action after delay seconds, timed by HOTween; with TimeScaleIndependentUpdate the wait
	/// also runs while the game is paused.
	/// </summary>
	public static void Invoke(Action action, float delay, UpdateType updateType) {
		Sequence sequence = new Sequence(new SequenceParms().UpdateType(updateType).OnComplete(() => action()));
		sequence.AppendInterval(delay);
		sequence.Play();
	}
}
