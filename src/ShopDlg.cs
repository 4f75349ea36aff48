using System.Collections.Generic;
using UnityEngine;
using TMPro;
using PlayFab.ClientModels;

/// <summary>
/// Gem shop: one row per catalog item (its name and a buy button). A purchase goes through the store
/// behind a wait screen; one that is not paid for shows the failure message.
/// </summary>
public class ShopDlg : MonoBehaviour
{
	public GameObject[] mItems;
	public GameObject mWaitScreen;
	public GameObject mFailedDlg;

	void OnEnable()
	{
		// Some callers only activate the dialog, others call Init after it; both fill the rows.
		Init();
	}

	public void Init()
	{
		List<CatalogItem> items = PlayfabManager.inst.mShopItems;
		for (int i = 0; i < mItems.Length; i++)
		{
			mItems[i].SetActive(i < items.Count);
			if (i < items.Count)
			{
				mItems[i].GetComponentInChildren<TextMeshProUGUI>().text = items[i].DisplayName;
			}
		}
		mWaitScreen.SetActive(false);
		mFailedDlg.SetActive(false);
	}

	public void OnBuyBtn(int index)
	{
		SoundManager.inst.PlaySfx("NormalClick");
		mWaitScreen.SetActive(true);
		UnityStoreModule.inst.BuyProduct(PlayfabManager.inst.mShopItems[index].ItemId, (paid) => {
			mWaitScreen.SetActive(false);
			mFailedDlg.SetActive(!paid);
		});
	}

	public void OnCloseBtn()
	{
		SoundManager.inst.PlaySfx("NormalClick");
		gameObject.SetActive(false);
	}
}
