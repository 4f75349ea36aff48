/*
 * Sets up one row of the champions list. Today's row shows a play button; a past day's row shows a
 * flag plus name and score. The row also shows a date, rewritten from "day.month.year" into a day,
 * a month abbreviation and the year.
 */
using UnityEngine;

using TMPro;
using UnityEngine.UI;

public class ChampBox : MonoBehaviour
{
    public Image mFlag;
    public TextMeshProUGUI mNameScore;
    public TextMeshProUGUI mDate;

    public GameObject mPlayBtn;
    public GameObject mArrow;

    public void Init(string name, Sprite flag, string date, bool bPlay)
    {
        mFlag.sprite = flag;
        mNameScore.text = name;
        mPlayBtn.SetActive(bPlay);
        mNameScore.gameObject.SetActive(!bPlay);
        mFlag.gameObject.SetActive(!bPlay);

        // The date needs at least three dot-separated parts and a month from 1 to 12, or parsing
        // or indexing throws. For example, month part 2 picks "FEB" at index 1.
        string[] split = date.Split('.');
        string[] mmm = new string[] {  "JAN", "FEB", "MAR", "APR", "MAY", "JUN", "JUL", "AUG", "SEP", "OCT", "NOV", "DEC" };
        string webDate = string.Format("{0} {1}\n{2}", split[0], mmm[int.Parse(split[1]) - 1], split[2]); //UK style
        mDate.text = webDate;
    }

    public void RemoveArrow()
    {
        mArrow.SetActive(false);
    }
}
