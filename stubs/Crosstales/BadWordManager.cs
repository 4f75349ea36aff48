// Replacement for Crosstales Bad Word Filter: masks whole words from badwords.txt with '*' of the same length.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Crosstales.BadWord
{
	public static class BadWordManager
	{
		static Regex pattern;

		static Regex Pattern()
		{
			if (pattern != null) return pattern;
			string path = Path.Combine(AppContext.BaseDirectory, "Crosstales", "badwords.txt");
			string[] words = File.Exists(path)
				? File.ReadAllLines(path).Select(w => w.Trim()).Where(w => w.Length > 0).Select(Regex.Escape).ToArray()
				: new string[0];
			pattern = new Regex(words.Length == 0 ? "(?!)" : @"\b(" + string.Join("|", words) + @")\b", RegexOptions.IgnoreCase);
			return pattern;
		}

		/// <summary>Masks every listed word in text; the sources names are accepted but there is one list.</summary>
		public static string ReplaceAll(string text, params string[] sources)
		{
			if (string.IsNullOrEmpty(text)) return text;
			return Pattern().Replace(text, m => new string('*', m.Length));
		}
	}
}

// Namespaces the scripts name only in using lines.
namespace Crosstales.BadWord.Filter { internal static class NamespaceMarker { } }
namespace Crosstales.BadWord.Util { internal static class NamespaceMarker { } }
namespace Crosstales.BadWord.WebPurify { internal static class NamespaceMarker { } }
