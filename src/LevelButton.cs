/*
 * One button in the level grid. Init either shows a played level's number and earned stars, or
 * greys the slot out as locked or under construction and blocks clicks. A click forwards the
 * stored level index to LevelSelectDlg.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;


public class LevelButton : MonoBehaviour
{
	public TMPro.TextMeshProUGUI mLevelNr;
	public Image mButton;
	public Image[] mStars;
	public GameObject mLockedImage;
	public GameObject mUnderContructionImage;
	public Image mButtonColor;
	public GameObject[] mRays;

	int _level;
	bool _bDisabled = false;

	public void Init(DB_Resources.DBLevelData levelData, int levelNr, bool bDoRays)
	{
		if (levelData != null)
		{
			_level = levelData.level;
			// The stored level index is zero-based, so level 0 is labeled "1".
			mLevelNr.text = (levelData.level + 1).ToString();
			mStars[0].gameObject.SetActive(levelData.stars > 0);
			mStars[1].gameObject.SetActive(levelData.stars > 1);
			mStars[2].gameObject.SetActive(levelData.stars > 2);
		}
		else
		{
			// A slot past the configured level count returns here with no changes at all, not even
			// to the rays.
			if (levelNr > CDM.inst.mLevels.GetLevelCount ())
				return;
			_bDisabled = true;
			mButtonColor.color = Color.gray;
			// The slot exactly at the level count shows the under-construction image, and lower
			// numbers without data show the lock.
			if(levelNr == CDM.inst.mLevels.GetLevelCount ())
			{
				mUnderContructionImage.SetActive(true);
			}else
			{
				mLockedImage.SetActive(true);
			}
			mButton.GetComponent<Button>().interactable = false;
			mLevelNr.gameObject.SetActive(false);
			mStars[0].gameObject.SetActive(false);
			mStars[1].gameObject.SetActive(false);
			mStars[2].gameObject.SetActive(false);
		}
		mRays[0].SetActive(bDoRays);
		mRays[1].SetActive(bDoRays);
	}

	public void OnButtonClicked()
	{
		if (_bDisabled) return;
		SoundManager.inst.PlaySfx("NormalClick");

		LevelSelectDlg.inst.OnLevelClicked(_level);
	}

}
