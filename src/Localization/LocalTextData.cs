/*
 * One key and its translated text, stored as XML attributes.
 */
using System.Xml.Serialization;

namespace OBTAVEL.Localization
{
	/// <summary>Single localization data for UI element</summary>
	[System.Serializable]
	public class LocalTextData
	{
		[XmlAttribute] public string key;
		[XmlAttribute] public string text;
	}
}
