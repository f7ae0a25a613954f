using UnityEngine;
using Xunit;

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
		foreach (string name in new[] { "Play", "Level - 1", "PlayCostEnergy" })
		{
			Assert.True(Program.Tap(name), name);
			Program.Run(1f);
		}
		return Object.FindObjectOfType<GameController>().tutorialManager;
	}

	/// <summary>
	/// A finger across the shape along the horizontal line at y, from off the shape to off it.
	/// </summary>
	static void Swipe(float y)
	{
		float z = Object.FindObjectOfType<GameController>().boundaryShape.frontZ;
		Program.Touch(GameController.cameraPerspective.WorldToScreenPoint(new Vector3(-3.5f, y, z)),
			GameController.cameraPerspective.WorldToScreenPoint(new Vector3(3.5f, y, z)), 10);
		Program.Run(0.3f);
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
		Swipe(slash.point1.y);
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

		Swipe(-1f);
		Assert.Same(slash, tutorial.currentAction);
		Assert.NotNull(Object.FindObjectOfType<TutorialWrongSlashAsset>());
		Assert.False(DataManager.Instance.IsTutorialCompleted("Slash"));
	}
}
