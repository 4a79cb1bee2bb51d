/*
 * Helpers for picking the app's store alias per platform, building a store link from it and
 * turning a version string into a number, plus the editor settings base type with its default
 * paths and flags. The no-argument GetApplicationMarketURL chains through GetApplicationAlias, so
 * iPhone builds use the alias from OBTAVELSettings while other platforms use the bundle
 * identifier.
 */
using UnityEngine;

namespace OBTAVEL {
    public static class ConstSettings {
        public const string prototypeVersion = "4.5.4";

        public static string GetApplicationAlias() {
            switch (Application.platform) {
                // iPhone builds read the alias from OBTAVELSettings; every other platform falls
                // through to Application.identifier.
                case RuntimePlatform.IPhonePlayer:
                    return OBTAVELSettings.settings.ios_app_alias;
                default:
                    return Application.identifier;
            }
        }

        public static string GetApplicationMarketURL() {
            return GetApplicationMarketURL(GetApplicationAlias());
        }

        public static string GetApplicationMarketURL(string app_alias) {
            // Aliases shorter than two characters, empty included, log an error and give an empty
            // string; app_alias must not be null, since Length is read first.
            if (app_alias.Length < 2) {
                Debug.LogError("ConstSettings: GetApplicationMarketURL( app_alias ) is empty");
                return string.Empty;
            }

            // Platforms other than the three listed, the editor among them, get an empty string,
            // so callers should treat empty as "no store link".
            switch (Application.platform) {
                case RuntimePlatform.Android:
                    return "market://details?id=" + app_alias;
                case RuntimePlatform.IPhonePlayer:
                    return "itms-apps://itunes.apple.com/app/" + app_alias;
                case RuntimePlatform.WSAPlayerX86:
                    return "ms-windows-store:navigate?appid=" + app_alias;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Keeps every digit in order and drops everything else, so "1.2.10" becomes "1210" and
        /// parses to 1210. Null or empty input uses Application.version instead; no digits, or a
        /// value too large for uint, returns 0.
        /// </summary>
        public static uint GetVersionNumber(string version_str = null) {
            if (string.IsNullOrEmpty(version_str)) {
                version_str = Application.version;
            }
            string decimal_str = string.Empty;
            for (int i = 0; i < version_str.Length; i++) {
                if (char.IsDigit(version_str[i])) {
                    decimal_str += version_str[i];
                }
            }
            uint result;
            if (uint.TryParse(decimal_str, out result)) {
                return result;
            } else return 0;
        }
    }

    /// <summary>
    /// These initializers are the values a new instance starts with; EditorOBTAVELSettings creates
    /// its settings object fresh, so it carries exactly these defaults.
    /// </summary>
    public abstract class EditorOBTAVELSettingsData : ScriptableObject {
        public bool storage_target_platform_bundles_streaming = false;
        public bool always_local_url_in_editor = true;
        public bool project_visualisation = true;
        public bool check_version_prototype = true;
        public bool allow_clean_core_dll = true;

        public string path_buffer_bundles = "Assets/BundlesStorage/CompiledBundles";
        public string path_reses_assetbundles = "Assets/BundlesStorage/BundleResources";

        public string name_multilanguage_sounds_folder = "MultiLanguage";
        public string name_nonlanguage_sounds_folder = "NonLanguage";
        public string cis_application_name = string.Empty;
        public string path_game_folder = "Assets/Game";
    }

    /// <summary> The editor settings asset that path_to_editor_settings names. </summary>
    public class EditorSettingsData : EditorOBTAVELSettingsData {}

}
