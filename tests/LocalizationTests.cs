/*
 * Tests localization through a shared fixture. The fixture writes json, xml and csv texts and
 * empty placeholder sound files into a Resources folder beside the test binaries. It then
 * initializes LocalizationManager twice and records what each run returned. The tests read those
 * recorded values and change the shared settings (text format, path, language list, saved
 * language), then put the json path or English back afterwards. One test serves texts from a local
 * HttpListener to check loading from a URL, both on a plain language change and from a loadable
 * that runs during a scene switch.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using OBTAVEL;
using OBTAVEL.Localization;
using OBTAVEL.SceneManagement;
using UnityEngine;
using Xunit;
using Language = OBTAVEL.Languages.Language;

namespace Tests
{
	/// <summary>
	/// Writes the texts and placeholder sounds into Resources, then initializes localization twice:
	/// with the text format Disabled, and with json while the saved language (Russian) has no text.
	/// </summary>
	public class LocalizationFixture
	{
		/// <summary>
		/// Filled while the text format is still unset: the string that GetString returned and the
		/// log output captured during that call.
		/// </summary>
		public string disabled_string, disabled_logs, hello;
		/// <summary>
		/// detected is what DetectLanguage returns after the second initialization, and
		/// text_language is the language whose text was actually loaded. They differ because
		/// Russian has no json file.
		/// </summary>
		public Language detected, text_language;

		public LocalizationFixture()
		{
			World.Boot();
			// Each format gets one file. The json file holds English only, the xml file German
			// only, and the csv file has English and French columns with commas inside quoted
			// texts, which must be read back whole.
			Write("Texts/json/English.json", "{\"data\":[{\"key\":\"hello\",\"text\":\"Hello\"}]}");
			Write("Texts/xml/German.xml", "<LocalizationText><data><String key=\"hello\" text=\"Hallo\" /></data></LocalizationText>");
			Write("Texts/csv/Locale.csv", "Keys,English,French\nhello,\"Hello, you\",\"Bonjour, toi\"\n");
			// The sound files are empty. NonLanguage holds clips shared by every language, and
			// MultiLanguage/<language> holds per-language clips, so "voice" exists for both
			// English and Russian.
			foreach (string sound in new[] { "NonLanguage/click", "NonLanguage/voice", "MultiLanguage/English/voice", "MultiLanguage/Russian/voice" })
				Write("Sounds/" + sound + ".wav", "");
			var settings = OBTAVELSettings.settings;
			// Spanish and Italian must be in this list for the HTTP test's SetLanguage calls to be
			// accepted. Japanese is left out so that SetLanguage rejects it.
			settings.languages = new[] { Language.English, Language.Russian, Language.German, Language.French, Language.Spanish, Language.Italian };
			// Saving Russian before Initialize is what makes DetectLanguage return Russian later.
			Languages.SaveSetting(Language.Russian);
			// The first initialization runs with the text format Disabled. GetString then yields
			// "####" and logs that no format is selected.
			LocalizationManager.Initialize(new LocalizationResources());
			// World.Logs returns the log text produced while the lambda runs.
			disabled_logs = World.Logs(() => disabled_string = LocalizationManager.GetString("hello"));
			UseText(TextFormat.json, "Texts/json/");
			LocalizationManager.Initialize(new LocalizationResources());
			detected = Languages.DetectLanguage();
			text_language = LocalizationManager.loaded_text_lang;
			hello = LocalizationManager.GetString("hello");
		}

		/// <summary>
		/// Resolves the path under AppContext.BaseDirectory/Resources. Missing folders are created
		/// and any existing file is overwritten.
		/// </summary>
		public static void Write(string path, string content)
		{
			path = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, content);
		}

		/// <summary>
		/// Sets the format and the path together. For json and xml the path is a folder prefix. For
		/// csv (TextFormat.Obsolete) it is the file path without its extension, e.g.
		/// "Texts/csv/Locale".
		/// </summary>
		public static void UseText(TextFormat format, string path)
		{
			OBTAVELSettings.settings.locale_text_format = format;
			OBTAVELSettings.settings.locale_text_path = path;
		}
	}

	/// <summary>
	/// With IClassFixture the fixture is built once and shared by every test here. Its recorded
	/// values therefore reflect startup, not the changes later tests make.
	/// </summary>
	public class LocalizationTests : WorldTest, IClassFixture<LocalizationFixture>
	{
		readonly LocalizationFixture fixture;

		public LocalizationTests(LocalizationFixture fixture) { this.fixture = fixture; }

		[Fact]
		public void InitializeLoadsTextOrFallsBackToEnglish()
		{
			// "####" is what GetString returns whenever no text is available.
			Assert.Equal("####", fixture.disabled_string);
			Assert.Contains("Localization Text format is not selected", fixture.disabled_logs);
			Assert.Equal(Language.Russian, fixture.detected);
			Assert.Equal(Language.English, fixture.text_language);
			Assert.Equal("Hello", fixture.hello);
			string logs = World.Logs(() => Assert.Equal("####", LocalizationManager.GetString("missing")));
			Assert.Contains("Text with key 'missing'", logs);
		}

		[Theory]
		[InlineData(TextFormat.xml, "Texts/xml/", Language.German, "Hallo")]
		[InlineData(TextFormat.Obsolete, "Texts/csv/Locale", Language.French, "Bonjour, toi")]
		public void TextLoadsFromResourcesInEachFormat(TextFormat format, string path, Language language, string hello)
		{
			LocalizationFixture.UseText(format, path);
			LocalizationManager.SetLanguage(language);
			Assert.Equal(language, LocalizationManager.loaded_text_lang);
			Assert.Equal(hello, LocalizationManager.GetString("hello"));
			// Puts the json path back so later tests read English from Resources again.
			LocalizationFixture.UseText(TextFormat.json, "Texts/json/");
		}

		[Fact]
		public void DetectionPassesOverLanguagesTheProjectLacks()
		{
			var settings = OBTAVELSettings.settings;
			Language[] languages = settings.languages;
			// Japanese and Korean are absent here. The saved Japanese is not available, so
			// GetLanguage falls back to the system language: Russian is listed and is kept, while
			// Korean is not and gives English.
			settings.languages = new[] { Language.English, Language.Russian, Language.German };
			Languages.SaveSetting(Language.Japanese);
			try
			{
				Application.systemLanguage = SystemLanguage.Russian;
				Assert.Equal(Language.Russian, Languages.GetLanguage());
				Application.systemLanguage = SystemLanguage.Korean;
				Assert.Equal(Language.English, Languages.GetLanguage());
			}
			finally
			{
				// Puts back the system language, the list and the saved choice even if an
				// assertion fails.
				Application.systemLanguage = SystemLanguage.English;
				settings.languages = languages;
				Languages.SaveSetting(Language.English);
			}
		}

		[Fact]
		public void SetLanguageLoadsTextAndSoundsAndSavesTheChoice()
		{
			// Switching to Russian first makes the English switch a real change, so
			// OnLanguageLoaded fires exactly once with English.
			LocalizationManager.SetLanguage(Language.Russian);
			var loaded = new List<Language>();
			Action<Language> on_loaded = loaded.Add;
			LocalizationManager.OnLanguageLoaded += on_loaded;
			LocalizationManager.SetLanguage(Language.English);
			LocalizationManager.OnLanguageLoaded -= on_loaded;
			Assert.Equal(new[] { Language.English }, loaded);
			Assert.Equal(Language.English, LocalizationManager.loaded_text_lang);
			Assert.Equal(Language.English, Languages.GetLanguage());
			AudioClip voice;
			Assert.True(LocalizationManager.storage.TryGetSoundLang("voice", out voice));
			// Looking up "VOICE" returns the clip stored as "voice", so sound lookup by name
			// ignores case.
			Assert.Same(voice, LocalizationManager.GetSound("VOICE"));

			// Japanese is not in the project list, so the call only logs a message and the current
			// language stays English.
			string logs = World.Logs(() => LocalizationManager.SetLanguage(Language.Japanese));
			Assert.Contains("Language are not available for project Japanese", logs);
			Assert.Equal(Language.English, LocalizationManager.GetLanguage());
		}

		[Fact]
		public void SoundsComeFromTheLanguageAndCommonFolders()
		{
			// A separate LocalizationResources from LocalizationManager.storage, loaded with
			// Russian. It still finds the shared "click" clip and the Russian "voice" clip.
			var storage = new LocalizationResources();
			storage.InitLanguage(Language.Russian);
			AudioClip click, voice;
			Assert.True(storage.TryGetSoundNonLang("click", out click));
			Assert.True(storage.TryGetSoundLang("voice", out voice));
			// AddSound refuses a clip whose name is already stored and logs the refusal.
			Assert.Contains("Can't add sound [voice]", World.Logs(() => LocalizationManager.AddSound(voice, false)));

			Assert.Contains("Sound [added] not found!", World.Logs(() => Assert.Null(LocalizationManager.GetSound("added"))));
			var added = Resources.Load<AudioClip>("Sounds/NonLanguage/click");
			// Renaming the loaded clip lets it be registered under a new name.
			added.name = "added";
			LocalizationManager.AddSound(added, false);
			Assert.Same(added, LocalizationManager.GetSound("added"));
		}

		[Fact]
		public void TextLoadsOverHttp()
		{
			// Binding to port 0 lets the system pick a free port. The listener is stopped at once
			// so HttpListener can take that port.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			var server = new HttpListener();
			server.Prefixes.Add("http://127.0.0.1:" + port + "/");
			server.Start();
			// The background thread answers every request with json whose "hello" text is the last
			// path segment without its extension. A request for the Spanish text therefore yields
			// "Spanish".
			new Thread(() => {
				while (server.IsListening)
				{
					HttpListenerContext context;
					// GetContext throws HttpListenerException once the server is closed, which
					// ends the thread.
					try { context = server.GetContext(); } catch (HttpListenerException) { return; }
					string lang = Path.GetFileNameWithoutExtension(context.Request.Url.AbsolutePath);
					byte[] body = Encoding.UTF8.GetBytes("{\"data\":[{\"key\":\"hello\",\"text\":\"" + lang + "\"}]}");
					context.Response.OutputStream.Write(body, 0, body.Length);
					context.Response.Close();
				}
			}) { IsBackground = true }.Start();
			try
			{
				World.SwitchTo("Menu");
				LocalizationFixture.UseText(TextFormat.json, "http://127.0.0.1:" + port + "/texts/");
				LocalizationManager.SetLanguage(Language.Spanish);
				// Loading over HTTP is asynchronous. RunUntil keeps frames running, and Sleep
				// gives the server thread time to answer.
				World.RunUntil(() => { Thread.Sleep(1); return LocalizationManager.loaded_text_lang == Language.Spanish; });
				Assert.Equal("Spanish", LocalizationManager.GetString("hello"));

				World.SwitchTo("InitScene");
				LocalizationManager.SetLanguage(Language.Italian);
				// In InitScene the text download is registered as a LoadableLangText with the
				// scene loader. The next switch then carries the loaded text into Menu.
				Assert.NotNull(SceneLoaderBase.FindLoadable<LoadableLangText>());
				World.RunUntil(() => { Thread.Sleep(1); return LocalizationManager.loaded_text_lang == Language.Italian; });
				World.SwitchTo("Menu", TransitionMethod.Tween);
				Assert.Equal("Italian", LocalizationManager.GetString("hello"));
			}
			finally
			{
				server.Close();
				LocalizationFixture.UseText(TextFormat.json, "Texts/json/");
			}
		}

		[Fact]
		public void CsvReaderReadsQuotedFieldsNumbersAndSkipsBlankLines()
		{
			// The first row names the columns. Blank lines are skipped, and numeric fields become
			// numbers: "3" becomes int 3 and "2.5" becomes float 2.5f.
			var rows = CSVReader.Read("Keys,Text,Count\nfirst,\"a, b\",3\n\nsecond,plain,2.5\n");
			Assert.Equal(2, rows.Count);
			Assert.Equal("a, b", rows[0]["Text"]);
			Assert.Equal(3, rows[0]["Count"]);
			Assert.Equal(2.5f, rows[1]["Count"]);

			// A device whose decimal separator is a comma still reads the file's dotted decimals.
			CultureInfo culture = CultureInfo.CurrentCulture;
			// InvariantCulture is read-only, so a clone is changed instead. It uses a comma for
			// decimals and a dot for grouping.
			var comma_decimals = (CultureInfo)CultureInfo.InvariantCulture.Clone();
			comma_decimals.NumberFormat.NumberDecimalSeparator = ",";
			comma_decimals.NumberFormat.NumberGroupSeparator = ".";
			CultureInfo.CurrentCulture = comma_decimals;
			try { Assert.Equal(2.5f, CSVReader.Read("Keys,Count\nsecond,2.5\n")[0]["Count"]); }
			finally { CultureInfo.CurrentCulture = culture; }
		}
	}
}
