/*
 * Fills a dialog shown after the player beats a friend's score, then plays its entrance animation.
 * Init writes the names, scores and picture, plays sounds and starts DoAnim. DoAnim pops the
 * banner and drops the player's picture with growing speed. It then starts PushFriendDown beside
 * it, slides and fades in the trophy, and after about three seconds of bouncing shows the send and
 * cancel buttons. RequestSucceeded opens the sent-confirmation dialog and closes this one through
 * OnCloseBtn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using TMPro;
using UnityEngine.UI;
using DRANORIX;
using DG.Tweening;

public class BeatFriendDlg : MonoBehaviour
{
    public TextMeshProUGUI mYourName;
    public TextMeshProUGUI mYourScore;
    public TextMeshProUGUI mTheirName;
    public TextMeshProUGUI mTheirScore;

    public RawImage mYourProfile;
    public RawImage mTheirProfile;

    public Image mTrophy;

    public GameObject mBeatScoreLabel;
    public GameObject mSendChallengeBtn;
    public GameObject mCancelBtn;

    public GameObject mChallengeSentDlg;

    /// <summary>
    /// These three hold zero or empty values unless Init is given a friend.
    /// </summary>
    string theirFBID = string.Empty;
    int _beatBy;
    int _myScore;

    public void Init(int yourScore, PlayfabManager.FriendData them)
    {
        _myScore = yourScore;
        // Plays one of two victory sounds, chosen 50/50, 1.5 seconds after the beat sound below.
        Utils.WaitFor(1.5f, obj => { SoundManager.inst.PlaySfx(Utils.Chance(50) ? "Victory1" : "Victory2"); });
        SoundManager.inst.PlaySfx("BeatFriend");
        mYourName.text = PlayfabManager.mProfileName;
        mYourScore.text = yourScore.FormatThousands();
        mYourProfile.texture = PlayfabManager.mProfilePic;

        // With no friend, their name and score labels keep whatever text they already had.
        if (them != null)
        {
            mTheirName.text = them.name;
            mTheirScore.text = them.lastScore.FormatThousands();
        }

        if (them != null)
        {
        }

        if (them != null)
        {
            // For example, 1200 against a friend's 1000 gives 200.
            _beatBy = yourScore - them.lastScore;
            theirFBID = them.FBID;
        }

        StartCoroutine(DoAnim());
    }

    IEnumerator DoAnim()
    {
        // The banner starts at 40% size and springs to full size over 0.6 seconds.
        mBeatScoreLabel.transform.localScale = Vector3.one * 0.4f;
        mBeatScoreLabel.transform.DOScale(Vector3.one, 0.6f).SetEase(Ease.OutElastic);

        yield return new WaitForSeconds(1f);

        Vector3 ourPos = mYourProfile.gameObject.transform.localPosition;
        float speed = 5f;
        ourPos.y = 160f;
        // The picture starts at y 160 and moves down by speed every frame, while speed grows by
        // ten per second of elapsed time, until it passes 88.6.
        while (ourPos.y > 88.6f)
        {
            speed += TimeKeeper.deltaTime * 10f;
            ourPos.y -= speed;
            mYourProfile.transform.localPosition = ourPos;
            yield return null;
        }
        // Snapping to 88.6 hides any overshoot, and reversing and halving the speed turns the
        // landing into an upward bounce.
        ourPos.y = 88.6f;
        mYourProfile.transform.localPosition = ourPos;
        speed = -speed / 2f;
        // Runs alongside this coroutine, so both pictures bounce at once.
        StartCoroutine(PushFriendDown());

        mTrophy.transform.DOLocalMoveX(-150f, 1f).SetEase(Ease.OutQuad);
        DOVirtual.Float(0f, 1f, 0.4f, alpha => { mTrophy.color = new Color(1f, 1f, 1f, alpha); });

        // For three seconds the picture keeps falling onto a floor at 30.8, and each hit reverses
        // and halves the speed: hitting at 12 sends it up at 6.
        float t = 0f;
        while (t < 3f)
        {
            speed += TimeKeeper.deltaTime * 10f;
            ourPos.y -= speed;

            if (ourPos.y < 30.8f)
            {
                ourPos.y = 30.8f;
                speed = -speed / 2f;
            }

            mYourProfile.transform.localPosition = ourPos;

            yield return null;

            t += TimeKeeper.deltaTime;
        }

        // The buttons appear only at the end; deactivating the dialog earlier stops its coroutines
        // and leaves them hidden.
        mSendChallengeBtn.SetActive(true);
        mCancelBtn.SetActive(true);
    }
    IEnumerator PushFriendDown()
    {
        // The friend's picture starts at 30.8, where the player's picture settles, and bounces on
        // a floor at -61.7 for ten seconds, longer than DoAnim's loop.
        Vector3 theirPos = mTheirProfile.gameObject.transform.localPosition;
        float speed = 5f;
        theirPos.y = 30.8f;

        float t = 0f;
        while (t < 10f)
        {
            speed += TimeKeeper.deltaTime * 10f;
            theirPos.y -= speed;

            if (theirPos.y < -61.7f)
            {
                theirPos.y = -61.7f;
                speed = -speed / 2f;
            }

            mTheirProfile.transform.localPosition = theirPos;

            yield return null;

            t += TimeKeeper.deltaTime;
        }
    }

    public void OnCloseBtn()
    {
        SoundManager.inst.PlaySfx("NormalClick");
        gameObject.SetActive(false);
    }

    public void OnShareBtn()
    {
        SoundManager.inst.PlaySfx("NormalClick");
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {

    }

    void RequestSucceeded(Dictionary<string, object> result)
    {
        mChallengeSentDlg.SetActive(true);
        mChallengeSentDlg.ShowDlg("Dlg", true);
        OnCloseBtn();
    }

}
