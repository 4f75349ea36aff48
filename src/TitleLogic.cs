/*
 * Drives the title screen. Start sets up its widgets from the saved progress in DBM.res and the
 * offline flag, fades in and builds the friend rank tray. When online, it also fetches the VIP
 * leader from PlayFab title data and plays any pending VIP win celebration. The play and VIP
 * handlers fade to black, kill all tweens and load LevelMode or ChallengeMode, and the VIP route
 * also costs one energy. Facebook connect returns a promise and rebuilds the rank tray on success,
 * and Escape opens the quit dialog.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SimpleJSON;
using UnityEngine.SceneManagement;
using Facebook.Unity;
using DRANORIX;
using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;
using uPromise;
using PlayFab;
using PlayFab.ClientModels;

public class TitleLogic : MonoBehaviour
{
    public GameObject mButtons;
    public GameObject mNotifyBadge;
	public GameObject mSettingsNotifyBadge;
	public TextAsset mRandomWords;
	public GameObject mWordLeft;
	public GameObject mWordRight;
	public GameObject mLeftOutside;
	public GameObject mRightOutside;
	public GameObject mMobilePush;
	public GameObject mLevelsBtn;
	public GameObject mVIPChallengeLocked;
	public GameObject mVIPLockedDlg;
    public AnimationCurve aCurve;
    public UnityEngine.UI.Image mRays1;
    public UnityEngine.UI.Image mRays2;
    public GameObject mConfigDlg;
    public GameObject mConfigBlocker;
    public GameObject mShopDlg;
    public GameObject mShopDownDlg;
    public GameObject mRankingsBtn;
    public GameObject mPlayBackBtn;
    public GameObject mFBConnectRoot;
    public GameObject mConnectingScreen;
	public GameObject mScoreBeatNotification;
	public GameObject mNoInternetDlg;
	public GameObject mVIPFundsDlg;
	public GameObject mVIPYouWonDlg;
	public GameObject mNeedFBConnectForShop;
	public GameObject mNoShopDlg;
	public GameObject mFriendInviteDlg;
	public GameObject mMobilePushDlg;
	public GameObject mRefillEnergyDlg;
	public GameObject mPointyFinger;
	public GameObject mDebugClearPrefs;
    public AudioClip mMusic;
	public TextMeshProUGUI mLevelsComplete;
    public TextMeshProUGUI mRankName;
    public GameObject mTrophyIcon;
    public GameObject mLoadingCircle;
	public GameObject mVIPChallengeBtn;
	public GameObject mWorkingScreen;

    IEnumerator Start()
    {

		mDebugClearPrefs.SetActive(false);

		mRankingsBtn.SetActive(false);
		if (PlayfabManager.mRunningOffline) {
			mRankingsBtn.SetActive(false);
		}

		// The pointing finger only appears online before the first game is played.
		if (DBM.res.gamesPlayed > 0 || PlayfabManager.mRunningOffline) {
			mPointyFinger.SetActive(false);
		} else {
			mPointyFinger.SetActive(true);
		}

		// Unlocked once the last level reached is index 9 (level 10), or if the saved flag is set;
		// the VIP button's tap checks the same.
		bool bVIPUnlocked = DBM.res.GetLevelCount() - 1 >= 9;

		bVIPUnlocked |= DBM.res.VIPUnlocked;

		mVIPChallengeLocked.SetActive(!bVIPUnlocked);

        // Share of all levels reached: 12 of 60 gives 0.2, shown as "(20% DONE)"; the int cast
        // truncates, so 0.199 shows 19.
        float completedRatio = ((float)DBM.res.GetLevelCount() / (float)CDM.inst.mLevels.GetLevelCount());

		mLevelsComplete.text = string.Format("({0}% DONE)", (int)(completedRatio * 100f));
		SoundManager.inst.PlayMusic(mMusic);

 
        // Coming from black adds a second of wait to the fixed one below, so the tray builds about
        // 2 seconds in.
        if (FaderController.mIsBlack) {
            FaderController.inst.GoToClear();
            yield return new WaitForSeconds(1f);
        }

		yield return new WaitForSeconds(1f);
		DRANORIX.Utils.FindClass<FBRankTray>().Init();

		// Slides the first child of the Facebook connect panel up to y 120 only when online but
		// not logged in.
		if (!FB.IsLoggedIn && !PlayfabManager.mRunningOffline) {
			mFBConnectRoot.transform.GetChild(0).transform.DOLocalMoveY (120f, 0.5f);
		}

		// firstLoad is consumed on the first title visit and turns on FUE.
		if (DBM.res.firstLoad) {
			DBM.res.firstLoad = false;
			DBM.res.FUE = true;
		}

		if (!PlayfabManager.mRunningOffline) {

			UpdateRankDisplay();

			CheckIfWonVIP();

		} else {
			// When offline, this hides the rank, progress and VIP widgets, centres the levels
			// button at x 0 and shows the no-internet dialog.
			mLevelsComplete.gameObject.SetActive(false);
			mRankName.gameObject.SetActive(false);
			mTrophyIcon.gameObject.SetActive(false);
			mLoadingCircle.gameObject.SetActive(false);
            mVIPChallengeBtn.gameObject.SetActive(false);
			DRANORIX.Utils.SetLX(mLevelsBtn, 0f);
			DRANORIX.Utils.ShowDlg(mNoInternetDlg);
		}

    }

    public void OnRankingsBtn() {
        Social.ShowLeaderboardUI();
    }

	public void OnMobilePushBtn() {
		mMobilePushDlg.SetActive(true);
	}

	/// <summary>
	/// Runs a timed sequence: after 0.5 s the win dialog bounces from 0.9 to full scale, Victory1
	/// plays 1.5 s later and music unducks 2 s after that.
	/// </summary>
	void CheckIfWonVIP() {

		if (DBM.WonVIP) {
			Utils.WaitFor(0.5f, (d2) => { 
                SoundManager.inst.DuckMusic();
				// Cleared inside the callback, so a pending win is shown once.
				DBM.WonVIP = false;
				mVIPYouWonDlg.SetActive(true);
				mVIPYouWonDlg.transform.GetChild(0).localScale = Vector3.one * 0.9f;
				mVIPYouWonDlg.transform.GetChild(0).DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBounce);

				SoundManager.inst.PlaySfx("BeatFriend");

				Utils.WaitFor(1.5f, (dummy) => {
					SoundManager.inst.PlaySfx("Victory1");
					Utils.WaitFor(2f, (d3) => {
						SoundManager.inst.UnDuckMusic();
					});
				});
			});

		}
    }

	void UpdateRankDisplay() {


		// Asks PlayFab for the "VIP" title-data key, whose value is a JSON object keyed by
		// position strings.
		PlayFabClientAPI.GetTitleData(
			new GetTitleDataRequest() { Keys = new List<string> { "VIP" } },
			(titleResult) => {

				// The callback can arrive after this scene's objects are destroyed, hence the
				// IsDestroyed guards.
				if (!mRankName.IsDestroyed()) {

					if (titleResult.Data.ContainsKey("VIP")) {

						string s = titleResult.Data["VIP"].ToString();
		            	var rankingsHT = JSON.JsonDecode(s) as Hashtable;
		            	string key = "0";
		            	if (rankingsHT.ContainsKey(key)) {
		                	mLoadingCircle.SetActive(false);
		                	mRankName.gameObject.SetActive(true);
		                	mTrophyIcon.SetActive(true);
		                	Hashtable rank1 = rankingsHT[key] as Hashtable;
		                	// Shows the entry under "0" as its name, then its score with thousands
		                	// separators on a second line.
		                	mRankName.text = string.Format("{0}\n{1}", rank1["name"], rank1["score"].ToString().FormatThousands());
			            }
			            else {
			            	// Each outcome, including errors, hides the loading circle.
			            	mLoadingCircle.SetActive(false);
			            }

					} else {
						mLoadingCircle.SetActive(false);
					}

				}

            },
			(error) => {
				if (!mLoadingCircle.IsDestroyed()) {
					mLoadingCircle.SetActive(false);
				}
			}
		);
	}

    IEnumerator HandleURLParams()
    {

        var link = GetComponent<Link>();

        string urlParams = link.GetURLParams();

		if (urlParams == null) {
            yield break;
        }

        if (urlParams.IndexOf("?") < 0)
        {
            yield break;
        }

		// Only the text between the first and second '?' is unescaped and used.
		string urlP = WWW.UnEscapeURL(urlParams.Split(new char[] { '?' })[1]);
		// if there are invite notifications then store the unread invite ids in notifications and process them
		if (urlP.IndexOf("fb_source=notification") > -1 && urlP.IndexOf("app_request_type=user_to_user") > -1) {

			// Skips the 12 characters of "request_ids=": "request_ids=11,22&x=y" leaves
			// "11,22&x=y", cut at '&' to "11,22", then split into "11" and "22".
			string notIDs = urlP.Substring(urlP.IndexOf("request_ids=") + 12);
			string[] requestIds = notIDs.Split (new char[] { '&' }) [0].Split (new char[] { ',' });
			foreach (string notStr in requestIds) {
				// Each unread ID is recorded, then processed one at a time, so a later ID waits
				// for the earlier one.
				if (DBM.res.IsNotificationRead(notStr)) {
					continue;
				}
				DBM.res.AddNotification(notStr);
				yield return StartCoroutine( ProcessNotification(notStr) );
			}
		}
    }

	IEnumerator ProcessNotification(string notStr) {
		Hashtable fromInfo = null;
		Hashtable scoreInfo = null;

		if (fromInfo != null && scoreInfo != null) {
			mScoreBeatNotification.SetActive(true);
			mScoreBeatNotification.GetComponent<BeatScoreNotification>().Init(fromInfo, scoreInfo);
			while (mScoreBeatNotification.activeSelf) {
				yield return null;
			}
		}
	}

	void DeleteNotification(string notStr) {
	}

    public void BigPlayPressed()
    {
		if (DBM.res.gamesPlayed == 0) {
			mPointyFinger.SetActive(false);
		}

        if (PlayfabManager.mRunningOffline)
        {
			SoundManager.inst.PlaySfx("NormalClick");
			PlayfabManager.inst.LogEventParams("playgame", "mode", "offline");
			GateKeeper.inst.Clear();
            FaderController.inst.GoToBlack(() => {
                // Kills every running tween without completing it, just before the scene is
                // replaced.
                DG.Tweening.DOTween.KillAll(false);
				SceneManager.LoadScene("LevelMode");
            });
        }			
        else
        {
			GateKeeper.inst.Clear();
			// Plays the last level reached: a level count of 5 sets current level 4.
			DBM.res.SetCurrentLevel(DBM.res.GetLevelCount() - 1);
			// Level play is flagged only while energy remains.
			DBM.mPlayLevel = DBM.res.energy > 0;
			PlayfabManager.inst.LogEventParams("playgame", "mode", "level", "games", DBM.res.gamesPlayed);
			SoundManager.inst.PlaySfx("NormalClick");
            FaderController.inst.GoToBlack(() =>
            {
                DG.Tweening.DOTween.KillAll(false);
                UnityEngine.SceneManagement.SceneManager.LoadScene("LevelMode");
            });
        }
    }

	public void VIPChallenge() {

		if (PlayfabManager.mRunningOffline) {
			SoundManager.inst.PlaySfx("NormalClick");
			return;
		}

		// Same unlock rule as Start.
		bool bVIPUnlocked = DBM.res.GetLevelCount() - 1 >= 9 || DBM.res.VIPUnlocked;

		if (bVIPUnlocked) {
			VIPCheckCredits();
		} else {
			mVIPLockedDlg.SetActive(true);
		}
	}

	void VIPCheckCredits() {

		SoundManager.inst.PlaySfx("NormalClick");

		// With no energy, the refill dialog opens and VIPModeWaitForEnergy retries this method
		// once the dialog closes, but only if energy was refilled.
		if (DBM.res.energy <= 0) {
			ShowEnergyDlg();
			StartCoroutine(VIPModeWaitForEnergy());
			return;
		}

		// One energy is spent before the scene change starts.
		DBM.res.energy--;
		PlayfabManager.inst.LogEventParams("playgame", "mode", "vip", "games", DBM.res.vipGamesPlayed);

		mWorkingScreen.SetActive(false);

		GateKeeper.inst.Clear();
		FaderController.inst.GoToBlack(() => {
			DBM.ShowChamps = true;
			DG.Tweening.DOTween.KillAll (false);
			SoundManager.inst.UnDuckMusic();
			UnityEngine.SceneManagement.SceneManager.LoadScene("ChallengeMode");
		});
	}


	IEnumerator VIPModeWaitForEnergy() {
		while (mRefillEnergyDlg.activeSelf) {
			yield return null;
		}

		if (DBM.res.energy > 0) {
			VIPCheckCredits();
		}

	}

    public void ShowEnergyDlg() {
		mRefillEnergyDlg.SetActive(true);
	}

    void Update() {

		// GetKey is true on every frame the key is held, so the dialog is only initialized when it
		// isn't already active; once quit is confirmed, it stays closed.
		if (Input.GetKey(KeyCode.Escape) && !DBM.bQuitConfirmed) {
			var dlg = Utils.FindClass<TitleQuitConfirmDlg>(true);
			if (!dlg.isActiveAndEnabled) {
				dlg.gameObject.SetActive(true);
				dlg.Init();
			}
		}

    }

    public void WaitThenQuit() {
        StartCoroutine(_WaitThenQuit());
    }

    IEnumerator _WaitThenQuit()
    {
        // The half-second delay runs before the application exits.
        yield return new WaitForSeconds(0.5f);
        Application.Quit();
    }

    public void ConfigBtnPressed()
	{
        SoundManager.inst.PlaySfx("NormalClick");

        // The blocker is enabled and passed to the settings dialog as it slides to x 163.
        mConfigBlocker.SetActive(true);

        mConfigDlg.transform.DOLocalMoveX(163, 0.3f);
        mConfigDlg.GetComponent<TitleSettingsDlg>().Init(mConfigBlocker);
    }

	// called from the btn
    public void OnTitleFBConnect()
    {
        FBConnectBtnPressed();
    }


    public Promise FBConnectBtnPressed()
	{
		Deferred def = new Deferred();

		mConnectingScreen.SetActive(true);
        SoundManager.inst.PlaySfx("NormalClick");
		PlayfabManager.inst.LogEventParams("fbconnect", "level", DBM.res.currentLevel);
		// Shows the connecting screen, waits half a second, then connects; either outcome hides
		// the screen and settles the returned promise.
		DRANORIX.Utils.WaitFor(0.5f, (obj) => {
			PlayfabManager.inst.FacebookConnect(true)
				.Fail(() => {
					PlayfabManager.inst.LogEventParams("fbconnect", "result", "failed");
					mConnectingScreen.SetActive(false);
					def.Reject();
				}).Done((o) => {
					PlayfabManager.inst.LogEventParams("fbconnect", "result", "good");
					mConnectingScreen.SetActive(false);
					// The connect panel stays visible only if login did not take.
					mFBConnectRoot.SetActive(!FB.IsLoggedIn);
					// Rebuilds the rank tray now that Facebook may be logged in.
					DRANORIX.Utils.FindClass<FBRankTray>().Init();
					def.Resolve();
				});
		});

		return def.Promise;

    }

	public void RestoreFBConnect() {
		mFBConnectRoot.SetActive(true);
		// Slides the panel back up under the same condition as Start.
		if (!FB.IsLoggedIn && !PlayfabManager.mRunningOffline) {
			mFBConnectRoot.transform.GetChild(0).transform.DOLocalMoveY (120f, 0.5f);
		}

    }

    public void MockFBLogin()
    {

    }


	public void InviteFriends()
	{
        SoundManager.inst.PlaySfx("NormalClick");
        SoundManager.inst.PlaySfx("GameOverPopup");
        mFriendInviteDlg.SetActive(true);
    }

	public void OnCloseInviteSent()
	{
        SoundManager.inst.PlaySfx("NormalClick");
        // Hides the "invite sent" message before closing so the next opening starts without it.
        mFriendInviteDlg.GetComponent<InviteFriendsDlg>().mInviteSentMsg.SetActive(false);
        mFriendInviteDlg.SetActive(false);
    }

	public void ClearPrefs() {
		// Deletes every PlayerPrefs key.
		PlayerPrefs.DeleteAll();
	}

    public void TestBtn()
    {
    }

}
