/*
 * Loads the text resource named translation once, in the constructor, into two tables: each
 * section's key names in first-seen order, and each value keyed by section and key joined with a
 * line break. EnumSection and GetSetting only read those tables afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

// Reads the translation file, a text resource of [section] headers and key=value lines.
public class IniParser {
	private const string FILE_NAME = "translation";
	private Dictionary<string, List<string>> keys = new Dictionary<string, List<string>>();
	private Dictionary<string, string> values = new Dictionary<string, string>();

	public IniParser() {
		TextAsset file = Resources.Load(FILE_NAME) as TextAsset;
		string section = string.Empty;
		foreach (string raw in file.text.Split('\n')) {
			string line = raw.Trim();
			// Trim also removes the carriage return that ends CRLF lines.
			if (line.Length == 0 || line.StartsWith(";")) {
				continue;
			}
			if (line.StartsWith("[") && line.EndsWith("]")) {
				section = line.Substring(1, line.Length - 2);
				if (!keys.ContainsKey(section)) {
					keys.Add(section, new List<string>());
				}
				continue;
			}
			int eq = line.IndexOf('=');
			// Lines before any section header are dropped, as is any line with no = or one that
			// starts with =.
			if (eq <= 0 || !keys.ContainsKey(section)) {
				continue;
			}
			string key = line.Substring(0, eq).Trim();
			// A repeated key keeps its first place in the list but takes the last value. Only the
			// first = splits the line, so a=b=c gives the value b=c.
			if (!values.ContainsKey(section + "\n" + key)) {
				keys[section].Add(key);
			}
			values[section + "\n" + key] = line.Substring(eq + 1).Trim();
		}
	}

	public string[] EnumSection(string section) {
		if (!keys.ContainsKey(section)) {
			return new string[0];
		}
		return keys[section].ToArray();
	}

	public string GetSetting(string section, string key) {
		string value;
		if (values.TryGetValue(section + "\n" + key, out value)) {
			return value;
		}
		return null;
	}
}
