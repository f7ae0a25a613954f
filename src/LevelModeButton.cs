/*
 * Drives one side tab on the map for a level set and mode: it slides the tab in and out along x
 * with HOTween, swaps locked and unlocked art, shows a progress label, an optional "new" badge and
 * a countdown timer. The controller calls Init right after instantiating it, then Unlocked, Show
 * or Hide, and Selected, and the button sends taps back to that controller. Every target position
 * is defaultLocalPos with only x replaced by GetPosition. visibleStatus records whether a slide is
 * still running, so ChangePosition can replay the same direction. Event handlers are hooked up
 * only while the object is enabled.
 */
using UnityEngine;
using Holoville.HOTween;
using TMPro;
using Ixtefen;

public class LevelModeButton : MonoBehaviour
{
	#region Types
	
	/// <summary>
	/// The Will* values are set when a slide tween starts and are replaced by Visible or Invisible
	/// in its completion callback.
	/// </summary>
	public enum VisibleStatus {
		Visible = 0,
		WillVisible,
		Invisible,
		WillInvisible
	}
	
	#endregion
	
	
	#region Constants
	
	private const int maxHoursToVisible = 48;
	
	#endregion
	
	
	#region Variables
	
	private VisibleStatus visibleStatus;
	
	[Header("Linked Objects")]
	public Button button;
	public SpriteRenderer infoBgRenderer;
	public TextMeshPro infoLabel;
	public GameObject lockIcon;
	public TextMeshPro timerLabel;
	public TextBadge badge;
	
	[Header("Sprites")]
	public Sprite infoBgSpriteOn;
	public Sprite infoBgSpriteOff;
	
	/// <summary>
	/// Used until Init assigns the real set name.
	/// </summary>
	private string _levelSetName = Level.mainLevelSetName;
	private LevelMode _levelMode;
	private bool _isUnlocked = true;
	private bool _isSelected = false;
	private bool _isActive = true;
	
	private SpriteRenderer iconRenderer;
	private Sprite iconSpriteOn;
	private Sprite iconSpriteOff;
	
	[System.NonSerialized]
	public Color _color = Color.white;
	
	/// <summary>
	/// The slot position given by the controller. GetPosition keeps its y and z and overrides x.
	/// </summary>
	private Vector3 defaultLocalPos;
	
	/// <summary>
	/// An absolute time in GMT seconds, compared against Utils.GetGMTInSeconds.
	/// </summary>
	private long _endTime;
	private bool isTimerRunning;
	
	private LevelModeButtonController buttonController;
	
	/// <summary>
	/// A localized format string that receives the day count as {0}. UpdateTexts refreshes it.
	/// </summary>
	private string txtDaysLeft;
	
	#endregion
	
	
	#region Properties
	
	public string levelSetName {
		get {
			return _levelSetName;
		}
	}
	
	public LevelMode levelMode {
		get {
			return _levelMode;
		}
	}
	
	public bool isUnlocked {
		get {
			return _isUnlocked;
		}
	}
	
	public bool isActive {
		get {
			return _isActive;
		}
		// Goes through SetActive so the flag and the Button component stay in step.
		set {
			SetActive(value);
		}
	}
	
	#endregion
	
	
	#region Methods
	
	/// <summary>
	/// Init, Unlocked and SetColor all depend on iconRenderer, which is cached here from the
	/// Button's own GameObject.
	/// </summary>
	void Awake ()
	{
		// Get initial states from objects
		_isActive = button.isActive;
		
		iconRenderer = button.gameObject.GetComponent<SpriteRenderer>();
		
		UpdateTexts();
		SetTimerLabelVisible(false);
		SetNewBadgeVisible(false);
	}
	
	/// <summary>
	/// The position is applied and also stored as the slot. The "on" sprites are always set here,
	/// and the controller calls Unlocked afterwards to correct them.
	/// </summary>
	public void Init (string levelSetName, LevelMode levelMode, Vector3 position, Sprite iconOn, Sprite iconOff, LevelModeButtonController controller)
	{
		_levelSetName = levelSetName;
		_levelMode = levelMode;
		defaultLocalPos = transform.localPosition = position;
		iconSpriteOn = iconOn;
		iconSpriteOff = iconOff;
		
		iconRenderer.sprite = iconOn;
		infoBgRenderer.sprite = infoBgSpriteOn;
		
		buttonController = controller;	
	}
	
