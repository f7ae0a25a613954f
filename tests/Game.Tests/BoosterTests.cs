using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static TestSetup;

/// <summary>
/// Boosters in a level, played as a user from the start's own scenes: the booster buttons on the board, their
/// confirm popup and the popups that sell them.
/// </summary>
public class BoosterTests
{
	static GameController Play(int level, LevelMode mode, int hardCoins, params object[] boosters)
	{
		return Play(true, level, mode, hardCoins, boosters);
	}

	/// <summary>
	/// A player (the data's tutorials done if tutorialsDone) who finished the levels before this one and holds these
	/// boosters ("type, count" pairs), in its game.
	/// </summary>
	internal static GameController Play(bool tutorialsDone, int level, LevelMode mode, int hardCoins, params object[] boosters)
	{
		OnMap(tutorialsDone, level, mode, hardCoins, boosters);
		Tap("Level - " + level, "PlayCostEnergy");
		if (Opened("Booster Unlock"))
		{
			Tap("Collect");
			Program.Run(0.5f);
		}
		return Object.FindObjectOfType<GameController>();
	}

	/// <summary>
	/// That player on the map of its mode.
	/// </summary>
	internal static void OnMap(bool tutorialsDone, int level, LevelMode mode, int hardCoins, params object[] boosters)
	{
		TestSetup.NewDevice();
		DataManager data = TestSetup.StartGame();
		foreach (TutorialData tutorial in data.tutorialsData)
			if (tutorialsDone)
				data.TutorialCompleted(tutorial.name);
		for (int done = 1; done < (mode == LevelMode.Ninja ? 11 : level); done++)
			data.LevelComplete(Level.mainLevelSetName, LevelMode.Casual, done, 10000, 3, 0);
		for (int done = 1; done < level && mode == LevelMode.Ninja; done++)
			data.LevelComplete(Level.mainLevelSetName, LevelMode.Ninja, done, 10000, 3, 0);
		data.isNinjaLevelsTutorialShowed = true;
		data.hardCoin = hardCoins;
		for (int i = 0; i < boosters.Length; i += 2)
		{
			data.BoosterUnlocked((BoosterType)boosters[i]);
			data.ChangeInGameItemCount(Item((BoosterType)boosters[i]), (int)boosters[i + 1]);
		}
		PlayerPrefs.Save();
		TestSetup.StartPlayer();
		Tap("Play");
		if (mode == LevelMode.Ninja)
		{
			Tap("Ninja");
			Program.Run(1f);
		}
	}

	static InGameItem Item(BoosterType type)
	{
		return DataManager.Instance.GetInGameItem(InGameItemKeys.GetBoosterKey(type));
	}

	[Fact]
	public void ABoosterUsedTakesOneAndActsOnTheLevelThenWithNoneLeftItsPurchaseEndsUnpaid()
	{
		GameController game = Play(4, LevelMode.Casual, 100, BoosterType.Bomb, 1, BoosterType.Shield, 1);
		Assert.Equal(2, game.stars.Count);

		// A bomb blows up one of the two stars.
		Tap("Booster Bomb");
		Assert.Equal(0, Item(BoosterType.Bomb).count);
		Assert.Single(game.stars);

		// A shield takes the hit of a slash through the star, and the level goes on.
		Tap("Booster Shield");
		Assert.Equal(0, Item(BoosterType.Shield).count);
		Assert.Equal(1, game.powerUpContoller.shieldCount);
		Program.Run(0.5f);
		Swipe(true, game.stars[0].position.y, 4);
		Assert.Equal(0, game.powerUpContoller.shieldCount);
		Assert.False(Opened("Save Me") || Opened("Level Failed"));

		// None left: the buy popup sells it for money, which the billing leaves unpaid.
		Tap("Booster Shield");
		Assert.True(Opened("Booster Buy"));
		Tap("Carriers Button");
		Assert.True(Opened("Error"));
		Assert.Equal(0, Item(BoosterType.Shield).count);
	}

	[Fact]
	public void TheBoosterButtonsOfALevelLeftAnswerNoMoreTouches()
	{
		Play(2, LevelMode.Casual, 0);
		BoosterButton left = Object.FindObjectOfType<BoosterButton>();
		Tap("Pause", "Restart");
		Program.Run(1f);
		Tap("PlayCostEnergy");
		Assert.False(left);

		// A touch on the new level's board, on no object.
		Program.Touch(new Vector2(540f, 960f), new Vector2(540f, 960f), 3);
		Assert.Equal(Button.ButtonState.None, left.buttonState);
	}

