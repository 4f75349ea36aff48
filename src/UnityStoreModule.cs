using System;
using System.Collections;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The game's link to the platform store (Unity IAP). It lives with the managers that outlive scene
/// loads and sets the store up with the catalog's items once PlayfabManager has read them, so the
/// store stays uninitialised offline or without a catalog.
/// </summary>
public class UnityStoreModule : MonoBehaviour, IStoreListener
{
	public static UnityStoreModule inst = null;

	IStoreController mController;
	Action<bool> mOnPurchased;

	void Awake()
	{
		inst = this;
		DontDestroyOnLoad(gameObject);
	}

	IEnumerator Start()
	{
		while (PlayfabManager.inst.mShopItems.Count == 0)
		{
			yield return null;
		}
		ConfigurationBuilder builder = ConfigurationBuilder.Instance();
		foreach (CatalogItem item in PlayfabManager.inst.mShopItems)
		{
			builder.AddProduct(item.ItemId, ProductType.Consumable);
		}
		UnityPurchasing.Initialize(this, builder);
	}

	public bool IsInitialized()
	{
		return mController != null;
	}

	/// <summary>
	/// Asks the store to buy the item; onDone gets whether it was paid for.
	/// </summary>
	public void BuyProduct(string itemId, Action<bool> onDone)
	{
		mOnPurchased = onDone;
		mController.InitiatePurchase(itemId);
	}

	public void OnInitialized(IStoreController controller)
	{
		mController = controller;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		if (mOnPurchased != null)
		{
			mOnPurchased(false);
		}
	}
}
