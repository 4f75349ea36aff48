// Replacement for the public-domain JSON snippet class: Hashtable/ArrayList/string/double/bool trees, parsed and written with System.Text.Json.
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.Json;

public static class JSON
{
	/// <summary>Parses json into Hashtable / ArrayList / string / double / bool / null; empty or invalid text gives null.</summary>
	public static object JsonDecode(string json)
	{
		if (string.IsNullOrEmpty(json)) return null;
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json)) return Read(doc.RootElement);
		}
		catch (JsonException) { return null; }
	}

	static object Read(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				Hashtable h = new Hashtable();
				foreach (JsonProperty p in e.EnumerateObject()) h[p.Name] = Read(p.Value);
				return h;
			case JsonValueKind.Array:
				ArrayList a = new ArrayList();
				foreach (JsonElement x in e.EnumerateArray()) a.Add(Read(x));
				return a;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number: return e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
		}
	}

	public static string JsonEncode(object json)
	{
		using (MemoryStream ms = new MemoryStream())
		{
			using (Utf8JsonWriter w = new Utf8JsonWriter(ms)) Write(w, json);
			return Encoding.UTF8.GetString(ms.ToArray());
		}
	}

	static void Write(Utf8JsonWriter w, object o)
	{
		switch (o)
		{
			case null: w.WriteNullValue(); break;
			case string s: w.WriteStringValue(s); break;
			case bool b: w.WriteBooleanValue(b); break;
			case IDictionary d:
				w.WriteStartObject();
				foreach (DictionaryEntry kv in d) { w.WritePropertyName(kv.Key.ToString()); Write(w, kv.Value); }
				w.WriteEndObject();
				break;
			case IList list:
				w.WriteStartArray();
				foreach (object x in list) Write(w, x);
				w.WriteEndArray();
				break;
			case float f: w.WriteNumberValue(f); break;
			case double f: w.WriteNumberValue(f); break;
			case decimal m: w.WriteNumberValue(m); break;
			case char c: w.WriteStringValue(c.ToString()); break;
			case IConvertible n when n.GetTypeCode() >= TypeCode.SByte && n.GetTypeCode() <= TypeCode.UInt64:
				w.WriteNumberValue(Convert.ToDecimal(n)); break;
			// Any other type is written as its ToString text. The snippet class fails on types it
			// does not know, and its JsonEncode then gives null.
			default: w.WriteStringValue(o.ToString()); break;
		}
	}
}
