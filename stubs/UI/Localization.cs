// Stand-in for the UI add-on's localization (Localization, UILocalize): reads the CSV text asset
// whose first row is KEY,<language>,... and gives each key's text in the chosen language.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	static readonly List<string> s_languages = new List<string>();
	static readonly Dictionary<string, string[]> s_texts = new Dictionary<string, string[]>();

	/// <summary>The device language the game matched, if any.</summary>
	public static string systemLanguage;

	/// <summary>The chosen language; one with no column reads the first column.</summary>
	public static string language;

	static Localization()
	{
		Engine.Resetting += () => { s_languages.Clear(); s_texts.Clear(); language = null; systemLanguage = null; };
	}

	/// <summary>Reads the table; without merge it replaces what was loaded before.</summary>
	public static bool LoadCSV(TextAsset asset, bool merge)
	{
		if (asset == null)
			return false;
		if (!merge)
		{
			s_languages.Clear();
			s_texts.Clear();
		}
		bool header = true;
		foreach (string line in asset.text.Split('\n'))
		{
			if (line.Trim().Length == 0)
				continue;
			List<string> cells = Cells(line.TrimEnd('\r'));
			if (header)
			{
				header = false;
				s_languages.Clear();
				s_languages.AddRange(cells.GetRange(1, cells.Count - 1));
				continue;
			}
			s_texts[cells[0]] = cells.GetRange(1, cells.Count - 1).ToArray();
		}
		return true;
	}

	/// <summary>The key's text in the chosen language, or the key itself when there is none.</summary>
	public static string Get(string key)
	{
		string[] texts;
		if (key == null || !s_texts.TryGetValue(key, out texts))
			return key;
		int column = System.Math.Max(0, s_languages.IndexOf(language));
		return column < texts.Length && texts[column].Length > 0 ? texts[column] : key;
	}

	/// <summary>Comma-separated cells; a cell in double quotes may hold commas and "" for a quote.</summary>
	static List<string> Cells(string line)
	{
		List<string> cells = new List<string>();
		StringBuilder cell = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < line.Length; i++)
		{
			char c = line[i];
			if (quoted && c == '"' && i + 1 < line.Length && line[i + 1] == '"')
			{
				cell.Append('"');
				i++;
			}
			else if (c == '"')
				quoted = !quoted;
			else if (c == ',' && !quoted)
			{
				cells.Add(cell.ToString());
				cell.Clear();
			}
			else
				cell.Append(c);
		}
		cells.Add(cell.ToString());
		return cells;
	}
}

/// <summary>Shows its key's text on the label beside it.</summary>
public class UILocalize : MonoBehaviour
{
	string m_key;

	public string key
	{
		get { return m_key; }
		set
		{
			m_key = value;
			Apply();
		}
	}

	void Start() { Apply(); }

	void Apply()
	{
		UILabel label = GetComponent<UILabel>();
		if (label && m_key != null)
			label.text = Localization.Get(m_key);
	}
}