	[Fact]
	public void ThreePreBoostersBoughtOnOneLevelStartAreEachInEffectWhenTheLevelStarts()
	{
		OnMap(true, 18, LevelMode.Casual, 0);
		foreach (PreBoosterSettings offer in DataManager.Instance.preBoostSettings)
			offer.chance = offer.boosterType == PreBoosterType.Bomb || offer.boosterType == PreBoosterType.Shield || offer.boosterType == PreBoosterType.Thunderbolt ? 100 : 0;
		DataManager.Instance.softCoin = 900;
		Tap("Level - 18");
		Assert.NotNull(Object.FindObjectOfType<IronEdge>());   // the level's iron edge, in the popup's preview
		Tap("Pre Booster Button(Clone) #1", "Pre Booster Button(Clone) #2", "Pre Booster Button(Clone) #3", "PlayCostEnergy", "Collect");
		Program.Run(2f);
		GameController game = Object.FindObjectOfType<GameController>();

		// The bomb blows up one of the two stars, the shield is up and the thunderbolt knocks off the iron edge.
		Assert.Single(game.stars);
		Assert.Equal(1, game.powerUpContoller.shieldCount);
		Assert.Empty(game.ironEdges);
		Assert.DoesNotContain(game.boundaryShape.shapePoints, p => p.type == ShapePointType.Iron);
	}

	[Fact]
	public void APowerUpTakenWhileTheLastOneFliesToItsPlaceStillLands()
	{
		GameController game = Play(4, LevelMode.Casual, 100, BoosterType.Shield, 1);
		Assert.True(Program.Tap("Booster Shield"));
		Program.Run(1.2f);   // the shield's icon has shown (1.1 s) and is flying to its counter (0.5 s)
		game.powerUpContoller.UsePowerSlashPowerUp();   // as GameController.UsePreBoosters does
		Program.Run(3f);
		var timer = (PowerUpHudTimer)Call(game.powerUpContoller, "FindTimer", PowerUpController.powerSlashTimerName);
		Assert.True(timer.gameObject.activeSelf);
	}

	[Fact]
	public void AThunderboltRemovesTheObstacleChosenOnConfirm()
	{
		GameController game = Play(9, LevelMode.Casual, 100, BoosterType.Thunderbolt, 1);
		Assert.Single(game.obstacles);

		Tap("Booster Thunderbolt");
		Assert.Single(game.obstacles);
		Tap("Ok");
		Assert.Empty(game.obstacles);
		Assert.Equal(0, Item(BoosterType.Thunderbolt).count);
	}

	[Fact]
	public void ABonusThrownByABigCutAndTappedGivesItsPower()
	{
		GameController game = Play(6, LevelMode.Casual, 100);
		Assert.Equal(2, game.stars.Count);

		// The top or the bottom of the shape (over a quarter of it) cut off clear of the stars throws the level's bomb bonus.
		for (int i = 0; i < 300 && game.stars.Max(s => s.position.y) > -0.05f && game.stars.Min(s => s.position.y) < 0.05f; i++)
			Program.Run(0.03f);
		Swipe(true, game.stars.Max(s => s.position.y) < 0f ? 0.6f : -0.6f, 4);
		Program.Run(1.5f);
		Tap("Bonus - Bomb");
		Assert.Single(game.stars);
	}

	[Fact]
	public void AnExtraSlashBoughtWithCoinsAddsSlashesWhileShortOfCoinsNothingChanges()
	{
		GameController game = Play(2, LevelMode.Ninja, 3);
		for (int i = 0; i < 8 && (int)TestSetup.Get(game, "slashesLeft") > 0; i++)
			SliceOffEdge(game);
		Program.Run(1f);
		Assert.True(Opened("Extra Slash Buy"));
		Assert.Equal(0, TestSetup.Get(game, "slashesLeft"));

		// Short of coins: the coin shop opens and nothing is spent or added.
		Tap("Purchase");
		Assert.True(Opened("Hard Coin Buy"));
		Assert.Equal(3, DataManager.Instance.hardCoin);
		Assert.Equal(0, TestSetup.Get(game, "slashesLeft"));

		// With the coins: the slashes are added, the coins taken and the game goes on.
		Tap("Close");
		Assert.False(Opened("Hard Coin Buy"));
		Assert.True(Opened("Extra Slash Buy"));
		DataManager.Instance.hardCoin = 100;
		Tap("Purchase");
		Assert.False(Opened("Extra Slash Buy"));
		Assert.Equal(BoosterController.extraSlashCount, TestSetup.Get(game, "slashesLeft"));
		Assert.InRange(DataManager.Instance.hardCoin, 94, 95);
		SliceOffEdge(game);
		Assert.Equal(BoosterController.extraSlashCount - 1, TestSetup.Get(game, "slashesLeft"));
	}
}
