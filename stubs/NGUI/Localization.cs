// Replacement for NGUI's Localization: loads "KEY,text" CSV rows and looks texts up by key.
using System.Collections.Generic;
using System.Text;

public static class Localization
{
	static readonly Dictionary<string, string> texts = new Dictionary<string, string>();

	/// <summary>Reads UTF-8 CSV rows (quoted fields may hold commas, quotes as "" and line breaks); a first row keyed "KEY" is a header.</summary>
	public static bool LoadCSV(byte[] bytes, bool merge = false)
	{
		if (bytes == null) return false;
		if (!merge) texts.Clear();
		List<List<string>> rows = Parse(Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'));
		for (int r = 0; r < rows.Count; r++)
		{
			List<string> row = rows[r];
			if (r == 0 && row[0] == "KEY") continue;
			if (row.Count < 2 || row[0].Length == 0) continue;
			texts[row[0]] = row[1];
		}
		return true;
	}

	/// <summary>The text for key, or the key itself when there is none.</summary>
	public static string Get(string key)
	{
		return key != null && texts.TryGetValue(key, out string s) ? s : key;
	}

	static List<List<string>> Parse(string s)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < s.Length; i++)
		{
			char c = s[i];
			if (quoted)
			{
				if (c != '"') field.Append(c);
				else if (i + 1 < s.Length && s[i + 1] == '"') { field.Append('"'); i++; }
				else quoted = false;
			}
			else if (c == '"') quoted = true;
			else if (c == ',') { row.Add(field.ToString()); field.Clear(); }
			else if (c == '\n' || c == '\r')
			{
				if (c == '\r' && i + 1 < s.Length && s[i + 1] == '\n') i++;
				row.Add(field.ToString()); field.Clear();
				rows.Add(row); row = new List<string>();
			}
			else field.Append(c);
		}
		row.Add(field.ToString());
		rows.Add(row);
		return rows;
	}
}
