/*
 * A refill dialog that sets energy to 5 in exchange for a rewarded ad or 5 gems. When gems are
 * short it opens the shop, and a coroutine waits for the shop to close, then finishes the purchase
 * if the balance now covers it. A Facebook connect path also leads into the shop.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Facebook.Unity;
using DRANORIX;

public class FillEnergyDlg : MonoBehaviour {

	public GameObject	mWaitScreen;
	public GameObject	mShopDlg;
	public GameObject	mNoShopDlg;
	public GameObject	mNoMovieDlg;
	public GameObject	mNeedFBConnectForShop;
	public GameObject	GemRoot;
	bool				_fromUseGems;

	void OnEnable()
	{
		if (PlayfabManager.mRunningOffline)
		{
         	gameObject.SetActive(false);
		}

		if (DBM.res.energy >= 5)
		{
         	gameObject.SetActive(false);
		}

		GameObject 	watchMovieBtn 	= transform.FindDescendentTransform("WatchMovieBtn").gameObject;
		GameObject 	payGemsBtn 		= transform.FindDescendentTransform("PayGemsBtn").gameObject;
		// Slides the credits button in from x = 1000 to 0 over a quarter second.
		GemRoot.transform.Find("CreditsBtn").gameObject.SetActive(true);
		GemRoot.transform.Find("CreditsBtn").transform.localPosition = new Vector3(1000,0,0);
		GemRoot.transform.Find("CreditsBtn").transform.DOLocalMoveX(0, 0.25f);
	}

	public void OnWatchMovie()
	{
		SoundManager.inst.PlaySfx("NormalClick",1,1);
		if (!AdManager.inst.IsRewardAdReady())
		{
			mNoMovieDlg.SetActive(true);
			return;
		}

		mWaitScreen.SetActive(true);
		AdManager.inst.ShowRewardedAd().Done(()=>{
			mWaitScreen.SetActive(false);
			gameObject.SetActive(false);

			// Energy is set only when the ad manager flags that the reward was earned.
			if (AdManager.inst.mGiveReward)
			{
				DBM.res.energy = 5;
			}
		});
	}

	public void OnUseGems()
	{
		SoundManager.inst.PlaySfx("NormalClick",1,1);
		if (DBM.res.Coins < 5)
		{
			// Marks this shop visit as started by a gem purchase so WaitForShop retries the
			// purchase afterwards.
			_fromUseGems = true;
			OnOpenShopDlg();
			return;
		}

		DBM.res.UseGems(5);
		DBM.res.energy = 5;
		gameObject.SetActive(false);
	}

	public void OnOpenShopDlg()
	{
		bool	bAuto = false;
		// The flag is used up here, so a later shop opening, or one where the store is not ready,
		// never deducts gems automatically.
		if (_fromUseGems)
		{
			bAuto = true;
			_fromUseGems = false;
		}

		if (UnityStoreModule.inst.IsInitialized())
		{
			mShopDlg.SetActive(true);
		    StartCoroutine(WaitForShop(bAuto));
		}
		else
		{
			mNoShopDlg.SetActive(true);
		}
	}

	IEnumerator WaitForShop(bool bAutoDeduct)
	{
		while (mShopDlg.activeSelf)
		{
			yield return null;
		}
		// Example: with 3 gems, buying 20 and closing the shop gives 23, which is at least 5, so 5
		// are spent, leaving 18, and energy fills.
		if (bAutoDeduct && DBM.res.Coins >= 5)
		{
			DBM.res.UseGems(5);
			DBM.res.energy = 5;
			gameObject.SetActive(false);
		}
	}

	public void ShopFBConnect()
	{
		mWaitScreen.SetActive(true);
		SoundManager.inst.PlaySfx("NormalClick",1,1);
		PlayfabManager.inst.LogEventParams("fbconnect", "level", DBM.res.currentLevel);
		// Waits half a second before connecting; on success the need-connect dialog closes and the
		// shop opens.
		Utils.WaitFor(0.5f, (obj) => {
			PlayfabManager.inst.FacebookConnect(true).Fail(()=>{
				PlayfabManager.inst.LogEventParams("fbconnect", "result", "failed");
				mWaitScreen.SetActive(false);
			}).Done((o)=>{
				PlayfabManager.inst.LogEventParams("fbconnect", "result", "good");
				mWaitScreen.SetActive(false);
				mNeedFBConnectForShop.SetActive(false);
				OnOpenShopDlg();
			});
		});
	}
}
