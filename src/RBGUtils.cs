using System;
using System.Collections;

namespace RBG
{
	/// <summary>
	/// The same helpers as DRANORIX.Utils, plus typed reads from decoded JSON tables.
	/// </summary>
	public class Utils : DRANORIX.Utils
	{
		/// <summary>
		/// Reads table[key] into value, converting JSON numbers and strings to T. A missing table,
		/// key or null entry, or a value that does not convert, leaves value as it was.
		/// </summary>
		public static void GetSafe<T>(Hashtable table, string key, ref T value)
		{
			if (table == null || !table.ContainsKey(key) || table[key] == null)
			{
				return;
			}
			object raw = table[key];
			if (raw is T)
			{
				value = (T)raw;
				return;
			}
			try
			{
				value = (T)Convert.ChangeType(raw, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (FormatException) { }
			catch (InvalidCastException) { }
			catch (OverflowException) { }
		}
	}
}
