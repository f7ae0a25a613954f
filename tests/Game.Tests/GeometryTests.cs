using System.Collections.Generic;
using miraTo;
using UnityEngine;
using Xunit;

public class GeometryTests
{
	/// <summary>
	/// The Game scene's pieces that BoundaryShape.Init reads: the perspective camera, the asset
	/// manager's materials for the level's shape preset, and the controller (not started).
	/// </summary>
	static BoundaryShape LevelOneShape(out GameController controller)
	{
		DataManager data = TestSetup.NewGame();
		LevelData level = data.GetLevelData("Main", 1);
		ShapeSettingsData preset = data.GetShapeSettings(level.shape.presetId);
		GameController.cameraPerspective = new GameObject("Camera").AddComponent<Camera>();

		GameObject assetsObject = new GameObject("Asset Manager");
		assetsObject.SetActive(false);
		AssetManager assets = assetsObject.AddComponent<AssetManager>();
		var materials = new List<AssetManager.MaterialAsset>();
		foreach (string name in new[] { "Shape Path", "Shape Path Cap", preset.materialName, preset.materialName + "-Low", preset.insideMaterialName, preset.insideMaterialName + "-Low" })
			materials.Add(new AssetManager.MaterialAsset { name = name, obj = new Material { name = name } });
		TestSetup.Set(assets, "materials", materials);
		TestSetup.Set(assets, "textures", new List<AssetManager.Texture2DAsset> { new AssetManager.Texture2DAsset { name = "Shape Path Cap", obj = new Texture2D(4, 4) } });
		TestSetup.Set(assets, "gameObjects", new List<AssetManager.GameObjectAsset>());
		TestSetup.Set(assets, "stars", new List<AssetManager.StarAsset>());
		assetsObject.SetActive(true);

		GameObject game = new GameObject("Game Controller");
		game.SetActive(false);
		controller = game.AddComponent<GameController>();
		BoundaryShape shape = new GameObject("Boundary Shape").AddComponent<BoundaryShape>();
		shape.Init(controller, assets, level);
		return shape;
	}

	/// <summary>
	/// Level 1 is the square (-2,-2)..(2,2): a slash along y = 0.5 leaves the lower 4 x 2.5.
	/// </summary>
	[Fact]
	public void SlashAcrossTheShapeCutsItInTwoAndAMissCutsNothing()
	{
		GameController controller;
		BoundaryShape shape = LevelOneShape(out controller);
		var hits = new List<IntersectionPoint>();
		shape.GetSegmentIntersectionPoints(new Vector2(-5f, 0.5f), new Vector2(5f, 0.5f), ref hits);
		Assert.Equal(2, hits.Count);

		ShapePoint[] first, second;
		bool isRightOfCut;
		Assert.True(shape.GetSlices(hits[0], hits[1], out first, out second, out isRightOfCut));
		Assert.Equal(10f, Math.ShapeArea(first), 3);   // the piece holding the first corner, (-2,-2)
		Assert.Equal(6f, Math.ShapeArea(second), 3);
		shape.CreateSlice(new Vector2(hits[0].x, hits[0].y), new Vector2(hits[1].x, hits[1].y), ref first, ref second,
			true, Vector3.zero, Vector3.zero, Vector3.zero, new Plane[0], true, isRightOfCut);
		Assert.Equal(10f, shape.currentArea, 3);
		Assert.Equal(0.625f, shape.areaPercentage, 3);

		hits.Clear();
		shape.GetSegmentIntersectionPoints(new Vector2(-5f, 3f), new Vector2(5f, 3f), ref hits);
		Assert.Empty(hits);
	}

	/// <summary>
	/// A star as its prefab is made (a model child whose mesh gives the radius) runs to the right
	/// edge frame by frame and comes back inside.
	/// </summary>
	[Fact]
	public void StarMovingTowardAnEdgeBouncesBackInside()
	{
		GameController controller;
		BoundaryShape shape = LevelOneShape(out controller);
		GameObject prefab = new GameObject("Star");
		prefab.SetActive(false);
		GameObject model = new GameObject("model");
		model.transform.parent = prefab.transform;
		model.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { new Vector3(-0.2f, -0.2f, -0.2f), new Vector3(0.2f, 0.2f, 0.2f) } };
		model.AddComponent<MeshRenderer>();
		Star star = prefab.AddComponent<Star>();
		TestSetup.Set(star, "_parts", new GameObject[1]);
		TestSetup.Set(star, "_speed", 5f);
		prefab.SetActive(true);
		star.Init(controller, shape, shape.starContainer, new Vector2(1f, 0f), 0f, null, false, 1f);

		for (int i = 0; i < 40 && star.velocity.x > 0; i++) Host.Frame(0.05f);

		Assert.Equal(-5f, star.velocity.x, 3);
		Assert.True(star.position.x <= 2f - star.radius, "star at " + star.position.x);
		Assert.True(Math.PointInPolygon(star.position, shape.shapePoints));
	}

	/// <summary>
	/// Level 1's target is 50% left. Slash, time, cut-away area beyond the target and combo each
	/// score, floored at 0 and the combo capped; 3 stars from 15000, 2 from 8750.
	/// </summary>
	[Fact]
	public void ScoreAndStarsOfALevelResult()
	{
		LevelSettings settings = TestSetup.NewGame().GetLevelData("Main", 1).settings;
		System.Func<int, float, float, int, int[]> result = (slashes, seconds, left, combo) =>
		{
			int slash, time, percent, comboScore;
			Math.CalculateScore(slashes, seconds, left, combo, settings, LevelMode.Casual, out slash, out time, out percent, out comboScore);
			return new[] { slash, time, percent, comboScore, Math.CalculateLevelStar(slash + time + percent + comboScore) };
		};

		Assert.Equal(new[] { 10000, 4500, 2000, 5000, 3 }, result(1, 5f, 0.3f, 8));
		Assert.Equal(new[] { 8000, 3000, 500, 1000, 2 }, result(3, 20f, 0.45f, 2));
		Assert.Equal(new[] { 0, 0, 0, 0, 1 }, result(12, 60f, 0.6f, 0));
	}
}
