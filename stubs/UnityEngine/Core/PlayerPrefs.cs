// Stand-in for the Unity engine's runtime: PlayerPrefs, kept in persistentDataPath/PlayerPrefs.txt (one "type<TAB>key<TAB>value" line per key).
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> data;

		/// <summary>
		/// Unity keeps these values in platform stores (the Windows registry, a plist on macOS),
		/// not in a file under persistentDataPath.
		/// </summary>
		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

		// Read from the file on first use.
		static Dictionary<string, object> Data
		{
			get {
				if (data != null) return data;
				data = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath)) {
						string[] f = line.Split('\t');
						if (f.Length != 3) continue;
						string key = Unescape(f[1]), value = Unescape(f[2]);
						if (f[0] == "i" && int.TryParse(value, out int i)) data[key] = i;
						else if (f[0] == "s") data[key] = value;
					}
				return data;
			}
		}

		public static bool HasKey(string key) => Data.ContainsKey(key);
		public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		public static void SetInt(string key, int value) { Data[key] = value; }
		public static void SetString(string key, string value) { Data[key] = value ?? ""; }
		public static void DeleteKey(string key) { Data.Remove(key); }

		/// <summary>
		/// Only Save writes the file here; Unity also saves PlayerPrefs on its own when the
		/// application quits.
		/// </summary>
		public static void Save()
		{
			var sb = new StringBuilder();
			foreach (var pair in Data)
				sb.Append(pair.Value is int ? "i" : "s").Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value.ToString())).Append('\n');
			File.WriteAllText(FilePath, sb.ToString());
		}

		// Unsaved values are dropped, as when the app is killed.
		internal static void Forget() { data = null; }

		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length) {
					c = s[++i];
					c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
				}
				sb.Append(c);
			}
			return sb.ToString();
		}
	}
}
