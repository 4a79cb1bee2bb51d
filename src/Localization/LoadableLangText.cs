/*
 * Loads a localization text either from a Resources asset or from an http address, parses it with
 * LocalizationText.TryParse and hands the result to a callback. The constructor fixes the final
 * path: it appends the language name unless the format is Obsolete, and for web addresses adds a
 * .json or .xml extension. Load sends web loads through SceneLoaderBase when the active scene has
 * build index 0; otherwise LoadAsync reads Resources synchronously or starts the LoadableObject
 * loading for web paths.
 */
using System.Collections;
using OBTAVEL.SceneManagement;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace OBTAVEL.Localization
{
	public class LoadableLangText : LoadableObject
	{
		public delegate void LoadResult(LocalizationText result, bool successfully, Languages.Language lang);

		/// <summary>
		/// Progress is not measured; it cycles from 0 to 1 once per second of game time.
		/// </summary>
		public override float progress { get { return Mathf.Repeat(Time.time, 1f); } }

		private TextFormat format;
		private Languages.Language target_lang;
		private LoadResult onDone;
		private bool in_resources;

		public LoadableLangText(string path, TextFormat formatFile, LoadResult onDone, Languages.Language target_lang = Languages.Language.None) : base(path)
		{
			if (target_lang != Languages.Language.None && formatFile != TextFormat.Obsolete) { path += target_lang.ToString(); }
			// Any path not starting with "http" is treated as a Resources path and gets no file
			// extension.
			in_resources = !path.StartsWith("http");
			if (!in_resources)
			{
				switch (formatFile)
				{
					case TextFormat.json: path += ".json"; break;
					case TextFormat.xml: path += ".xml"; break;
				}
			}
			identifier = path;
			this.target_lang = target_lang;
			format = formatFile;
			this.onDone = onDone;
		}

		protected override IEnumerator GetInstruction()
		{
			using (WWW downloader = new WWW(identifier))
			{
				yield return downloader;
				while (!downloader.isDone) { yield return null; }
				LocalizationText loaded_text = null;
				bool loaded = false;
				// onDone runs once either way; a download error or an empty body gives
				// successfully false and a null text.
				if (string.IsNullOrEmpty(downloader.error))
				{
					string txt = downloader.text;
					if (!string.IsNullOrEmpty(txt))
					{
						loaded = LocalizationText.TryParse(txt, format, out loaded_text, target_lang.ToString());
					}
				}
				onDone(loaded_text, loaded, target_lang);
			}
		}

		public void Load()
		{
			if (!in_resources)
			{
				if (SceneManager.GetActiveScene().buildIndex == 0)
				{
					SceneLoaderBase.AddLoadable(this);
					base.LoadAsync();
					return;
				}
			}
			LoadAsync();
		}

		public void LoadAsync()
		{
			// Resources loads finish and call onDone before this method returns.
			if (in_resources)
			{
				LocalizationText loaded_text = null;
				bool loaded = false;
				TextAsset asset = Resources.Load<TextAsset>(identifier);
				if (asset)
				{
					loaded = LocalizationText.TryParse(asset.text, format, out loaded_text, target_lang.ToString());
				}
				onDone(loaded_text, loaded, target_lang);
			}
			else
			{
				SetNecessaryAll().LoadAsync();
			}
		}
	}
}