	public void SetEndTime (long endTime)
	{
		// An end time equal to or earlier than now stops the timer. If a timer is already running,
		// StartTimer keeps the earlier end time.
		if (endTime > Utils.GetGMTInSeconds())
			StartTimer(endTime);
		else
			StopTimer();
	}
	
	public void Show (bool withAnimation = true, float delay = 0)
	{
		// Stops any slide in progress so that an earlier Hide cannot keep moving the tab. The
		// colour tween on this object is not touched.
		HOTween.Kill(transform);
		// Uses the current lock and selection flags. For example, unlocked and selected gives x =
		// -0.55.
		Vector3 permanentPos = GetPosition(true, _isUnlocked, _isSelected);
		
		if (withAnimation) {
			visibleStatus = VisibleStatus.WillVisible;
			
			// deactive active status to make animation works
			button.SetActive(false);
			
			HOTween.To(transform, 0.2f,
				new TweenParms()
					.Delay(delay)
					.Prop("localPosition", permanentPos)
					.Ease(EaseType.EaseOutSine)
					.OnComplete(OnButtonShowAnimDidFinish)
			);
			
		} else {
			visibleStatus = VisibleStatus.Visible;
			
			// set active status according to isActive properties
			if (_isActive) button.SetActive(true);
			
			transform.localPosition = permanentPos;
		}
	}
	
	private void OnButtonShowAnimDidFinish ()
	{
		visibleStatus = VisibleStatus.Visible;
		
		// set active status according to isActive properties
		if (_isActive) button.SetActive(true);
	}
	
	/// <summary>
	/// Input is switched off first, whatever the animation choice, and the target x is 0.8.
	/// </summary>
	public void Hide (bool withAnimation = true, float delay = 0)
	{
		HOTween.Kill(transform);
		// deactivate button when mouse down on button because it will play animation
		button.SetActive(false);
		
		// calculate permanent position
		Vector3 permanentPos = GetPosition(false, false, false);
		
		if (withAnimation) {
			visibleStatus = VisibleStatus.WillInvisible;
			
			// play position change animation
			HOTween.To(transform, 0.2f,
				new TweenParms()
					.Delay(delay)
					.Prop("localPosition", permanentPos)
					.OnComplete(OnButtonHideAnimDidFinish)
					.Ease(EaseType.EaseOutExpo)
			);
		} else {
			visibleStatus = VisibleStatus.Invisible;
			transform.localPosition = permanentPos;
		}
	}
	
	private void OnButtonHideAnimDidFinish ()
	{
		visibleStatus = VisibleStatus.Invisible;
		// Only the animated path clears the selection. Hide(false) leaves _isSelected unchanged.
		_isSelected = false;
	}
	
	/// <summary>
	/// Slides to the new slot in whichever direction the button is showing or heading. A button
	/// that has had no Show or Hide call counts as Visible, because that is the enum's zero value.
	/// </summary>
	public void ChangePosition (Vector3 position)
	{
		defaultLocalPos = position;

		if (visibleStatus == VisibleStatus.Visible || visibleStatus == VisibleStatus.WillVisible)
			Show(true, 0);
		else if (visibleStatus == VisibleStatus.Invisible || visibleStatus == VisibleStatus.WillInvisible)
			Hide(true, 0);
	}
	
