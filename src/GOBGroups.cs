using UnityEngine;

/// <summary>
/// Alternative contents of one dialog: Show(i) shows group i and hides the others.
/// </summary>
public class GOBGroups : MonoBehaviour
{
	public GameObject[] mGroups;

	public void Show(int index)
	{
		for (int i = 0; i < mGroups.Length; i++)
		{
			mGroups[i].SetActive(i == index);
		}
	}
}
