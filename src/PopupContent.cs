/*
 * Base class for what a Popup shows. Popup forwards input-state changes and the enter and exit
 * steps to it, and the default close and back handlers just close the popup. On entering, it can
 * hide or show the scene's Dashboard and then undo that change on exit.
 */
using UnityEngine;

public class PopupContent : MonoBehaviour 
{
	/// <summary>
	/// Assigned by Popup.SetContent.
	/// </summary>
	[System.NonSerialized]
	public Popup popup;

	/// <summary>
	/// Sahnedeki dashboard referansı.
	/// </summary>
	protected Dashboard dashboard;

	#region DASHBOARD OPERATION FLAGS
	
	public enum DashboardStatus
	{
		DontTouch,
		Hide,
		Show
	}

	/// <summary>
	/// Popup ekrana girerken dashboard'a ne yapılacağı.
	/// </summary>
	[Header("Dashboard")]
	public DashboardStatus _dashboardEnterStatus;

	/// <summary>
	/// Set only when entering really changed the dashboard. It defaults to DontTouch, so otherwise
	/// the exit leaves the dashboard alone.
	/// </summary>
	private DashboardStatus _dashboardExitStatus;
	#endregion

	protected PopupContentStatus _status = PopupContentStatus.Invisible;

	public PopupContentStatus status
	{
		get
		{
			return _status;
		}
	}

	#region ABSTRACT METHODS
	
	/// <summary>
	/// Called when button is enabled/disabled
	/// </summary>
	public virtual void OnButtonStatusChanged(bool enabled)
	{
		
	}

	public virtual void OnCloseButtonPressed()
	{
		popup.Close();
	}

	public virtual void OnPhysicalBackButtonPressed()
	{
		popup.Close();
	}
	
	#endregion

	private Dashboard FindDashboard()
	{
		// Searches the whole scene; callers cache the result in the dashboard field.
		return (Dashboard)GameObject.FindObjectOfType(typeof(Dashboard));
	}

	#region position animation virtual methods

	public virtual void OnWillEnterScreen()
	{
		_status = PopupContentStatus.WillEnterScreen;

		if (_dashboardEnterStatus == DashboardStatus.Hide)
		{
			if (dashboard == null)
			{
				dashboard = FindDashboard();
			}

			// The dashboard is hidden only when it is visible or becoming invisible, and the exit
			// then shows it again.
			if (dashboard.status == Dashboard.DashboardStatus.Visible || dashboard.status == Dashboard.DashboardStatus.WillInvisible)
			{
				_dashboardExitStatus = DashboardStatus.Show;

				dashboard.Hide(true);
			}
		}
		else if (_dashboardEnterStatus == DashboardStatus.Show)
		{
			if (dashboard == null)
			{
				dashboard = FindDashboard();
			}

			// The dashboard is shown only when it is invisible or becoming invisible, and the exit
			// then hides it again.
			if (dashboard.status == Dashboard.DashboardStatus.Invisible || dashboard.status == Dashboard.DashboardStatus.WillInvisible)
			{
				_dashboardExitStatus = DashboardStatus.Hide;

				dashboard.Show(true);
			}
		}
	}

	public virtual void OnEnterScreen()
	{
		_status = PopupContentStatus.Visible;
	}
	
	public virtual void OnWillExitScreen()
	{
		_status = PopupContentStatus.WillExitScreen;
	}

	public virtual void OnExitScreen()
	{
		_status = PopupContentStatus.Invisible;

		if (_dashboardExitStatus == DashboardStatus.Hide)
		{
			if (dashboard == null)
			{
				dashboard = FindDashboard();
			}

			dashboard.Hide(true);
		}
		else if (_dashboardExitStatus == DashboardStatus.Show)
		{
			if (dashboard == null)
			{
				dashboard = FindDashboard();
			}

			dashboard.Show(true);
		}
	}
	#endregion
}
