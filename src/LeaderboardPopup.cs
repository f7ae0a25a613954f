using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using I2.Loc;

/// <summary>
/// Bu pop-up'ta level-mode'u initlen prop'u çağrıldığı anda mevcut olan level-mode'a bakılır ve leaderboard o levelset için gösterilir.
/// </summary>
public class LeaderboardPopup : BottomPopup 
{
	/// <summary>
	/// Leaderboard sheet shown under a Popup; it keeps the level set, mode and level captured at
	/// Init to filter responses.
	/// </summary>
	private const float itemSpace = 0.45f;
	private const float contentOffset = 0.4f;

	private int _level;
	private string _levelSetName;
	private LevelMode _levelMode;

	private bool isLeaderboardVisible;

	private List<LeaderboardItem> items = new List<LeaderboardItem>();

	[Header("Linked Objects")]
	public FacebookButton btnFacebook;
	
	public Scroller scroller;

	public LoaderAnimation loader;

	[Header("Prefabs")]
	public GameObject leaderboardItemPrefab;

	#region INITIALIZE

	protected override void Awake()
	{
		base.Awake();
		
		scroller.gameObject.SetActive(false);

		btnFacebook.SetAsConnectButton();
	}

	/// <summary>
	/// Level set name and mode are read from DataManager at call time, so later changes there do
	/// not affect this sheet.
	/// </summary>
	public void Init(int levelNumber, bool autoDownload = true)
	{
		DataManager dataManager = DataManager.Instance;

		_levelSetName = dataManager.currentLevelSetName;
		_levelMode = dataManager.currentLevelMode;
		_level = levelNumber;

		UpdateContent();
	}

	private void UpdateContent()
	{
	}

	#endregion

	#region LEADERBOARD FLOW

	/// <summary>
	/// Guarded so a second call does not reset the scroller or start another download.
	/// </summary>
	private void ShowLeaderboard()
	{
		//如果排行榜正在展示，则返回
		if (isLeaderboardVisible)
		{
			return;
		}

		isLeaderboardVisible = true;


		// Setting camera is important to work under different camera angles.
		scroller.SetScrollCamera(Camera.main);
		scroller.gameObject.SetActive(true);

		bool isSetLeaderboard = SetLeaderboard();

		// There is no need for downloading if we already have leaderboard data locally.
		if (!isSetLeaderboard)
		{
			DownloadLeaderboard();
		}
	}

	/// <summary>
	/// Hiding and clearing all leaderboard items.
	/// </summary>
	private void HideLeaderboard()
	{
		if (!isLeaderboardVisible)
		{
			return;
		}

		isLeaderboardVisible = false;

		scroller.gameObject.SetActive(false);

		ClearItems();
	}	

	private void DownloadLeaderboard()
	{
		ShowLoader();		
	}

	private bool SetLeaderboard()
	{
        return false;
	}

	private void ClearItems()
	{
		// Destroy is deferred until the end of the frame, so clearing the list here drops
		// references to objects still alive this frame.
		for (int i = 0; i < items.Count; i++)
		{
			GameObject.Destroy(items[i].gameObject);
		}

		items.Clear();
	}

	#endregion
	
	#region EVENTS

	private void On_ButtonUp(Button button)
	{
	}

	/// <summary>
	/// Buttons and scrolling are toggled together with the base popup's buttons, so input beneath
	/// another popup is blocked here too.
	/// </summary>
	protected override void OnButtonStatusChanged(bool status)
	{
		base.OnButtonStatusChanged(status);

		btnFacebook.isActive = status;
		scroller.inputEnabled = status;
	}

	/// <summary>
	/// Called when the Facebook login status changes.
	/// </summary>
	/// <param name="status"></param>
	private void OnFacebookStatusChange(bool status)
	{
		UpdateContent();
	}

	#endregion

	#region OTHERS

	private void ShowLoader()
	{
		loader.Show(0f);
	}

	private void HideLoader(bool withAnimation = true)
	{
		loader.Hide(withAnimation);
	}

	/// <summary>
	/// Called when all leaderboard items are downloaded and ready to use.
	/// </summary>
	/// <param name="levelSetId"></param>
	/// <param name="levelNumber"></param>
	private void OnLeaderboardUpdated(string levelSetId, int levelNumber)
	{
		// Eğer aynı levelse-leveli tekrar queue'ya eklersek stale response'ları ignore ediyoruz
		if (levelSetId == Level.GetLevelSetId(_levelSetName, _levelMode) && _level == levelNumber)
		{
			// Loader hides without animation so the list appears immediately.
			HideLoader(false);

			bool isSetLeaderboard = SetLeaderboard();

			if (!isSetLeaderboard)
			{
				// If data arrived but nothing could be shown, the sheet closes after a 0.5 delay.
				Close(true, true, 0.5f);
			}
		}
	}

	private void OnLeaderboardUpdateFailed(string levelSetId, int levelNumber)
	{
		if (levelSetId == Level.GetLevelSetId(_levelSetName, _levelMode) && _level == levelNumber)
		{
			// On failure the loader animates out while the sheet closes.
			HideLoader(true);

			Close(true, true, 0.5f);
		}
	}
	#endregion

	#region CALLBACK

	protected override void RegisterEvents()
	{
		base.RegisterEvents();

		// Both Facebook events refresh the same content.
		GSEventManager.OnFacebookAuthChange += OnFacebookStatusChange;
		GSEventManager.OnFacebookLoginPossibleChanged += OnFacebookStatusChange;

		GSEventManager.OnLeaderboardUpdated += OnLeaderboardUpdated;
		GSEventManager.OnLeaderboardUpdateFailed += OnLeaderboardUpdateFailed;
	}

	protected override void UnregisterEvents()
	{
		base.UnregisterEvents();

		GSEventManager.OnFacebookAuthChange -= OnFacebookStatusChange;
		GSEventManager.OnFacebookLoginPossibleChanged -= OnFacebookStatusChange;

		GSEventManager.OnLeaderboardUpdated -= OnLeaderboardUpdated;
		GSEventManager.OnLeaderboardUpdateFailed -= OnLeaderboardUpdateFailed;
	}

	#endregion
}
