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
	/// is entered without a boss booster, and a booster unlocked there collected.
	/// </summary>
	static GameController Play(int level, bool boss = false)
	{
		BoosterTests.OnMap(true, level, LevelMode.Casual, 0);
		Tap("Level - " + level, "PlayCostEnergy");
		if (boss)
			Tap("BoosterPurchase0");
		if (Opened("Booster Unlock"))
			Tap("Collect");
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
	public void SlashesThatReachTheTargetWinTheLevelScoreTheirComboAndSaveItsStarsScoreAndEnergyReward()
	{
		GameController game = Play(1);
		int energy = DataManager.Instance.energyItem.count;
		for (int i = 0; i < 20 && game.shapePercent > game.targetPercent; i++)
			SliceOffEdge(game);
		Assert.True(game.shapePercent <= game.targetPercent);
		Program.Run(3f);
		Assert.True(Opened("Level Complete"));
		LevelProgressData saved = DataManager.Instance.GetUserLevelProgress(Level.mainLevelSetName, LevelMode.Casual, 1);
		Assert.InRange(saved.stars, 1, 3);

		// Every slash cut, so the combo is their count, and the saved score has its part.
		LevelStats stats = game.levelStats;
		Assert.Equal(stats.slashCount, stats.maxCombo);
		int slash, time, percent, combo;
		miraTo.Math.CalculateScore(stats.slashCount, stats.levelTime, stats.shapePercentage, stats.maxCombo, game.levelData.settings, LevelMode.Casual, out slash, out time, out percent, out combo);
		Assert.True(combo > 0);
		Assert.Equal(slash + time + percent + combo, saved.score);

		// Many slashes make fewer stars, and those earn energy.
		Assert.True(game.energyRewards > 0);
		Assert.Equal(energy + game.energyRewards, DataManager.Instance.energyItem.count);

		// Next, started once: the map, with the next level open and its level start popup.
		var log = new System.IO.StringWriter();
		var output = Console.Out;
		Console.SetOut(log);
		try { Tap("Next"); Program.Run(2f); }
		finally { Console.SetOut(output); }
		Assert.Single(log.ToString().Split('\n'), line => line.Contains("customEvent Clear_Click_Next"));
		Assert.NotNull(Object.FindObjectOfType<Map>());
		Assert.Equal(2, DataManager.Instance.GetCurrentLevel(Level.mainLevelSetName, LevelMode.Casual));
		Assert.True(Opened("Level Start"));
	}

	[Fact]
	public void IronOnTheCutStopsTheBladeAndStarsOnBothSidesKeepTheShapeWhole()
	{
		// Level 9's iron obstacle lies across the middle: a cut through it, clear of the stars, removes nothing.
		GameController game = Play(9);
		Cut(game, false, 0.8f, (false, -0.4f), (false, 0.4f), (true, 0f));
		Assert.Equal(1f, game.shapePercent);

		// Iron edges (as a boss's attack makes them) at the bottom and the right stop a cut across either too.
		game.AddIronEdge(0);
		game.AddIronEdge(1);
		Cut(game, false, 0.8f, (true, 0.9f), (true, -0.9f), (false, 1.6f), (false, -1.6f));
		Assert.Equal(1f, game.shapePercent);

		// Level 2 has no iron: a cut between its two stars removes nothing and the level goes on.
		game = Play(2);
		Cut(game, true, 0.8f, (false, -0.5f), (false, 0f), (false, 0.5f), (true, -0.3f), (true, 0f), (true, 0.3f));
		Assert.Equal(1f, game.shapePercent);
		Assert.Equal(2, game.stars.Count);
		Assert.False(Opened("Save Me") || Opened("Level Failed"));
	}

	[Fact]
	public void ASlashThroughAStarLosesTheLevel()
	{
		GameController game = Play(1);
		// A signed-in player's achievement progress is saved when the level ends.
		AchievementData player = new AchievementData("p1");
		Set(typeof(AchievementManager), "currentAchievementData", player);
		((System.Collections.IDictionary)Get(typeof(AchievementManager), "achievementDataByPlayerId"))["p1"] = player;
		Swipe(true, game.stars[0].position.y);
		Assert.Equal(1, game.levelStats.levelFailByCollideCount);
		Assert.True(Opened("Save Me") || Opened("Level Failed"));
		if (Opened("Save Me"))
			Tap("Close");
		Assert.True(System.IO.File.Exists(Application.persistentDataPath + "/Achievements"));
	}

	[Fact]
	public void ALevelPutBackToItsStartAfterASliceIsTouchedOnItsWholeShape()
	{
		// As a lost level's popups put it back: the shape's collider is its whole mesh again, not the cut one.
		GameController game = Play(1);
		SliceOffEdge(game);
		game.Reset();
		Program.Run(0.5f);
		Assert.Same(game.boundaryShape.meshFilter.sharedMesh, game.boundaryShape.GetComponent<MeshCollider>().sharedMesh);
	}

	[Fact]
	public void OneSwipeThroughTheShapeIsOneSlash()
	{
		// Ninja level 2's shape: long swipes (in screen pixels, as `swipe` takes them) that nick its bottom left and
		// top right corners.
		GameController game = BoosterTests.Play(true, 2, LevelMode.Ninja, 0);
		Program.Touch(new Vector2(22.28f, 972.72f), new Vector2(446.55f, 548.45f), 10);
		Assert.Equal(5, TestSetup.Get(game, "slashesLeft"));
		Program.Touch(new Vector2(1051, 953), new Vector2(646, 1358), 10);
		Assert.Equal(4, TestSetup.Get(game, "slashesLeft"));
	}

	[Fact]
	public void AnEndOfAChainOfElectricPodsIsOffWhileItsPodSendsNoCurrent()
	{
		// Level 12's pod sends current to a pod at the chain's end, in turns: while it is off, no pod is lit or heard.
		GameController game = Play(12);
		ElectricPod source = game.electricPods.Single(p => p.childPodId >= 0);
		for (int i = 0; i < 400 && source.isElectricityOn; i++)
			Program.Run(0.05f);
		Assert.All(game.electricPods, p => Assert.False(p.isElectricityOn));
		Assert.Equal(0, Get(game.soundManager, "podElectricityRetainCount"));
	}

	[Fact]
	public void TheEnergyButtonShowsEnergyThatFillsAUnitAndTheEnergyAfterIt()
	{
		// Units of 5 bars: 9 to 11 crosses a full unit (4 bars to 1), then 12 adds a bar.
		Play(4);
		EnergyButton button = Object.FindObjectOfType<EnergyButton>();
		foreach (int energy in new[] { 9, 11, 12 })
		{
			DataManager.Instance.ChangeInGameItemCount(DataManager.Instance.energyItem, energy);
			Program.Run(2f);
		}
		Assert.Equal(2, ((GameObject[])Get(button, "bars")).Count(bar => bar.activeSelf));
		Assert.False((bool)Get(button, "isPlaying"));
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

	[Fact]
	public void ABossThatLosesAQuarterWhileItsAttackPlaysAttacksAgain()
	{
		// Level 15's Iron boss: a fourth of the shape cut before its first attack, then a slice as its first iron
		// edge shows (at the top or the bottom, whichever is clear of the star) make a quarter of its hit points.
		GameController game = Play(15, boss: true);
		BossIron boss = Object.FindObjectOfType<BossIron>();
		Cut(game, false, 0.6f, (true, 0.65f), (true, -0.65f));
		for (int i = 0; i < 100 && game.ironEdges.Count == 0; i++)
			Program.Run(0.1f);
		var points = game.boundaryShape.shapePoints;
		Cut(game, false, 0.6f, (true, points.Max(p => p.y) - 0.3f), (true, points.Min(p => p.y) + 0.3f));
		Assert.Equal(1, boss.bossState);
		int edges = game.ironEdges.Count;
		Program.Run(3f);
		Assert.True(game.ironEdges.Count > edges);
	}

	[Fact]
	public void ABossLevelResetWhileAnAttackWaitsForItsAnimationAttacksAgain()
	{
		// Level 24's General boss, with only its iron attack: the level put back to its start while that attack
		// waits to show, as closing the boss booster popup of a lost level does.
		GameController game = Play(24, boss: true);
		BossGeneral boss = Object.FindObjectOfType<BossGeneral>();
		Set(boss, "smokeAttackWeights", new[] { 0, 0, 0, 0 });
		Set(boss, "timeAttackWeights", new[] { 0, 0, 0, 0 });
		for (int i = 0; i < 1000 && !(bool)Get(boss, "isAttackWaitingForTheAnim"); i++)
			Program.Run(0.02f);
		Call(game, "RefreshLevel");   // what closing that popup calls
		Program.Run(15f);
		Assert.NotEmpty(game.ironEdges);
	}
}
