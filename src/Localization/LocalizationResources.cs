/*
 * Fills the sound tables from Resources: the constructor loads the language-independent clips
 * once, and InitLanguage replaces the language clips with those from the chosen language's folder
 * before announcing that language as loaded.
 */
using System.Linq;
using UnityEngine;

namespace OBTAVEL.Localization
{
	///<summary>Storage for all localization data (from Resources folder) </summary>
	public class LocalizationResources : LocalizationStorage
	{
		const string multilanguage_path = @"Sounds/MultiLanguage/";
		const string nonlanguage_path = @"Sounds/NonLanguage/";

		public LocalizationResources()
		{
			nonlanguage_sounds.Clear();

			AudioClip[] nonlang = Resources.LoadAll<AudioClip>(nonlanguage_path);
			for (int i = 0; i < nonlang.Length; i++)
			{
				AddSound(nonlang[i], nonlanguage_sounds);
			}
		}

		public override void InitLanguage(Languages.Language required_lang)
		{
			language_sounds.Clear();
			// A missing or empty folder loads no clips, yet the language is still reported as
			// ready.
			AudioClip[] lang = Resources.LoadAll<AudioClip>(multilanguage_path + required_lang.ToString() + "/");
			if (Application.isEditor) { Debug.Log(log_prefix + "Init localization resources for " + required_lang.ToString()); }
			for (int j = 0; j < lang.Length; j++)
			{
				AddSound(lang[j], language_sounds);
			}
			SetReadyLanguage(required_lang);
		}
	}
}