	/// <summary>
	/// Locking hides the progress label. Unlocking shows and refreshes it through
	/// UpdateLevelStatus.
	/// </summary>
	public void Unlocked (bool unlocked)
	{
		_isUnlocked = unlocked;
		
		if (unlocked) {
			iconRenderer.sprite = iconSpriteOn;
			infoBgRenderer.sprite = infoBgSpriteOn;
			lockIcon.gameObject.SetActive(false);
			UpdateLevelStatus();
		} else {
			iconRenderer.sprite = iconSpriteOff;
			infoBgRenderer.sprite = infoBgSpriteOff;
			lockIcon.gameObject.SetActive(true);
			infoLabel.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Spawns the "Level Mode Unlock Anim" asset 0.2 world units below the tab. If there is no
	/// AssetManager or no prefab, only the visual unlock happens.
	/// </summary>
	public void UnlockWithAnimation ()
	{
		// set unlock status and visual
		Unlocked(true);
		
		var assetManager = AssetManager.Instance;
		
		if (assetManager != null) {
			// create animation object
			var animPrefab = assetManager.GetGameObject("Level Mode Unlock Anim");
			if (animPrefab != null) {
				var anim = Instantiate(animPrefab);
				
				var animPos = transform.position;
				animPos.y -= 0.2f;
				anim.transform.position = animPos;
			}
		}
	}
	
	/// <summary>
	/// Locked buttons ignore this call. Unselected tabs dim to 0.6 grey. The target position
	/// assumes the tab is visible and unlocked.
	/// </summary>
	public void Selected (bool selected, bool withAnimation = true, bool showPositionAnimation = true)
	{
		if (!_isUnlocked)
			return;
		
		_isSelected = selected;
		
		Color color = selected ? Color.white : new Color(0.6f, 0.6f, 0.6f);
		Vector3 position = GetPosition(true, true, selected);
		
		if (withAnimation) {
			// play animation
			
			// color change animation
			HOTween.To(this, 0.3f, new TweenParms().Prop("_color", color).OnUpdate(UpdateColor));
			
			if (showPositionAnimation)
				HOTween.To(transform, 0.3f, new TweenParms().Prop("localPosition", position).Ease(EaseType.EaseInOutSine));
		} else {
			_color = color;
			SetColor(color);
			transform.localPosition = position;
		}
	}
	
	/// <summary>
	/// The badge text is set only when the badge is shown. UpdateTexts re-localizes it later only
	/// while it is active.
	/// </summary>
	public void SetNewBadgeVisible (bool visible)
	{
		badge.gameObject.SetActive(visible);
		
		if (visible)
			badge.Init(newBadgeText, 0.55f, new Color(1f, 0.149f, 0.501f), Color.white);
	}
	
	private string newBadgeText {
		get {
			return I2.Loc.LocalizationManager.GetTermTranslation("SPECIAL_EVENT/MAP_TAB_NEW_BADGE");
		}
	}

	#region level status
	/// <summary>
	/// Shows "finished/total" with the total tinted by a TextMeshPro colour tag. For example, 12 of
	/// 60 gives "12/&lt;#bfc3c2&gt;60&lt;/color&gt;". Locked tabs keep the label hidden.
	/// </summary>
	private void UpdateLevelStatus ()
	{
		if (_isUnlocked) {
			var dataManager = DataManager.Instance;
			
			infoLabel.gameObject.SetActive(true);
			infoLabel.text =
				dataManager.GetLastFinishedLevel(levelSetName, levelMode) + "/" +
				"<#bfc3c2>" + dataManager.GetTotalLevelCount(levelSetName) + "</color>";
		}
	}

	#endregion
	
	private void UpdateColor ()
	{
		SetColor(_color);
	}
	
	private void SetColor (Color color)
	{
		iconRenderer.color = color;
		infoLabel.faceColor = color;
		infoBgRenderer.color = color;
	}
	
	/// <summary>
	/// Sets x to -0.55 when selected, -0.45 when unselected, -0.538 when visible but locked, and
	/// 0.8 when hidden. y and z come from the slot.
	/// </summary>
	private Vector3 GetPosition (bool isVisible, bool isUnlocked, bool isSelected)
	{
		Vector3 position = defaultLocalPos;
		
		if (isVisible) {
			if (isUnlocked) {
				position.x = isSelected ? -0.55f : -0.45f;
			} else {
				position.x = -0.538f;
			}
		} else {
			position.x = 0.8f;
		}
		
		return position;
	}
	
	public void SetActive (bool active)
	{
		_isActive = active;
		button.SetActive(active);
	}
	
	/// <summary>
	/// Clamps the remaining time at zero. When more than one day is left, it shows the day count
	/// and refreshes every second. Otherwise it shows hh:mm:ss every 0.2 s of unscaled time.
	/// Reaching zero calls StopTimer, which ends the loop.
	/// </summary>
	private System.Collections.IEnumerator CheckTimer ()
	{
		while (isTimerRunning) {
			long diff = _endTime - Utils.GetGMTInSeconds();
			if (diff < 0)
				diff = 0;
			
			int days, hours, minutes;
			Utils.GetTimeWithDay(diff, out days, out hours, out minutes);
			
			if (days > 1) {
				SetTimerLabel(days);
			} else {
				int seconds;
				Utils.GetTime(diff, out hours, out minutes, out seconds);
				SetTimerLabel(hours, minutes, seconds);
			}
			
			if (diff == 0)
				StopTimer();
			
			yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(days > 1 ? 1 : 0.2f));
		}
	}
	
	/// <summary>
	/// Started by name so that StopCoroutine("CheckTimer") can stop it. A second start while
	/// running is ignored.
	/// </summary>
	private void StartTimer (long endTime)
	{
		if (isTimerRunning)
			return;
		
		_endTime = endTime;
		isTimerRunning = true;
		SetTimerLabelVisible(true);
		StartCoroutine("CheckTimer");
	}
	
	private void StopTimer ()
	{
		if (!isTimerRunning)
			return;
		
		isTimerRunning = false;
		StopCoroutine("CheckTimer");
		_endTime = 0;
		SetTimerLabelVisible(false);
	}
	
	private void SetTimerLabel (int days)
	{
		timerLabel.text = string.Format(txtDaysLeft, days);
	}
	
	private void SetTimerLabel (int hour, int min, int sec)
	{
		// D2 pads each part to two digits, so 5, 3 and 9 give "05:03:09".
		timerLabel.text = hour.ToString("D2") + ":" + min.ToString("D2") + ":" + sec.ToString("D2");
	}
	
	private void SetTimerLabelVisible (bool visible)
	{
		timerLabel.gameObject.SetActive(visible);
	}
	
	#region events

	/// <summary>
	/// Before Init there is no controller, and the tap is dropped.
	/// </summary>
	private void On_ButtonUp (Button button)
	{
		if (buttonController != null)
			buttonController.OnButtonUp(_levelSetName, _levelMode);
	}

	private void UpdateTexts ()
	{
		txtDaysLeft = I2.Loc.LocalizationManager.GetTermTranslation("SPECIAL_EVENT/MAP_TAB_DAYS_LEFT");

		// Awake calls this before the badge is hidden. Later, a hidden badge gets its text from
		// SetNewBadgeVisible(true).
		if (badge.gameObject.activeInHierarchy)
			badge.Init(newBadgeText);
	}
	
	private void OnLanguageChanged ()
	{
		UpdateTexts();
	}
	
	/// <summary>
	/// After a user switch, the progress label is rebuilt for the new user's data.
	/// </summary>
	private void OnUserChaged (string playerId, UserData userData)
	{
		UpdateLevelStatus();
	}
	
	private void OnAnyOfUserLevelStatusChanged ()
	{
		UpdateLevelStatus();
	}

	#endregion
	
	#region events subscription

	protected virtual void OnEnable ()
	{
		SubscribeEvents();
	}

	protected virtual void OnDisable ()
	{
		UnsubscribeEvents();
	}

	protected virtual void OnDestroy ()
	{
		UnsubscribeEvents();
	}

	private void SubscribeEvents ()
	{
		EventManager.OnLanguageChanged += OnLanguageChanged;
		EventManager.OnUserChanged += OnUserChaged;
		EventManager.OnAnyOfUserLevelStatusChanged += OnAnyOfUserLevelStatusChanged;
	}
	
	private void UnsubscribeEvents ()
	{
		EventManager.OnLanguageChanged -= OnLanguageChanged;
		EventManager.OnUserChanged -= OnUserChaged;
		EventManager.OnAnyOfUserLevelStatusChanged -= OnAnyOfUserLevelStatusChanged;
	}
	
	#endregion
	
	#endregion
}
