/*
 * Slides a top-of-screen bar with energy, soft-coin and hard-coin cells and an energy timer in and
 * out of view with HOTween, tracking progress through the four DashboardStatus values. Show and
 * Hide ignore repeat calls, kill any running position tween, set the pending status and finish in
 * OnVisible or OnInvisible. A separate active flag dims the cells: popup-layer events apply it at
 * once while the bar is showing, or store it in _isWillActive for the next Show. EventManager
 * handlers refresh the cell texts.
 */
using UnityEngine;
using miraTo;
using miraTo.Common;
using Holoville.HOTween;
using miraTo.EventSystem;
using miraTo.Serialization;
using Yodo1;

public class Dashboard : MonoBehaviour
{
	private const float dashboardHeight = 0.6f;

	public enum DashboardStatus
	{
		WillVisible,
		Visible,
		WillInvisible,
		Invisible,
	};

	private DataManager dataManager;

	private DashboardStatus _status = DashboardStatus.Invisible;
	private Vector3 visiblePos;
	private Vector3 invisiblePos;

	private bool _isActive = true;
	/// <summary>
	/// Active state to apply on the next Show; SetActive keeps it equal to _isActive, and popup
	/// events change only this field while the bar is hidden or hiding.
	/// </summary>
	private bool _isWillActive = true;

	[HeaderAttribute("Linked Objects")]
	public GameObject board;

	public DashboardCell energyCell;
	public DashboardCell softCoinCell;
	public DashboardCell hardCoinCell;

	public DashboardTimer energyTimer;

	public bool isActive
	{
		get
		{
			return _isActive;
		}
		set
		{
			SetActive(value);
		}
	}
 
	public DashboardStatus status
	{
		get
		{
			return _status;
		}
	}

	private void Awake()
	{
		dataManager = DataManager.Instance;

		// Both positions straddle the top screen edge by half the bar height: with
		// orthoScreenHeight 10 the visible y is 4.7 and the hidden y is 5.3, exactly
		// dashboardHeight apart.
		visiblePos = new Vector3(transform.position.x, Device.orthoScreenHeight/2f - dashboardHeight/2f, transform.position.z);
		invisiblePos = new Vector3(transform.position.x, Device.orthoScreenHeight/2f + dashboardHeight/2f, transform.position.z);

		_status = DashboardStatus.Invisible;
		transform.position = invisiblePos;
		board.SetActive(false);
		energyTimer.Hide(false);

		InitCells();
	}

	private void InitCells()
	{
		//cells
		float viewMargin = Config.uiContentMargin;
		float viewWidth = Device.orthoScreenWidth;

		//try short one
		float theMargin = (viewWidth - (energyCell.bgWidth *3) - (viewMargin *2)) /2;
		if(theMargin > 0.5f)
		{
			float longTheMargin = (viewWidth - (energyCell.longBgWidth *3) - (viewMargin *2)) /2;
			if(longTheMargin > 0.2f)
			{
				energyCell.UseLongBg();
				softCoinCell.UseLongBg();
				hardCoinCell.UseLongBg();
			}
		}

		// Runs after any UseLongBg call, so size reflects the chosen background. The outer cells
		// sit viewMargin from the screen edges, while the soft-coin cell keeps its own x.
		Vector3 energyPos = energyCell.transform.position;
		energyPos.x = -viewWidth /2 + viewMargin + (energyCell.size.x /2);
		energyCell.transform.position = energyPos;
		
		Vector3 hardCoinPos = hardCoinCell.transform.position;
		hardCoinPos.x = viewWidth /2 - viewMargin - (hardCoinCell.size.x /2);
		hardCoinCell.transform.position = hardCoinPos;

		//energy timer
		Vector3 timerPos = energyTimer.transform.position;
		// Placed from the energy cell's right edge, so the timer follows the cell when the long
		// background widens it.
		timerPos.x = energyPos.x + (energyCell.size.x /2) - 0.687f;
		energyTimer.transform.position = timerPos;
	}

