using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The game keeps its state in statics (the engine's objects, DataManager, PlayerPrefs): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestSetup
{
	const BindingFlags Hidden = BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	/// <summary>
	/// A fresh engine and an empty data folder of the test's own, as on a new device.
	/// </summary>
	public static string NewDevice()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
		Host.Reset();
		return dir;
	}

	public static DataManager NewGame()
	{
		NewDevice();
		return StartGame();
	}

	/// <summary>
	/// The game started anew on the same device: a fresh engine, the game's singletons and event
	/// listeners forgotten, then the first scene's root (MainTimer before MainController, as there).
	/// </summary>
	public static DataManager StartGame()
	{
		Forget();
		GameObject main = new GameObject("Main");
		main.AddComponent<MainTimer>();
		main.AddComponent<MainController>();
		return DataManager.Instance;
	}

	/// <summary>
	/// The game started anew on the same device as the player starts it: the start's own first scene, run for a second.
	/// </summary>
	public static void StartPlayer()
	{
		Forget();
		Scenes.Start();
		Program.Run(1f);
	}

	static void Forget()
	{
		Host.Reset();
		Set(typeof(DataManager), "_instance", null);
		Set(typeof(OnlineParams), "instance", null);
		Set(typeof(SceneManager), "sceneArguments", null);
		((System.Collections.IDictionary)Get(typeof(AchievementManager), "achievementDataByPlayerId")).Clear();
		Set(typeof(AchievementManager), "currentAchievementData", null);
		foreach (Type events in new[] { typeof(EventManager), typeof(GSEventManager) })
			foreach (FieldInfo f in events.GetFields(Hidden))
				if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);
	}

	/// <summary>
	/// Taps each named object in turn, as a user would, a second apart.
	/// </summary>
	public static void Tap(params string[] names)
	{
		foreach (string name in names)
		{
			Assert.True(Program.Tap(name), name);
			Program.Run(1f);
		}
	}

	public static bool Opened(string popup)
	{
		return GameObject.Find("Popup - " + popup) != null;
	}

	/// <summary>
	/// A finger across the shape in play along the line at `at` (horizontal or vertical), from off the shape to off it.
	/// </summary>
	public static void Swipe(bool horizontal, float at, int frames = 10)
	{
		float z = UnityEngine.Object.FindObjectOfType<GameController>().boundaryShape.frontZ;
		Func<float, Vector2> screen = s => GameController.cameraPerspective.WorldToScreenPoint(new Vector3(horizontal ? s : at, horizontal ? at : s, z));
		Program.Touch(screen(-3.5f), screen(3.5f), frames);
		Program.Run(0.3f);
	}

	/// <summary>
	/// A thin slice off the shape's side with the most room from the (moving) stars, once they are clear of it.
	/// </summary>
	public static void SliceOffEdge(GameController game)
	{
		var points = game.boundaryShape.shapePoints;
		Cut(game, false, 1f, (false, points.Max(p => p.x) - 0.2f), (false, points.Min(p => p.x) + 0.2f),
			(true, points.Max(p => p.y) - 0.2f), (true, points.Min(p => p.y) + 0.2f));
	}

	/// <summary>
	/// Swipes the one of these lines (horizontal or vertical, at) with the most room between it and the (moving) stars,
	/// once that is over `room` with the stars all on one side of it (or, `apart`, on both).
	/// </summary>
	public static void Cut(GameController game, bool apart, float room, params (bool horizontal, float at)[] lines)
	{
		Func<(bool horizontal, float at), float> clear = line =>
		{
			float[] off = game.stars.Select(s => (line.horizontal ? s.position.y : s.position.x) - line.at).ToArray();
			return (off.Any(d => d > 0f) && off.Any(d => d < 0f)) == apart ? off.Min(d => Mathf.Abs(d)) : 0f;
		};
		for (int i = 0; i < 1000; i++)
		{
			var best = lines.OrderByDescending(clear).First();
			if (clear(best) > room)
			{
				Swipe(best.horizontal, best.at, 4);
				return;
			}
			Program.Run(0.03f);
		}
		Assert.Fail("No line clear of the stars");
	}

	// Fields and methods the game's scenes or its own code set and call (static ones when target is a Type).
	public static void Set(object target, string field, object value) { TypeOf(target).GetField(field, Hidden).SetValue(Instance(target), value); }
	public static object Get(object target, string field) { return TypeOf(target).GetField(field, Hidden).GetValue(Instance(target)); }
	public static object Call(object target, string method, params object[] args) { return TypeOf(target).GetMethod(method, Hidden).Invoke(Instance(target), args); }
	static Type TypeOf(object target) { return target as Type ?? target.GetType(); }
	static object Instance(object target) { return target is Type ? null : target; }
}
