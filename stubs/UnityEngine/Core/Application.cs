// Stand-in for the Unity engine's runtime: the application and device (paths, platform, scene loading, screen, input, logging, settings).
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum KeyCode { Backspace = 8, Escape = 27 }

	public static class Application
	{
		// UNITY_PERSISTENT_DATA_PATH, else ~/.game-data; created when missing.
		public static string persistentDataPath
		{
			get {
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		// The game runs as its Android build.
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static bool isEditor => false;
		public static string productName => "Game";
		public static int targetFrameRate { get; set; } = -1;
		public static NetworkReachability internetReachability => NetworkReachability.NotReachable;

		// The scene is switched at the end of the current frame (see Host.SceneLoader).
		public static void LoadLevel(string name) => Host.RequestScene(name);
		public static AsyncOperation LoadLevelAsync(string name) => Host.RequestScene(name);

		public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
		// Set by Quit: the player runs no more frames and ends.
		public static bool quitting;
		public static void Quit() { Debug.Log("Application.Quit"); quitting = true; }
	}

	public static class SystemInfo
	{
		public static string operatingSystem = "Android OS 9 / API-28";
	}

	// UNITY_SCREEN_WIDTH x UNITY_SCREEN_HEIGHT, else 1080x1920.
	public static class Screen
	{
		public static int width => Size("UNITY_SCREEN_WIDTH", 1080);
		public static int height => Size("UNITY_SCREEN_HEIGHT", 1920);
		static int Size(string variable, int fallback) => int.TryParse(Environment.GetEnvironmentVariable(variable), out int v) && v > 0 ? v : fallback;
	}

	// No keys and no motion: touches reach the game through the touch asset's stand-in.
	public static class Input
	{
		public static Vector3 acceleration => Vector3.zero;
		public static bool GetKeyDown(KeyCode key) => false;
	}

	public static class QualitySettings
	{
		static int level;
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
	}

	// Log to standard output; warnings prefixed; errors and exceptions to standard error.
	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogFormat(string format, params object[] args) => Console.WriteLine(format, args);
		public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
		public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
		public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}
}
