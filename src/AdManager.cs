/*
 * Wraps the Unity Ads placements "inter" and "reward", and uses ad frequency settings to decide on
 * intro banners, friend banners and interlevel ads. Every setting is read from the "ALL" entry,
 * then replaced by the entry for the player's country code when that code is not "-" and has data.
 * Awake stores the instance in a static field, and Start keeps its object alive across scene
 * loads. Both kinds of ad report back through HandleShowResult, which ends the interlevel wait
 * loop and resolves a pending reward promise when the video finished.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

using CodeStage.AntiCheat.ObscuredTypes;

using uPromise;

public class AdManager : MonoBehaviour
{
    /// <summary>
    /// Set to true by any ad result, and reset to false only when a rewarded ad starts.
    /// </summary>
    public ObscuredBool mWatchedAd = false;
    /// <summary>
    /// Set to true only when a video plays to the end.
    /// </summary>
    public ObscuredBool mGiveReward = false;
    /// <summary>
    /// Holds the last answer from ShouldShowIntroBanners.
    /// </summary>
    public ObscuredBool mDoIntroBanners = false;
    
    /// <summary>
    /// Assigned in Awake, so the last AdManager to wake is the one stored here.
    /// </summary>
    [HideInInspector]
    public static AdManager inst = null;

    private bool _rewardReady = false;
    private bool _interlevelReady = false;
    
    /// <summary>
    /// Records whether the last ShowBanner picked the friend banner, so HideBanner knows whether
    /// there is one to hide.
    /// </summary>
    private bool _friendBanner = false;

    /// <summary>
    /// Cleared before an interlevel ad starts, then set by HandleShowResult; the coroutine waits on
    /// it.
    /// </summary>
    private bool _interAdFinished = false;

    /// <summary>
    /// Nulled before an interlevel ad, so a finished interlevel video cannot resolve an older
    /// reward promise.
    /// </summary>
    private Deferred _rewardDef = null;

    #region Startup/Update/Etc
    void Awake()
    {
        inst = this;
    }

    // Use this for initialization
    void Start () 
    {
        DontDestroyOnLoad(gameObject);
        if (PlayerPrefs.GetInt("MPX", 0) == 0)
        {
        }
    }

    /// <summary>
    /// Returns false after a purchase and for level 4 and above, so intro banners only appear on
    /// levels below 4 when introAdmob is above zero.
    /// </summary>
    public bool ShouldShowIntroBanners()
    {
        if (DBM.res.madePurchase) return false;

        if (DBM.res.currentLevel < 4)
        {
            mDoIntroBanners = (CDM.inst.mAdFreq.GetData("ALL").introAdmob > 0);
            if (DBM.res.ccode != "-")
            {
                if (CDM.inst.mAdFreq.HasData(DBM.res.ccode))
                {
                    mDoIntroBanners = (CDM.inst.mAdFreq.GetData(DBM.res.ccode).introAdmob > 0);
                }
            }
        }
        else mDoIntroBanners = false;

        return mDoIntroBanners;
    }

    public void ShowBanner(bool OnlyAdMob = false)
    {
        BannerLink link = DRANORIX.Utils.FindClass<BannerLink>();

        // This is the global friend chance, replaced by the country's value when that country has
        // its own entry.
        int chance = CDM.inst.mAdFreq.GetData("ALL").friendChance;
        if (DBM.res.ccode != "-")
        {
            if (CDM.inst.mAdFreq.HasData(DBM.res.ccode))
            {
                chance = CDM.inst.mAdFreq.GetData(DBM.res.ccode).friendChance;
            }
        }

        // When OnlyAdMob is true or no BannerLink exists, the friend banner is skipped and the
        // flag is cleared.
        if (!OnlyAdMob && link != null && DRANORIX.Utils.Chance(chance))
        {
            _friendBanner = true;
            link.ShowFriendBanner();
        }
        else
        {
            _friendBanner = false;
        }
    }

    public void HideBanner()
    {
        if (_friendBanner)
        {
            BannerLink link = DRANORIX.Utils.FindClass<BannerLink>();
            if (link != null)
            {
                link.HideFriendBanner();
            }
        }
       
        if (!_friendBanner)
        {
        }
    }

    public void ShowLoadingBanner()
    {

    }

    public void HideLoadingBanner()
    {

    }
    #endregion
    
    #region Interlevel

    public bool IsInterLevelAdReady()
    {
        return Advertisement.IsReady("inter");
    }
    /// <summary>
    /// Waits one frame, then leaves at once when no "inter" ad is ready.
    /// </summary>
    public IEnumerator ShowInterlevelAd()
    {
        yield return null;

        if (!IsInterLevelAdReady()) yield break;

        _rewardDef = null;

        int skipCount = CDM.inst.mAdFreq.GetData("ALL").waitCount;
        int modulo = CDM.inst.mAdFreq.GetData("ALL").modulo;
        // A modulo of zero or less is raised to 1, which avoids dividing by zero and shows an ad
        // after every game.
        if (modulo <= 0) modulo = 1;
        
        if (DBM.res.ccode != "-")
        {
            if (CDM.inst.mAdFreq.HasData(DBM.res.ccode))
            {
                skipCount = CDM.inst.mAdFreq.GetData(DBM.res.ccode).waitCount;
                modulo = CDM.inst.mAdFreq.GetData(DBM.res.ccode).modulo;
                if (modulo <= 0) modulo = 1;
            }
        }

        // With modulo 3, ads appear when gamesPlayed is 0, 3, 6 and so on. Players who made a
        // purchase never see them.
        if (!DBM.res.madePurchase && DBM.res.gamesPlayed % modulo == 0)
        {
            // FindObjectsOfTypeAll also returns inactive objects, which matters because the
            // blocker is switched on here. If no object is named "BlockerScreen", no ad is shown.
            GOBHelpers[] objs = Resources.FindObjectsOfTypeAll(typeof(GOBHelpers)) as GOBHelpers[];
            foreach (GOBHelpers ob in objs)
            {
                if (ob.name == "BlockerScreen")
                {
                    ob.gameObject.SetActive(true);

                    _interAdFinished = false;

                    // Sound stays muted until the result callback sets the finished flag; after
                    // that the blocker is hidden and the loop ends on the first match.
                    SoundManager.inst.AdMute();

                    ShowOptions options = new ShowOptions();
                    options.resultCallback = HandleShowResult;
                    Advertisement.Show("inter", options);
                    while (!_interAdFinished) yield return null;

                    SoundManager.inst.AdUnmute();

                    ob.gameObject.SetActive(false);
                    break;
                }
            }
        }
    }
    #endregion

    #region Rewarded
    /// <summary>
    /// Ends the interlevel wait whatever the result. Only a Finished result grants the reward and
    /// resolves the reward promise, and only while that promise is still pending.
    /// </summary>
    private void HandleShowResult(ShowResult result)
    {
        _interAdFinished = true;
        mWatchedAd = true;
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("Video completed. Offer a reward to the player.");
                mGiveReward = true;

                if (_rewardDef != null)
                {
                    if (_rewardDef.State == PromiseState.Pending)
                    {
                        _rewardDef.Resolve();
                    }
                }
            break;
            case ShowResult.Skipped:
                Debug.LogWarning("Video was skipped.");
                break;
            case ShowResult.Failed:
                Debug.LogError("Video failed to show.");
                break;
        }
    }

    public bool IsRewardAdReady()
    {
        return Advertisement.IsReady("reward");
    }
    /// <summary>
    /// Makes a new Deferred on every call. When no reward ad is ready, nothing is shown and the
    /// promise is returned pending. A skipped or failed video never rejects it.
    /// </summary>
    public Promise ShowRewardedAd()
    {
        _rewardDef = new Deferred();

        if (IsRewardAdReady())
        {
            mWatchedAd = false;
            mGiveReward = false;

            ShowOptions options = new ShowOptions();
            options.resultCallback = HandleShowResult;
            Advertisement.Show("reward", options);
        }

        return _rewardDef.Promise;
    }
    #endregion

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }
}
