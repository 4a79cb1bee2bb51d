/*
 * Holds one language's key and text pairs and builds them from JSON, XML or the older CSV layout.
 * The indexer scans the array for the key and, when nothing matches, logs an error and returns the
 * empty marker.
 */
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace OBTAVEL.Localization
{
	/// <summary>
	/// Storage for all languages. These containers need to be defined after reading from sources. 
	/// After that can be used when calling local_storage[lang_tag.name];
	/// </summary>
	[System.Serializable]
	public class LocalizationText
	{
		/// <summary>
		/// Returns localized text by key.
		/// </summary>
		/// <value>Localized text or '####' if the text with given key wasn't found.</value>
		public string this[string key]
		{
			get
			{
				// Linear scan, so with duplicate keys the first entry wins.
				for (int i = 0; i < data.Length; i++)
				{
					if (data[i].key == key)
					{
						return data[i].text;
					}
				}
				Debug.LogError(LocalizationManager.log_prefix + "Text with key '" + key + "'  does not exist .");
				return empty;
			}
		}

		public const string empty = "####";

		[XmlArrayItemAttribute("String")]
		public LocalTextData[] data;
		/// <summary>The language with which the data was loaded. Null if the data isn't valid for any reason.</summary>
		[XmlIgnore]
		public Languages.Language loaded_lang { get; internal set; }

		///<summary>Tries to parse text to localization text depending on it's format. </summary>
		public static bool TryParse(string content, TextFormat format, out LocalizationText result, string lang_key = "")
		{
			// JSON and XML report success whenever deserialization returns without throwing;
			// lang_key is used only by the CSV path.
			switch (format)
			{
				case TextFormat.json:
					result = JsonUtility.FromJson<LocalizationText>(content);
					return true;
				case TextFormat.xml:
					XmlSerializer serializer = new XmlSerializer(typeof(LocalizationText));
					using (StringReader reader = new StringReader(content))
					{
						result = serializer.Deserialize(reader) as LocalizationText;
						return true;
					}
				case TextFormat.Obsolete:
					var raw_data = CSVReader.Read(content);
					LocalTextData[] parsed = new LocalTextData[raw_data.Count];
					// Requires a column named exactly lang_key, checked on the first row only;
					// every row also needs the Keys and lang_key columns or the lookup throws, and
					// without the column the method ends with a null result and false.
					if (raw_data.Count > 0 && raw_data[0].ContainsKey(lang_key))
					{
						for (int i = 0; i < raw_data.Count; i++)
						{
							parsed[i] = new LocalTextData()
							{
								key = raw_data[i]["Keys"].ToString().Trim(),
								text = raw_data[i][lang_key].ToString().Trim()
							};
						}
					}
					else
					{
						break;
					}
					result = new LocalizationText() { data = parsed };
					return true;
			}
			result = null;
			return false;
		}
	}
}
