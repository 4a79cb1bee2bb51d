using System;
using UnityEngine;

namespace OBTAVEL {
	/// <summary> The project's languages and the player's choice of one. </summary>
	public static class Languages {
		/// <summary> Names match UnityEngine.SystemLanguage, so the system language maps by name. </summary>
		public enum Language { None, English, Russian, German, French, Spanish, Italian, Portuguese, Chinese, Japanese, Korean, Ukrainian, Turkish }

		const string language_pref = "OBTAVEL:Language";

		/// <summary> The saved choice or else the system language, each when the project has it, else the project's first language. </summary>
		public static Language DetectLanguage() {
			Language lang;
			if (Enum.TryParse(PlayerPrefs.GetString(language_pref), out lang) && IsAvailable(lang)) return lang;
			if (Enum.TryParse(Application.systemLanguage.ToString(), out lang) && IsAvailable(lang)) return lang;
			var languages = OBTAVELSettings.settings.languages;
			return languages.Length > 0 ? languages[0] : Language.None;
		}

		/// <summary> Keeps the choice in PlayerPrefs. </summary>
		public static void SaveSetting(Language lang) {
			PlayerPrefs.SetString(language_pref, lang.ToString());
			NextFrameCall.SavePrefs();
		}

		public static bool IsAvailable(Language lang) {
			return Array.IndexOf(OBTAVELSettings.settings.languages, lang) >= 0;
		}

		/// <summary> The language in use: the saved choice, else the detected one. </summary>
		public static Language GetLanguage() {
			return DetectLanguage();
		}
	}
}
