/*
 * One entry in the messages scroll list, with a status that MessagesContent reads to decide
 * whether to offer "Accept All". While the entry is visible, a coroutine calls UpdateStatus every
 * 0.25 s, ignoring time scale. Its action button is shown only for Ready entries and is disabled
 * while the list scrolls.
 */
using UnityEngine;
using System.Collections;
using Ixtefen;

public class MessagesContentItem : ScrollerItem {
	
	MessagesContent _messagesContent;
	
	bool _isActive;
	
	MessageItemStatus _status;
	
	// progress indicator object cache
	Transform progressIndicatorTrans;
	
	#region Settable In Inspector
	[Header("Linked Objects")]
	public TMPro.TextMeshPro labelTitle;
	public TextMesh labelDesc;
	public PlayerAvatar playerAvatar;
	public StandardButton button;
	public GameObject progressIndicator;
	public GameObject progressCompleteIcon;
	#endregion
	
	public MessageItemStatus status {
		get {
			return _status;
		}
	}
	
	public bool isActive {
		get {
			return _isActive;
		}
		// Only forwards the value to the button when it changes.
		set {
			if (_isActive != value) {
				_isActive = value;
				button.isActive = value;
			}
		}
	}

	void Awake () {
		progressIndicatorTrans = progressIndicator.transform;
	}
	
	// initialize the item
	public void Init(MessagesContent content, Scroller scroller) {
		_messagesContent = content;
		
		// init scroll item
		Init(new Vector2(0, 0.87f), scroller);

		// init label texts
		string title = null;
		string desc = null;
		string buttonTitle = null;
		string avatarData = string.Empty; 

		labelTitle.text = title;
		labelDesc.text = desc;

		button.text = buttonTitle;

		UpdateStatus(true);
	}
	
	protected override void Update () {
		base.Update();
		
		if (_status == MessageItemStatus.Progressing) {			
			// Spins the indicator at 180 degrees per second while the status is Progressing.
			progressIndicatorTrans.Rotate(0, 0, -180 * Time.deltaTime);	// consider timeScale
		}
	}
	#region Status Monitoring
	void StartCheckStatus () {
		// Started by name, because StopCoroutine with a string can only stop coroutines started
		// that way.
		StartCoroutine("_CheckStatus");
	}
	
	void StopCheckStatus () {
		StopCoroutine("_CheckStatus");
	}
	
	IEnumerator _CheckStatus () {
		while (true) {
			UpdateStatus();
			// Waits 0.25 s in unscaled time between checks, so polling continues even when the
			// game is paused.
			yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(0.25f));
		}
	}
	#endregion
	
	#region Operations
	public void UpdateStatus (bool silence=false) {
	}
	
	void On_ButtonUp(Button button) {
		UpdateStatus();
	}
	#endregion

	#region Overrides
	/// <summary>
	/// Polling runs only while the item is on screen, which saves checks for rows that are scrolled
	/// away.
	/// </summary>
	protected override void OnVisible () {
		base.OnVisible();
		
		if (_status == MessageItemStatus.Ready) {
			button.gameObject.SetActive(true);
		}
		
		// start monitoring message status
		StartCheckStatus();
	}
	
	protected override void OnInvisible () {
		base.OnInvisible();
		
		if (_status == MessageItemStatus.Ready) {
			button.gameObject.SetActive(false);
		}
		
		// stop monitoring message status
		StopCheckStatus();
	}
	
	protected override void OnScrollStart (Scroller scroller) {
		base.OnScrollStart(scroller);
		
		// Stops a drag over the button from counting as a tap.
		button.isActive = false;
	}
	
	protected override void OnScrollStop (Scroller scroller) {
		base.OnScrollStop(scroller);
		
		button.isActive = true;
	}
	#endregion
	
	/// <summary>
	/// Ready is the only state that shows the item's button and that "Accept All" acts on;
	/// Progressing spins the indicator.
	/// </summary>
	public enum MessageItemStatus {
		None,
		Ready,
		Progressing,
		ProgressCompleted
	}
}
