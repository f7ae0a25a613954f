/*
 * Runs a modal window through a four-state show and hide cycle. Show moves the container from its
 * parked position above the screen (or, for Transparent popups, scales it up from 0.3) and fades a
 * black full-screen background to backgroundAlpha; Close reverses this. Each transition goes
 * through OnWillEnterScreen/OnEnterScreen or OnWillExitScreen/OnExitScreen, which set status,
 * switch input with ChangeButtonStatus and forward the call to the PopupContent, the controller
 * and an optional BottomPopup. Input stays off while a popup with a higher zIndex is open or the
 * screen is locked, which is tracked through EventManager and GSEventManager events. When the exit
 * finishes, a queued next popup is shown, the close callback is sent, and the object is either
 * destroyed or only hidden.
 */
using UnityEngine;
using Holoville.HOTween;
using I2.Loc;
using TMPro;

public class Popup : MonoBehaviour 
{
	/// <summary>
	/// Show returns early in WillVisible or Visible, and Close returns early in WillInvisible or
	/// Invisible, so repeated calls during an animation are dropped.
	/// </summary>
	private enum PopupStatus
	{
		/// <summary>
		/// Görünür olurken.
		/// </summary>
		WillVisible,
		
		/// <summary>
		/// Görünür halde.
		/// </summary>
		Visible,
		
		/// <summary>
		/// Yok olurken.
		/// </summary>
		WillInvisible,
		
		/// <summary>
		/// Görünmezken.
		/// </summary>
		Invisible
	}
	
	/// <summary>
	/// Depth rule used by SetZIndex: z = popupStartZ - zIndex * popupBetweenSpace.
	/// </summary>
	private const float popupStartZ = -2f;
	private const float popupBetweenSpace = 0.75f;

	public PopupType type;
	
	private PopupContent _content;

	public GameObject contentPrefab;

	#region EXPOSED VARIABLES
	
	public Transform popupContainer;
	
	public Button buttonClose;
	public PopupTitle title;

	public GameObject contentContainer;

	public Transform popupBg;
	public GameObject background;
	
	private string _titleText = string.Empty;
	
	private bool _closeButtonVisible = true;
	private bool _titleVisible;
	
	/// <summary>
	/// Holds the last value applied by ChangeButtonStatus, which lets repeated calls be skipped and
	/// gates the physical back button.
	/// </summary>
	private bool isButtonsEnabled = true;
	/// <summary>
	/// While set, neither OnEnterScreen nor OnNewPopupInvisible turns input back on.
	/// </summary>
	private bool isScreenLocked;

	public float backgroundAlpha = 0.8f;

	private PopupStatus status = PopupStatus.Invisible;

	/// <summary>
	/// Copied from the destroy argument of Close and read in OnExitScreen.
	/// </summary>
	private bool destroyWhenClosed = true;
	
	/// <summary>
	/// While set, Close skips the background fade-out, and OnExitScreen shows this popup.
	/// </summary>
	private Popup nextPopupAfterClose;

	#endregion

	#region GETTER/SETTER

	public bool titleVisible
	{
		get
		{
			return _titleVisible;
		}
		set
		{
			ShowTitle(value);
		}
	}
	
	/// <summary>
	/// The setter goes through SetTitleText, which also makes the title visible.
	/// </summary>
	public string titleText
	{
		get
		{
			return _titleText;
		}
		set
		{
			SetTitleText(value);
		}
	}
	
	public bool closeButtonVisible
	{
		get
		{
			return _closeButtonVisible;
		}
		set
		{
			ShowCloseButton(value);
		}
	}

	/// <summary>
	/// Z index of popup.
	/// </summary>
	public int zIndex 
	{
		get
		{
			return _zIndex;
		}
		// The setter moves the transform through SetZIndex, so assigning zIndex changes depth.
		set
		{
			SetZIndex(value);
		}
	}
	
	public PopupContent content
	{
		get
		{
			return _content;
		}
	}

	public GameObject closeReceiverObject
	{
		get
		{
			return _closeReceiverObject;
		}
	}
	
	public string closeCallBackMethodName
	{
		get
		{
			return _closeCallBackMethodName;
		}
	}

	public BottomPopup bottomPopup 
	{
		get
		{
			return _bottomPopup;
		}
	}
	
	#endregion

