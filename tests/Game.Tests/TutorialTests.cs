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
}
