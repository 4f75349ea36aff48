using UnityEngine;

/// <summary>
/// Gem shop dialog. Not reached yet: a later issue writes it.
/// </summary>
public class ShopDlg : MonoBehaviour
{
	public void Init()
	{
		throw new System.NotImplementedException();
	}
}
