using UnityEngine;

/// <summary>
/// Extension forms of the shared helpers.
/// </summary>
public static class GameExtensions
{
	public static void SetLX(this GameObject go, float x)
	{
		DRANORIX.Utils.SetLX(go, x);
	}

	public static void SetLY(this GameObject go, float y)
	{
		DRANORIX.Utils.SetLY(go, y);
	}

	/// <summary>
	/// With y, sets the local y; returns the local y.
	/// </summary>
	public static float LY(this GameObject go, float? y)
	{
		if (y != null)
		{
			DRANORIX.Utils.SetLY(go, (float)y);
		}
		return go.transform.localPosition.y;
	}

	/// <summary>
	/// True once the object is destroyed (or was never set).
	/// </summary>
	public static bool IsDestroyed(this Object o)
	{
		return o == null;
	}

	public static string FormatThousands(this int v)
	{
		return DRANORIX.Utils.FormatThousands(v);
	}

	/// <summary>
	/// A whole number written as text, such as "1234" or "1234.0", gets thousands separators;
	/// other text is returned as it is.
	/// </summary>
	public static string FormatThousands(this string v)
	{
		double d;
		if (double.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d) && d == System.Math.Floor(d))
		{
			return d.ToString("#,0", System.Globalization.CultureInfo.InvariantCulture);
		}
		return v;
	}

	/// <summary>
	/// Depth-first search below t, inactive children included, for a transform named name.
	/// </summary>
	public static Transform FindDescendentTransform(this Transform t, string name)
	{
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			Transform found = child.name == name ? child : child.FindDescendentTransform(name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public static void ShowDlg(this GameObject go, string childName, bool bPopSound = false)
	{
		DRANORIX.Utils.ShowDlg(go, childName, bPopSound);
	}

	public static GameObject Clone(this GameObject go)
	{
		return DRANORIX.Utils.DuplicateGOB(go);
	}
}
