// Replacement for Anti-Cheat Toolkit's obscured types: values kept XOR-masked with a random key in public fields, so JsonUtility round-trips them.
using System;
using System.Runtime.InteropServices;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	static class CryptoKey
	{
		internal static int New() { return Random.Shared.Next(1, int.MaxValue); }
	}

	[Serializable]
	public struct ObscuredInt
	{
		/// <summary>
		/// ACTk's obscured types also keep a fake value for its cheating detector to check, while
		/// this stub keeps only the XOR mask, so tampering is never detected or reported.
		/// </summary>
		public int currentCryptoKey;
		public int hiddenValue;

		public ObscuredInt(int value) { currentCryptoKey = CryptoKey.New(); hiddenValue = value ^ currentCryptoKey; }
		int Get() { return hiddenValue ^ currentCryptoKey; }

		public static implicit operator ObscuredInt(int v) { return new ObscuredInt(v); }
		public static implicit operator int(ObscuredInt v) { return v.Get(); }
		public static ObscuredInt operator ++(ObscuredInt v) { return new ObscuredInt(v.Get() + 1); }
		public static ObscuredInt operator --(ObscuredInt v) { return new ObscuredInt(v.Get() - 1); }
		public override string ToString() { return Get().ToString(); }
		public override bool Equals(object o) { return o is ObscuredInt x && x.Get() == Get(); }
		public override int GetHashCode() { return Get().GetHashCode(); }
	}

	[Serializable]
	public struct ObscuredLong
	{
		public long currentCryptoKey;
		public long hiddenValue;

		public ObscuredLong(long value) { currentCryptoKey = Random.Shared.NextInt64(1, long.MaxValue); hiddenValue = value ^ currentCryptoKey; }

		/// <summary>
		/// ACTk's ObscuredLong also converts back to long and has ++, --, Equals and ToString, but
		/// this stub only converts from long.
		/// </summary>
		public static implicit operator ObscuredLong(long v) { return new ObscuredLong(v); }
	}

	[Serializable]
	public struct ObscuredFloat
	{
		public int currentCryptoKey;
		public int hiddenValue;	// the float's bit pattern, XORed

		public ObscuredFloat(float value) { currentCryptoKey = CryptoKey.New(); hiddenValue = BitConverter.SingleToInt32Bits(value) ^ currentCryptoKey; }
		float Get() { return BitConverter.Int32BitsToSingle(hiddenValue ^ currentCryptoKey); }

		public static implicit operator ObscuredFloat(float v) { return new ObscuredFloat(v); }
		public static implicit operator float(ObscuredFloat v) { return v.Get(); }
		public static ObscuredFloat operator ++(ObscuredFloat v) { return new ObscuredFloat(v.Get() + 1f); }
		public static ObscuredFloat operator --(ObscuredFloat v) { return new ObscuredFloat(v.Get() - 1f); }
		public override string ToString() { return Get().ToString(); }
		public override bool Equals(object o) { return o is ObscuredFloat x && x.Get().Equals(Get()); }
		public override int GetHashCode() { return Get().GetHashCode(); }
	}

	[Serializable]
	public struct ObscuredBool
	{
		public int currentCryptoKey;
		public int hiddenValue;

		public ObscuredBool(bool value) { currentCryptoKey = CryptoKey.New(); hiddenValue = (value ? 1 : 0) ^ currentCryptoKey; }
		bool Get() { return (hiddenValue ^ currentCryptoKey) != 0; }

		public static implicit operator ObscuredBool(bool v) { return new ObscuredBool(v); }
		public static implicit operator bool(ObscuredBool v) { return v.Get(); }
		public override string ToString() { return Get().ToString(); }
		public override bool Equals(object o) { return o is ObscuredBool x && x.Get() == Get(); }
		public override int GetHashCode() { return Get().GetHashCode(); }
	}

	[Serializable]
	public struct ObscuredString
	{
		public int currentCryptoKey;
		public string hiddenValue;	// base64 of the XORed UTF-16 chars; null stands for a null string

		public ObscuredString(string value)
		{
			currentCryptoKey = CryptoKey.New();
			hiddenValue = value == null ? null : Convert.ToBase64String(MemoryMarshal.AsBytes(Xor(value.ToCharArray(), currentCryptoKey).AsSpan()));
		}

		static char[] Xor(char[] c, int key)
		{
			for (int i = 0; i < c.Length; i++) c[i] = (char)(c[i] ^ (char)key);
			return c;
		}

		string Get()
		{
			if (hiddenValue == null) return null;
			char[] c = MemoryMarshal.Cast<byte, char>(Convert.FromBase64String(hiddenValue)).ToArray();
			return new string(Xor(c, currentCryptoKey));
		}

		public static implicit operator ObscuredString(string v) { return new ObscuredString(v); }
		public static implicit operator string(ObscuredString v) { return v.Get(); }
		public static bool operator ==(ObscuredString a, ObscuredString b) { return a.Get() == b.Get(); }
		public static bool operator !=(ObscuredString a, ObscuredString b) { return a.Get() != b.Get(); }
		public override string ToString() { return Get() ?? string.Empty; }
		public override bool Equals(object o) { return o is ObscuredString x && x.Get() == Get(); }
		public override int GetHashCode() { return (Get() ?? string.Empty).GetHashCode(); }
	}
}
