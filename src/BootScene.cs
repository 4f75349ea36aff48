/*
 * Drives startup as a coroutine. It sets screen options, loads the PostLoad scene additively,
 * waits for the network check and an optional login, then loads databases and picks the next
 * scene. bWait and the static flags on PlayfabManager, NetworkChecker, DBM and CDM are the shared
 * state polled between these steps. StreamWebGLAssets is a separate coroutine that pre-caches
 * scene bundles on WebGL and shows download progress.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class BootScene : MonoBehaviour {

	public TextMeshProUGUI mUpdatingLabel;
	public TextMeshProUGUI mVersionLabel;
	public TextAsset flagCodes;

	public UnityEngine.UI.Image mProgressBar;
	public GameObject mNewVersionDlg;
	public GameObject mRunningOfflineDlg;

	IEnumerator Start()
	{
		bool bFirstRun = false;

		PlayfabManager.inst.MobileInitFB();
		PlayfabManager.inst.LogFUE("gamestarted");
		// GetInt returns 0 when the key is missing, so only the first launch sets bFirstRun.
		if (PlayerPrefs.GetInt ("FirstRun") == 0) {
			bFirstRun = true;
			PlayerPrefs.SetInt ("FirstRun", 1);
		}

		// A value of -1 equals SleepTimeout.NeverSleep, which keeps the screen on.
		Screen.sleepTimeout = -1;

		Screen.orientation = ScreenOrientation.AutoRotation;
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
		Screen.autorotateToPortrait = true;
		Screen.autorotateToPortraitUpsideDown = true;

		mVersionLabel.text = "V " + GoogleUniversalAnalytics.Instance.appVersion;
		PlayfabManager.mRunningOffline = false;
		
		PlayfabManager.inst.LogFUE("precache");
		PlayfabManager.inst.LogFUE("postcache");

		UnityEngine.SceneManagement.SceneManager.LoadScene("PostLoad", UnityEngine.SceneManagement.LoadSceneMode.Additive);
		PlayfabManager.inst.LogFUE("postload");

		mUpdatingLabel.text = string.Format("PREPARING TO START...");
		// bWait is cleared either by the offline check or by a login callback, so the loop below
		// ends once one of them runs.
		bool bWait = true;

		while (NetworkChecker.bWaiting) {
			yield return null;
		}

		if (!NetworkChecker.bOnline) {
			PlayfabManager.mRunningOffline = true;
			bWait = false;
		}

		if (!PlayfabManager.mRunningOffline) {
			PlayfabManager.inst.LogFUE("login");
			PlayfabManager.inst.InitLogin().Fail(() => {
				PlayfabManager.mRunningOffline = true;
				bWait = false;
			}).Done(() => {
				PlayfabManager.mRunningOffline = false;
				bWait = false;
			});
		}

		while (bWait) {
			yield return null;
		}

		PlayfabManager.inst.LogFUE("postlogin");

		if (!PlayfabManager.mRunningOffline) {
			PlayfabManager.inst.InitOneSignal();
		}
		
		PlayfabManager.inst.LogFUE("predbload");

		// When online, no database load is started here, yet the loop below still waits for both
		// DBM.mDone and CDM.mDone.
		if (PlayfabManager.mRunningOffline) {
			CDM.inst.LoadDatabases(false);
			DBM.inst.LoadDatabases();
		} else {
			PlayfabManager.inst.GetShopItems();
		}

		while (!DBM.mDone || !CDM.mDone) {
			yield return null;
		}

		PlayfabManager.inst.LogFUE("postdbload");

		if (!PlayfabManager.mRunningOffline && CDM.mIncorrectVersion) {
			mNewVersionDlg.SetActive(true);
		}
		else {
			PlayfabManager.inst.ProcessFreeTokens();
			// An online player with no games played starts directly in a level set to the last
			// index (count minus one), instead of the title scene.
			if (DBM.res.gamesPlayed == 0 && !PlayfabManager.mRunningOffline) {
				DBM.res.SetCurrentLevel(DBM.res.GetLevelCount() - 1);
				DBM.mPlayLevel = true;
				FaderController.inst.GoToBlack(() => {
					UnityEngine.SceneManagement.SceneManager.LoadScene("LevelMode");
				});
			} else {
				UnityEngine.SceneManagement.SceneManager.LoadScene("TitleScene_mobile");
			}
		}
	}

	IEnumerator StreamWebGLAssets()
	{
		if (Application.platform == RuntimePlatform.WebGLPlayer) {
			string oldEXE = PlayerPrefs.GetString ("EXE");
			// When the data path differs from the stored one, the cache is cleared and the new
			// path is saved.
			if (oldEXE != Application.dataPath) {
				PlayerPrefs.SetString ("EXE", Application.dataPath);
				Caching.CleanCache ();
			}

			WebAssetBundleManager.WebAssetBundle PostLoadBundle = WebAssetBundleManager.inst.CacheLevel("PostLoad");
			WebAssetBundleManager.WebAssetBundle TitleBundle = WebAssetBundleManager.inst.CacheLevel("TitleScene_mobile");
			WebAssetBundleManager.WebAssetBundle LevelBundle = WebAssetBundleManager.inst.CacheLevel ("LevelMode");
			WebAssetBundleManager.WebAssetBundle ChallengeBundle = WebAssetBundleManager.inst.CacheLevel ("ChallengeMode");

			int lastPer = -1;
			while (PostLoadBundle._inProgress || TitleBundle._inProgress || LevelBundle._inProgress || ChallengeBundle._inProgress) {
				// Progress is the product of all four bundle progress values, so 0.5 each gives
				// 0.0625, shown as 6%.
				float curPercent = PostLoadBundle._progress * LevelBundle._progress * TitleBundle._progress * ChallengeBundle._progress;

				int cPercent = (int)(curPercent * 100);
				if (lastPer != cPercent) {
					lastPer = cPercent;
					// The label updates only when the whole percent changes and is above zero.
					if (cPercent > 0) {
						mUpdatingLabel.text = string.Format ("UPDATING GAME...{0}%", cPercent);
						mProgressBar.fillAmount = cPercent / 100f;
					}
				}
				yield return null;
			}

		}

	}

	public void GoToStoreWebsite()
	{
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.ixmenex.wordbites");
	}

}
