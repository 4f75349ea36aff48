/*
 * Shows the VIP challenge leaderboard from PlayFab. On start it reads the player's stored VIP
 * statistic as the old best. Every 60 seconds it fetches the VIP title data, a JSON object with a
 * random seed, the seconds until reset and up to five ranked entries. The fetched seed is written
 * to RndNumbers.seed, so later RndRange calls continue from that position. Errors from either
 * request are ignored, and the last shown values remain.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using DRANORIX;
using PlayFab;
using PlayFab.ClientModels;

public class VIPLeaderboard : MonoBehaviour {
    [System.Serializable]
    public class SlotInfo {
        public Text mName;
        public TextMeshProUGUI mScore;
        public Image mFlag;
    }

    public SlotInfo[] mSlots;
    public GameObject mTrophy;
    public TextMeshProUGUI mTrophyCount;
    public TextMeshProUGUI mResetMsg;
    public TextMeshProUGUI mRankMsg;
    public TextMeshProUGUI mBestScore;

    public Sprite[] FlagList;

    /// <summary>
    /// Starts at 0, so the first Update fetches at once.
    /// </summary>
    float _refreshTimer = 0f;
    float _timeLeft = 0f;

    void Start() {
        PlayFabClientAPI.GetUserStatistics( 
            new GetUserStatisticsRequest(),
            result => {
                if ( result.UserStatistics.ContainsKey( "VIP" ) ) {
                    mBestScore.text = string.Format( "OLD BEST: {0}", result.UserStatistics["VIP"] );
                    VIPChallenge.inst._bestScore = result.UserStatistics["VIP"];
                }
            },
            error => {}
        );
    }

    #region Methods
    void Update() {
        _refreshTimer -= Time.deltaTime;
        // The countdown is truncated, so 59.7 shows as 59.
        mRankMsg.text = string.Format( "RANK UPDATED IN {0} SEC", (int)_refreshTimer );
        if ( _refreshTimer > 0 )
            return;

        _refreshTimer = 60;
        _timeLeft--;

        var request = new GetTitleDataRequest { Keys = new List<string>() { "VIP" } };
        PlayFabClientAPI.GetTitleData(request,
            titleResult =>
            {
                // Cancel if the page doesn't exist anymore
                if ( mRankMsg.gameObject.IsDestroyed() )
                    return;
                    
                if (titleResult.Data.ContainsKey("VIP")) {
                    string jsonStr = titleResult.Data["VIP"].ToString();
                    System.Collections.Hashtable hash = JSON.JsonDecode( jsonStr ) as System.Collections.Hashtable;
                    RndNumbers.seed = uint.Parse( hash["seed"].ToString() );

                    _timeLeft = float.Parse( hash["timeleft"].ToString() );
                    // For example, 7300 s shows "RESETS IN 2 Hr", 600 s shows "RESETS IN 10 Min",
                    // and 60 s or less shows nothing.
                    if ( _timeLeft > 3600 ) {
                        mResetMsg.text = string.Format( "RESETS IN {0} Hr", (int)(_timeLeft / 3600) );
                    }
                    else if ( _timeLeft > 60 ) {
                        mResetMsg.text = string.Format( "RESETS IN {0} Min", (int)(_timeLeft / 60) );
                    }
                    else {
                        mResetMsg.text = string.Empty;
                    }

                    // Reset trophies to 0 until we read a value of 1+ from server
                    mTrophy.SetActive( false );

                    // Parse the cloud data into message format
                    for ( int i=0; i<5; ++i ) {
                        // Slots 0 to 4 are keyed by their index as a string, and a missing key
                        // blanks the slot. mSlots therefore needs at least five entries.
                        if (hash.ContainsKey((i).ToString())) {
                            mSlots[i].mFlag.gameObject.SetActive( true );
                            var playerinfo = hash[(i).ToString()] as System.Collections.Hashtable;
                            
                            mSlots[i].mFlag.sprite = GetFlagFromID( playerinfo["flag"].ToString() );
                            mSlots[i].mName.text = playerinfo["name"].ToString();
                            mSlots[i].mScore.text = playerinfo["score"].ToString();
                            // Trophies are read only for the top entry and shown only when the
                            // count is above zero.
                            if ( i == 0 && playerinfo.ContainsKey("trophies") ) {
                                int trophyCount = int.Parse( playerinfo["trophies"].ToString() );
                                if ( trophyCount > 0 ) {
                                    mTrophy.SetActive( true );
                                    mTrophyCount.text = "x"+playerinfo["trophies"];
                                }
                            }
                        }
                        else {
                            mSlots[i].mFlag.gameObject.SetActive( false );
                            mSlots[i].mName.text = "--";
                            mSlots[i].mScore.text = "0";
                        }
                    }
                }
            },
            error => {}
        );
    }
    
    /// <summary>
    /// Matches by sprite name. An unknown code falls back to the first sprite, so FlagList must not
    /// be empty.
    /// </summary>
    public Sprite GetFlagFromID( string code ) {
        foreach ( Sprite flagImg in FlagList ) {
            if ( code == flagImg.name )
                return flagImg;
        }
        return FlagList[0];
    }
    #endregion
}
