using System.Linq;
using UnityEngine;
using Xunit;
using static TestSetup;

/// <summary>
/// The first level's tutorial, played as a new player from the start's own scenes: Play, the level's point on
/// the map, the level start popup, then swipes across the shape.
/// </summary>
public class TutorialTests
{
	static TutorialManager FirstLevel()
	{
		TestSetup.NewDevice();
		TestSetup.StartPlayer();
		Tap("Play", "Level - 1", "PlayCostEnergy");
		return Object.FindObjectOfType<GameController>().tutorialManager;
	}

	[Fact]
	public void TheFirstLevelsTutorialRunsToItsEndOnTheSlashItAsksForAndIsRecorded()
	{
		TutorialManager tutorial = FirstLevel();
		Assert.Equal("Slash", tutorial.currentTutorialName);
		var slash = (TutorialSlashAction)tutorial.currentAction;
		Assert.NotNull(Object.FindObjectOfType<TutorialHand>());
		Assert.Equal("Slash through the knot.", Object.FindObjectOfType<CNTutorialLable>().text.text);

		// The star bounces about the shape (at a random angle); the slash is made while it is clear of the line.
		Star star = Object.FindObjectOfType<GameController>().stars[0];
		TestSetup.Set(star, "_position", new Vector3(0f, slash.point1.y - 2f, star.position.z));
		Swipe(true, slash.point1.y);
		Assert.False(tutorial.hasActiveTutorial);
		Assert.Null(Object.FindObjectOfType<CNTutorialLable>());
		Assert.True(DataManager.Instance.IsTutorialCompleted("Slash"));

		// Kept in the saved user data for the next start.
		PlayerPrefs.Save();
		Assert.True(TestSetup.StartGame().IsTutorialCompleted("Slash"));
	}

	[Fact]
	public void ASlashTheTutorialDidNotAskForShowsTheWrongSlashHintAndDoesNotAdvanceIt()
	{
		TutorialManager tutorial = FirstLevel();
		TutorialAction slash = tutorial.currentAction;
		Assert.NotNull(Object.FindObjectOfType<TutorialWrongSlashAsset>());

		Swipe(true, -1f);
		Assert.Same(slash, tutorial.currentAction);
		Assert.NotNull(Object.FindObjectOfType<TutorialWrongSlashAsset>());
		Assert.False(DataManager.Instance.IsTutorialCompleted("Slash"));
	}

	[Fact]
	public void TheFirstBonusThrownStartsTheBonusTouchTutorialWhichEndsWhenTheBonusIsTapped()
	{
		GameController game = BoosterTests.Play(false, 6, LevelMode.Casual, 0);
		TutorialManager tutorial = game.tutorialManager;
		Assert.False(tutorial.hasActiveTutorial);

		// The top or the bottom of the shape cut off clear of the stars throws the level's bomb bonus.
		for (int i = 0; i < 300 && game.stars.Max(s => s.position.y) > -0.05f && game.stars.Min(s => s.position.y) < 0.05f; i++)
			Program.Run(0.03f);
		Swipe(true, game.stars.Max(s => s.position.y) < 0f ? 0.6f : -0.6f, 4);
		Program.Run(0.5f);
		Assert.Equal("BonusTouch", tutorial.currentTutorialName);
		Assert.Equal("A bonus! Tap it before it falls.", Object.FindObjectOfType<CNTutorialLable>().text.text);

		Program.Run(1.5f);
		Assert.NotNull(Object.FindObjectOfType<TutorialHand>());
		Tap("Bonus - Bomb");
		Assert.True(DataManager.Instance.IsTutorialCompleted("BonusTouch"));
	}

	[Fact]
	public void TheSmokeBossStartsTheSmokeBombTutorialOnceItsSmokeIsOutAndDragonBreathEndsIt()
	{
		TestSetup.NewDevice();
		DataManager data = TestSetup.StartGame();
		foreach (TutorialData done in data.tutorialsData.Where(t => t.name != "SmokeBomb"))
			data.TutorialCompleted(done.name);
		for (int done = 1; done < 7; done++)
			data.LevelComplete(Level.mainLevelSetName, LevelMode.Casual, done, 10000, 3, 0);
		data.BoosterUnlocked(BoosterType.DragonBreath);
		data.ChangeInGameItemCount(data.GetInGameItem(InGameItemKeys.GetBoosterKey(BoosterType.DragonBreath)), 1);
		PlayerPrefs.Save();
		TestSetup.StartPlayer();
		Tap("Play", "Level - 7", "PlayCostEnergy", "BoosterPurchase0", "Collect");
		TutorialManager tutorial = Object.FindObjectOfType<GameController>().tutorialManager;
		for (int i = 0; i < 30 && !tutorial.hasActiveTutorial; i++)
			Program.Run(0.5f);
		Assert.Equal("SmokeBomb", tutorial.currentTutorialName);
		Assert.NotNull(Object.FindObjectOfType<BossSmokeBomb>());

		Program.Run(2f);
		Tap("Booster DragonBreath");
		Assert.True(DataManager.Instance.IsTutorialCompleted("SmokeBomb"));
	}
}
