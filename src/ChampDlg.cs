/*
 * Drives a popup that lists recent daily champions. Opening it pops the background in and asks
 * PlayFab for the "VIP" title data. The reply is decoded into a table keyed by "day.month.year"
 * strings. FillInChamps then builds a row for today, with a play button, and then one row for each
 * earlier day found, going back in order. It stops at the first missing day or after 30 rows. If
 * the request fails, it builds the rows from the last decoded table.
 */
using UnityEngine;
using System.Collections;

using PlayFab;
using PlayFab.ClientModels;
using BestHTTP;
using DRANORIX;
using DG.Tweening;

public class ChampDlg : MonoBehaviour
{
    public GameObject ChampBox;
    public RectTransform mDragXForm;
    public GameObject mWaiting;

    /// <summary>
    /// Starts empty, so if the first request fails, only today's row is built.
    /// </summary>
    System.Collections.Hashtable VIPHT = new System.Collections.Hashtable();

    void OnEnable()
    {
        DBM.ShowChamps = false;
        transform.FindChild("Bkg").localScale = Vector3.one * 0.9f;
        transform.FindChild("Bkg").DOScale(Vector3.one, 0.5f).SetEase(Ease.OutElastic);
        SoundManager.inst.PlaySfx("GameOverPopup");
        GrabChamps();
    }

    public void GrabChamps()
    {
        GetTitleDataRequest request = new GetTitleDataRequest() { Keys = new System.Collections.Generic.List<string>() { "VIP" } };
        PlayFabClientAPI.GetTitleData(request,
        result =>
        {
            // Replaces the whole table. A reply without a "VIP" key makes the dictionary indexer
            // throw.
            VIPHT = JSON.JsonDecode(result.Data["VIP"].ToString()) as System.Collections.Hashtable;

            // The reply can arrive after the dialog is destroyed; this check keeps it from
            // touching destroyed objects.
            if (mWaiting.IsDestroyed() == false)
                FillInChamps();
        },
        failure =>
        {
            // With no reply, the rows are filled from the days already known.
            if (mWaiting.IsDestroyed() == false)
                FillInChamps();
        }
        );
    }

    void FillInChamps()
    {
        mWaiting.SetActive(false);

        // Rows from an earlier opening are removed, so they do not pile up under the new ones.
        foreach (ChampBox old in ChampBox.transform.parent.GetComponentsInChildren<ChampBox>())
        {
            // The template row stays, because every new row is cloned from it.
            if (old.gameObject != ChampBox) Destroy(old.gameObject);
        }

        // Days follow UTC. Keys are written without zero padding, so day 7 of month 2 becomes
        // "7.2." plus the year, and the VIP keys must match that form.
        System.DateTime now = System.DateTime.UtcNow.Date;
        int today = now.Day;

        float y = ChampBox.LY(null);
        ChampBox champBox = null;
        float height = 20f;
        for (int c = 0; c < 30; ++c)
        {
            System.DateTime day = now.AddDays(-c);
            string date = string.Format("{0}.{1}.{2}", day.Day, day.Month, day.Year);
            if (c == 0 || VIPHT.ContainsKey(date))
            {
                GameObject box = ChampBox.Clone();
                box.SetActive(true);
                // Each row sits 80 below the one before. Three rows give a scroll height of 20 + 3
                // × 80 = 260.
                box.LY(y);

                if (c > 0)
                {
                    Hashtable info = VIPHT[date] as Hashtable;
                    VIPLeaderboard vp = Utils.FindClass<VIPLeaderboard>(false);
                    box.GetComponent<ChampBox>().Init(info["name"].ToString() + "\n" + info["score"].ToString().FormatThousands(),
                                                      vp.GetFlagFromID(info["flag"].ToString()), date, false);
                }
                else
                {
                    box.GetComponent<ChampBox>().Init(string.Empty, null, date, true);
                }

                champBox = box.GetComponent<ChampBox>();

                y -= 80f;
                height += 80f;
            }
            else
                break;
        }

        mDragXForm.sizeDelta = new Vector2(mDragXForm.sizeDelta.x, height);
        // Only the last row loses its arrow. champBox is never null here, because the c == 0 pass
        // always builds a row.
        champBox.RemoveArrow();
    }

    public void OnCancelDlg()
    {
        SoundManager.inst.PlaySfx("NormalClick");
        gameObject.SetActive(false);
    }
}