	#region visible
	public void Show(bool withAnimation = true)
	{
		if(_status == DashboardStatus.WillVisible || _status == DashboardStatus.Visible)
		{
			return;
		}
		// Stops a Hide tween still running, so its OnInvisible callback cannot later set Invisible
		// and deactivate the board after this Show.
		HOTween.Kill(transform);
		// Status becomes WillVisible before the tween starts, so the cells and timer are refreshed
		// while the bar slides in.
		OnWillVisible();
		if(withAnimation)
		{
			HOTween.To(transform, 0.25f, new TweenParms()
				.Prop("position", visiblePos)
				.Ease(EaseType.EaseOutSine)
				.OnComplete(OnVisible));
		}
		else
		{
			OnVisible();
			transform.position = visiblePos;
		}
	}

	/// <summary>
	/// The board stays active during the slide out and is switched off only in OnInvisible.
	/// </summary>
	public void Hide(bool withAnimation = true)
	{
		if(_status == DashboardStatus.WillInvisible || _status == DashboardStatus.Invisible)
		{
			return;
		}
		HOTween.Kill(transform);
		OnWillInvisible();
		if(withAnimation)
		{
			HOTween.To(transform, 0.2f, new TweenParms()
				.Prop("position", invisiblePos)
				.Ease(EaseType.EaseInSine)
				.OnComplete(OnInvisible));
		}
		else
		{
			OnInvisible();
			transform.position = invisiblePos;
		}
	}

	private void OnWillVisible()
	{
		_status = DashboardStatus.WillVisible;
		board.SetActive(true);
		SetActive(_isWillActive);
		// Status is WillVisible here, so UpdateEnergy shows the timer without animation.
		UpdateEnergy();
		UpdateSoftCoin();
		UpdateHardCoin();
	}

	private void OnVisible()
	{
		_status = DashboardStatus.Visible;
	}

	private void OnWillInvisible()
	{
		_status = DashboardStatus.WillInvisible;
	}

	private void OnInvisible()
	{
		_status = DashboardStatus.Invisible;
		board.SetActive(false);
	}
	#endregion

	#region Set active
	public void SetActive(bool isActive)
	{
		if(_isActive == isActive)
		{
			return;
		}

		// Setting both fields keeps a later Show from restoring an older pending value.
		_isWillActive = _isActive = isActive;
		energyCell.SetActive(isActive);
		softCoinCell.SetActive(isActive);
		hardCoinCell.SetActive(isActive);

		energyTimer.SetDarkness(!isActive);
	}
	#endregion

	#region update
	private void UpdateEnergy()
	{
		InGameItem item = dataManager.energyItem;
		int count = item.count;
		InGameItemSettings settings = item.settings;
		int limitedEnergyCount;
		int additionalEnergyCount;
		// Only the limited part of the count is shown against the maximum. maxAmount / energyUnit
		// is integer division, so 50 / 10 with three limited units shows "3/5".
		Energy.GetEnergyCounts(count, out limitedEnergyCount, out additionalEnergyCount);
		int maxEnergyCount = settings.maxAmount / dataManager.basicSettings.energyUnit;
		energyCell.SetText(limitedEnergyCount + "/" + maxEnergyCount);

		// The timer animates in only when the bar is fully visible; it animates out while visible
		// or sliding out.
		if(limitedEnergyCount < maxEnergyCount)
		{
			ShowEnergyTimer(_status == DashboardStatus.Visible);
		}
		else
		{
			HideEnergyTimer(_status == DashboardStatus.Visible || _status == DashboardStatus.WillInvisible);
		}
	}

	private void UpdateSoftCoin()
	{
		softCoinCell.SetText(dataManager.softCoin.ToString());
	}

	private void UpdateHardCoin()
	{
		hardCoinCell.SetText(dataManager.hardCoin.ToString());
	}

	/// <summary>
	/// Coin and item handlers skip work while Invisible, since OnWillVisible refreshes all three
	/// cells on the next Show.
	/// </summary>
	private void OnHardCoinCountChanged()
	{
		if(_status == DashboardStatus.Invisible)
		{
			return;
		}
		UpdateHardCoin();
	}

	private void OnSoftCoinCountChanged()
	{
		if(_status == DashboardStatus.Invisible)
		{
			return;
		}
		UpdateSoftCoin();
	}

