// Stand-in for the EasyTouch touch-input asset: turns touches fed in by the host (FeedTouch) into gesture events.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Gesture
{
	public int fingerIndex;
	public Vector2 position;	// the finger's screen position in pixels
	public Vector2 deltaPosition;	// screen pixels moved since the finger's previous feed

	public GameObject GetCurrentPickedObject() { return EasyTouch.GetCurrentPickedObject(fingerIndex); }
}

public class EasyTouch
{
	public enum TouchPhase { Began, Moved, Stationary, Ended }

	public static event Action<Gesture> On_TouchStart, On_TouchDown, On_TouchUp;
	public static event Action<Gesture> On_DragStart, On_Drag, On_DragEnd, On_SwipeStart, On_Swipe, On_SwipeEnd;

	class Finger { public Vector2 pos; public bool onObject, moving; }
	static readonly Dictionary<int, Finger> fingers = new Dictionary<int, Finger>();

	// Host API: call once per frame for every finger on the screen (Began on the first frame, Moved or
	// Stationary while held, Ended on release), with the position in screen pixels.
	public static void FeedTouch(int finger, TouchPhase phase, Vector2 screenPosition) {
		Finger f;
		if (phase == TouchPhase.Began || !fingers.TryGetValue(finger, out f)) {
			f = new Finger { pos = screenPosition, onObject = Pick(screenPosition) != null };
			fingers[finger] = f;
			Raise(On_TouchStart, finger, Vector2.zero);
			if (phase == TouchPhase.Began) return;
		}
		Vector2 delta = screenPosition - f.pos;
		f.pos = screenPosition;
		// A finger that moves is a drag when it started on an object, otherwise a swipe.
		bool drag = f.onObject;
		if (phase == TouchPhase.Ended) {
			if (f.moving) Raise(drag ? On_DragEnd : On_SwipeEnd, finger, delta);
			Raise(On_TouchUp, finger, delta);
			fingers.Remove(finger);
			return;
		}
		Raise(On_TouchDown, finger, delta);
		if (delta == Vector2.zero) return;
		if (!f.moving) { f.moving = true; Raise(drag ? On_DragStart : On_SwipeStart, finger, delta); }
		Raise(drag ? On_Drag : On_Swipe, finger, delta);
	}

	static void Raise(Action<Gesture> handler, int finger, Vector2 delta) {
		if (handler != null) handler(new Gesture { fingerIndex = finger, position = fingers[finger].pos, deltaPosition = delta });
	}

	public static GameObject GetCurrentPickedObject(int fingerIndex) {
		Finger f;
		return fingers.TryGetValue(fingerIndex, out f) ? Pick(f.pos) : null;
	}

	// The nearest (smallest z) active, enabled box collider whose bounds hold the point under the finger.
	static GameObject Pick(Vector2 screenPosition) {
		Camera cam = Camera.main;
		if (cam == null) return null;
		Vector3 p = cam.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, 0f));
		GameObject best = null;
		float bestZ = float.MaxValue;
		foreach (GameObject go in Host.objects.ToArray()) {
			BoxCollider c3 = go.GetComponent<BoxCollider>();
			if (c3 != null && c3.enabled) Consider(go, c3.bounds, p, ref best, ref bestZ);
			BoxCollider2D c2 = go.GetComponent<BoxCollider2D>();
			if (c2 != null && c2.enabled) Consider(go, c2.bounds, p, ref best, ref bestZ);
		}
		return best;
	}

	static void Consider(GameObject go, Bounds b, Vector3 p, ref GameObject best, ref float bestZ) {
		Vector3 half = b.size * 0.5f;
		if (!go.activeInHierarchy || Mathf.Abs(p.x - b.center.x) > half.x || Mathf.Abs(p.y - b.center.y) > half.y) return;
		float z = go.transform.position.z;
		if (z < bestZ) { best = go; bestZ = z; }
	}
}
