using UnityEngine;

/// <summary>
/// Root of the first scene. Its object also holds the managers that live for the whole session
/// (MainTimer, GameAPI, MusicManager, SoundManager, ...) and is kept across scene loads. Awake starts
/// the services that need the loaded data; MainTimer must come before it on the object, because the
/// first DataManager access registers the data's timers.
/// </summary>
public class MainController : MonoBehaviour
{
	void Awake()
	{
		DontDestroyOnLoad(gameObject);

		QualityManager.Init();
		GameAPI.Instance.Init(DataManager.Instance.userData);
		AchievementManager.Init();
		AnalyticsManager.Init();
	}

	/// <summary>
	/// The main menu's Exit button: the SDK asks the player, and the game quits once confirmed.
	/// </summary>
	public static void OnExitGame()
	{
		Yodo1SDK.Instance.OnExit();
	}
}
