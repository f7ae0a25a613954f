using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static TestSetup;

/// <summary>
/// Levels played as a user from the start's own scenes: Play on the menu, the level's point on the map, the
/// level start popup, then swipes across the shape.
/// </summary>
public class GameTests
{
	/// <summary>
	/// A player (the data's tutorials done) who finished the levels before this one, in its game; a boss level
	/// is entered without a boss booster and its booster unlock popup collected.
	/// </summary>
	static GameController Play(int level, bool boss = false)
	{
		TestSetup.NewDevice();
		DataManager data = TestSetup.StartGame();
		foreach (TutorialData tutorial in data.tutorialsData)
			data.TutorialCompleted(tutorial.name);
		for (int done = 1; done < level; done++)
			data.LevelComplete(Level.mainLevelSetName, LevelMode.Casual, done, 10000, 3, 0);
		PlayerPrefs.Save();
		TestSetup.StartPlayer();
		Tap("Play", "Level - " + level, "PlayCostEnergy");
		if (boss)
			Tap("BoosterPurchase0", "Collect");
		Program.Run(1f);
		return Object.FindObjectOfType<GameController>();
	}

	/// <summary>
	/// A cut clear of the (moving) star, on its side with the most shape.
	/// </summary>
	static void CutAwayFromStar(GameController game)
	{
		Vector3 star = game.stars[0].position;
		var points = game.boundaryShape.shapePoints;
		float[] room = { points.Max(p => p.y) - star.y, star.y - points.Min(p => p.y), points.Max(p => p.x) - star.x, star.x - points.Min(p => p.x) };
		int side = Array.IndexOf(room, room.Max());
		Swipe(side < 2, (side < 2 ? star.y : star.x) + (side % 2 == 0 ? 1.1f : -1.1f));
	}

	[Fact]
	public void SlashesThatReachTheTargetWinTheLevelAndSaveItsStarsAndScore()
	{
		GameController game = Play(1);
		for (int i = 0; i < 10 && game.shapePercent > game.targetPercent; i++)
			CutAwayFromStar(game);
		Assert.True(game.shapePercent <= game.targetPercent);
		Program.Run(3f);
		Assert.True(Opened("Level Complete"));
		LevelProgressData saved = DataManager.Instance.GetUserLevelProgress(Level.mainLevelSetName, LevelMode.Casual, 1);
		Assert.InRange(saved.stars, 1, 3);
		Assert.True(saved.score > 0);

		// Next: the map, with the next level open and its level start popup.
		Tap("Next");
		Program.Run(2f);
		Assert.NotNull(Object.FindObjectOfType<Map>());
		Assert.Equal(2, DataManager.Instance.GetCurrentLevel(Level.mainLevelSetName, LevelMode.Casual));
		Assert.True(Opened("Level Start"));
	}

	[Fact]
	public void ASlashThroughAStarLosesTheLevel()
	{
		GameController game = Play(1);
		Swipe(true, game.stars[0].position.y);
		Assert.Equal(1, game.levelStats.levelFailByCollideCount);
		Assert.True(Opened("Save Me") || Opened("Level Failed"));
	}

	[Fact]
	public void ABossLevelRunsItsBossAndIsWonWhenItsHitPointsRunOut()
	{
		GameController game = Play(7, boss: true);
		Boss boss = Object.FindObjectOfType<Boss>();
		Assert.Equal(GameController.GameMode.Boss, game.gameMode);
		Assert.Equal(100f, boss.hitPoint);
		for (int i = 0; i < 12 && boss.hitPoint > 0; i++)
			CutAwayFromStar(game);
		Assert.Equal(0f, boss.hitPoint);
		Program.Run(3f);
		Assert.True(Opened("Level Complete"));
	}
}
