using UnityEngine;

/// <summary>
/// Base of a row in a Scroller's content. It hears OnVisible and OnInvisible as it enters and leaves
/// the scroller's visible area, and OnScrollStart and OnScrollStop of its own scroller.
/// </summary>
public class ScrollerItem : MonoBehaviour {
	protected Scroller scroller;
	Vector2 size;
	bool visible;

	/// <summary>
	/// size is the item's width and height around its position.
	/// </summary>
	protected void Init (Vector2 aSize, Scroller aScroller) {
		size = aSize;
		scroller = aScroller;
	}

	protected virtual void Update () {
		if (scroller == null) {
			return;
		}

		bool nowVisible = scroller.IsVisible(transform.position.y, size.y);
		if (nowVisible != visible) {
			visible = nowVisible;
			if (visible) {
				OnVisible();
			} else {
				OnInvisible();
			}
		}
	}

	protected virtual void OnVisible () {
	}

	protected virtual void OnInvisible () {
	}

	protected virtual void OnScrollStart (Scroller aScroller) {
	}

	protected virtual void OnScrollStop (Scroller aScroller) {
	}

	void ScrollStarted (Scroller aScroller) {
		if (aScroller == scroller) {
			OnScrollStart(aScroller);
		}
	}

	void ScrollStopped (Scroller aScroller) {
		if (aScroller == scroller) {
			OnScrollStop(aScroller);
		}
	}

	void OnEnable () {
		Scroller.OnScrollStart += ScrollStarted;
		Scroller.OnScrollStop += ScrollStopped;
	}

	void OnDisable () {
		Scroller.OnScrollStart -= ScrollStarted;
		Scroller.OnScrollStop -= ScrollStopped;
	}
}
