using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void StartingRunsTheFirstSceneIntoTheMainMenu()
	{
		TestSetup.NewDevice();
		TestSetup.StartPlayer();
		Program.Run(2f);
		MainMenu menu = Object.FindObjectOfType<MainMenu>();
		Assert.NotNull(menu);
		Assert.True(menu.gameObject.activeInHierarchy);
		Assert.Null(Object.FindObjectOfType<Map>());
	}

	[Fact]
	public void PlayShowsTheMapAtThePlayersCurrentLevel()
	{
		PlayWithLevelsDone(11);
		Assert.NotNull(Object.FindObjectOfType<Map>());
		Assert.Equal(12, DataManager.Instance.GetCurrentLevel(Level.mainLevelSetName, LevelMode.Casual));
		Assert.True(OnScreen("Level - 12"));
		Assert.False(OnScreen("Level - 1"));
	}

	[Fact]
	public void AFinishedLevelFarBelowTheCurrentOneScrollsIntoViewAndOpens()
	{
		PlayWithLevelsDone(20);
		Assert.False(OnScreen("Level - 9"));

		// A finger drags the map up, down to its lower levels.
		Program.Touch(new Vector2(300, 300), new Vector2(300, 1500), 10);
		Program.Run(2f);
		Assert.True(OnScreen("Level - 9"));
		TestSetup.Tap("Level - 9");
		Assert.True(TestSetup.Opened("Level Start"));
		Assert.NotNull(Object.FindObjectOfType<IronObstacle>());   // level 9's obstacle, in the popup's preview
	}

	/// <summary>
	/// The player started on a device with the first levels finished (ninja mode already announced), then Play.
	/// </summary>
	static void PlayWithLevelsDone(int finished)
	{
		TestSetup.NewDevice();
		DataManager data = TestSetup.StartGame();
		for (int level = 1; level <= finished; level++)
			data.LevelComplete(Level.mainLevelSetName, LevelMode.Casual, level, 10000, 3, 0);
		data.isNinjaLevelsTutorialShowed = true;
		PlayerPrefs.Save();
		TestSetup.StartPlayer();
		Program.Run(2f);
		Assert.True(Program.Tap("Play"));
		Program.Run(2f);
	}

	static bool OnScreen(string name)
	{
		float y = Camera.main.WorldToScreenPoint(GameObject.Find(name).transform.position).y;
		return y >= 0 && y <= Screen.height;
	}
}
