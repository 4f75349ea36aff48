/*
 * Shows the end-of-level results. Init scales the box in, starts the star and score animation,
 * and, when online, fades in a friends panel. DoStars reveals the earned stars with a firework
 * each, counts the score up from the earlier cumulative total, then shows the four buttons. The
 * button handlers return to the title scene, reload "LevelMode" for the next level or a replay, or
 * switch to level select. When energy is 0 or less, continue and replay open the energy dialog and
 * try again once it closes. The friends panel lists up to three ranked friends, then invitable
 * friends until five rows are filled.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Advertisements;
using System.Collections.Generic;
using System.Linq;

public class EndOfLevelDlg : MonoBehaviour
{
    public GameObject[] mStars;
    public TextMeshProUGUI mScoreLabel;
    public TextMeshProUGUI mScoreValue;
    public TextMeshProUGUI mLevelValue;
    public GameObject mCancelBtn;
    public GameObject mContinueBtn;
    public GameObject mReplayBtn;
    public GameObject mLevelSelectBtn;
    public GameObject LevelSelectDlg;
    public GameObject DlgBox;
    public GameObject HelpNextLevel;
    public GameObject mFirework;
    public GameObject mPleaseWait;

    [Header("Friend Dlg")]
    public GameObject mFriendDlg;
    public GameObject mFriendItem;
    public GameObject mInviteItem;
    public GameObject mInviteFriendDlg;
    /// <summary>
    /// Rows made by FillOutFriends, kept so the next fill can destroy them before it builds new
    /// ones.
    /// </summary>
    private List<GameObject> friendItems = new List<GameObject>();

    /// <summary>
    /// This level's score; DoStars subtracts it from the cumulative total to find where the
    /// count-up starts.
    /// </summary>
    private int _score;

    public void Init(int level, int score, int stars)
    {
        _score = score;
        if (PlayfabManager.mRunningOffline)
        {
            DBM.res.energy = 5;
        }
        DBM.res.helpedNextLevel = true;
        SoundManager.inst.PlaySfx("NewHighScoreBling");
        DlgBox.transform.localScale = Vector3.one * 0.3f;
        DlgBox.transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack);
        mScoreValue.text = RBG.Utils.FormatThousands(score);
        mLevelValue.text = "Level " + level;

        StartCoroutine(DoStars(stars));

        // The next-level help stays visible only the first time; the flag is cleared here, so
        // later calls hide it.
        if (DBM.res.firstNextLevel)
        {
            DBM.res.firstNextLevel = false;
        }
        else
        {
            HelpNextLevel.SetActive(false);
        }

        bool doFriends = true;
        if (PlayfabManager.mRunningOffline)
        {
            doFriends = false;
        }
        if (doFriends)
        {
            DoFriendDlg();
        }
    }


    private void DoFriendDlg()
    {
        // The panel slides to local y -342 over one second while its alpha fades in over half a
        // second.
        mFriendDlg.transform.DOLocalMoveY(-342, 1);
        CanvasGroup cg = mFriendDlg.GetComponent<CanvasGroup>();
        cg.alpha = 0;
        DOVirtual.Float(0, 1, 0.5f, (float v) =>
        {
            cg.alpha = v;
        });
        //FB Status
        bool connected = Facebook.Unity.FB.IsInitialized && Facebook.Unity.FB.IsLoggedIn;
        // Group 0 is shown when Facebook is initialized and logged in, group 1 otherwise; rows are
        // filled only in the first case.
        mFriendDlg.GetComponent<GOBGroups>().Show(connected ? 0 : 1);
        if(connected)
        {
            FillOutFriends();
        }
    }

    private void FillOutFriends()
    {
        // Old rows are removed first, so calling this again (after an invite or a late Facebook
        // connect) replaces the rows instead of stacking them.
        foreach(GameObject item in friendItems)
        {
            GameObject.Destroy(item);
        }
        friendItems.Clear();

        float tempY = mFriendItem.transform.localPosition.y;
        int count=0;
        // Rankings are looked up by the keys 0, 1 and 2, and the first missing key ends the loop,
        // so count ends as the number of ranked rows, at most 3.
        for (count = 0; count < 3; count++)
        {
            if (!PlayfabManager.inst.mRankings.ContainsKey(count))
            {
                break;
            }

            PlayfabManager.FriendData data = PlayfabManager.inst.mRankings[count] as PlayfabManager.FriendData;
            GameObject item = RBG.Utils.DuplicateGOB(mFriendItem);
            item.SetActive(true);
            friendItems.Add(item);
            // An empty name is written back into the shared ranking data as "ME", not only into
            // the label.
            if (data.name.Length == 0)
            {
                data.name = "ME";
            }
            item.GetComponent<LabelBinder>().SetLabels(count + 1 + ".", data.name, data.lastScore);
            item.SetLY(tempY);
            // Rows go down from the template's y in steps of 34.
            tempY -= 34;
        }
        // Invites start at a random index and wrap to 0, so names repeat when there are fewer
        // friends than free rows: with 1 ranked row and 2 friends starting at index 1, the four
        // invite rows show friends 1, 0, 1, 0.
        int inviteIndex = RBG.Utils.RndRange(0, PlayfabManager.inst.invitableFriends.Count);
        while (count < 5)
        {
            if (inviteIndex>=PlayfabManager.inst.invitableFriends.Count)
            {
                inviteIndex = 0;
                // With no invitable friends the loop stops here; checking only on wrap is enough
                // because any index is at least a Count of 0.
                if (PlayfabManager.inst.invitableFriends.Count == 0)
                {
                    break;
                }
            }
            //add invites
            PlayfabManager.FriendData data = PlayfabManager.inst.invitableFriends[inviteIndex];
            GameObject item = RBG.Utils.DuplicateGOB(mInviteItem);
            item.SetActive(true);
            friendItems.Add(item);
            item.GetComponent<LabelBinder>().SetLabels(count + 1 + ".", data.name);
            item.SetLY(tempY);
            tempY -= 34;
            count++;
            inviteIndex++;
        }
    }

    private IEnumerator DoStars(int starCount)
    {
        yield return TimeKeeper.Wait(0.75f);
        for (int i = 0; i < starCount; ++i)
        {
            SoundManager.inst.PlaySfx("StarBonus");
            // Each star drops from 2.3 times its size to normal with a bounce; its firework starts
            // 0.2 seconds later and the next star 0.2 seconds after that. mStars needs at least
            // starCount entries.
            mStars[i].transform.localScale = Vector3.one * 2.3f;
            mStars[i].SetActive(true);
            mStars[i].transform.DOScale(Vector3.one * 1f, 0.5f).SetEase(Ease.OutBounce);
            yield return TimeKeeper.Wait(0.2f);
            StartCoroutine(RndBoom(mStars[i].transform.localPosition));
            yield return TimeKeeper.Wait(0.2f);
        }

        mScoreLabel.gameObject.SetActive(true);
        mScoreLabel.color = new Color(1, 1, 1, 0);
        DOVirtual.Float(0, 1, 0.5f, (float value) =>
        {
            mScoreLabel.color = new Color(1, 1, 1, value);
        });

        SoundManager.inst.PlaySfx("EndScore");
        mScoreValue.gameObject.SetActive(true);
        // The count runs from base to base plus _score; for example, a cumulative 12000 with
        // _score 3000 counts from 9000 up to 12000.
        int baseScore = DBM.res.CumulateScores()-_score;
        float t = 0;
        while (t < 1)
        {
            yield return null;
            int newScore = (int)RBG.Utils.GraphLerp(0, 1, 0, _score, t);
            mScoreValue.text = RBG.Utils.FormatThousands(baseScore + newScore);
            // t grows by frame time, so the count-up lasts about one second.
            t += TimeKeeper.deltaTime;
        }
        // The loop can stop just short of t = 1, so the exact final total is written here.
        mScoreValue.text = RBG.Utils.FormatThousands(baseScore + _score);

        mCancelBtn.SetActive(true);
        mContinueBtn.SetActive(true);
        mReplayBtn.SetActive(true);
        mLevelSelectBtn.SetActive(true);

        yield return TimeKeeper.Wait(1);
        SoundManager.inst.UnDuckMusic();
    }

    IEnumerator RndBoom(Vector3 origin)
    {
        GameObject newBoom = RBG.Utils.DuplicateGOB(mFirework);
        // The firework appears 70 units above its star and is destroyed after 3 seconds.
        newBoom.transform.localPosition = origin + new Vector3(0, 70, 0);
        newBoom.SetActive(true);
        yield return new WaitForSeconds(3);
        Destroy(newBoom);
    }

    public void OnCancelPressed()
    {
        SoundManager.inst.PlaySfx("NormalClick");
        FaderController.inst.GoToBlack(() =>
        {
            if (!PlayfabManager.mRunningOffline)
            {
                PlayfabManager.inst.GetMyFriendRankings();
            }
            // All tweens are killed before the scene load so none of them keep running on objects
            // from the old scene.
            DG.Tweening.DOTween.KillAll();
            SceneManager.LoadScene("TitleScene_mobile");
        });
    }

    public void OnContinuePressed()
    {
        SoundManager.inst.PlaySfx("NormalClick");
        // At the end of the game, continue behaves like cancel.
        if (DBM.res.IsEndOfGame())
        {
            OnCancelPressed();
            return;
        }
        if (DBM.res.energy <= 0)
        {
            ChallengeGameCode.gameCodeInst.ShowGetEnergyDlg();
            StartCoroutine(WatchNextLevel());
            return;
        }
        DBM.res.AdvanceLevel();
        DBM.mPlayLevel = true;
        FaderController.inst.GoToBlack(() =>
        {
            DG.Tweening.DOTween.KillAll();
            SoundManager.inst.UnDuckMusic();
            SceneManager.LoadScene("LevelMode");
        });
    }

    /// <summary>
    /// Waits until the energy dialog is hidden, then retries continue only if energy was gained;
    /// otherwise nothing more happens and the buttons stay as they are.
    /// </summary>
    private IEnumerator WatchNextLevel()
    {
        while (ChallengeGameCode.gameCodeInst.mGetEnergyDlg.activeSelf)
        {
            yield return null;
        }
        if (DBM.res.energy > 0)
        {
            OnContinuePressed();
        }
    }

    public void OnReplayPressed()
    {
        SoundManager.inst.PlaySfx("NormalClick");
        if (DBM.res.energy <= 0)
        {
            ChallengeGameCode.gameCodeInst.ShowGetEnergyDlg();
            StartCoroutine(WatchReplay());
            return;
        }
        DBM.mPlayLevel = true;
        FaderController.inst.GoToBlack(() =>
        {
            DG.Tweening.DOTween.KillAll();
            SoundManager.inst.UnDuckMusic();
            SceneManager.LoadScene("LevelMode");
        });
    }

    /// <summary>
    /// Same wait as WatchNextLevel, but it retries a replay.
    /// </summary>
    private IEnumerator WatchReplay()
    {
        while (ChallengeGameCode.gameCodeInst.mGetEnergyDlg.activeSelf)
        {
            yield return null;
        }
        if (DBM.res.energy > 0)
        {
            OnReplayPressed();
        }
    }

    public void OnLevelSelectPressed()
    {
        SoundManager.inst.PlaySfx("NormalClick");
        this.gameObject.SetActive(false);
        this.LevelSelectDlg.gameObject.SetActive(true);
        this.LevelSelectDlg.GetComponent<LevelSelectDlg>().Init();
    }

    public void OnInviteFriendBtnPressed()
    {
        // The pressed button's grandparent is the invite row; the invite dialog is given it so
        // that friend appears first and ticked.
        GameObject item = EventSystem.current.currentSelectedGameObject.transform.parent.parent.gameObject;
        SoundManager.inst.PlaySfx("NormalClick");
        mInviteFriendDlg.GetComponent<InviteFriendsDlg>().mCurrentInvite = item;
        mInviteFriendDlg.SetActive(true);
    }

    public void OnCloseInviteSent()
    {
        mInviteFriendDlg.GetComponent<InviteFriendsDlg>().mInviteSentMsg.SetActive(false);
        mInviteFriendDlg.SetActive(false);
        // Rebuilding after closing picks a new random starting point for the invite rows.
        FillOutFriends();
    }

    /////FB
    public void OnFBConnect()
    {
        mPleaseWait.SetActive(true);
        SoundManager.inst.PlaySfx("NormalClick");
        PlayfabManager.inst.LogEventParams("fbconnect", "level", DBM.res.currentLevel);
        // The connect attempt starts after half a second. The wait indicator stays on until it
        // fails or succeeds; on success group 0 is shown and the rows fill once the friend list
        // arrives.
        RBG.Utils.WaitFor(0.5f, (object obj) =>
        {
            PlayfabManager.inst.FacebookConnect(true).Fail(()=>
            {
                PlayfabManager.inst.LogEventParams("fbconnect", "result", "failed");
                mPleaseWait.SetActive(false);
            }).Done((object o) =>
            {
                PlayfabManager.inst.LogEventParams("fbconnect", "result", "good");
                mFriendDlg.GetComponent<GOBGroups>().Show(0);
                PlayfabManager.inst.GetMyFriends(FillOutFriends);
                mPleaseWait.SetActive(false);
            });
        }
        );
    }

}
