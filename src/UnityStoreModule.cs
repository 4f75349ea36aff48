using UnityEngine;

/// <summary>
/// In-app store (Unity IAP). Not reached yet: a later issue writes it.
/// </summary>
public class UnityStoreModule : MonoBehaviour
{
	public static UnityStoreModule inst
	{
		get { throw new System.NotImplementedException(); }
	}

	public bool IsInitialized()
	{
		throw new System.NotImplementedException();
	}
}
