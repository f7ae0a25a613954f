/*
 * Turns an object with a SpriteRenderer into a touch button driven by EasyTouch gestures. A touch
 * start on this object records the finger, sets Down and raises a down notification. A touch up by
 * that finger raises up only if the finger is still over the object, then sets Up, which Update
 * turns into None on the next frame. Notifications go out as static C# events or as Unity messages
 * to a receiver, depending on interaction and useBroadcast. isActive and the sprite and colour
 * properties set how the renderer looks when inactive or pressed.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteButton : MonoBehaviour
{
    #region Actions

    /// <summary>
    /// The events are static and shared by every instance, so a subscriber gets each button's
    /// presses and has to filter by the button passed in.
    /// </summary>
    public delegate void ButtonDownHandler (SpriteButton button);

    public static event ButtonDownHandler On_ButtonDown;

    public delegate void ButtonUpHandler (SpriteButton button);

    public static event ButtonUpHandler On_ButtonUp;
    #endregion

    #region Custom Enums
    public enum Broadcast
    {
        SendMessage,
        SendMessageUpwards,
        BroadcastMessage,
    }

    private enum MessageName
    {
        On_ButtonDown,
        On_ButtonUp,
    }

    /// <summary>
    /// Down while pressed, Up for one frame after release, None otherwise.
    /// </summary>
    public enum ButtonState
    {
        Down,
        Up,
        None,
    }

    /// <summary>
    /// RaiseEvent acts only for Event; with Include nothing is sent and the state has to be read
    /// from buttonState.
    /// </summary>
    public enum InteractionType
    {
        Event,
        Include,
    }
    #endregion

    #region Properties

    public string buttonName = "Button";

    /// <summary>
    /// With swipe-in, a finger sliding onto the button presses it; with swipe-out, sliding off
    /// cancels the press without an up notification.
    /// </summary>
    public bool isSwipeIn;

    public bool isSwipeOut;

    public InteractionType interaction;

    public bool useBroadcast;

    public GameObject receiverGameObject;

    public Broadcast messageMode;

    public bool useSpecificalMethod;

    public string downMethodName;

    public string upMethodName;

    public bool useSpriteForDeactive;

    public bool transparentWhenDeactive = true;

    public bool changeSprite;

    #region Field Values

    [SerializeField]
    bool _isActive = true;

    ButtonState _buttonState = ButtonState.None;

    [SerializeField]
    Sprite _normalSprite;

    [SerializeField]
    Color _normalSpriteColor = Color.white;

    public Sprite activeSprite;

    public Color activeSpriteColor = Color.white;

    [SerializeField]
    Sprite _deactiveSprite;

    [SerializeField]
    Color _deactiveSpriteColor = Color.white;
    #endregion
    
    public bool isActive
    {
        get
        {
            return _isActive;
        }
        set
        {
            // On a change, the deactive sprite is shown when useSpriteForDeactive is set;
            // otherwise transparentWhenDeactive halves the normal colour's alpha (1 becomes 0.5).
            // deactiveSpriteColor is not applied here.
            if (value != _isActive)
            {
                _isActive = value;

                if (useSpriteForDeactive)
                {
                    GetComponent<SpriteRenderer>().sprite = value ? _normalSprite : deactiveSprite;
                } else if (transparentWhenDeactive) {
                    GetComponent<SpriteRenderer>().color = value ? normalSpriteColor : new Color(normalSpriteColor.r, normalSpriteColor.g,
                        normalSpriteColor.b, normalSpriteColor.a * 0.5f);
                }
            }
        }
    }

    public ButtonState buttonState { get { return _buttonState; } }

    public Sprite normalSprite
    {
        get
        {
            return _normalSprite;
        }
        set
        {
            // A new normal sprite reaches the renderer at once only while the button is active;
            // the colour setters below follow the same rule.
            if(_normalSprite != value)
            {
                _normalSprite = value;
                if (_isActive)
                {
                    GetComponent<SpriteRenderer>().sprite = value;
                }
            }
        }
    }

    public Sprite deactiveSprite
    {
        get
        {
            return _deactiveSprite;
        }
        set
        {
            if (_deactiveSprite != value)
            {
                _deactiveSprite = value;
                if (!_isActive)
                {
                    GetComponent<SpriteRenderer>().sprite = value;
                }
            }
        }
    }

    public Color normalSpriteColor
    {
        get
        {
            return _normalSpriteColor;
        }
        set
        {
            if (_normalSpriteColor != value)
            {
                _normalSpriteColor = value;
                if (_isActive)
                {
                    GetComponent<SpriteRenderer>().color = value;
                }
            }
        }
    }

    public Color deactiveSpriteColor
    {
        get
        {
            return _deactiveSpriteColor;
        }
        set
        {
            if (_deactiveSpriteColor != value)
            {
                _deactiveSpriteColor = value;
                if (!_isActive)
                {
                    GetComponent<SpriteRenderer>().color = value;
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Caches what ChangeSprite last wrote so it can skip unchanged assignments; Start seeds it
    /// from the renderer.
    /// </summary>
    private Sprite currentSprite;

    private Color currentSpriteColor = Color.white;

    private SpriteRenderer spriteRenderer;

    /// <summary>
    /// -1 marks that no finger owns the button.
    /// </summary>
    private int buttonFingerIndex = -1;

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void Start()
    {
        this.currentSprite = this.spriteRenderer.sprite;
        this.currentSpriteColor = this.spriteRenderer.color;

        this._buttonState = ButtonState.None;
        this.buttonFingerIndex = -1;
    }

    private void Update()
    {
        // Keeping Up for just one frame lets pollers see a release once.
        if (this._buttonState == ButtonState.Up)
        {
            this._buttonState = ButtonState.None;
        }
    }

    private void RaiseEvent(MessageName msg)
    {
        if (this.interaction == InteractionType.Event)
        {
            if (!this.useBroadcast)
            {
                // use C# events
                switch (msg)
                {
                    case MessageName.On_ButtonDown:
                        if (SpriteButton.On_ButtonDown != null)
                            SpriteButton.On_ButtonDown(this);
                        break;
                    case MessageName.On_ButtonUp:
                        if (SpriteButton.On_ButtonUp != null)
                            SpriteButton.On_ButtonUp(this);
                        break;
                }
            }
            else
            {
                // use Unity messages
                string methodeName = msg.ToString();

                // A custom method name replaces the default only when useSpecificalMethod is set
                // and the name is not empty.
                if (msg == MessageName.On_ButtonDown
                    && this.downMethodName != string.Empty && this.useSpecificalMethod)
                {
                    methodeName = this.downMethodName;
                }
                if (msg == MessageName.On_ButtonUp
                    && this.upMethodName != string.Empty && this.useSpecificalMethod)
                {
                    methodeName = this.upMethodName;
                }

                if (this.receiverGameObject != null)
                {
                    switch (this.messageMode)
                    {
                        case Broadcast.BroadcastMessage:
                            this.receiverGameObject.BroadcastMessage(methodeName, this, SendMessageOptions.DontRequireReceiver);
                            break;
                        case Broadcast.SendMessage:
                            this.receiverGameObject.SendMessage(methodeName, this, SendMessageOptions.DontRequireReceiver);
                            break;
                        case Broadcast.SendMessageUpwards:
                            this.receiverGameObject.SendMessageUpwards(methodeName, this, SendMessageOptions.DontRequireReceiver);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // The error is logged on every notification while no receiver is assigned.
                    Debug.LogError("Button : " + this.buttonName + " : you must setup receiver gameobject");
                }
            }
        }
    }

    private void ChangeSprite(Sprite sprite, Color color)
    {
        // A null sprite also skips the colour change, so a button with no activeSprite shows no
        // pressed look.
        if (sprite == null) return;

        if (this.currentSprite != sprite)
        {
            this.currentSprite = sprite;
            this.spriteRenderer.sprite = this.currentSprite;
        }

        if (this.currentSpriteColor != color)
        {
            this.currentSpriteColor = color;
            this.spriteRenderer.color = this.currentSpriteColor;
        }
    }

    private void OnEnable()
    {
        // Subscribing on enable and removing the handlers in both OnDisable and OnDestroy is
        // harmless, because C# ignores removing a handler that is not attached.
        EasyTouch.On_TouchStart += On_TouchStart;
        EasyTouch.On_TouchDown += On_TouchDown;
        EasyTouch.On_TouchUp += On_TouchUp;
    }

    private void OnDisable()
    {
        UnsubscribeEvent();
    }

    private void OnDestroy()
    {
        UnsubscribeEvent();
    }

    private void UnsubscribeEvent()
    {
        EasyTouch.On_TouchStart -= On_TouchStart;
        EasyTouch.On_TouchDown -= On_TouchDown;
        EasyTouch.On_TouchUp -= On_TouchUp;
    }

    private void On_TouchStart(Gesture gesture)
    {
        // Inactive buttons ignore new touches.
        if (this._isActive
            && gesture.GetCurrentPickedObject() == this.gameObject)
        {
            this.buttonFingerIndex = gesture.fingerIndex;
            this._buttonState = ButtonState.Down;
            
            if (this.changeSprite) this.ChangeSprite(this.activeSprite, this.activeSpriteColor);
            
            this.RaiseEvent(MessageName.On_ButtonDown);
        }
    }

    private void On_TouchDown(Gesture gesture)
    {
        if (this._isActive)
        {
            // Goes on for swipe-in when idle, whatever the finger, or for the owning finger; with
            // neither swipe flag set the inner block does nothing.
            if ((this.isSwipeIn && this._buttonState == ButtonState.None) ||
                gesture.fingerIndex == this.buttonFingerIndex)
            {
                if (this.isSwipeIn || this.isSwipeOut)
                {
                    GameObject pickedObject = EasyTouch.GetCurrentPickedObject(gesture.fingerIndex);

                    // The finger slid off: ownership is cleared, so the later touch up is ignored
                    // and no up notification is sent.
                    if (this.isSwipeOut && pickedObject != this.gameObject)
                    {
                        this.buttonFingerIndex = -1;
                        this._buttonState = ButtonState.None;

                        if (this.changeSprite) this.ChangeSprite(this._normalSprite, this.normalSpriteColor);
                    }
                    else if (this.isSwipeIn && pickedObject == this.gameObject)
                    {
                        this.buttonFingerIndex = gesture.fingerIndex;
                        this._buttonState = ButtonState.Down;
                        
                        if (this.changeSprite) this.ChangeSprite(this.activeSprite, this.activeSpriteColor);

                        this.RaiseEvent(MessageName.On_ButtonDown);
                    }
                }
            }
        }
    }

    private void On_TouchUp(Gesture gesture)
    {
        // Only the owning finger counts; state and sprite reset even if the finger is lifted
        // elsewhere, but up is raised only when active and over the object.
        if (gesture.fingerIndex == this.buttonFingerIndex)
        {
            if (this._isActive
                && gesture.GetCurrentPickedObject() == this.gameObject)
            {
                this.RaiseEvent(MessageName.On_ButtonUp);
            }

            this._buttonState = ButtonState.Up;
            this.buttonFingerIndex = -1;

            if (this.changeSprite) this.ChangeSprite(this._normalSprite, this.normalSpriteColor);
        }
    }
}