	public PopupController controller;

	private Vector3 defaultPopupDisappearPos;
	
	/// <summary>
	/// Number of visible popups with a higher zIndex, counted from EventManager events; input comes
	/// back only when it drops to zero or below.
	/// </summary>
	private int _openedPopupCount;
	private BottomPopup _bottomPopup;
	private Shake _shake;
	private GameObject _closeReceiverObject;
	private string _closeCallBackMethodName;

	/// <summary>
	/// Starts at -1, so assigning -1 before any other value changes nothing.
	/// </summary>
	private int _zIndex = -1;

	private SpriteRenderer backgroundRenderer;

	#region INITIALIZE

	private void Awake()
	{
		backgroundRenderer = background.GetComponent<SpriteRenderer>();

		// Init background
		Vector3 size = backgroundRenderer.bounds.size;
		// The scale factor is the screen-to-sprite ratio plus one, so a 1-unit sprite on a
		// 6-unit-wide screen gets scale 7 and overhangs the edges. Bounds are read before the
		// scale is set.
		background.transform.localScale = new Vector3(Device.orthoScreenWidth / size.x + 1f, Device.orthoScreenHeight / size.y + 1f, 1f);
		backgroundRenderer.color = new Color(0f, 0f, 0f, 0f);
		
		if (type != PopupType.Transparent)
		{
            defaultPopupDisappearPos = popupContainer.localPosition;

            float popupHeight = popupBg.GetComponent<Renderer>().bounds.size.y;
            // Parks the container just above the screen: with screen height 10 and popup height 4,
            // y = 7, so the popup's bottom edge sits at 5, the top of the screen.
            defaultPopupDisappearPos.y = (Device.orthoScreenHeight + popupHeight) / 2;
            popupContainer.localPosition = defaultPopupDisappearPos;
		}
	}
	
	#endregion

	#region OPERATORS

	/// <summary>
	/// If you don't want to show title, use this method instead of SetTitleText and pass false.
	/// </summary>
	/// <param name="show"></param>
	public void ShowTitle(bool show)
	{
		// Transparent popups have no title area, and an unchanged state needs no work.
		if (type == PopupType.Transparent || _titleVisible == show)
		{
			return;
		}

		title.gameObject.SetActive(show);
		_titleVisible = show;
	}

	/// <summary>
	/// If you don't want to show title, use ShowTitle method instead of this method and pass false.
	/// </summary>
	/// <param name="text"></param>
	public void SetTitleText(string text)
	{
		// If there is not title area for the popup
		if (type == PopupType.Transparent)
		{
			return;
		}

		// Giving a title text always makes the title visible.
		if (!_titleVisible)
		{
			ShowTitle(true);
		}

		_titleText = text;
		title.SetText(text);
	}

	/// <summary>
	/// Sets the popup content
	/// </summary>
	/// <param name="contentPrefab"></param>
	/// <returns></returns>
	public PopupContent SetContent(GameObject contentPrefab)
	{
		// If content is null, destruct the existing one.
		if (contentPrefab == null)
		{
			// A null prefab only removes the current content. In the editor DestroyImmediate
			// removes it at once; otherwise Destroy waits until the end of the frame.
			if (_content != null)
			{
				if (Application.isEditor)
				{
					DestroyImmediate(_content.gameObject);
				}
				else
				{
					Destroy(_content.gameObject);
				}

				_content = null;
			}
		}
		else
		{
			// The new instance is checked first. The old content is destroyed only if the new
			// object has a PopupContent; otherwise the new object is destroyed and the previous
			// content is kept and returned.
			GameObject newContentObj = GameObject.Instantiate(contentPrefab);
			PopupContent newContent = newContentObj.GetComponent<PopupContent>();
			if (newContent != null)
			{
				if (_content != null)
				{
					if (Application.isEditor)
					{
						DestroyImmediate(_content.gameObject);
					}
					else
					{
						Destroy(_content.gameObject);
					}
				}

				_content = newContent;
				// This back-reference lets the content call Close and set the title on this popup.
				_content.popup = this;

				newContentObj.transform.parent = contentContainer.transform;
				newContentObj.layer = contentContainer.layer;
				
				newContentObj.transform.localPosition = Vector3.zero;
			}
			else
			{
				if (Application.isEditor)
				{
					DestroyImmediate(newContentObj);
				}
				else
				{
					Destroy(newContentObj);
				}
				Debug.LogError("Popup Content not found!");
			}
		}

		return _content;
	}

