using UnityEngine;

/// <summary>
/// Title screen settings dialog. Not reached yet: a later issue writes it.
/// </summary>
public class TitleSettingsDlg : MonoBehaviour
{
	public void Init(GameObject blocker)
	{
		throw new System.NotImplementedException();
	}
}
