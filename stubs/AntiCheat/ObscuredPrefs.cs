// Replacement for Anti-Cheat Toolkit's ObscuredPrefs: strings stored in PlayerPrefs as base64 of their UTF-8 bytes XORed with a fixed key.
using System;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public static class ObscuredPrefs
	{
		static readonly byte[] Key = Encoding.UTF8.GetBytes("DRANORIX-prefs");
		const string Prefix = "obs:";	// marks a stored value, so a stored empty string differs from a missing key

		static byte[] Xor(byte[] b)
		{
			for (int i = 0; i < b.Length; i++) b[i] ^= Key[i % Key.Length];
			return b;
		}

		public static void SetString(string key, string value)
		{
			PlayerPrefs.SetString(key, Prefix + Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(value ?? string.Empty))));
		}

		public static string GetString(string key, string defaultValue)
		{
			string raw = PlayerPrefs.GetString(key);
			if (raw == null || !raw.StartsWith(Prefix, StringComparison.Ordinal)) return defaultValue;
			return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(raw.Substring(Prefix.Length))));
		}
	}
}
