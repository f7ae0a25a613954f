/*
 * Turns EasyTouch touches on this object into a press-and-release button with sound, a shrink
 * tween and notifications. OnEnable subscribes the three touch handlers. A touch start over the
 * object records its finger and marks the button Down, and later touch-down updates for that
 * finger can cancel the press if it slides off. The matching touch-up either completes the press
 * or cancels it, and a completed release reports Up for one frame before Update clears it to None.
 * SetActive and Release end a held press without sound or notification, and subclasses hook in by
 * overriding OnButtonDown, OnButtonUp and OnButtonSwipeOut.
 */
using UnityEngine;
using Holoville.HOTween;

public class Button : MonoBehaviour {
	
	public string buttonName = "Button";
	
	protected bool _isActive = true;
	protected bool isDisabled = false;
	
	public bool isSwipeOut = true;
	
	public bool scaleAnimation = true;
	public float scaleAnimationRatio = 0.9f;
	
	public enum InteractionType {
		Event,
		Include
	};
	
	public enum Broadcast {
		SendMessage,
		SendMessageUpwards,
		BroadcastMessage
	};
	
	public InteractionType interaction;
	
	public bool useBroadcast = false;
	public GameObject receiverGameObject = null;
	public Broadcast messageMode = Broadcast.SendMessage;
	
	public bool useSpecificalMethod = false;
	public string downMethodName;
	public string upMethodName;
	
	public enum ButtonState {
		Down,
		Up,
		None
	};
	
	private ButtonState _buttonState = ButtonState.None;
	
	public ButtonState buttonState {
		get {
			return _buttonState;
		}
	}
	
	/// <summary>
	/// Captured once in Awake and used as the target of every tween, so scale changes made after
	/// Awake are undone by the next press or release.
	/// </summary>
	protected Vector3 oScale;
	
	private BoxCollider coll;
	private BoxCollider2D coll2D;
	private Vector2 collSize;
	
	private SoundManager _soundManager;
	
	/// <summary>
	/// Caches SoundManager.Instance once it is non-null; it still returns null while no instance
	/// exists, which is why callers check it.
	/// </summary>
	protected SoundManager soundManager {
		get {
			if (_soundManager == null) {
				_soundManager = SoundManager.Instance;
			}
			return _soundManager;
		}
	}
	
	public string downSoundName = "Button Down";
	
	public string upSoundName;
	
	protected virtual void Awake () {
		oScale = transform.localScale;
	}
	
	/// <summary>
	/// Finger that started the current press, or -1 when there is none; touch events from any other
	/// finger are ignored.
	/// </summary>
	private int buttonFingerIndex = -1;
	
	protected virtual void Start () {
		_buttonState = ButtonState.None;
		buttonFingerIndex = -1;
		
		coll2D = GetComponent<BoxCollider2D>();
		if (coll2D != null) {
			collSize = coll2D.size;
		} else {
			coll = GetComponent<BoxCollider>();
			collSize = coll.size;
		}
	}
	
	protected virtual void Update() {
		if (_buttonState == ButtonState.Up) {
			_buttonState = ButtonState.None;
		}
	}
	
	public bool isActive
	{
		get
		{
			return this._isActive;
		}
		set
		{
			this.SetActive(value);
		}
	}

	public virtual void SetActive(bool active)
	{
		if (_isActive == active) { 
			return;
		}
		_isActive = active;
		// Changing activity in either direction ends a held press through OnButtonUp(false), which
		// restores the scale but plays no up sound and raises no event.
		if (_buttonState == ButtonState.Down) {
			_buttonState = ButtonState.None;
			OnButtonUp(false);
		}
		buttonFingerIndex = -1;
	}
	
	// This function is user for set state of button as false
	public virtual void Release()
	{
		if (_buttonState == ButtonState.Down) {
			_buttonState = ButtonState.None;
			OnButtonUp(false);
		}
		buttonFingerIndex = -1;
	}
	
	public virtual Vector3 size {
	    get {
			var renderer = GetComponent<SpriteRenderer>();
			if (renderer != null) {
				return renderer.bounds.size;
			} else {
				return Vector3.zero;
			}
		}
	}
	
	protected enum MessageName {
		On_ButtonDown,
		On_ButtonUp
	};

	public delegate void ButtonDownHandler(Button button);
	public static event ButtonDownHandler On_ButtonDown;
	public delegate void ButtonUpHandler(Button button);
	public static event ButtonUpHandler On_ButtonUp;

	/// <summary>
	/// With useBroadcast off, the static events reach every subscriber for every button, so
	/// listeners tell buttons apart by the argument. With it on, the method name defaults to the
	/// enum name, such as "On_ButtonUp", and DontRequireReceiver skips receivers that lack the
	/// method without an error.
	/// </summary>
	private void RaiseEvent(MessageName msg) {
		if (interaction == InteractionType.Event)
		{
			
			if (useBroadcast == false)
			{
				switch(msg) {
				case MessageName.On_ButtonDown:
					if (On_ButtonDown != null) {
						On_ButtonDown(this);
					}
					break;
				case MessageName.On_ButtonUp:
					if (On_ButtonUp != null) {
						On_ButtonUp(this);
					}
					break;
				}
			}
			else
			{
				string methodName = msg.ToString();
				
				if (msg == MessageName.On_ButtonDown && downMethodName != string.Empty && useSpecificalMethod == true) {
					methodName = downMethodName;
				}
				
				if (msg == MessageName.On_ButtonUp && upMethodName != string.Empty && useSpecificalMethod == true) {
					methodName = upMethodName;
				}
				
				if (receiverGameObject != null) {
					switch(messageMode) {
					case Broadcast.BroadcastMessage:
						receiverGameObject.BroadcastMessage(methodName, this, SendMessageOptions.DontRequireReceiver);
						break;
					case Broadcast.SendMessage:
						receiverGameObject.SendMessage(methodName, this, SendMessageOptions.DontRequireReceiver);
						break;
					case Broadcast.SendMessageUpwards:
						receiverGameObject.SendMessageUpwards(methodName, this, SendMessageOptions.DontRequireReceiver);
						break;
					}
				} else {
					Debug.LogError("Button : " + this.buttonName + " : you must setup receiver gameobject");
				}
			}
		}
	}
	