	public void ShowCloseButton(bool show)
	{
		if (type == PopupType.Transparent || _closeButtonVisible == show)
		{
			return;
		}

		buttonClose.gameObject.SetActive(show);
		_closeButtonVisible = show;
	}

	/// <summary>
	/// Pops up the popup with animations.
	/// </summary>
	public void Show(bool withBackgroundAnimation = true, bool withShowAnimation = true)
	{
		if (status == PopupStatus.WillVisible || status == PopupStatus.Visible)
		{
			return;
		}

		OnWillEnterScreen();
		
		if (type != PopupType.Transparent)
		{
			Vector3 popupPos = popupContainer.localPosition;
			// Target height is 0, or 0.32 when a bottom popup is attached.
			popupPos.y = _bottomPopup == null ? 0f : 0.32f;
			
			if (withShowAnimation)
			{
				// OnEnterScreen runs when the tween completes, so buttons stay disabled for the
				// whole 0.4 s slide.
				HOTween.To(popupContainer, 0.4f, new TweenParms().Prop("localPosition", popupPos).Ease(EaseType.EaseOutExpo).OnComplete(OnEnterScreen));
			}
			else
			{
				popupContainer.localPosition = popupPos;
				OnEnterScreen();
			}
		}
		else
		{
			popupContainer.gameObject.SetActive(true);
			
			if (withShowAnimation)
			{
				// From animates from scale 0.3 back to the container's current scale.
				HOTween.From (popupContainer, 0.2f, new TweenParms().Prop ("localScale", new Vector3 (0.3f, 0.3f, 1f))
				         .Ease (EaseType.EaseOutBack).OnComplete (OnEnterScreen));
			}
			else
			{
				OnEnterScreen();
			}
		}
		
		// A backgroundAlpha of zero or less hides the background instead of fading it.
		if (backgroundAlpha > 0f)
		{
			background.SetActive(true);

			if (withBackgroundAnimation)
			{
				HOTween.To(backgroundRenderer, 0.3f, new TweenParms().Prop("color", new Color(0f, 0f, 0f, backgroundAlpha)));
			}
			else
			{
				backgroundRenderer.color = new Color(0f, 0f, 0f, backgroundAlpha);
			}
		}
		else
		{
			background.SetActive(false);
		}

		if (_bottomPopup != null)
		{
			_bottomPopup.Show(withShowAnimation);
		}
	}
	
	/// <summary>
	/// Closes the popup with animations.
	/// </summary>
	public void Close(bool destroy = true, bool withAnimation = true)
	{
		if (status == PopupStatus.WillInvisible || status == PopupStatus.Invisible)
		{
			return;
		}

		destroyWhenClosed = destroy;
		
		OnWillExitScreen();

		if (type != PopupType.Transparent)
		{
			// Moves back to the parked position from Awake but keeps the current z, so the zIndex
			// depth holds during the exit.
			Vector3 popupPos = defaultPopupDisappearPos;
			popupPos.z = popupContainer.localPosition.z;
			if (withAnimation)
			{
				HOTween.To(popupContainer, 0.5f, new TweenParms().Prop("localPosition", popupPos).Ease(EaseType.EaseInBack).OnComplete(OnExitScreen));
			}
			else
			{
				popupContainer.localPosition = popupPos;
				OnExitScreen();
			}
		}
		else
		{
			if (withAnimation)
			{
				HOTween.To (popupContainer, 0.3f, new TweenParms().Prop ("localScale", new Vector3 (0.5f, 0.5f, 1f))
				         .Ease (EaseType.EaseInBack).OnComplete (OnExitScreen));
			}
			else
			{
				OnExitScreen();
			}
		}
		
		// Eğer animasyonlu kapatılmıyorsa background fade effecti olmasın.
		if (withAnimation && backgroundAlpha > 0f && nextPopupAfterClose == null)
		{
			// The fade starts 0.2 s after the close begins.
			HOTween.To(backgroundRenderer, 0.25f, new TweenParms().Prop("color", new Color(0f, 0f, 0f, 0f)).Delay(0.2f));
		}

		if (_bottomPopup != null)
		{
			// The bottom popup closes together with this one, with no extra delay.
			_bottomPopup.Close(destroy, withAnimation, 0f);
		}
	}

