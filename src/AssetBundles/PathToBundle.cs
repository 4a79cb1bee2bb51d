using UnityEngine;
using System;
using System.IO;

namespace OBTAVEL.AssetBundles
{
	[Serializable]
	public class PathToBundle
	{
		public const string postfix_bundles = "Bundles";

		public const string osx_standalone_unified = "StandaloneOSX";
		public const string windows_standalone_unified = "StandaloneWindows";
		public const string android_unified = "Android";
		public const string ios_unified = "iOS";

		public string prefix;
		public string postfix;

		public PathToBundle(string postfix)
		{
			this.prefix = string.Empty;
			this.postfix = postfix;
		}

		public PathToBundle(string prefix, string postfix)
		{
			this.prefix = prefix;
			this.postfix = postfix;
		}

		/// <summary>
		/// Uses the running platform's folder, and the global assets version from settings as the
		/// version folder.
		/// </summary>
		public string Path(Languages.Language lang = Languages.Language.None)
		{
			return Path(lang, GetPlatformFolderName(), OBTAVELSettings.settings.global_assets_version.ToString());
		}

		public string Path(string version_folder, Languages.Language lang = Languages.Language.None)
		{
			return Path(lang, GetPlatformFolderName(), version_folder);
		}

		/// <summary>
		/// Gets the path to bundles.
		/// </summary>
		/// <returns>The path to bundles.</returns>
		/// <param name="lang">If set to anything except null will be added to path.</param>
		/// <param name="platform_folder">Platform folder.</param>
		/// <param name="version_folder">Version folder.</param>
		public string Path(Languages.Language lang, string platform_folder, string version_folder, bool editor_local = true)
		{
			string path;

			// In the editor, with always_local_url_in_editor set, the local buffer folder is used.
			// The prefix and the version are ignored there.
			if (editor_local && Application.isEditor && EditorOBTAVELSettings.settings.always_local_url_in_editor)
				path = EditorOBTAVELSettings.settings.path_buffer_bundles + System.IO.Path.DirectorySeparatorChar + platform_folder + System.IO.Path.DirectorySeparatorChar;
			else
			{
				// With no prefix the path points into StreamingAssets, and the version folder is
				// never added.
				if (string.IsNullOrEmpty(prefix))
					path = streamingFolder + platform_folder + System.IO.Path.DirectorySeparatorChar;
				else
				{
					path = prefix + platform_folder + System.IO.Path.DirectorySeparatorChar;

					if (!string.IsNullOrEmpty(version_folder))
						path += version_folder + System.IO.Path.DirectorySeparatorChar;
				}
			}

			// The lowercased language name is joined straight to postfix with no separator. For
			// example, prefix "P/", platform "AndroidBundles", version "3", postfix "menu" and a
			// language Xx give "P/AndroidBundles/3/xxmenu" where '/' is the separator.
			if (lang != Languages.Language.None)
				path += lang.ToString().ToLower();

			return path + postfix;
		}

		public static string GetPlatformFolderName()
		{
			return GetPlatformFolderName(Application.platform);
		}

		/// <summary>
		/// Gets the platform folder name depending on Application.Platform. Or by parameter.
		/// Own name folder with Asset Bundles will be combined from platform and target scene arrays.
		/// </summary>
		/// <returns>The platform folder name (Platform + "Bundles").</returns>
		public static string GetPlatformFolderName(RuntimePlatform platform)
		{
			// Editor and player on the same desktop OS share one folder. Any other platform uses
			// its enum name, so WebGLPlayer gives "WebGLPlayerBundles".
			switch (platform)
			{
				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.OSXPlayer:
					return osx_standalone_unified + postfix_bundles;

				case RuntimePlatform.WindowsPlayer:
				case RuntimePlatform.WindowsEditor:
					return windows_standalone_unified + postfix_bundles;

				case RuntimePlatform.Android:
					return android_unified + postfix_bundles;

				case RuntimePlatform.IPhonePlayer:
					return ios_unified + postfix_bundles;

				default:
					return platform + postfix_bundles;
			}
		}

		/// <summary>
		/// Ends with the separator so a folder name can be appended directly.
		/// </summary>
		public static string streamingFolder
		{ get { return Application.streamingAssetsPath + System.IO.Path.DirectorySeparatorChar; } }
	}
}
