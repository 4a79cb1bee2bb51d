using OBTAVEL.IAP;
using OBTAVEL.SceneManagement;
using UnityEngine;

namespace OBTAVEL {
    /// <summary> The project's settings asset, Resources/OBTAVELSettings. </summary>
    public class OBTAVELSettings : ScriptableObject {
        const string asset_path = "OBTAVELSettings";

        static OBTAVELSettings instance;

        /// <summary> Loads the asset once, or makes a default instance when there is none. </summary>
        public static OBTAVELSettings settings {
            get {
                if (!instance) {
                    instance = Resources.Load<OBTAVELSettings>(asset_path);
                    if (!instance) instance = CreateInstance<OBTAVELSettings>();
                }
                return instance;
            }
        }

        public bool static_awake_initialization = true;

        public string ios_app_alias = string.Empty;

        public TextFormat locale_text_format = LocalizationTextFormat.Disabled;
        public string locale_text_path = string.Empty;
        /// <summary> The project's languages; the first is the default. </summary>
        public Languages.Language[] languages = { Languages.Language.English };

        public int global_assets_version;

        public ProductProperties[] products_SKU = new ProductProperties[0];
        public string public_key = string.Empty;
        public bool billing_manager_debug;

        public bool async_load;
        public string[] splash_scenes = new string[0];
        public string first_scene_name = string.Empty;
        public float splash_duration;
        public float transition_duration;
        public TransitionMethod transition_method = TransitionMethod.Tween;
    }

    /// <summary> The locale text formats as the settings name them. </summary>
    public static class LocalizationTextFormat {
        /// <summary> Format is not selected: no localization text is loaded. </summary>
        public const TextFormat Disabled = TextFormat.none;
    }
}
