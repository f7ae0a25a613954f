using System;
using UnityEngine;

/// <summary>
/// Vertical scrolling list. A drag that starts on the scroller (its collider or anything inside it)
/// moves the content, and on release the content glides on and slows down. The visible area runs
/// from the scroller's origin viewSize down, and content children are laid out downwards from the
/// content's origin, so the content scrolls up by 0 to contentSize - viewSize. Sizes are in world
/// units (the scroller is not scaled). Time is unscaled, so it scrolls while the game is paused.
/// </summary>
public class Scroller : MonoBehaviour {
	public static event Action<Scroller> OnScrollStart;
	public static event Action<Scroller> OnScrollStop;

	[Header("Linked Objects")]
	public GameObject content;

	[Header("Settings")]
	public float viewSize = 5f;
	public float deceleration = 10f;	// speed lost per second while gliding
	public float contentSize;
	public bool inputEnabled = true;

	Camera scrollCamera;
	float contentStartY;
	float scrollPos;
	float speed;
	int dragFinger = -1;
	bool scrolling;

	void Awake () {
		contentStartY = content.transform.localPosition.y;
	}

	/// <summary>
	/// The camera showing the scroller; it turns finger movement in pixels into world units.
	/// </summary>
	public void SetScrollCamera (Camera aCamera) {
		scrollCamera = aCamera;
	}

	/// <summary>
	/// Whether an item centred at world height y with the given height overlaps the visible area.
	/// </summary>
	public bool IsVisible (float y, float height) {
		float top = transform.position.y;
		return y - height * 0.5f < top && y + height * 0.5f > top - viewSize;
	}

	void Update () {
		if (dragFinger >= 0 || !scrolling) {
			return;
		}

		float dt = Time.unscaledDeltaTime;
		float slowed = Mathf.Abs(speed) - deceleration * dt;
		speed = slowed > 0 ? Mathf.Sign(speed) * slowed : 0;
		ScrollTo(scrollPos + speed * dt);

		if (speed == 0) {
			SetScrolling(false);
		}
	}

	/// <summary>
	/// Moves the content, kept between the top and the bottom end; reaching an end stops the glide.
	/// </summary>
	void ScrollTo (float pos) {
		float max = Mathf.Max(contentSize - viewSize, 0);
		scrollPos = Mathf.Clamp(pos, 0, max);
		if (scrollPos != pos) {
			speed = 0;
		}

		Vector3 position = content.transform.localPosition;
		position.y = contentStartY + scrollPos;
		content.transform.localPosition = position;
	}

	void SetScrolling (bool value) {
		if (scrolling == value) {
			return;
		}
		scrolling = value;

		Action<Scroller> handler = value ? OnScrollStart : OnScrollStop;
		if (handler != null) {
			handler(this);
		}
	}

	#region Touch Events
	void OnDragStart (Gesture gesture) {
		if (!inputEnabled || !IsInside(gesture.GetCurrentPickedObject())) {
			return;
		}

		dragFinger = gesture.fingerIndex;
		speed = 0;
		SetScrolling(true);
	}

	void OnDrag (Gesture gesture) {
		if (gesture.fingerIndex != dragFinger) {
			return;
		}

		// The full screen height is twice the orthographic size.
		float delta = gesture.deltaPosition.y * 2f * scrollCamera.orthographicSize / scrollCamera.pixelHeight;
		speed = delta / Mathf.Max(Time.unscaledDeltaTime, 0.001f);
		ScrollTo(scrollPos + delta);
	}

	void OnDragEnd (Gesture gesture) {
		if (gesture.fingerIndex != dragFinger) {
			return;
		}

		dragFinger = -1;
		if (speed == 0) {
			SetScrolling(false);
		}
	}

	bool IsInside (GameObject picked) {
		for (Transform t = picked != null ? picked.transform : null; t != null; t = t.parent) {
			if (t == transform) {
				return true;
			}
		}
		return false;
	}
	#endregion

	void OnEnable () {
		EasyTouch.On_DragStart += OnDragStart;
		EasyTouch.On_Drag += OnDrag;
		EasyTouch.On_DragEnd += OnDragEnd;
	}

	/// <summary>
	/// A scroller hidden while it moves stops at once, so listeners still hear OnScrollStop.
	/// </summary>
	void OnDisable () {
		EasyTouch.On_DragStart -= OnDragStart;
		EasyTouch.On_Drag -= OnDrag;
		EasyTouch.On_DragEnd -= OnDragEnd;

		dragFinger = -1;
		speed = 0;
		SetScrolling(false);
	}
}
