/*
 * Static front end for localization: a caller-supplied LocalizationStorage handles the language
 * and sounds, while text is loaded separately into localization_text. Initialize must run first,
 * since most other members dereference storage. When storage reports a loaded language, the
 * subscribed handlers load matching text and save the language setting; a failed text load falls
 * back to English once if no text has loaded yet.
 */
using System;
using OBTAVEL.Localization;
using UnityEngine;

namespace OBTAVEL {
    public static class LocalizationManager {
        
        public static LocalizationText localization_text { get; private set; }
        public static LocalizationStorage storage { get; private set; }

        public static Languages.Language loaded_text_lang {
            get { return localization_text != null 
                ? localization_text.loaded_lang 
                : Languages.Language.None; }
        }

        /// <summary>
        /// Forwards subscriptions to the storage's own event, so it needs storage set by Initialize
        /// first.
        /// </summary>
        public static event Action<Languages.Language> OnLanguageLoaded {
            add { storage.OnLanguageLoaded += value; }
            remove { storage.OnLanguageLoaded -= value; }
        }

        internal const string log_prefix = "LocalizationManager: ";
        
        /// <summary> Initalize by using custom LocalizationStorage handler </summary>
        public static void Initialize(LocalizationStorage storage_handler) {
            storage = storage_handler;
            // Handlers are attached before InitLanguage so the very first language load already
            // reaches them.
            storage.OnLanguageLoaded += InitLanguageText;
            storage.OnLanguageLoaded += Languages.SaveSetting;
            
            Languages.Language def_lang = Languages.DetectLanguage();
            storage.InitLanguage(def_lang);
        }
        
        /// <summary> Init localization text and storage with language </summary>
        public static void SetLanguage(Languages.Language lang) {
            // Asking for the loaded language does nothing; an unavailable language only logs an
            // error and keeps the current one.
            if (storage.GetLoadedLang() == lang) return;
            
            if (Languages.IsAvailable(lang)) {
                storage.InitLanguage(lang);
            } else {
                Debug.LogError("Language are not available for project "+lang);
            }
        }

        public static Languages.Language GetLanguage() {
            return storage.GetLoadedLang();
        }

        /// <summary>
        /// Returns early when text is disabled, when that language's text is already loaded, or
        /// when the language isn't available; otherwise starts a LoadableLangText whose result
        /// arrives in ResultLoadTextHandler.
        /// </summary>
        public static void InitLanguageText(Languages.Language lang) {
            if (OBTAVELSettings.settings.locale_text_format == 
                    LocalizationTextFormat.Disabled) return;

            if (localization_text != null && localization_text.loaded_lang == lang) return;

            if (!Languages.IsAvailable(lang)) return;

            new LoadableLangText(
                OBTAVELSettings.settings.locale_text_path,
                OBTAVELSettings.settings.locale_text_format,
                ResultLoadTextHandler, lang)
                .Load();
        }

        /// <summary>
        /// On failure with no text loaded yet, it retries once with English; if English itself
        /// fails, or earlier text exists, it logs a warning and keeps whatever text is there, so
        /// the retry cannot repeat.
        /// </summary>
        static void ResultLoadTextHandler(LocalizationText result, bool successfully, Languages.Language lang) {
            if (successfully) {
                localization_text = result;
                localization_text.loaded_lang = lang;
            } else {
                if (localization_text == null && lang != Languages.Language.English) {
                    InitLanguageText(Languages.Language.English);
                }
                else {
                    Debug.LogWarning(log_prefix + "Text file for "+lang+" not found !");
                }
            }
        }

        /// <summary> Get localized text in current language </summary>
        public static string GetString(string key) {
            // Returns LocalizationText.empty rather than throwing while no text has loaded,
            // logging which of the two causes applies.
            if (localization_text == null) {
                if (OBTAVELSettings.settings.locale_text_format == LocalizationTextFormat.Disabled) {
                    Debug.LogError(log_prefix + "Localization Text format is not selected! You can select format in Window/OBTAVELSettings/Resource. Impossible to get a string [" + key + "].");
                }
                else {
                    Debug.LogError(log_prefix + "Impossible to get a string [" + key + "]. LocalizationText is empty now!");
                }
                return LocalizationText.empty;
            }
            return localization_text[key];
        }

        /// <summary> Add sound in database</summary>
        public static void AddSound(AudioClip clip, bool multilanguage) {
            storage.AddSound(clip, 
                    multilanguage ? storage.language_sounds : storage.nonlanguage_sounds);
        }

        /// <summary> Get sound from loaded database </summary>
        public static AudioClip GetSound(string name) {
            AudioClip clip;
            // A language-specific sound wins over a non-language sound with the same name.
            if (storage.TryGetSoundLang(name, out clip)) return clip;
            if (storage.TryGetSoundNonLang(name, out clip)) return clip;

            Debug.LogError(log_prefix + "Sound [" + name + "] not found!");
            return null;
        }

        [Obsolete("Use AddSound instead", true)]
        public static void LoadSoundByName(string name, bool multilanguage, 
                                           string folder, string path = "Sounds/") {            
        }
    }
}
