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
		TestSetup.NewDevice();
		DataManager data = TestSetup.StartGame();
		for (int level = 1; level <= 11; level++)
			data.LevelComplete(Level.mainLevelSetName, LevelMode.Casual, level, 10000, 3, 0);
		PlayerPrefs.Save();
		TestSetup.StartPlayer();
		Program.Run(2f);

		Assert.True(Program.Tap("Play"));
		Program.Run(2f);
		Assert.NotNull(Object.FindObjectOfType<Map>());
		Assert.Equal(12, DataManager.Instance.GetCurrentLevel(Level.mainLevelSetName, LevelMode.Casual));
		Assert.True(OnScreen("Level - 12"));
		Assert.False(OnScreen("Level - 1"));
	}

	static bool OnScreen(string name)
	{
		float y = Camera.main.WorldToScreenPoint(GameObject.Find(name).transform.position).y;
		return y >= 0 && y <= Screen.height;
	}
}
