/*
 * Holds the editor settings object in a static field that the static constructor fills on first
 * access. Init goes through CreateAsset, which returns a new ScriptableObject instance, so
 * settings always starts at the EditorOBTAVELSettingsData defaults and each Init call replaces it.
 */
using UnityEngine;

namespace OBTAVEL {
    public static class EditorOBTAVELSettings {

        public const string path_to_editor_settings = "Assets/OBTAVEL/Editor/EditorSettingsData.asset";
        public const string path_sounds_in_resources = "Assets/Resources/Sounds";

        public static EditorOBTAVELSettingsData settings;

        static EditorOBTAVELSettings() {
            Init();
        }

        internal static void Init() {
            settings = CreateAsset<EditorSettingsData>(path_to_editor_settings, typeof(EditorSettingsData).Name);
        }

        internal static T CreateAsset<T>(string path, string typeName) 
        where T : ScriptableObject {
            return ScriptableObject.CreateInstance<T>();
        }
    }
}
