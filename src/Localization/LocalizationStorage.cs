/*
 * Base for localization stores that keep two sound tables keyed by lower-cased clip name, one for
 * the current language and one shared by all languages. Subclasses fill the tables in InitLanguage
 * and finish with SetReadyLanguage so loaded_lang updates and OnLanguageLoaded fires. Lookups
 * lower-case the requested name, so "Click" and "click" find the same clip.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OBTAVEL.Localization
{
	///<summary>Base class for storing localization files. Use it to store sound files as well  </summary>
	public abstract class LocalizationStorage
	{
		protected const string log_prefix = "LocalizationManager: ";
		protected internal Dictionary<string, AudioClip> language_sounds = new Dictionary<string, AudioClip>();
		protected internal Dictionary<string, AudioClip> nonlanguage_sounds = new Dictionary<string, AudioClip>();

		protected Languages.Language loaded_lang;
		///<summary>Called when new language ready.</summary>
		public event Action<Languages.Language> OnLanguageLoaded;
		///<summary> Initialize language for every sound file used in the game, that depend on selected language </summary>		
		public abstract void InitLanguage(Languages.Language required_lang);
		public Languages.Language GetLoadedLang() { return loaded_lang; }
		///<summary> Announce OnLanguageLoaded event </summary>
		///<value> New language's tag.</value>
		protected void SetReadyLanguage(Languages.Language lang)
		{
			// Updated before listeners run, so GetLoadedLang inside a handler already returns the
			// new language.
			loaded_lang = lang;
			if (OnLanguageLoaded != null) { OnLanguageLoaded(lang); }
		}

		public void AddSound(AudioClip clip, Dictionary<string, AudioClip> list)
		{
			// A second clip whose lower-cased name is already present is logged and skipped; the
			// first clip stays.
			try
			{
				list.Add(clip.name.ToLower(), clip);
			}
			catch (System.ArgumentException ae)
			{
				Debug.LogError(log_prefix + "Can't add sound [" + clip.name + "]" + "\n" + ae);
			}
		}
		///<summary> Tries to find sound with specific key in language sounds. </summary>		
		public bool TryGetSoundLang(string name, out AudioClip result)
		{
			name = name.ToLower();
			return language_sounds.TryGetValue(name, out result);
		}
		///<summary> Tries to find sound with specific key in non language sounds. </summary>		
		public bool TryGetSoundNonLang(string name, out AudioClip result)
		{
			name = name.ToLower();
			return nonlanguage_sounds.TryGetValue(name, out result);
		}
	}
}
