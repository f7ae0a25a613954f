using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Screen size in world units of the main camera's orthographic view, and the Android API level.
/// </summary>
public static class Device
{
	/// <summary>
	/// The full height the orthographic main camera shows: twice its orthographicSize.
	/// </summary>
	public static float orthoScreenHeight
	{
		get { return Camera.main.orthographicSize * 2f; }
	}

	/// <summary>
	/// The height scaled by the screen's aspect ratio.
	/// </summary>
	public static float orthoScreenWidth
	{
		get { return orthoScreenHeight * Screen.width / Screen.height; }
	}

	/// <summary>
	/// The API level in SystemInfo.operatingSystem ("... API-26 ..."), or 0 when it names none.
	/// </summary>
	public static int GetAndoridSDKLevel()
	{
		Match match = Regex.Match(SystemInfo.operatingSystem ?? string.Empty, @"API-(\d+)");
		return match.Success ? int.Parse(match.Groups[1].Value) : 0;
	}
}