	public void Destroy()
	{
		GameObject.Destroy(gameObject);

		// The bottom popup is a separate GameObject, so it is destroyed on its own.
		if (_bottomPopup)
		{
			GameObject.Destroy(_bottomPopup.gameObject);
		}
	}

	/// <summary>
	/// Sets the popup that will be shown after this popup is closed.
	/// </summary>
	/// <param name="nextPopup"></param>
	public void SetNextPopup(Popup nextPopup)
	{
		nextPopupAfterClose = nextPopup;
	}
	
	/// <summary>
	/// After the exit finishes, the receiver gets SendMessage with RequireReceiver, which makes
	/// Unity log an error if no such method exists.
	/// </summary>
	public void SetCloseCallBack(GameObject receiver, string methodName)
	{
		_closeReceiverObject = receiver;
		_closeCallBackMethodName = methodName;
	}

	/// <summary>
	/// Changing button status to disable input.
	/// </summary>
	/// <param name="enable"></param>
	public void ChangeButtonStatus(bool enable)
	{
		// Content, close button and bottom popup are told only when the state really changes.
		if (isButtonsEnabled == enable)
		{
			return;
		}

		isButtonsEnabled = enable;

		if (content != null)
		{
			content.OnButtonStatusChanged(enable);
		}

		if (type != PopupType.Transparent)
		{
			buttonClose.isActive = enable;
		}

		if (_bottomPopup != null)
		{
			_bottomPopup.ChangeButtonStatus(enable);
		}
	}
	
	public void Shake(float magnitude, float time, float maxMagnituteTime = 0f)
	{
		// The Shake component is added on first use and reused after that.
		if (_shake == null)
		{
			_shake = gameObject.AddComponent<Shake>();
		}
		
		_shake.StartShake(magnitude, time, maxMagnituteTime, true);
	}

	#region BOTTOM POPUP

	public void AddBottomPopup(BottomPopup popup)
	{
		// Only the first bottom popup is accepted; later calls are ignored.
		if (_bottomPopup != null)
		{
			return;
		}

		_bottomPopup = popup;
		
		UpdateBottomPopupZ();
	}
	
	private void UpdateBottomPopupZ()
	{
		if (_bottomPopup == null)
		{
			return;
		}
		
		// Only world z is changed, to match contentContainer, so the bottom popup draws at the
		// content's depth.
		Vector3 bottomPopupZ = _bottomPopup.transform.position;
		bottomPopupZ.z = contentContainer.transform.position.z;
		_bottomPopup.transform.position = bottomPopupZ;
	}
	
	#endregion

	private void SetZIndex(int z)
	{
		if (z == _zIndex)
		{
			return;
		}
		
		_zIndex = z;
		
		Vector3 popupZ = transform.position;
		// Example: zIndex 2 gives z = -2 - 2 * 0.75 = -3.5.
		popupZ.z = popupStartZ - z * popupBetweenSpace;
		transform.position = popupZ;

		if (_bottomPopup != null)
		{
			UpdateBottomPopupZ();
		}
	}
	#endregion

	#region EVENTS

	/// <summary>
	/// Called when button is pressed. Use this method to interact if content is empty.
	/// </summary>
	/// <param name="button"></param>
	public void On_ButtonUp(Button button)
	{
		if (button.buttonName == "Close")
		{
			// The content decides what closing means; the base PopupContent simply closes the
			// popup.
			if (_content != null)
			{
				_content.OnCloseButtonPressed();
			}
			else
			{
				Close();
			}
		}
	}


	private void OnWillEnterScreen()
	{
		status = PopupStatus.WillVisible;

		// Input is off for the whole enter animation, and the controller hears about the popup at
		// the start of the animation, not at its end.
		ChangeButtonStatus(false);

		if (_content != null)
		{
			_content.OnWillEnterScreen();
		}
		
		if (controller != null)
		{
			controller.OnPopupVisible(this);
		}
	}

	private void OnEnterScreen()
	{
		status = PopupStatus.Visible;

		// Re-enables input unless the screen is locked.
		if (!isScreenLocked)
		{
			ChangeButtonStatus(true);
		}
		
		if (_content != null)
		{
			_content.OnEnterScreen();
		}
	}

