// Stand-in for the Unity engine's runtime: the social platform (never signed in) and the Android Java bridge (calls answer defaults).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		class Platform : ISocialPlatform, ILocalUser
		{
			public ILocalUser localUser => this;
			public bool authenticated => false;
			public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
		}

		static readonly Platform platform = new Platform();

		public static ISocialPlatform Active => platform;
		public static ILocalUser localUser => platform;
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback?.Invoke(false);
		public static void ShowAchievementsUI() { }
	}

	public class AndroidJavaObject
	{
		/// <summary>
		/// Every call here returns default(T) without reaching Java, whereas on Android Unity
		/// invokes the named static Java method.
		/// </summary>
		public T CallStatic<T>(string methodName, params object[] args) => default(T);
		public void CallStatic(string methodName, params object[] args) { }
	}

	public class AndroidJavaClass : AndroidJavaObject { }
}
