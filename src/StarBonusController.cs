/*
 * Drives the level's star progress bar. Start reads the level's three star thresholds and places
 * the middle star marker between the first and third. SetScorePercent and AddScore change a target
 * score and restart a single coroutine that slides the bar's fill toward it in about half a
 * second. GetStars maps the target, or a given score, to 0 to 3 stars.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.UI;

public class StarBonusController : MonoBehaviour
{
	public static StarBonusController inst = null;

	public Image fgImage;
	float _targetScore;
	float _currentScore;
	float _score;
	public Image mStar1;
	public Image mStar2;
	public Image mStar3;
	int star1;
	int star2;
	int star3;
	System.Collections.IEnumerator _CR;


	void Start ()
	{
		inst = this;
		CD_LevelData.Data dLevel = CDM.inst.mLevels.GetData(DBM.res.currentLevel.ToString());
		if (dLevel == null) return;
		star1 = (int)dLevel.star1;
		star2 = (int)dLevel.star2;
		star3 = (int)dLevel.star3;

		// The second marker goes at the fraction GraphLerp returns for star2 within star1 to
		// star3, across the pixel span between markers one and three.
		float pixWidth = mStar3.transform.localPosition.x - mStar1.transform.localPosition.x;
		float norm = DRANORIX.Utils.GraphLerp (star1, star3, 0, 1, star2);
		DRANORIX.Utils.SetLX (mStar2.gameObject, mStar1.transform.localPosition.x + (pixWidth * norm));
	}

   
    public int GetStars (int? score = null)
    {
        // Without an argument the target score is used, not the animated _score, so the result
        // reflects where the bar is heading.
        if(score == null)
        {
            if (_targetScore >= star3)
            {
                return 3;
            }
            else if (_targetScore >= star2)
            {
                return 2;
            }
            else if (_targetScore >= star1)
            {
                return 1;
            }
            return 0;
        }
        else
        {
            if(score >= star3)
            {
                return 3;
            }
            else if (score >= star2)
            {
                return 2;
            }
            else if (score >= star1)
            {
                return 1;
            }
            return 0;
        }
        
    }

	public void SetScorePercent(float percent)
	{
		// Restarting from the displayed score keeps an interrupted slide from jumping back.
		_currentScore = _score;
		_targetScore = (int)(star3 * percent);
		if (_CR != null) StopCoroutine (_CR);
		StartCoroutine (_CR = SlideScore ());
	}

	public void AddScore(int score)
	{
		_targetScore += score;
		if (_targetScore > star3) _targetScore = star3;
		_currentScore = _score;
		if (_CR != null) StopCoroutine (_CR);
		StartCoroutine (_CR = SlideScore ());
	}
	
	IEnumerator SlideScore() 
	{
		float tScore = _targetScore;
		// Clamping to star1 to star3 keeps the fill from showing below the first star; with star1
		// 100 and star3 400 it never drops below 0.25.
		if (tScore < star1) tScore = star1;
		if (tScore > star3) tScore = star3;

		float t = 0;
		while (t < 1)
		{
			_score = Mathf.Lerp (_currentScore, tScore, t);
			fgImage.fillAmount = _score / (float)star3;
			yield return null;
			t += TimeKeeper.deltaTime * 2.0f;
		}
		_score = tScore;
		fgImage.fillAmount = _score / (float)star3;
		_CR = null;
	}
}
