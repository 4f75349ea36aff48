/*
 * Keeps a player's saved progress in memory and moves it to and from the user-data dictionary on
 * DBM. Load fills a ResourceInfo record from the JSON under RESOURCE_KEY and a level table from
 * LEVELDATA_KEY, and Save writes both back. Most properties read and write straight through to
 * that one ResourceInfo instance, and the record counters only rise through their setter methods.
 * SetLevelInfo raises one level's record, adds the next level and recomputes the global high score
 * as the sum of all top scores before uploading it. BackupVitals must run before MergeVitals,
 * which joins the current state with that snapshot: it keeps the larger counters, any set flag and
 * the union of finished tutorials.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using PlayFab.ClientModels;
using PlayFab;

public class DB_Resources
{
    public Action onResourcesLoaded;
    /// <summary>
    /// Invoked by CallMod, which Load calls after the stored data has been read in.
    /// </summary>
    public Action onResourceModified;
    /// <summary>
    /// Set to true only at the end of Load, after SerializeIn and the modified callback have run.
    /// </summary>
    public bool mReady = false;

    /// <summary>
    /// DBM.userData key that holds the JsonUtility text of the ResourceInfo record.
    /// </summary>
    public const string RESOURCE_KEY = "X__RESOURCE";
    private const string SPACEMARINES_KEY = "X__SPACEMARINES";
    /// <summary>
    /// DBM.userData key that holds the level table produced by EncodeLevels.
    /// </summary>
    public const string LEVELDATA_KEY = "X__LEVELDATA";

    //user info
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt _tokens = 0;
	public bool FUE;
    static ErrorCallback aca;

    /// <summary>
    /// Snapshot filled by BackupVitals and read by MergeVitals; until BackupVitals runs, its level
    /// table is empty.
    /// </summary>
    Vitals _backupVitals = new Vitals();

    CodeStage.AntiCheat.ObscuredTypes.ObscuredInt _coins = 0;
	/// <summary>
	/// Every assignment fires the COINS_MODIFIED event, even one that leaves the value unchanged,
	/// and that includes the subtraction in UseGems.
	/// </summary>
	public int Coins
	{
		get
		{ 
            return _coins; 
        }
        set
        {
            _coins = value;
            GateKeeper.inst.TriggerEvent("COINS_MODIFIED");
        }
	}

    /// <summary>
    /// Read by GetRetryGemCount, which caps it at 2 when choosing the retry price.
    /// </summary>
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt _continueIndex = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredLong _lastVideo = 0;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt TurboCount = 0;

    /// <summary>
    /// The single record behind most properties; SerializeIn replaces it with a freshly parsed
    /// instance whenever RESOURCE_KEY is present.
    /// </summary>
    ResourceInfo info = new ResourceInfo();

    /// <summary>
    /// Written and read whole by JsonUtility, so a player with no stored record keeps the field
    /// defaults below.
    /// </summary>
    [Serializable]
    public class ResourceInfo
    {
        public bool HelpedNextLevel;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredString LongestWord = string.Empty;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt HighestWordScore = 0;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt GlobalHS = 0;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool MusicOn = true;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool SFXOn = true;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool firstLoad = true;

        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt GamesPlayed = 0;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt CollectiveScore = 0;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat HWPM = 0;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt TotalWordCount = 0;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat TotalTimePlayed = 0;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool HasAskedForTurboBefore = false;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool GameRated = false;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt RatedTimes = 0;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool FBLiked = false;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool MadePurchase = false;
        /// <summary>
        /// Comma-terminated list of ids, for example "4,9,", appended by AddNotification and
        /// searched by IsNotificationRead.
        /// </summary>
        public string notificationIDs = string.Empty;
        public string bannersClicked = string.Empty;
        /// <summary>
        /// Comma-terminated list of level numbers whose tutorial is done, for example "0,3,".
        /// </summary>
        public string tutorialsFinished = string.Empty;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt CurrentLevel = 0;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt TotalScore = 0;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt AdSkips = 0;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredString DisplayName = string.Empty;
        /// <summary>
        /// "-" marks an unknown country, and Load then asks PlayfabManager to update it.
        /// </summary>
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredString CountryCode = "-";
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt VIPWins = 0;
        public bool firstWildcard = true;
        public bool firstNextLevel = true;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt FriendInvites = 0;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt FriendShares = 0;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt VIPGamesPlayed = 0;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool VIPUnlocked = false;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool VIPFirstTime = true;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt Energy = 5;
    }

    /// <summary>
    /// These properties forward to info, so they read the loaded values as soon as SerializeIn has
    /// replaced the record.
    /// </summary>
    public bool firstLoad
    {
        get { return info.firstLoad; }
        set { info.firstLoad = value; }
    }

    public bool fbLiked
    {
        get { return info.FBLiked; }
        set { info.FBLiked = value; }
    }

    public bool gameRated
    {
        get { return info.GameRated; }
        set { info.GameRated = value; }
    }

    public bool helpedNextLevel
    {
        get { return info.HelpedNextLevel; }
        set { info.HelpedNextLevel = value; }
    }

    public int ratedTimes
    {
        get { return info.RatedTimes; }
        set { info.RatedTimes = value; }
    }

    public bool madePurchase
    {
        get { return info.MadePurchase; }
        set { info.MadePurchase = value; }
    }

    public int adSkips
    {
        get { return info.AdSkips; }
        set { info.AdSkips = value; }
    }

    public string ccode
    {
        get { return info.CountryCode; }
        set { info.CountryCode = value; }
    }

    public string displayName
    {
        get { return info.DisplayName; }
        set { info.DisplayName = value; }
    }

    public bool VIPUnlocked
    {
        get { return info.VIPUnlocked; }
        set { info.VIPUnlocked = value; }
    }

    public bool vipFirstTime
    {
        get { return info.VIPFirstTime; }
        set { info.VIPFirstTime = value; }
    }

    /// <summary>
    /// Read-only here; the value changes only through IncGamesPlayed and MergeVitals.
    /// </summary>
    public int gamesPlayed
    {
        get { return info.GamesPlayed; }
    }

    public int totalScore
    {
        get { return info.CollectiveScore; }
    }

    /// <summary>
    /// Returns the same field as globalHS, which SetLevelInfo sets to the sum of all level top
    /// scores.
    /// </summary>
    public int highScore
    {
        get { return info.GlobalHS; }
    }

    public float HWPM
    {
        get { return info.HWPM; }
    }

    public int totalWordCount
    {
        get { return info.TotalWordCount; }
    }

    public float totalTimePlayed
    {
        get { return info.TotalTimePlayed; }
    }

    public bool askedForTurboBefore
    {
        get { return info.HasAskedForTurboBefore; }
    }

    public bool firstWildcard
    {
        get { return info.firstWildcard; }
        set { info.firstWildcard = value; }
    }

    public bool firstNextLevel
    {
        get { return info.firstNextLevel; }
        set { info.firstNextLevel = value; }
    }

    /// <summary>
    /// Changed by AdvanceLevel, SetCurrentLevel, TestReset and MergeVitals; IsEndOfGame compares it
    /// with the configured level count.
    /// </summary>
    public int currentLevel
    {
        get { return info.CurrentLevel; }
    }

    public int friendInvites
    {
        get { return info.FriendInvites; }
        set { info.FriendInvites = value; }
    }

    public int friendShares
    {
        get { return info.FriendShares; }
        set { info.FriendShares = value; }
    }

    public int vipGamesPlayed
    {
        get { return info.VIPGamesPlayed; }
        set { info.VIPGamesPlayed = value; }
    }

    public int energy
    {
        get { return info.Energy; }
        set { info.Energy = value; }
    }

    /// <summary>
    /// Reads the record and level table from DBM.userData; with no stored levels it seeds level "0"
    /// with zero score and stars, so the first level is always present.
    /// </summary>
    void SerializeIn()
	{
        if (DBM.userData.ContainsKey(RESOURCE_KEY))
        {
            info = JsonUtility.FromJson<ResourceInfo>(DBM.userData[RESOURCE_KEY].ToString());
        }
        if (DBM.userData.ContainsKey(LEVELDATA_KEY))
        {
            DecodeLevels(DBM.userData[LEVELDATA_KEY].ToString());
        }
        else
        {
            _levelData.Add("0", new DBLevelData(0, 0, 0));
        }
        // Runs after info is loaded, because the server callback compares the server value against
        // the loaded VIPWins.
        SyncVIPWins();
    }

    /// <summary>
    /// Writes both the record JSON and the encoded level table back under their keys, adding each
    /// key the first time.
    /// </summary>
    void SerializeOut()
    {
        if (DBM.userData.ContainsKey(RESOURCE_KEY))
        {
            DBM.userData[RESOURCE_KEY] = JsonUtility.ToJson(info);
        }
        else
        {
            DBM.userData.Add(RESOURCE_KEY, JsonUtility.ToJson(info));
        }
        if (DBM.userData.ContainsKey(LEVELDATA_KEY))
        {
            DBM.userData[LEVELDATA_KEY] = EncodeLevels();
        }
        else
        {
            DBM.userData.Add(LEVELDATA_KEY, EncodeLevels());
        }
    }

    /// <summary>
    /// Walks the keys "0", "1" and so on and stops at the first missing one, so only the run of
    /// levels that starts at 0 is written. Example: levels 0, 1 and 2 give
    /// {"0":{top_score,stars},"1":…,"2":…}.
    /// </summary>
    string EncodeLevels()
    {
        Hashtable levelsTable = new Hashtable();
        for (int i = 0; i < _levelData.Count; i++)
        {
            if (!_levelData.ContainsKey(i.ToString()))
            {
                break;
            }
            DBLevelData dld = _levelData[i.ToString()] as DBLevelData;
            levelsTable.Add(i.ToString(), DRANORIX.Utils.Hash(
                "top_score", dld.topScore,
                "stars", dld.stars));
        }
        return JSON.JsonEncode(levelsTable);
    }

    /// <summary>
    /// Rebuilds the table from keys "0" upward, at most up to "999", and stops at the first missing
    /// key; if none are read, level "0" is seeded as in SerializeIn.
    /// </summary>
    void DecodeLevels(string json)
    {
        _levelData.Clear();
        Hashtable levelsTable = JSON.JsonDecode(json) as Hashtable;
        for (int i = 0; i < 1000; i++)
        {
            if (!levelsTable.ContainsKey(i.ToString()))
            {
                break;
            }
            Hashtable dld = levelsTable[i.ToString()] as Hashtable;
            _levelData.Add(
                i.ToString(),
                new DBLevelData(i, int.Parse(dld["top_score"].ToString()), int.Parse(dld["stars"].ToString())));
        }
        if (_levelData.Count == 0)
        {
            _levelData.Add("0", new DBLevelData(0, 0, 0));
        }
    }

    /// <summary>
    /// Order matters: the data is read first, then the country check, then listeners are told and
    /// mReady is set.
    /// </summary>
    public void Load()
    {
        SerializeIn();
        if (info.CountryCode == "-")
        {
            PlayfabManager.inst.UpdateCountryCode();
        }
        CallMod();
        mReady = true;
    }

    /// <summary>
    /// Only writes into DBM.userData; no server API is called from here.
    /// </summary>
    public void Save()
	{
		SerializeOut();
	}

    /// <summary>
    /// Skipped when offline. The server's read-only VIPWins replaces the local count even when it
    /// is smaller; a larger value also sets DBM.WonVIP. Example: local 2 and server "3" set WonVIP
    /// and the count to 3. On failure nothing changes.
    /// </summary>
    void SyncVIPWins()
    {
        if (PlayfabManager.mRunningOffline){ return; }

        GetUserDataRequest request = new GetUserDataRequest()
        {
            Keys = new List<string>(){"VIPWins"}
        };

        PlayFabClientAPI.GetUserReadOnlyData(request, (good) =>
        {

            if (good.Data.ContainsKey("VIPWins"))
            {
                int vipWins = info.VIPWins;
                // If the server value does not parse, TryParse sets vipWins to 0, and the assignment
                // below then resets the local count to 0.
                int.TryParse(good.Data["VIPWins"].Value, out vipWins);
                if (vipWins > info.VIPWins)
                {
                    DBM.WonVIP = true;
                }
                info.VIPWins = vipWins;
            }

        }, (bad) =>
        {

        });
    }

    /// <summary>
    /// Holder exposed through spaceMarines; SerializeIn and SerializeOut neither read nor write it.
    /// </summary>
    public class SpaceMarines
    {
        public int HiScore;
        public int CurObjective;
        public long LastBoostTime;
    }
    SpaceMarines _spaceMarines = new SpaceMarines();
    public SpaceMarines spaceMarines { get { return _spaceMarines; } }

    /// <summary>
    /// Level number as string mapped to DBLevelData. EncodeLevels, CumulateScores and
    /// GetLastFinishedLevel count on the keys running without gaps from "0".
    /// </summary>
    Hashtable _levelData = new Hashtable();

    /// <summary>
    /// A null LongestWord is replaced with an empty string before it is returned, so callers can
    /// use Length.
    /// </summary>
    public string longestWord
    {
        get
        {
            if (info.LongestWord == null)
            {
                info.LongestWord = string.Empty;
            }
            return info.LongestWord;
        }
    }

    public int highestWordScore
    {
        get { return info.HighestWordScore; }
    }

    public int globalHS
    {
        get { return info.GlobalHS; }
    }

    public bool MusicOn
    {
        get { return info.MusicOn; }
    }

    public bool SoundOn
    {
        get { return info.SFXOn; }
    }

    /// <summary>
    /// Overwrites the word every time, with no length check, unlike the score setters below.
    /// </summary>
    public void SetLongestWord(string newWord)
    {
        info.LongestWord = newWord;
    }

    /// <summary>
    /// Only raises the record; a lower or equal score is ignored.
    /// </summary>
    public void SetHighestWordScore(int newScore)
    {
        if (info.HighestWordScore < newScore)
        {
            info.HighestWordScore = newScore;
        }
    }

    /// <summary>
    /// Only raises GlobalHS, while SetLevelInfo overwrites it with the sum of top scores.
    /// </summary>
    public void SetPlayerHighScore(int newScore)
    {
        if (info.GlobalHS < newScore)
        {
            info.GlobalHS = newScore;
        }
    }

    public void ToggleSound()
    {
        info.SFXOn = !info.SFXOn;
    }

    public void ToggleMusic()
    {
        info.MusicOn = !info.MusicOn;
    }

    public void IncGamesPlayed()
    {
        info.GamesPlayed++;
    }

    public void IncTotalScore(int score)
    {
        info.CollectiveScore += score;
    }

    public void IncTotalWordsMade(int wordCount)
    {
        info.TotalWordCount += wordCount;
    }

    public void IncTotaltimePlayed(float timeCount)
    {
        info.TotalTimePlayed += timeCount;
    }

    /// <summary>
    /// Treats time as seconds and score as the word count: score 30 in 90 seconds gives 30 / 1.5 =
    /// 20 per minute. With time 0 the float division gives infinity for a positive score, and that
    /// becomes the record.
    /// </summary>
    public void SetHighestWPM(int score, float time)
    {
        float currentWPM = score / (time / 60);
        if (currentWPM > info.HWPM)
        {
            info.HWPM = currentWPM;
        }
    }

    public void HasAskedForTurbo()
    {
        info.HasAskedForTurboBefore = true;
    }

    /// <summary>
    /// Clears every finished tutorial and sets firstLoad, so the tutorials count as unseen again.
    /// </summary>
    public void ResetTutorial()
    {
        info.tutorialsFinished = string.Empty;
        info.firstLoad = true;
    }

    /// <summary>
    /// Appends with no duplicate check; the trailing comma is what IsNotificationRead relies on.
    /// </summary>
    public void AddNotification(string id)
    {
        info.notificationIDs += id + ",";
    }

    public bool IsNotificationRead(string id)
    {
        // This matches on the id with a comma before and after it, so "2" is not found inside "12,".
        return ("," + info.notificationIDs).IndexOf("," + id + ",", System.StringComparison.InvariantCulture) > -1;
    }

    public void AddClickedBanner(string id)
    {
        info.bannersClicked += id + ",";
    }

    /// <summary>
    /// Uses the same comma-bounded match as IsNotificationRead, so "2" does not match inside "12,".
    /// </summary>
    public bool IsBannerClicked(string id)
    {
        return ("," + info.bannersClicked).IndexOf("," + id + ",", System.StringComparison.InvariantCulture) > -1;
    }

    /// <summary>
    /// True only when the level's configured help value is nonzero and the level is not yet listed.
    /// Example: with "3,11," finished, level 1 searches ",3,11," for ",1,", does not find it, and
    /// returns true if level 1 has help.
    /// </summary>
    public bool LevelHasTutorial(int? levelCheck = null)
    {
        // The chosen level, or CurrentLevel when none is given, decides both whether the level has
        // help and which tutorial is looked up.
        string level = info.CurrentLevel + ",";
        if (levelCheck != null)
        {
            level = levelCheck + ",";
        }
        var leveldata = CDM.inst.mLevels.GetData((levelCheck ?? info.CurrentLevel).ToString());
        if (leveldata.help == 0)
        {
            return false;
        }
        // A comma before the level keeps "1," from being found inside "11,".
        return ("," + info.tutorialsFinished).IndexOf("," + level, System.StringComparison.InvariantCulture) < 0;
    }

    /// <summary>
    /// Records CurrentLevel as it stands at the call, so it has to run before AdvanceLevel for the
    /// finished level to be the one listed. Duplicates are not checked.
    /// </summary>
    public void FinishedLevelTutorial()
    {
        string level = info.CurrentLevel + ",";
        info.tutorialsFinished += level;
    }

    /// <summary>
    /// The coin total is always reduced through DBM.res.Coins, which fires COINS_MODIFIED even for
    /// 0. Only a positive count is also reported to PlayfabManager.
    /// </summary>
    public void UseGems(int count)
    {
        DBM.res.Coins -= count;
        if (count > 0)
        {
            PlayfabManager.inst.UseGems(count);
        }
    }

    public void AdvanceLevel()
    {
        info.CurrentLevel++;
    }

    /// <summary>
    /// Resets level progress and tutorials only; the other counters and flags in info keep their
    /// values.
    /// </summary>
    public void TestReset()
    {
        info.CurrentLevel = 0;
        info.tutorialsFinished = string.Empty;
        _levelData.Clear();
        _levelData.Add("0", new DBLevelData(0, 0, 0));
    }

    /// <summary>
    /// Expects the level's record to exist already; GetLevelData would return null where this
    /// indexer leads to a null dereference. Top score and stars only rise. The next level is added
    /// unless this is the last configured one.
    /// </summary>
    public uPromise.Promise SetLevelInfo(int level, int score, int stars)
    {
		uPromise.Deferred def = new uPromise.Deferred();

		string levelstr = level.ToString();
        DBLevelData dld = _levelData[levelstr] as DBLevelData;
        if (dld.topScore < score)
        {
            dld.topScore = score;
        }
        if (dld.stars < stars)
        {
            dld.stars = stars;
        }
        int totalLevelCount = CDM.inst.mLevels.GetLevelCount();
        // The last level index is count - 1, so with 10 levels, finishing level 9 adds no level
        // 10.
        if (level < totalLevelCount-1)
        {
            if (!_levelData.ContainsKey((level + 1).ToString()))
            {
                _levelData.Add((level + 1).ToString(), new DBLevelData(level + 1, 0, 0));
            }
        }
        int highScore = info.GlobalHS;
        // Replaces GlobalHS with the sum of all top scores, so it can fall if a top score was
        // lowered elsewhere.
        info.GlobalHS = CumulateScores(null);

		// The promise resolves after both the high score upload and the friend ranking fetch
		// finish, or once the upload fails.
		PlayfabManager.inst.UpdateHighScore(info.GlobalHS).Done(() =>
		{
            PlayfabManager.inst.GetMyFriendRankings()
                .Fail(()=>{
                    def.Resolve();
                })
                .Done(() => {
                    def.Resolve();
                });
		}).Fail(() =>
		{
            def.Resolve();
		});

		return def.Promise;
    }

    /// <summary>
    /// True once the current level index reaches the configured count, that is, one past the last
    /// level.
    /// </summary>
    public bool IsEndOfGame()
    {
        int levelCount = CDM.inst.mLevels.GetLevelCount();
        return currentLevel >= levelCount;
    }

    /// <summary>
    /// Sums top scores over the indices 0 to Count-1. Example: top scores 100, 250 and 0 with
    /// excludeLevel 1 give 100.
    /// </summary>
    public int CumulateScores(int? excludeLevel = null)
    {
        int ret = 0;
        for (int i = 0; i < _levelData.Count; i++)
        {
            if (excludeLevel != null && i == excludeLevel.Value)
            {
                continue;
            }
            if (_levelData.ContainsKey(i.ToString()))
            {
                ret += (_levelData[i.ToString()] as DBLevelData).topScore;
            }
        }
        return ret;
    }

    /// <summary>
    /// Returns Count - 1, the highest stored index; SetLevelInfo adds the next level with zero
    /// score, so that entry may not have been played yet.
    /// </summary>
    public int GetLastFinishedLevel()
    {
        return _levelData.Count - 1;
    }

    /// <summary>
    /// Returns TotalScore, which in this class changes only in MergeVitals; the totalScore property
    /// returns CollectiveScore instead.
    /// </summary>
    public int GetTotalScore()
    {
        return info.TotalScore;
    }

    public int GetLevelCount()
    {
        return _levelData.Count;
    }

    public void SetCurrentLevel(int newLevel)
    {
        info.CurrentLevel = newLevel;
    }

    /// <summary>
    /// Returns null for a level with no record yet.
    /// </summary>
    public DBLevelData GetLevelData(int level)
    {
        if (_levelData.ContainsKey(level.ToString()))
        {
            return _levelData[level.ToString()] as DBLevelData;
        }
        return null;
    }
    
    /// <summary>
    /// The index is capped at 2 and then raised by one, so the key is RETRY_1 to RETRY_3. Example:
    /// _continueIndex 0 gives RETRY_1 and 5 gives RETRY_3. int.Parse throws if the configured value
    /// is not a number.
    /// </summary>
    public int GetRetryGemCount()
    {
        int index = DBM.res._continueIndex;
        if (index > 2)
        {
            index = 2;
        }
        index++;
        var data = CDM.inst.mConfigData.GetData("RETRY_" + index, string.Empty);
        return int.Parse(data.value);
    }

    /// <summary>
    /// Note the constructor order (level, topScore, stars), which differs from the field order.
    /// </summary>
    public class DBLevelData
    {
        public int level;
        public int stars;
        public int topScore;

        public DBLevelData(int _level, int _topScore, int _stars)
        {
            level = _level;
            stars = _stars;
            topScore = _topScore;
        }
    }

    /// <summary>
    /// Invokes onResourceModified only if a listener is attached.
    /// </summary>
    void CallMod()
    {
        if (onResourceModified != null)
        {
            onResourceModified();
        }
    }

    /// <summary>
    /// Plain copy of the progress fields that MergeVitals combines. Music, sound, notifications,
    /// name, country and energy are not included.
    /// </summary>
    public class Vitals
    {
        public string LongestWord = string.Empty;
        public int HighestWordScore;
        public int GlobalHS;
        public int GamesPlayed;
        public int CollectiveScore;
        public float HWPM;
        public int TotalWordCount;
        public float TotalTimePlayed;
        public bool GameRated;
        public bool HelpedNextLevel;
        public int RatedTimes;
        public bool FBLiked;
        public bool MadePurchase;
        public string bannersClicked = string.Empty;

        public string tutorialsFinished = string.Empty;

        public int CurrentLevel;
        public int TotalScore;
        public int AdSkips;

        public bool firstWildcard = true;
        public bool firstNextLevel = true;

        public int FriendInvites;
        public int FriendShares;
        public bool VIPUnlocked;
        public int VIPWins = 0;
        public int VIPGamesPlayed;

        public Hashtable levelData = new Hashtable();
    }
    

    /// <summary>
    /// Hashtable.Clone is shallow, so the backup shares its DBLevelData objects with _levelData.
    /// Changes made to those objects after the backup also appear in it, until the entries are
    /// rebuilt, as DecodeLevels does.
    /// </summary>
    public void BackupVitals()
    {
        _backupVitals.levelData = _levelData.Clone() as Hashtable;
        _backupVitals.LongestWord = info.LongestWord;
        _backupVitals.HighestWordScore = info.HighestWordScore;
        _backupVitals.GlobalHS = info.GlobalHS;
        _backupVitals.GamesPlayed = info.GamesPlayed;
        _backupVitals.CollectiveScore = info.CollectiveScore;
        _backupVitals.HWPM = info.HWPM;
        _backupVitals.TotalWordCount = info.TotalWordCount;
        _backupVitals.TotalTimePlayed = info.TotalTimePlayed;
        _backupVitals.GameRated = info.GameRated;
        _backupVitals.HelpedNextLevel = info.HelpedNextLevel;
        _backupVitals.RatedTimes = info.RatedTimes;
        _backupVitals.FBLiked = info.FBLiked;
        _backupVitals.MadePurchase = info.MadePurchase;
        _backupVitals.bannersClicked = info.bannersClicked;
        _backupVitals.tutorialsFinished = info.tutorialsFinished;
        _backupVitals.CurrentLevel = info.CurrentLevel;
        _backupVitals.TotalScore = info.TotalScore;
        _backupVitals.AdSkips = info.AdSkips;
        _backupVitals.firstWildcard = info.firstWildcard;
        _backupVitals.firstNextLevel = info.firstNextLevel;
        _backupVitals.FriendInvites = info.FriendInvites;
        _backupVitals.FriendShares = info.FriendShares;
        _backupVitals.VIPUnlocked = info.VIPUnlocked;
        _backupVitals.VIPWins = info.VIPWins;
        _backupVitals.VIPGamesPlayed = info.VIPGamesPlayed;
    }

    /// <summary>
    /// Keeps whichever level table has more entries: the current one if it is strictly larger,
    /// otherwise the backup. Each level in both tables is raised to the larger stars and top score.
    /// Example: current 5 and backup 3 keeps the current table with levels 0 to 2 raised.
    /// </summary>
    public void MergeVitals()
    {
        //Levels and scores---
        int levelsDifference = this._levelData.Count - this._backupVitals.levelData.Count;
        // Positive means the current table has more levels than the snapshot.
        if (levelsDifference > 0)
        {
            for (int i = 0; i < _backupVitals.levelData.Count; i++)
            {
                var levelKey = i.ToString();
                var oldDBLevelData = _backupVitals.levelData.ContainsKey(levelKey) ? _backupVitals.levelData[levelKey] as DBLevelData : null;
                var newDBLevelData = _levelData.ContainsKey(levelKey) ? _levelData[levelKey] as DBLevelData : null;

                if (oldDBLevelData != null && newDBLevelData != null)
                {
                    if (oldDBLevelData.stars > newDBLevelData.stars){ newDBLevelData.stars = oldDBLevelData.stars; }
                    if (oldDBLevelData.topScore > newDBLevelData.topScore) { newDBLevelData.topScore = oldDBLevelData.topScore; }
                }
            }            
        }
        else
        {
            for (int i = 0; i < _levelData.Count; i++)
            {
                var levelKey = i.ToString();
                var newDBLevelData = _levelData.ContainsKey(levelKey) ? _levelData[levelKey] as DBLevelData : null;
                var oldDBLevelData = _backupVitals.levelData.ContainsKey(levelKey) ? _backupVitals.levelData[levelKey] as DBLevelData : null;

                if (oldDBLevelData != null && newDBLevelData != null)
                {
                    if (newDBLevelData.stars > oldDBLevelData.stars) { oldDBLevelData.stars = newDBLevelData.stars; }
                    if (newDBLevelData.topScore > oldDBLevelData.topScore) { oldDBLevelData.topScore = newDBLevelData.topScore; }
                }
            }
            // Clone of the backup table, so on a tie the backup's table, already raised above,
            // replaces the current one.
            _levelData = _backupVitals.levelData.Clone() as Hashtable;
        }

        if (_backupVitals.AdSkips > info.AdSkips)
        {
            info.AdSkips = _backupVitals.AdSkips;
        }

        // The longer word wins by character count, and on a tie the current word stays.
        if (_backupVitals.LongestWord.Length > info.LongestWord.ToString().Length)
        {
            info.LongestWord = _backupVitals.LongestWord;
        }

        if (_backupVitals.HighestWordScore > info.HighestWordScore)
        {
            info.HighestWordScore = _backupVitals.HighestWordScore;
        }

        if (_backupVitals.GlobalHS > info.GlobalHS)
        {
            info.GlobalHS = _backupVitals.GlobalHS;
        }

        if (_backupVitals.GamesPlayed > info.GamesPlayed)
        {
            info.GamesPlayed = _backupVitals.GamesPlayed;
        }

        if (_backupVitals.CollectiveScore > info.CollectiveScore)
        {
            info.CollectiveScore = _backupVitals.CollectiveScore;
        }

        if (_backupVitals.HWPM > info.HWPM)
        {
            info.HWPM = _backupVitals.HWPM;
        }

        if (_backupVitals.TotalWordCount > info.TotalWordCount)
        {
            info.TotalWordCount = _backupVitals.TotalWordCount;
        }

        if (_backupVitals.TotalTimePlayed > info.TotalTimePlayed)
        {
            info.TotalTimePlayed = _backupVitals.TotalTimePlayed;
        }

        if (_backupVitals.RatedTimes > info.RatedTimes)
        {
            info.RatedTimes = _backupVitals.RatedTimes;
        }

        if (_backupVitals.CurrentLevel > info.CurrentLevel)
        {
            info.CurrentLevel = _backupVitals.CurrentLevel;
        }

        if (_backupVitals.TotalScore > info.TotalScore)
        {
            info.TotalScore = _backupVitals.TotalScore;
        }

        if (_backupVitals.AdSkips > info.AdSkips)
        {
            info.AdSkips = _backupVitals.AdSkips;
        }

        if (_backupVitals.FriendInvites > info.FriendInvites)
        {
            info.FriendInvites = _backupVitals.FriendInvites;
        }

        if (_backupVitals.FriendShares > info.FriendShares)
        {
            info.FriendShares = _backupVitals.FriendShares;
        }

        if(_backupVitals.VIPWins > info.VIPWins)
        {
            info.VIPWins = _backupVitals.VIPWins;
        }

        if(_backupVitals.VIPGamesPlayed > info.VIPGamesPlayed)
        {
            info.VIPGamesPlayed = _backupVitals.VIPGamesPlayed;
        }

        // A flag set in either copy stays set.
        if (_backupVitals.HelpedNextLevel)
        {
            info.HelpedNextLevel = true;
        }

        if (_backupVitals.FBLiked)
        {
            info.FBLiked = true;
        }

        if (_backupVitals.MadePurchase)
        {
            info.MadePurchase = true;
        }

        // firstWildcard and firstNextLevel are true until their intro is seen, so the merge keeps
        // false: an intro seen in either copy is not shown again.
        if (!_backupVitals.firstWildcard)
        {
            info.firstWildcard = false;
        }

        if (!_backupVitals.firstNextLevel)
        {
            info.firstNextLevel = false;
        }

        if(_backupVitals.VIPUnlocked)
        {
            info.VIPUnlocked = true;
        }

        // The stored list ends in a comma, so Split gives a trailing empty entry, which is skipped.
        // Example: "3,5," splits into "3", "5" and "".
        var split = _backupVitals.tutorialsFinished.Split(',');
        // Levels listed in the backup but missing now are appended, so the result is the union of
        // both lists.
        foreach(var s in split)
        {
            // A comma before the level keeps "1," from counting as present when "11," is in the list.
            if (s != string.Empty && !("," + info.tutorialsFinished).Contains("," + s + ","))
            {
                info.tutorialsFinished += s + ",";
            }
        }
    }

}
