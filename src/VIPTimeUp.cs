/*
 * Runs the VIP time-up dialog. OnEnable hides every result field and bounces the box in. Init then
 * submits the score through PlayfabManager and, once that completes, asks PlayFab for the
 * leaderboard around the player to fill in the rank. Meanwhile the AnimateIn coroutine reveals the
 * best score, counts the score up, celebrates a new best, shows the rank and finally the retry and
 * cancel buttons. The rank arrives on its own schedule and is stored in _rankPosition, which
 * AnimateIn reads later to decide on the notification reminder.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using DRANORIX;
using DG.Tweening;
using PlayFab;
using PlayFab.ClientModels;

public class VIPTimeUp : MonoBehaviour
{
    #region Variables
    public TextMeshProUGUI mScore = null;
    public TextMeshProUGUI mBestScore;
    public TextMeshProUGUI mRank;
    public TextMeshProUGUI mScoreLabel;
    public TextMeshProUGUI mBestScoreLabel;
    public TextMeshProUGUI mRankLabel;

    public GameObject mFreeRetryBtn;
    public GameObject mGemRetryBtn;
    public GameObject mCancelBtn;

    public GameObject mNewHSBit;
    public TextMeshProUGUI mNHSScore;

    public GameObject mShopDlg;
    public GameObject mGemDisplay;
    public GameObject mWorkingScreen;

    public GameObject mPNReminder;

    public GameObject mEnergyMeter;
    public GameObject mGetEnergyDlg;

    /// <summary>
    /// Stays at int.MaxValue until the player's own entry is found, which keeps the top-five
    /// reminder checks false.
    /// </summary>
    int _rankPosition = int.MaxValue;
    #endregion

    #region Methods
    // Start is called before the first frame update
    void Start()
    {
    }

    void OnEnable() {
        // Shroud text fields until they're ready
        mScoreLabel.gameObject.SetActive(false);
        mBestScoreLabel.gameObject.SetActive(false);
        mRankLabel.gameObject.SetActive(false);
        mScore.gameObject.SetActive(false);
        mBestScore.gameObject.SetActive(false);
        mRank.gameObject.SetActive(false);
        mFreeRetryBtn.SetActive(false);
        mCancelBtn.SetActive(false);

        // Slide and Bounce our entire dialog box into view
        transform.Find( "Dlg" ).transform.localScale = Vector3.one * 0.9f;
        transform.Find( "Dlg" ).transform.DOScale( Vector3.one, 0.5f ).SetEase( Ease.OutElastic );

        SoundManager.inst.PlaySfx("GameOverPopup");
    }

    public void Init( int score, int prevBest ) {
        // The rank lookup is chained after the score upload, so the leaderboard it reads already
        // includes this score.
        PlayfabManager.inst.UpdateVIPScore( score ).Done( () => {
            // Client method of getting update ranking upon  submission
            var focusRequest = new GetLeaderboardAroundPlayerRequest{
                StatisticName = "VIP",
                MaxResultsCount = 3
            };

            PlayFabClientAPI.GetLeaderboardAroundPlayer(focusRequest, result => {
                foreach (var item in result.Leaderboard) {
                    if ( PlayfabManager.mMyPFID == item.PlayFabId ) {
                        _rankPosition = item.Position;
                        // Position counts from 0, so one is added for display. The suffix comes
                        // from the last digit, except that 11 to 13 take "th".
                        mRank.text = (item.Position+1).ToString();
                        // For example, position 11 gives 12, and 12 % 100 / 10 is 1, so the rank
                        // reads "12th". Position 21 gives 22, and its last digit gives "22nd".
                        switch ( (item.Position+1) % 100 / 10 == 1 ? "th" : mRank.text.Substring( mRank.text.Length-1 ) ) {
                        case "1":
                            mRank.text += "st";
                            break;
                        case "2":
                            mRank.text += "nd";
                            break;
                        case "3":
                            mRank.text += "rd";
                            break;
                        default:
                            mRank.text += "th";
                            break;
                        }
                    }
                }
            }, error => { });
        });

        mScore.text = score.ToString();
        mBestScore.text = prevBest.ToString();

        // The texts are set first, but AnimateIn keeps them hidden and reveals them step by step.
        StartCoroutine( AnimateIn( prevBest, score ) );
    }

    IEnumerator AnimateIn( int bestScore, int score ) {
        yield return TimeKeeper.Wait( 1f );

        SoundManager.inst.PlaySfx("GameOverPopup");
        mBestScoreLabel.gameObject.SetActive(true);
        mBestScore.gameObject.SetActive(true);

        yield return TimeKeeper.Wait( 1f );
        mScoreLabel.gameObject.SetActive(true);

        // Numbers cascade in order
        yield return TimeKeeper.Wait( 1f );
        mScore.text = "0";
        mScore.gameObject.SetActive(true);
        int shownScore = 0;
        int lastHundreds = 0;
        SoundManager.inst.PlaySfx("VIPCountUp");
        // Adds 10 per frame, and the sound replays each time the shown value enters a new hundred,
        // at 100 and 200 for a score of 250. An overshoot such as 260 for a score of 255 is
        // replaced by the exact score below, and a score of 0 skips the loop.
        while( shownScore < score ) {
            if ( shownScore/100 != lastHundreds ) {
                SoundManager.inst.PlaySfx("VIPCountUp");
                lastHundreds = shownScore/100;
            }
            
            yield return null;
            shownScore += 10;
            mScore.text = shownScore.ToString();
        }
        mScore.text = score.ToString();

        // A tie with the previous best does not count as a new high score.
        bool bBeatScore = score > bestScore;

        yield return TimeKeeper.Wait( 0.5f );

        if ( bBeatScore ) {
            SoundManager.inst.PlaySfx("VIPNewHS");
            mNewHSBit.SetActive( true );
            mScore.gameObject.SetActive( false );
            mNHSScore.text = mScore.text;
            // Grows to 3x in 0.5 s, waits 1 s, shrinks back in 0.5 s, then shows the plain score
            // again under the new label.
            mNHSScore.transform.DOScale( 3f, 0.5f ).OnComplete(() => {
                mNHSScore.transform.DOScale( 1f, 0.5f ).SetDelay( 1f ).OnComplete(() => {
                    mNewHSBit.SetActive( false );
                    mScore.gameObject.SetActive( true );
                    mScoreLabel.text = "NEW HIGH SCORE";
                });
            });
        }
        else {
            SoundManager.inst.PlaySfx("VIPScoreEnd");
            mScore.transform.DOScale( 1.5f, 0.25f ).OnComplete(() => {
                mScore.transform.DOScale( 1f, 0.25f ).SetDelay( 0.1f );
            });
        }

        // The longer wait covers the roughly 2 s high-score animation.
        yield return TimeKeeper.Wait( bBeatScore ? 3 : 1 );
        mRankLabel.gameObject.SetActive(true);

        yield return TimeKeeper.Wait( 0.5f );
        SoundManager.inst.PlaySfx("VIPRank");
        mRank.gameObject.SetActive(true);
        mRank.transform.DOScale( 1.5f, 0.25f ).OnComplete(() => {
            mRank.transform.DOScale( 1f, 0.25f ).SetDelay( 0.1f );
        });

        // Show a notification to register if one isn't setup
        if ( Application.platform == RuntimePlatform.IPhonePlayer && PlayfabManager.inst.mRegisteredForPN == false ) {
            // Applies to positions 0 to 4. After showing the reminder, the coroutine waits until
            // the reminder is closed.
            if ( _rankPosition < 5 && DBM.mRankReminder%3 == 0 ) { // Only show every 3 plays
                mPNReminder.SetActive( true );
                while ( mPNReminder.activeSelf == true )
                    yield return null;
            }

            // Try to perpetuate this every play where they're in the top 5
            if ( _rankPosition < 5 )
                DBM.mRankReminder++;
        }

        // Now reveal our button(s)
        yield return TimeKeeper.Wait( 0.5f );
        // The buttons appear only at the end, so a retry cannot start mid-sequence.
        mFreeRetryBtn.SetActive(true);
        mCancelBtn.SetActive(true);
    }

    public void OnFreeRetryPressed() {
        SoundManager.inst.PlaySfx( "NormalClick" );
        // With no energy the retry opens the get-energy dialog instead. Otherwise one unit is
        // spent before fading to ChallengeMode.
        if ( DBM.res.energy <= 0 ) {
            OnGetEnergyBtn();
            return;
        }
        
        DBM.res.energy--;
        GateKeeper.inst.Clear();
        FaderController.inst.GoToBlack(() => {
            DOTween.KillAll( false );
            SoundManager.inst.UnDuckMusic();
            SceneManager.LoadScene( "ChallengeMode" );
        });
    }

    public void OnGetEnergyBtn() {
        mGetEnergyDlg.SetActive( true );
    }
    #endregion
}
