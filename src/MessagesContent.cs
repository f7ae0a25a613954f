/*
 * Runs the messages popup: it fills a scroll list, sets a description from the message count and
 * sizes the scroller to match. An "Accept All" button is shown or hidden by checking whether any
 * item is Ready. The content is rebuilt whenever GSEventManager reports updated messages, this
 * time with animation. Show and hide share one tween sequence field and a visibility flag, which
 * keep the two from running over each other.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class MessagesContent : PopupContent {
	
	/// <summary>
	/// Vertical gap between list items, added (count - 1) times to the scroller's content size.
	/// </summary>
	const float itemSpace = 0.1f;
	const float contentOffset = 0.25f;
	
	Sequence acceptAllButtonSeq;
	
	#region Settable In Inspector
	[Header("Linked Objects")]
	public TMPro.TextMeshPro labelTitle;
	public TMPro.TextMeshPro labelDesc;
	public Scroller scroller;
	public Transform scrollContent;
	public StandardButton btnAcceptAll;
	
	[Header("Prefabs")]
	public MessagesContentItem messageItemPrefab;
	#endregion
	
	List<MessagesContentItem> messageItems = new List<MessagesContentItem>();
	
	bool isInputEnabled = true;
	/// <summary>
	/// Starts true, so the first check in Init will hide the button, with no animation, when no
	/// item is Ready.
	/// </summary>
	bool isAcceptAllButtonVisible = true;
	
	#region Init
	void Awake () {
		scroller.SetScrollCamera(Camera.main);
	}
	
	/// <summary>
	/// Uses UpdateContent(false) so the button starts in its correct state without any animation.
	/// </summary>
	public void Init () {
		popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("MESSAGES/TITLE"));
		labelTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("MESSAGES/TITLE_2");
		btnAcceptAll.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/ACCEPT_ALL");
		
		UpdateContent(false);
		
		LogEvent("Open");
	}
	#endregion
	
	/// <summary>
	/// Always removes the old items first, so repeated updates never stack items. The description
	/// chooses the plural term above 1 item, the singular term at exactly 1, and the no-message
	/// term otherwise.
	/// </summary>
	void UpdateContent (bool withAnimation=true) {
		ClearMessageItems();
		int messageCount = 0;
        float maxY = 0;
		
		// update description
		if (messageCount > 1) {
			labelDesc.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("MESSAGES/X_NEW_MESSAGES"), messageCount);
		} else if (messageCount == 1) {
			labelDesc.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("MESSAGES/X_NEW_MESSAGE"), messageCount);
		} else {
			labelDesc.text = I2.Loc.LocalizationManager.GetTermTranslation("MESSAGES/NO_MESSAGE");
		}
		
		// scroll content
		scroller.contentSize = maxY + itemSpace * (messageCount - 1) + 0.5f;
		
		// check status of messages
		CheckMessagesStatus(withAnimation);
	}
	
	void ClearMessageItems () {
		if (messageItems.Count == 0) {
			return;
		}
		
		foreach (MessagesContentItem item in messageItems) {
			Destroy(item.gameObject);
		}
		messageItems.Clear();
	}
	
	#region Message Operations
	/// <summary>
	/// Only items in the Ready state are told to update; the log entry is written even if none
	/// were.
	/// </summary>
	void AcceptAllMessages () {
		foreach (MessagesContentItem item in messageItems) {
			if (item.status == MessagesContentItem.MessageItemStatus.Ready) {
				item.UpdateStatus();
			}
		}
		
		// log event
		LogEvent("AcceptAll");
	}
	#endregion
	
	#region Popup Animations
	/// <summary>
	/// The visibility flag makes repeated calls no-ops while the state stays the same.
	/// </summary>
	void CheckMessagesStatus (bool withAnimation=true) {		// show or hide "AcceptAll" button depending on messages status
		bool hasReady = false;
		if (messageItems != null && messageItems.Count > 0) {
			foreach (MessagesContentItem item in messageItems) {
				if (item.status == MessagesContentItem.MessageItemStatus.Ready) {
					hasReady = true;
					break;
				}
			}
		}

		if (hasReady) {
			ShowAcceptAllButton(withAnimation);
		} else {
			HideAcceptAllButton(withAnimation);
		}
	}

	#region Button Events
	void On_ButtonUp(Button button) {
		if (button.buttonName == "AcceptAll") {
			AcceptAllMessages();
		}
	}
	#endregion
	
	// fade in the accept all button
	void ShowAcceptAllButton (bool withAnimation=true) {
		// Re-enables input and the object first, because a finished hide leaves the button
		// deactivated.
		if (isAcceptAllButtonVisible) {
			return;
		}
		isAcceptAllButtonVisible = true;
		
		// set tap input to "on"
		btnAcceptAll.isActive = true;
		btnAcceptAll.gameObject.SetActive(true);
		
		// Stops any running show or hide sequence, so two sequences never tween the scale at the
		// same time.
		if (acceptAllButtonSeq != null) {
			HOTween.Kill(acceptAllButtonSeq);
			acceptAllButtonSeq = null;
		}

		Transform trans = btnAcceptAll.transform;
		if (withAnimation) {
			trans.localScale = Vector3.zero;
			
			// Pops from zero to 1.2 and settles at 1.0, 0.25 s each, using absolute scale targets.
			var enlarge = HOTween.To(trans, 0.25f,
								new TweenParms().Prop("localScale", new Vector3(1.2f, 1.2f, 1.0f), false)
								.Ease(EaseType.EaseInOutSine));
			var shrink = HOTween.To(trans, 0.25f,
								new TweenParms().Prop("localScale", new Vector3(1.0f, 1.0f, 1.0f), false)
								.Ease(EaseType.EaseInOutSine));
			acceptAllButtonSeq = new Sequence(new SequenceParms()
												.OnComplete(OnAcceptAllButtonShowAnimDidFinish));
			acceptAllButtonSeq.Append(enlarge);
			acceptAllButtonSeq.Append(shrink);
			acceptAllButtonSeq.Play();
		} else {
			trans.localScale = Vector3.one;
		}
	}
	
	void OnAcceptAllButtonShowAnimDidFinish () {
		acceptAllButtonSeq = null;
	}
	
	// fade out the accept all button
	void HideAcceptAllButton (bool withAnimation=true) {
		if (!isAcceptAllButtonVisible) {
			return;
		}
		isAcceptAllButtonVisible = false;
		
		if (acceptAllButtonSeq != null) {
			HOTween.Kill(acceptAllButtonSeq);
			acceptAllButtonSeq = null;
		}
		
		// With animation, input goes off at once while the button pops to 1.2 and shrinks to zero.
		// It is deactivated only when the sequence finishes.
		if (withAnimation) {
			// set tap input to "off"
			btnAcceptAll.isActive = false;
			
			Transform trans = btnAcceptAll.transform;
			var enlarge = HOTween.To(trans, 0.25f,
								new TweenParms().Prop("localScale", new Vector3(1.2f, 1.2f, 1.0f), false)
								.Ease(EaseType.EaseInOutSine));
			var shrink = HOTween.To(trans, 0.25f,
								new TweenParms().Prop("localScale", Vector3.zero, false)
								.Ease(EaseType.EaseInOutSine));
			acceptAllButtonSeq = new Sequence(new SequenceParms()
												.OnComplete(OnAcceptAllButtonHideAnimDidFinish));
			acceptAllButtonSeq.Append(enlarge);
			acceptAllButtonSeq.Append(shrink);
			
			acceptAllButtonSeq.Play();
		} else {
			btnAcceptAll.gameObject.SetActive(false);
		}
	}

	void OnAcceptAllButtonHideAnimDidFinish () {
		acceptAllButtonSeq = null;
		btnAcceptAll.gameObject.SetActive(false);
	}
	#endregion
	
	#region Log
	void LogEvent (string eventName) {
		AnalyticsManager.LogEvent("Social:Messages:" + eventName);
	}
	#endregion
	
	#region Overrides
	/// <summary>
	/// Passes the input state on to the button, the scroller and every current item. Items created
	/// later keep their own state.
	/// </summary>
	public override void OnButtonStatusChanged (bool enabled) {
		isInputEnabled = enabled;
		btnAcceptAll.isActive = enabled;
        scroller.inputEnabled = enabled;
		foreach (MessagesContentItem item in messageItems) {
			item.isActive = enabled;
		}
	}

	public override void OnCloseButtonPressed () {
		base.OnCloseButtonPressed();
		
		// log event
		LogEvent("Close");
	}
	#endregion

	void OnMessagesUpdated () {
		UpdateContent();
	}
	
	#region Event Handler
	/// <summary>
	/// Subscribes only while enabled, so a hidden popup does not rebuild its list.
	/// </summary>
	void OnEnable () {
		// subscribe callbacks
		GSEventManager.OnMessagesUpdated += OnMessagesUpdated;
	}
	
	void OnDisable () {
		UnsubscribeEvent();
	}

	void OnDestroy () {
		UnsubscribeEvent();
	}
	
	void UnsubscribeEvent () {
		GSEventManager.OnMessagesUpdated -= OnMessagesUpdated;
	}
	#endregion
}
