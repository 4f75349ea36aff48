/*
 * Runs the level select screen. Init picks the page holding the newest level, and SetPage rebuilds
 * that page as eight LevelButtons in a four-by-two grid with staggered pop-in tweens. The arrows
 * step between pages, and a level click either opens the energy dialog or stores the level and
 * fades to the level scene. SetPage reads pageNames, so Init must run first.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;

public class LevelSelectDlg : MonoBehaviour
{
	public static LevelSelectDlg inst = null;

	public GameObject mLevelBtnPrefab;
	public GameObject[] mPages;
	public GameObject mLeftBtn;
	public GameObject mRightBtn;
	public TMPro.TextMeshProUGUI mPageName;
	public GameObject mGetEnergyDlg;
	string[] pageNames;

	List<GameObject> items = new List<GameObject>();
	int _maxPages;
	int _curPage;

	void Awake()
	{
		inst = this;
	}

	public void Init()
	{
		// With a GetLevelCount of 13 this is 12, so the dialog opens on page 12 / 8 = 1, and level
		// 12 is also the one SetPage gives rays.
		int nextLevel = DBM.res.GetLevelCount ()-1;
		if (nextLevel < 0)
			nextLevel = 0;
		_curPage = nextLevel / 8;

		_maxPages = _curPage;
		if(PlayfabManager.mRunningOffline)
		{
			DBM.res.energy = 5;
		}
		pageNames = CDM.inst.mConfigData.GetData("PAGE_NAMES",string.Empty).value.Split(',');
		SetPage (_curPage);
	}

	void Wobble(GameObject item, float delay)
	{
		item.transform.localScale = Vector3.one * 0.8f;
		item.transform.DOScale(Vector3.one * 0.9f, 0.25f)
			.SetEase(Ease.OutBounce)
			.SetDelay(delay)
			.OnStart(()=>{
				item.SetActive(true);
			});
	}

	void SetPageLegend(int pageNr)
	{
		foreach(GameObject go in mPages) { go.SetActive (false); }
		if (pageNr < mPages.Length) mPages[pageNr].SetActive (true);
	}

	void SetPage(int pageNr)
	{
		// Clearing all tweens first keeps the previous page's Wobble tweens from running on the
		// buttons destroyed just below.
		DOTween.Clear (false);
		foreach (GameObject btn in items)
		{
			Destroy (btn);
		}
		items.Clear ();
		// A 4-by-2 grid: column is i % 4 and row is i / 4, so button 5 takes columnX[1] and rowY[1].
		float[] columnX = { -124f, -42.6f, 40f, 121f };
		float[] rowY = { 81.6f, -70.2f };
		float delay = 0;
		for (int i = 0; i < 8; i++)
		{
			GameObject go = DRANORIX.Utils.DuplicateGOB(mLevelBtnPrefab);
			int level = pageNr * 8 + i;

			// Slots up to and including the configured level count pop in, each 1/60 s after the
			// previous one; later slots get no tween and are not activated by this loop.
			if (level <= CDM.inst.mLevels.GetLevelCount ())
			{
				Wobble(go, delay+= 0.0166666666666666666666666666666666666f);
			}

			bool bDoRays = (level == DBM.res.GetLevelCount() - 1);
			go.GetComponent<LevelButton>().Init(DBM.res.GetLevelData(level), level, bDoRays);
			DRANORIX.Utils.SetLX (go, columnX[i % 4]);
			DRANORIX.Utils.SetLY (go, rowY[i / 4]);
			items.Add (go);
		}

		SetPageLegend (pageNr);
		mPageName.text = pageNames[pageNr];
	}

	#region ========================================= Handlers
	public void OnLevelClicked(int level)
	{
		// With zero or negative energy only the energy dialog opens, and the level is neither
		// stored nor loaded.
		if(DBM.res.energy <= 0)
		{
			mGetEnergyDlg.SetActive(true);
			return;
		}
		DBM.res.SetCurrentLevel (level);
		DBM.mPlayLevel = true;
		FaderController.inst.GoToBlack(delegate()
		{
			DOTween.KillAll(false);
			UnityEngine.SceneManagement.SceneManager.LoadScene("LevelMode");
		});
	}

	public void OnPageNext()
	{
		SoundManager.inst.PlaySfx("NormalClick");
		if (_curPage < 4)
		{
			_curPage++;
			SetPage (_curPage);
		}
	}

	public void OnPagePrev()
	{
		SoundManager.inst.PlaySfx("NormalClick");
		if (_curPage > 0)
		{
			_curPage--;
			SetPage (_curPage);
		}
	}

	public void OnCancelBtn()
	{
		SoundManager.inst.PlaySfx("NormalClick");
		FaderController.inst.GoToBlack(delegate()
		{
			DOTween.KillAll(false);
			UnityEngine.SceneManagement.SceneManager.LoadScene("TitleScene_mobile");
		});
	}
	#endregion
}
