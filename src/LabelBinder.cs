using UnityEngine;
using TMPro;

/// <summary>
/// Fills a group of labels from values. A label whose text, as first found, holds a format such as
/// "LEVEL {0}" keeps it as its format; any other label shows the value of its own index.
/// </summary>
public class LabelBinder : MonoBehaviour
{
	/// <summary>
	/// The labels, in order; left empty, the active labels below this object are used.
	/// </summary>
	public TMP_Text[] mLabels;

	string[] mFormats = null;

	TMP_Text[] Labels()
	{
		if (mLabels == null || mLabels.Length == 0)
		{
			mLabels = GetComponentsInChildren<TMP_Text>();
		}
		return mLabels;
	}

	public void SetLabels(params object[] values)
	{
		TMP_Text[] labels = Labels();
		if (mFormats == null)
		{
			mFormats = new string[labels.Length];
			for (int i = 0; i < labels.Length; i++)
			{
				string text = labels[i].text;
				mFormats[i] = (text != null && text.Contains("{")) ? text : null;
			}
		}
		for (int i = 0; i < labels.Length; i++)
		{
			if (mFormats[i] != null)
			{
				labels[i].text = string.Format(mFormats[i], values);
			}
			else if (i < values.Length)
			{
				labels[i].text = values[i] == null ? string.Empty : values[i].ToString();
			}
		}
	}

	/// <summary>
	/// The text that label index shows.
	/// </summary>
	public string GetLabel(int index)
	{
		return Labels()[index].text;
	}
}
