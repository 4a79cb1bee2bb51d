/*
 * Parses CSV text into one dictionary per data row, keyed by the header row's column names, with
 * each value converted to int or float where it parses under the invariant culture.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

namespace OBTAVEL.Localization
{
	///<summary>Use this class to parse csv into localization data</summary>
	public static class CSVReader
	{
		/// <summary>
		/// Matches a comma only when an even number of double quotes follows it on the line, so
		/// commas inside quoted fields do not split.
		/// </summary>
		private const string SPLIT_RE = @",(?=(?:[^""]*""[^""]*"")*(?![^""]*""))";//very safe for quotes
		private const string LINE_SPLIT_RE = @"\r\n|\n\r|\n|\r";
		///<summary>Converts csv string to  array of dictionaries. Dictionaries have structure string key: object value</summary>
		public static List<Dictionary<string, object>> Read(string data)
		{
			char[] quote = {'"'};
			var list = new List<Dictionary<string, object>>();
			var lines = Regex.Split(data, LINE_SPLIT_RE);
			if (lines.Length <= 1) { return list; }
			var header = Regex.Split(lines[0], SPLIT_RE);
			for (var i = 1; i < lines.Length; i++)
			{
				var values = Regex.Split(lines[i], SPLIT_RE);
				// Rows whose first field is empty, including blank lines, are skipped.
				if (values.Length == 0 || values[0] == "") { continue; }
				var entry = new Dictionary<string, object>();
				// Fields beyond the header count are dropped, and a short row simply lacks the
				// keys of its missing columns.
				for (var j = 0; j < header.Length && j < values.Length; j++)
				{
					string value = values[j];
					value = value.TrimStart(quote).TrimEnd(quote).Replace(@"\", "");
					object finalValue = value;
					int n; float f;
					// Tries int before float, so "42" becomes int 42, "4.2" becomes float 4.2 and
					// anything else stays a string.
					if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
						finalValue = n;
					else if (float.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out f))
						finalValue = f;
					// If two header columns share a name, the later column's value wins.
					entry[header[j]] = finalValue;
				}
				list.Add(entry);
			}
			return list;
		}
	}
}
