/*
 * Holds global static settings; the build type decides analytics, level unlocking, loading data
 * from documents and test-build status, while the rest are fixed values for layers, paths, scoring
 * and UI sizes.
 */
using UnityEngine;

namespace miraTo {
	public static class Config {
		
		public enum BuildType {
			InternalTest,
			ExternalTest,
			FinalRelease
		}
		
		/// <summary>
		/// Changing this one value switches every derived flag below: only FinalRelease sends
		/// analytics, only InternalTest unlocks all levels and loads data from documents, and any
		/// non-final type counts as a test build.
		/// </summary>
		public static BuildType BUILD_TYPE = BuildType.FinalRelease;
		
		public static bool SEND_ANALYTICS_DATA {
			get { return BUILD_TYPE == BuildType.FinalRelease;}
		}
		public static bool ALL_LEVELS_IS_UNLOCKED {
			get {return BUILD_TYPE == BuildType.InternalTest;}
		}
		
		public static bool LOAD_DATA_FROM_DOCUMENTS {
			get {return BUILD_TYPE == BuildType.InternalTest;}
		}
		
		public static bool TestBuild {
			get {return BUILD_TYPE != BuildType.FinalRelease;}
		}
		
		public static bool FORCE_TO_USE_LOCAL_GAME_DATA = false;
		
		public static bool TEST_ADS = false;
		public static bool THIS_UPDATE_HAS_NEW_ROADBLOCK = true;
		
		
		public static string appStoreId = "YOUR_APP_STORE_ID";
		public static string googlePlayId = "YOUR_GOOGLE_PLAY_ID";
		
		public static float decalDistanceFromShape = 0.0001f;
		public static float pixelToPointRatio = 0.01f;
		public static int maxScore = 25000;
		public static int totalLevel = 160;
		public static int levelExitEnergyLose = 1;
		
		public static int tweenIdGame = 100;
		
		/// <summary>
		/// Width of dash line without magnification.
		/// </summary>
		public static float dashlineThickness = Screen.width / 25f;
		
		
		/// <summary>
		/// Layer and sorting-layer names are matched by string, so they must equal the names
		/// defined in the project's Unity settings.
		/// </summary>
		public static string layerName3D = "3D";
		public static string layerName3DFront = "3D Front";
		public static string layerNameUI = "UI";
		public static string sortinglayerNameGameGUI = "Game GUI";
		public static string sortingLayerNameGUI = "GUI";
		public static string sortingLayerNameBackground = "Background";
		public static string profilePictureCachePath = "Cache/ProfilePics/";
		public static int profilePictureExpireDays = 3;
		
		public static float uiContentMargin = 0.2f;
		public static string rawDataPath = "Assets/_RawData/";
		public static string levelDataFilename = "LevelData";
		public static string gameSettingsFilename = "GameSettings";
		
	}
}
