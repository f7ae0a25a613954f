// Stand-in for the I2 Localization asset: terms come from Resources "Localization/Terms" (term, language code, text; tab separated).
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		static List<string> codes, names;
		static Dictionary<string, string> texts;	// "code\tterm" -> text
		static string code;

		static void Load() {
			if (texts != null) return;
			codes = new List<string>(); names = new List<string>(); texts = new Dictionary<string, string>();
			TextAsset asset = Resources.Load<TextAsset>("Localization/Terms");
			foreach (string line in (asset != null ? asset.text : "").Split('\n')) {
				string[] f = line.TrimEnd('\r').Split('\t');
				if (f.Length < 3 || f[0].StartsWith("#")) continue;
				if (f[0] == "@language") { codes.Add(f[1]); names.Add(f[2]); }
				else texts[f[1] + "\t" + f[0]] = f[2];
			}
			code = PlayerPrefs.GetString("I2 Language", codes.Count > 0 ? codes[0] : "");
		}

		public static string CurrentLanguageCode {
			get { Load(); return code; }
			set { Load(); if (codes.Contains(value)) { code = value; PlayerPrefs.SetString("I2 Language", value); } }
		}

		public static string CurrentLanguage {
			get { Load(); int i = codes.IndexOf(code); return i < 0 ? "" : names[i]; }
		}

		// A term missing in the current language falls back to the first (default) language, then to "".
		public static string GetTermTranslation(string term, bool fixForRTL = true, int maxLineLengthForRTL = 0) {
			Load();
			string text;
			if (texts.TryGetValue(code + "\t" + term, out text)) return text;
			if (codes.Count > 0 && texts.TryGetValue(codes[0] + "\t" + term, out text)) return text;
			return "";
		}
	}
}