	private void OnInGameItemChanged(InGameItem item)
	{
		if(_status == DashboardStatus.Invisible)
		{
			return;
		}
		string key = item.settings.key;
		if(key == InGameItemKeys.GetEnergyKey())
		{
			UpdateEnergy();
		}
	}
	#endregion

	#region timer
	private void ShowEnergyTimer(bool withAnimation)
	{
		energyTimer.Show(withAnimation);
	}

	private void HideEnergyTimer(bool withAnimation)
	{
		energyTimer.Hide(withAnimation);
	}
	#endregion

	#region Events
	/// <summary>
	/// While the bar is showing or about to show, the cells dim at once; otherwise the state waits
	/// in _isWillActive for OnWillVisible.
	/// </summary>
	private void OnPopupLayerVisible()
	{
		if(_status == DashboardStatus.Visible || _status == DashboardStatus.WillVisible)
		{
			SetActive(false);
		}
		else
		{
			_isWillActive = false;
		}
	}

	private void OnPopupLayerInvisible()
	{
		if(_status == DashboardStatus.Visible || _status == DashboardStatus.WillVisible)
		{
			SetActive(true);
		}
		else
		{
			_isWillActive = true;
		}
	}

	/// <summary>
	/// Unlike the coin and item handlers, settings and user changes refresh energy even while the
	/// bar is Invisible.
	/// </summary>
	private void OnGameSettingsChanged()
	{
		// update Energy for max energy amount
		UpdateEnergy();
	}
	
	private void OnUserChanged(string playerId, UserData userData)
	{
		UpdateEnergy();
	}
	#endregion

	#region Button Events
	public void OnCellButtonPressed(string cellName)
	{
		// Presses count only when the bar is active and fully visible, not while it is sliding.
		if(!isActive || _status != DashboardStatus.Visible)
		{
			return;
		}
		if(cellName == "Energy")
		{
			Popup energyPopup = PopupManager.CreateEnergyBuyBigPopup("EnergyCell");
			energyPopup.Show(true, true);
		}
		else if(cellName == "Soft Coin")
		{
			// Soft coin opens shop tab 1 and hard coin tab 2; the cellName strings must match the
			// names set on each DashboardCell.
			Popup shopPopup = PopupManager.CreateShop("CNShopButton");
			(shopPopup.content as CNShopContent).ShowTab(1);
			shopPopup.Show(true, true);
		}
		else if(cellName == "Hard Coin")
		{
			Popup shopPopup = PopupManager.CreateShop("CNShopButton");
			(shopPopup.content as CNShopContent).ShowTab(2);
			shopPopup.Show(true, true);
		}
	}
	#endregion

	#region default
	private void OnEnable()
	{
		EventManager.OnHardCoinCountChanged += OnHardCoinCountChanged;
		EventManager.OnSoftCoinCountChanged += OnSoftCoinCountChanged;
		EventManager.OnInGameItemChanged += OnInGameItemChanged;
		EventManager.OnGameSettingsChanged += OnGameSettingsChanged;
		EventManager.OnPopupLayerVisible += OnPopupLayerVisible;
		EventManager.OnPopupLayerInvisible += OnPopupLayerInvisible;
		EventManager.OnUserChanged += OnUserChanged;
	}

	/// <summary>
	/// Both OnDisable and OnDestroy unsubscribe; removing a handler that is not subscribed leaves a
	/// C# event unchanged.
	/// </summary>
	void OnDisable()
	{
		UnsubscribeEvent();
	}

	void OnDestroy()
	{
		UnsubscribeEvent();
	}

	private void UnsubscribeEvent()
	{
		EventManager.OnHardCoinCountChanged -= OnHardCoinCountChanged;
		EventManager.OnSoftCoinCountChanged -= OnSoftCoinCountChanged;
		EventManager.OnInGameItemChanged -= OnInGameItemChanged;
		EventManager.OnGameSettingsChanged -= OnGameSettingsChanged;
		EventManager.OnPopupLayerVisible -= OnPopupLayerVisible;
		EventManager.OnPopupLayerInvisible -= OnPopupLayerInvisible;
		EventManager.OnUserChanged -= OnUserChanged;
	}
	#endregion
}
