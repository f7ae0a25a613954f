using System;
using System.Collections;
using System.Globalization;
using System.Text;
using UnityEngine;
using TMPro;
using Holoville.HOTween;

namespace Ixtefen
{
	/// <summary>
	/// Shared helpers: time, parsing of the comma lists in the data files, text measuring and small
	/// object tools. The array parsers are also string extensions.
	/// </summary>
	public static class Utils
	{
		static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		const string randomChars = "abcdefghijklmnopqrstuvwxyz0123456789";

		/// <summary>
		/// Waits on the real clock, so it keeps running while timeScale is 0.
		/// </summary>
		public static IEnumerator WaitForSecondsIgnoreTimeScale(float time)
		{
			float end = Time.realtimeSinceStartup + time;
			while (Time.realtimeSinceStartup < end)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Seconds since 1970-01-01 UTC.
		/// </summary>
		public static long GetGMTInSeconds()
		{
			return (long)(DateTime.UtcNow - epoch).TotalSeconds;
		}

		/// <summary>
		/// Splits a duration in seconds: 3725 gives 1 h, 2 min, 5 s. Hours are not capped at 24.
		/// </summary>
		public static void GetTime(long totalSeconds, out int hours, out int minutes, out int seconds)
		{
			hours = (int)(totalSeconds / 3600);
			minutes = (int)(totalSeconds % 3600 / 60);
			seconds = (int)(totalSeconds % 60);
		}

		/// <summary>
		/// Splits a duration in seconds into whole days, hours and minutes: 90061 gives 1, 1, 1.
		/// </summary>
		public static void GetTimeWithDay(long totalSeconds, out int days, out int hours, out int minutes)
		{
			days = (int)(totalSeconds / 86400);
			hours = (int)(totalSeconds % 86400 / 3600);
			minutes = (int)(totalSeconds % 3600 / 60);
		}

		/// <summary>
		/// "x,y" to a Vector2, for example "1.5,-2".
		/// </summary>
		public static Vector2 ParseVector2(string text)
		{
			string[] parts = text.Split(',');
			return new Vector2(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// "3,7" gives {3, 7}; an empty text gives null.
		/// </summary>
		public static int[] ConvertToIntArray(this string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			string[] parts = text.Split(',');
			int[] values = new int[parts.Length];
			for (int i = 0; i < parts.Length; i++)
			{
				values[i] = int.Parse(parts[i]);
			}
			return values;
		}

		public static float[] ConvertToFloatArray(this string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			string[] parts = text.Split(',');
			float[] values = new float[parts.Length];
			for (int i = 0; i < parts.Length; i++)
			{
				values[i] = float.Parse(parts[i], CultureInfo.InvariantCulture);
			}
			return values;
		}

		/// <summary>
		/// "1,0,true" gives {true, false, true}: "1" and "true" (any case) are true.
		/// </summary>
		public static bool[] ConvertToBoolArray(this string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			string[] parts = text.Split(',');
			bool[] values = new bool[parts.Length];
			for (int i = 0; i < parts.Length; i++)
			{
				values[i] = XmlDataHelper.ParseBool(parts[i]);
			}
			return values;
		}

		public static string ConvertToString(bool value)
		{
			return value ? "On" : "Off";
		}

		public static string ConvertToShortString(bool value)
		{
			return value ? "1" : "0";
		}

		public static string RandomUserName()
		{
			return "u" + RandomString(11);
		}

		public static string RandomPassword()
		{
			return RandomString(16);
		}

		static string RandomString(int length)
		{
			StringBuilder sb = new StringBuilder(length);
			for (int i = 0; i < length; i++)
			{
				sb.Append(randomChars[UnityEngine.Random.Range(0, randomChars.Length)]);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Width of the label's text; with useScale, in its parent's units (times its local x scale).
		/// </summary>
		public static float GetTextWidth(TextMeshPro label, bool useScale = false)
		{
			float width = label.preferredWidth;
			return useScale ? width * label.transform.localScale.x : width;
		}

		/// <summary>
		/// Shrinks the font until the text fits the width (in the parent's units); a fitting text is
		/// left as it is.
		/// </summary>
		public static void FitTextToWidth(TextMeshPro label, float width)
		{
			float textWidth = GetTextWidth(label, true);
			if (textWidth > width && width > 0f)
			{
				label.fontSize *= width / textWidth;
			}
		}

		public static void SetPriceString(this string price, TextMeshPro label)
		{
			label.text = price;
		}

		/// <summary>
		/// Tints the sprite to the colour and back once, then calls onComplete.
		/// </summary>
		public static void ShowButtonTwinkleAnim(SpriteRenderer sprite, Color toColor, Action onComplete)
		{
			HOTween.To(sprite, 0.3f, new TweenParms()
				.Prop("color", toColor)
				.Loops(2, LoopType.Yoyo)
				.UpdateType(UpdateType.TimeScaleIndependentUpdate)
				.OnComplete(() => { if (onComplete != null) onComplete(); }));
		}

		public static void SetLayerRecursively(GameObject go, int layer)
		{
			go.layer = layer;
			foreach (Transform child in go.transform)
			{
				SetLayerRecursively(child.gameObject, layer);
			}
		}

		public static void Swap<T>(ref T a, ref T b)
		{
			T tmp = a;
			a = b;
			b = tmp;
		}
	}
}