	private void OnWillExitScreen()
	{
		status = PopupStatus.WillInvisible;

		ChangeButtonStatus(false);

		if (_content != null)
		{
			_content.OnWillExitScreen();
		}
	}

	private void OnExitScreen()
	{
		status = PopupStatus.Invisible;

		// Order: content first, then the next popup, the close callback and the controller, and
		// finally destroy or hide.
		if (_content != null)
		{
			_content.OnExitScreen();
		}

		// The next popup is shown after the content is notified.
		if (nextPopupAfterClose != null)
		{
			nextPopupAfterClose.Show(false, true);
		}

		if (_closeReceiverObject != null && _closeCallBackMethodName != null)
		{
			_closeReceiverObject.SendMessage(_closeCallBackMethodName, SendMessageOptions.RequireReceiver);
		}

		if (controller != null)
		{
			controller.OnPopupInvisible(this);
		}

		if (destroyWhenClosed)
		{
			GameObject.Destroy(gameObject);
		}
		else
		{
			// When the popup is kept, the background is hidden; a Transparent container is
			// deactivated, while other types stay at their parked position.
			background.SetActive(false);

			if (type == PopupType.Transparent)
			{
				popupContainer.gameObject.SetActive(false);
			}
		}
	}

	private void OnNewPopupVisible(Popup popup)
	{
		// Only popups above this one count. The first of them turns input off, and later ones just
		// raise the count.
		if (popup != this && popup.zIndex > _zIndex)
		{
			_openedPopupCount++;
			
			if (_openedPopupCount == 1)
			{
				ChangeButtonStatus(false);
			}
		}
	}
	
	private void OnNewPopupInvisible(Popup popup)
	{
		if (popup != this && popup.zIndex > _zIndex)
		{
			_openedPopupCount--;
			
			// Input returns when the last higher popup closes, unless the screen is locked.
			if (_openedPopupCount <= 0 && !isScreenLocked)
			{
				ChangeButtonStatus(true);
			}
		}
	}
	
	private void OnScreenLock()
	{
		isScreenLocked = true;
		ChangeButtonStatus(false);
	}

	private void OnScreenUnlock()
	{
		isScreenLocked = false;
		
		// Unlocking restores input only if this popup is fully visible and nothing is open above
		// it.
		if (status == PopupStatus.Visible && _openedPopupCount <= 0)
		{
			ChangeButtonStatus(true);
		}
	}
	
	private void OnPhysicalBackButtonPressed()
	{
		if (isButtonsEnabled)
		{
			// Works only while input is enabled. A popup with a close button reacts only if that
			// button is active and shown; one without a close button always reacts.
			if (buttonClose == null || (buttonClose != null && buttonClose.isActive && _closeButtonVisible))
			{
				if (content != null)
				{
					content.OnPhysicalBackButtonPressed();
				}
				else
				{
					Close();
				}
			}
		}
	}
	#endregion

	#region CALLBACK
	
	/// <summary>
	/// The handlers are removed in both OnDisable and OnDestroy; removing a handler that is not
	/// attached has no effect on a C# event.
	/// </summary>
	private void OnEnable()
	{
		EventManager.OnPopupVisible += OnNewPopupVisible;
		EventManager.OnPopupInvisible += OnNewPopupInvisible;
		EventManager.OnPhysicalBackButtonPressed += OnPhysicalBackButtonPressed;
		GSEventManager.OnScreenLock += OnScreenLock;
		GSEventManager.OnScreenUnlock += OnScreenUnlock;
	}
	
	private void OnDisable()
	{
		UnsubscribeEvent();
	}

	private void OnDestroy()
	{
		UnsubscribeEvent();
		
		// The controller is told even when the destroy comes from OnExitScreen.
		if (controller != null)
		{
			controller.OnPopupDestroyed(this);
		}
	}

	private void UnsubscribeEvent()
	{
		EventManager.OnPopupVisible -= OnNewPopupVisible;
		EventManager.OnPopupInvisible -= OnNewPopupInvisible;
		EventManager.OnPhysicalBackButtonPressed -= OnPhysicalBackButtonPressed;
		GSEventManager.OnScreenLock -= OnScreenLock;
		GSEventManager.OnScreenUnlock -= OnScreenUnlock;
	}
	#endregion
}
