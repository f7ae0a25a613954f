/*
 * Relays animation-event calls to optional callbacks: OnFrameEvent passes on an int key and
 * OnFrameEventStr a string key, and each does nothing while its callback is unset.
 */
using UnityEngine;
using System;

public class AnimationEventListener : MonoBehaviour {

	public Action<int> onFrameEventCallback;


	void OnFrameEvent(int key)
	{
		if (onFrameEventCallback != null) {
			onFrameEventCallback(key);
		}
	}

	public Action<string> onFrameEventCallbackStr;


	void OnFrameEventStr(string key)
	{
		if (onFrameEventCallbackStr != null) {
			onFrameEventCallbackStr(key);
		}
	}
}
