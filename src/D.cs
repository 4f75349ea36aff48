/*
 * Static logging helpers over Unity's Debug that format a message with string.Format when the
 * first argument is a string, can wrap it in a rich-text color tag, and log at info, warning or
 * error level. Each method carries Conditional attributes, so a call to it is compiled in only
 * when at least one of its listed symbols is defined; with none defined, the call and the
 * evaluation of its arguments disappear from the caller. DEBUG_LEVEL_ERROR enables every logging
 * method, DEBUG_LEVEL_WARN all but error, and DEBUG_LEVEL_LOG only the Debug.Log ones; the asserts
 * need UNITY_EDITOR or DEBUG_LEVEL_LOG.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
public class D
{
	[Conditional("DEBUG_LEVEL_ERROR")]
	[Conditional("DEBUG_LEVEL_LOG")]
	[Conditional("DEBUG_LEVEL_WARN")]
	public static void log(object format, params object[] paramList)
	{
		// A string is used as a format pattern, so a literal brace in it must be doubled or
		// string.Format throws FormatException; any other object is logged as it is, and paramList
		// is ignored.
		if (format is string) Debug.Log(string.Format(format as string, paramList));
		else Debug.Log(format);
	}
	[Conditional("DEBUG_LEVEL_ERROR")]
	[Conditional("DEBUG_LEVEL_WARN")]
	[Conditional("DEBUG_LEVEL_LOG")]
	public static void rlog(object format, params object[] paramList)
	{
		if (format is string) Debug.Log(string.Format(format as string, paramList));
		else Debug.Log(format);
	}
	[Conditional("DEBUG_LEVEL_ERROR")]
	[Conditional("DEBUG_LEVEL_LOG")]
	[Conditional("DEBUG_LEVEL_WARN")]
	public static void log(Color32 color, object format, params object[] paramList)
	{
		// Each color byte becomes two hex digits and alpha is dropped, so Color32 (255,0,0) gives
		// <color=#FF0000>. The format text is embedded before paramList is applied, so its
		// placeholders are still filled on the next line.
		string newFormat = string.Format("<color=#{0}{1}{2}>{3}</color>", color.r.ToString("X2"), color.g.ToString("X2"), color.b.ToString("X2"), format);
		if (format is string) Debug.Log(string.Format(newFormat, paramList));
		else Debug.Log(newFormat);
	}
	[Conditional("DEBUG_LEVEL_ERROR")]
	[Conditional("DEBUG_LEVEL_LOG")]
	[Conditional("DEBUG_LEVEL_WARN")]
	public static void green(object format, params object[] paramList)
	{
		// Color.green converts to Color32 (0,255,0), which gives the tag #00FF00.
		Color32 color = Color.green;
		string newFormat = string.Format("<color=#{0}{1}{2}>{3}</color>", color.r.ToString("X2"), color.g.ToString("X2"), color.b.ToString("X2"), format);
		if (format is string) Debug.Log(string.Format(newFormat, paramList));
		else Debug.Log(newFormat);
	}
	[Conditional("DEBUG_LEVEL_ERROR")]
	[Conditional("DEBUG_LEVEL_LOG")]
	[Conditional("DEBUG_LEVEL_WARN")]
	public static void yellow(object format, params object[] paramList)
	{
		Color32 color = Color.yellow;
		string newFormat = string.Format("<color=#{0}{1}{2}>{3}</color>", color.r.ToString("X2"), color.g.ToString("X2"), color.b.ToString("X2"), format);
		if (format is string) Debug.Log(string.Format(newFormat, paramList));
		else Debug.Log(newFormat);
	}
	[Conditional("DEBUG_LEVEL_ERROR")]
	[Conditional("DEBUG_LEVEL_LOG")]
	[Conditional("DEBUG_LEVEL_WARN")]
	public static void red(object format, params object[] paramList)
	{
		Color32 color = Color.red;
		string newFormat = string.Format("<color=#{0}{1}{2}>{3}</color>", color.r.ToString("X2"), color.g.ToString("X2"), color.b.ToString("X2"), format);
		if (format is string) Debug.Log(string.Format(newFormat, paramList));
		else Debug.Log(newFormat);
	}
	[Conditional("DEBUG_LEVEL_ERROR")]
	[Conditional("DEBUG_LEVEL_LOG")]
	[Conditional("DEBUG_LEVEL_WARN")]
	public static void cyan(object format, params object[] paramList)
	{
		Color32 color = Color.cyan;
		string newFormat = string.Format("<color=#{0}{1}{2}>{3}</color>", color.r.ToString("X2"), color.g.ToString("X2"), color.b.ToString("X2"), format);
		if (format is string) Debug.Log(string.Format(newFormat, paramList));
		else Debug.Log(newFormat);
	}
	[Conditional("DEBUG_LEVEL_ERROR")]
	[Conditional("DEBUG_LEVEL_WARN")]
	public static void warn(object format, params object[] paramList)
	{
		if (format is string) Debug.LogWarning(string.Format(format as string, paramList));
		else Debug.LogWarning(format);
	}
	[Conditional("DEBUG_LEVEL_ERROR")]
	public static void error(object format, params object[] paramList)
	{
		if (format is string) Debug.LogError(string.Format(format as string, paramList));
		else Debug.LogError(format);
	}

	[Conditional("UNITY_EDITOR")]
	[Conditional("DEBUG_LEVEL_LOG")]
	public static void assert(bool condition)
	{
	}

	[Conditional("UNITY_EDITOR")]
	[Conditional("DEBUG_LEVEL_LOG")]
	public static void assert(bool condition, string assertString)
	{
	}

	[Conditional("UNITY_EDITOR")]
	[Conditional("DEBUG_LEVEL_LOG")]
	public static void assert(bool condition, string assertString, bool pauseOnFail)
	{
		if (!condition)
		{
			Debug.LogError("assert failed! " + assertString);
			// The error is logged whether or not pauseOnFail is set; Debug.Break then pauses play
			// mode in the editor.
			if (pauseOnFail) Debug.Break();
		}
	}
}
