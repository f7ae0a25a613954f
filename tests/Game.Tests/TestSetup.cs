using System;
using System.IO;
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
		Host.Reset();
		Set(typeof(DataManager), "_instance", null);
		Set(typeof(OnlineParams), "instance", null);
		foreach (Type events in new[] { typeof(EventManager), typeof(GSEventManager) })
			foreach (FieldInfo f in events.GetFields(Hidden))
				if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);
		GameObject main = new GameObject("Main");
		main.AddComponent<MainTimer>();
		main.AddComponent<MainController>();
		return DataManager.Instance;
	}

	/// <summary>
	/// Sets a field the game's scene or its own code would set (static when target is a Type).
	/// </summary>
	public static void Set(object target, string field, object value)
	{
		Type type = target as Type ?? target.GetType();
		type.GetField(field, Hidden).SetValue(target is Type ? null : target, value);
	}

	public static object Call(object target, string method, params object[] args)
	{
		Type type = target as Type ?? target.GetType();
		return type.GetMethod(method, Hidden).Invoke(target is Type ? null : target, args);
	}

	public static object Get(object target, string field)
	{
		Type type = target as Type ?? target.GetType();
		return type.GetField(field, Hidden).GetValue(target is Type ? null : target);
	}
}