	/// <summary>
	/// Subscribing on enable and unsubscribing on disable keeps one registration per enabled
	/// period. Removing an unregistered handler is a no-op for C# events, so the extra unsubscribe
	/// in OnDestroy does nothing after a disable.
	/// </summary>
	protected virtual void OnEnable() {
		SubscribeEvent();
	}
	
	private void OnDisable() {
		UnsubscribeEvent();
	}
	
	protected virtual void OnDestroy() {
		UnsubscribeEvent();
	}
	
	protected virtual void SubscribeEvent() {
		EasyTouch.On_TouchStart += On_TouchStart;
		EasyTouch.On_TouchDown += On_TouchDown;
		EasyTouch.On_TouchUp += On_TouchUp;
	}
	
	protected virtual void UnsubscribeEvent() {
		EasyTouch.On_TouchStart -= On_TouchStart;
		EasyTouch.On_TouchDown -= On_TouchDown;
		EasyTouch.On_TouchUp -= On_TouchUp;
	}
	
	private void On_TouchStart(Gesture gesture)
	{
		if (_isActive && !isDisabled && gesture.GetCurrentPickedObject() == gameObject) {
			buttonFingerIndex = gesture.fingerIndex;
			_buttonState = ButtonState.Down;
			OnButtonDown();
			RaiseEvent(MessageName.On_ButtonDown);
		}
	}
	
	private void On_TouchDown(Gesture gesture)
	{
		// Only the finger that started the press is checked. If it now picks another object, or
		// none, the press is dropped with no up event.
		if (_isActive && !isDisabled && gesture.fingerIndex == buttonFingerIndex && isSwipeOut) {
			GameObject trackingObj = EasyTouch.GetCurrentPickedObject(gesture.fingerIndex);
			if (isSwipeOut && trackingObj != gameObject) {
				buttonFingerIndex = -1;
				_buttonState = ButtonState.None;
				OnButtonSwipeOut();
			}
		}
	}
	
	private void On_TouchUp(Gesture gesture)
	{
		// Touch-up is not gated by _isActive, but SetActive and Release reset the finger index, so
		// a press they cleared never reaches this branch.
		if (gesture.fingerIndex == buttonFingerIndex) {
			if (gesture.GetCurrentPickedObject() == gameObject) {
				OnButtonUp(true);
				RaiseEvent(MessageName.On_ButtonUp);
			} else {
				OnButtonSwipeOut();
			}
			_buttonState = ButtonState.Up;
			buttonFingerIndex = -1;
		}
	}
	
	protected virtual void OnButtonDown() {
		if (downSoundName != null && soundManager != null) {
			soundManager.Play(downSoundName, 1.0f);
		}

		if (scaleAnimation == true) { 
			TweenParms parms = new TweenParms();
			parms.Prop("localScale", new Vector3(this.oScale.x * scaleAnimationRatio, this.oScale.y * scaleAnimationRatio, this.oScale.z));
			parms.Ease(EaseType.EaseInSine);
			HOTween.To(transform, 0.1f, parms);
			
			// Dividing the collider by the ratio cancels the visual shrink, so the touch area
			// keeps its world size. For example, with a ratio of 0.9 the size becomes about 1.11,
			// and 1.11 × 0.9 ≈ 1.
			if (coll2D != null) {
				coll2D.size = collSize / scaleAnimationRatio;
			} else if (coll != null) {
				coll.size = collSize / scaleAnimationRatio;
			}
		}
	}

	protected virtual void OnButtonUp(bool byTouch) {
		// The up sound plays only for a real touch release. upSoundName has no default, so the
		// release stays silent until it is set.
		if (byTouch && upSoundName != null && soundManager != null) {
			soundManager.Play(upSoundName, 1.0f);
		}
		
		if (scaleAnimation) {
			TweenParms parms = new TweenParms();
			parms.Prop("localScale", this.oScale);
			parms.Ease(EaseType.EaseOutBounce);
			HOTween.To(transform, 0.35f, parms);
			if (coll2D != null) {
				coll2D.size = collSize;
			} else if (coll != null) {
				coll.size = collSize;
			}
		}
	}
	
	protected virtual void OnButtonSwipeOut() {
		if (scaleAnimation) {
			TweenParms parms = new TweenParms();
			parms.Prop("localScale", this.oScale);
			parms.Ease(EaseType.EaseOutSine);
			HOTween.To(transform, 0.1f, parms);
			if (coll2D != null) {
				coll2D.size = collSize;
			} else if (coll != null) {
				coll.size = collSize;
			}
		}
	}
};
