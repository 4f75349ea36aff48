/*
 * Runs one challenge level on top of CoreLoopBase. Start works through the entry checks (offline
 * limits, rating prompts, the energy charge, the interstitial ad) and then the intro banner, which
 * hands over to PlayGameWithBoosts. Update counts moves or seconds, adds time on timed levels as
 * the score passes thresholds, and schedules hints. AutoFindHints samples neighbouring tiles for a
 * three-letter word and stores it in hintTiles for _ShowHint, while FindBigWord and _AnyWordsLeft
 * use RecurseForWord for a depth-first search for the longest chain. The hint methods share
 * _autoHintMax and _autoFindTimer, and Update stays idle until both _ready and _startPlay are set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using System;
using BadWordFilter;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Level controller built on CoreLoopBase. Fields such as _wordsLeft, _tileList, _ready,
/// _userInputEnabled and _idleTimer are read and written here but declared in that base.
/// </summary>
public class ChallengeGameCode : CoreLoopBase {

    [Header("Challenge Mode")]
    public AudioClip mMusic;
    public TextMeshProUGUI mCurrentLevelLabel;
    public GameObject mShopDlg;
    public GameObject mNoShopDlg;
    public GameObject mNeedFBConnectForShop;
    public GameObject mShopPleaseWait;
    public GameObject mIntroBanner;
    public GameObject mIntroDark;
    public GameObject mGameOverBanner;
    public GameObject WatchAdWaiting;
    public GameObject mThinkingScreen;
    public GameObject mWildcardOverlay;
    public GameObject mLevelSelectDlg;
    public GameObject mVIPUnlockedDlg;
    public GameObject mGetEnergyDlg;
    public GameObject mNoInternetDlg;
    public GameObject mDemoOverDlg;
    public GameObject mRateDlg;

    [Header("Buttons")]
    public GameObject DropTileBtn;
    public GameObject mPauseDlg;
    public GameObject mDailyDlg;
    public BoosterBtn mShuffleBooster;
    public BoosterBtn mHintBooster;
    public BoosterBtn mWildBooster;
    public GameObject mStar;

    [Header("Game Over")]
    public GameObject mSkipLevelBtn;

    [Header("Tutorial")]
    public GameObject mHelpWithCAT;
    public GameObject mHelpWithReverseWord;
    public GameObject mHelpWithDragTiles;
    public GameObject mHelpWithDrag2;
    public GameObject mDisplayLastHelpScreen;

    public GameObject[] mLineWipeHelp;
    public GameObject mBombHelp;
    public GameObject[] mBoostsHelp;
    public GameObject mTimerHelp;
    public GameObject mHelpJelly;
    public GameObject[] mStoneHelp;
    public GameObject[] mJellyBombHelp;
    public GameObject mToyHelp;
    public GameObject[] mIceHelp;
    public GameObject[] mBlockersHelp;
    public GameObject mGoldTileHelp;
    public GameObject mWildcardHelp;

    /// <summary>
    /// Tiles of the last hint AutoFindHints found, in spelling order. A null hintTiles[0] is the
    /// "no hint ready" signal that Update tests and that SubmitWordData and ShuffleLetters set.
    /// </summary>
    public Tile[] hintTiles = new Tile[3];

    bool _finishedTutorial = false;
    /// <summary>
    /// Seconds left before Update starts AutoFindHints. It starts at 2, so a search begins soon
    /// after play starts, and it is reset to _autoHintMax after a find or by ResetHintCheck.
    /// </summary>
    float _autoFindTimer = 2f;
    /// <summary>
    /// Idle delay for showing a stored hint and the value the search countdown is reset to. At
    /// float.MaxValue both the idle hint and any search after a reset are effectively off. Tutorial
    /// completion, ActivateTutorial code 0 and later word submissions set it to 10.
    /// </summary>
    float _autoHintMax = float.MaxValue;
    IEnumerator _autoFindCR;
    IEnumerator _hintCR;
    /// <summary>
    /// Score from the previous Update, used to detect when a timed level's score crosses the next
    /// bonus threshold.
    /// </summary>
    int _oldScore;

    /// <summary>
    /// Score thresholds for timed levels. Crossing the entry at bonusIndex adds 30 seconds and
    /// advances the index, so the thresholds are used up in ascending order.
    /// </summary>
    ObscuredInt[] bonusSlots = new ObscuredInt[] { 200, 500, 1000, 2000, 4000, 6000, 8000, 10000, 15000, 20000, 30000, 50000, 100000, 500000, 1000000 };
    ObscuredInt bonusIndex = 0;
    ObscuredInt mSkipLevelPrice = 0;

    /// <summary>
    /// Set to the last instance that ran Awake. ShuffleLetters reaches ResetHintCheck through it.
    /// </summary>
    public static ChallengeGameCode gameCodeInst = null;
    void Awake()
    {
        gameCodeInst = this;
    }

    /// <summary>
    /// Entry sequence of the level scene. It runs as a coroutine so it can wait on the fader,
    /// blocking dialogs and the ad. It leaves for level select when there is nothing to play.
    /// Otherwise it charges energy, sets up pools, HUD and boosters, and finishes with _ready true
    /// but input off.
    /// </summary>
    IEnumerator Start()
    {
        // Mission IDs are the zero-based level index padded to four digits; for example, index 7
        // gives M0007.
        PlayfabManager.inst.LogEventParams("missionStarted", "missionID", "M" + DBM.res.currentLevel.ToString().PadLeft(4, '0'));

        yield return FaderController.inst.WaitForFade();

        // Each fresh level starts OutOfMovesContinue at its cheapest price and the retry count at
        // zero.
        DBM.res._continueIndex = 0;
        DBM.RetryCount = 0;

        // Offline play refills energy to 5, so after the one-energy charge below 4 remain.
        if (PlayfabManager.mRunningOffline)
        {
            DBM.res.energy = 5;
        }

        // Registers a trigger for the tile-added and word-submitted events. RestartGame and
        // QuitGame clear the gate keeper before leaving the scene.
        GateKeeper.inst.Add(new DropTilesTrigger(new string[] { "TILE_ADDED", "WORD_SUBMITTED" }));

        mMusic = Resources.Load("Music/MusicLoop" + DRANORIX.Utils.RndRange(1, 4)) as AudioClip;
        SoundManager.inst.PlayMusic(mMusic);

        // Level data for the current level. It can be null, which the check below sends to level
        // select.
        DBM.mLevelData = CDM.inst.mLevels.GetCurrent();

        // Offline play stops at level index 15. The no-internet dialog blocks until it is closed,
        // then clearing mPlayLevel makes the next check open level select.
        if (PlayfabManager.mRunningOffline && DBM.res.currentLevel >= 15)
        {
            FaderController.inst.GoToClear();
            mNoInternetDlg.SetActive(true);
            while (mNoInternetDlg.activeSelf)
            {
                yield return null;
            }
            DBM.mPlayLevel = false;
        }

        
        // With no level data or no request to play, the scene opens level select instead. The
        // coroutine ends here, before any energy is spent.
        if ((DBM.mLevelData == null) || (!DBM.mPlayLevel))
        {
            FaderController.inst.GoToClear();
            mLevelSelectDlg.gameObject.SetActive(true);
            mLevelSelectDlg.GetComponent<LevelSelectDlg>().Init();

            yield break;
        }

        // The rating prompt appears at level indices 13 and 29 (shown as levels 14 and 30), only
        // online, only while the game is unrated, and once per mAskedRate flag. Each dialog holds
        // Start until it closes.
        if (!PlayfabManager.mRunningOffline && !DBM.res.gameRated && DBM.res.currentLevel == 13 && DBM.inst.mAskedRate1 == false)
        {
            DBM.inst.mAskedRate1 = true;
            FaderController.inst.GoToClear();
            mRateDlg.SetActive(true);
            while (mRateDlg.activeSelf)
            {
                yield return null;
            }
        }

        if (!PlayfabManager.mRunningOffline && !DBM.res.gameRated && DBM.res.currentLevel == 29 && DBM.inst.mAskedRate2 == false)
        {
            DBM.inst.mAskedRate2 = true;
            FaderController.inst.GoToClear();
            mRateDlg.SetActive(true);
            while (mRateDlg.activeSelf)
            {
                yield return null;
            }
        }

        // Energy is spent only after every exit to level select has been passed. Clearing
        // mPlayLevel means a reload not made through RestartGame opens level select.
        DBM.res.energy -= 1;
        DBM.mPlayLevel = false;

        InitPools();

        FaderController.inst.GoToClear();

        // The interstitial ad coroutine finishes before the intro begins.
        yield return StartCoroutine(AdManager.inst.ShowInterlevelAd());

        // Not awaited: the banner coroutine drops the base tiles and later calls
        // PlayGameWithBoosts while Start goes on with HUD setup.
        StartCoroutine(ShowIntroBanner());

        // A positive timed value selects the bonus-round HUD with a seconds countdown; zero
        // selects the moves HUD.
        mNormalHUDRoot.SetActive(DBM.mLevelData.timed == 0);
        mBonusRoundHUDRoot.SetActive(DBM.mLevelData.timed > 0);

        mCurrentLevelLabel.text = "LEVEL " + (DBM.res.currentLevel + 1).ToString();
        // _wordsLeft is moves left on normal levels and seconds left on timed ones, both read from
        // the level's moves field.
        _wordsLeft = (int)DBM.mLevelData.moves;

        // Collection goals are parsed in a deferred WaitFor callback instead of inline, and only
        // when the level lists any.
        DRANORIX.Utils.WaitFor(null, (a) =>
        {
            if (!string.IsNullOrEmpty(DBM.mLevelData.collect))
            {
                NeedManager.inst.Parse(DBM.mLevelData.collect);
            }
        });

        if (DBM.mLevelData.timed > 0)
        {
            // Timed levels keep score on the bonus HUD's display.
            mScore = mBonusScore;
            mBonusTimer.text = DRANORIX.Utils.ConvertSecsToString((float)_wordsLeft, false);
        } else {
            mTimeLeft.text = _wordsLeft.ToString();
        }

        InitCoroutines();

        _feedTiles = false;
        UpdateScoreText();

        // The booster buttons map to shuffle, the longest-word hint and the wildcard drop, in that
        // order.
        mShuffleBooster.onBtnClicked += ShuffleLetters;
        mHintBooster.onBtnClicked += OnFindBigWord;
        mWildBooster.onBtnClicked += DropTile;

        // Builds two named sound effects from parameter strings so later calls can play them by
        // name.
        DRANORIX.Utils.GenerateSFX("ExtendTime", "7,.326,.1009,.1599,.2515,.4608,.6076,.6742,,-.3071,.03,-.1185,-.0245,.7596,.519,.5752,.6826,.326,.7548,.131,.5444,.0002,.0612,.0757,-.8775,.4755,-.1347,.1444,.0381,.8302,.7457,-.9665");
        DRANORIX.Utils.GenerateSFX("HintSound", "2,.383,,.1941,.034,.137,.3,.3897,,.1251,,,,,,,,,,,.4601,,.6955,,,1,,,,,,");

        CheckForVIPUnlock();

        if (AdManager.inst.ShouldShowIntroBanners())
        {
            AdManager.inst.ShowBanner(true);
        }
        

        // Input stays off here; PlayGameWithBoosts or a tutorial step turns it on.
        _userInputEnabled = false;
        _ready = true;
    }

    public void OpenLevelSelectDlg()
    {
        mLevelSelectDlg.gameObject.SetActive(true);
        mLevelSelectDlg.GetComponent<LevelSelectDlg>().Init();
    }

    /// <summary>
    /// One-time unlock that needs online play, no earlier unlock and level index 9 or higher. The
    /// flag is set at once; the dialog appears 3 seconds later and springs from 0.9 to full scale.
    /// </summary>
    void CheckForVIPUnlock()
    {
        if (PlayfabManager.mRunningOffline) return;
        if (DBM.res.VIPUnlocked) return;

        if (DBM.res.currentLevel >= 9)
        {
            DBM.res.VIPUnlocked = true;

            DRANORIX.Utils.WaitFor(3f, (f) =>
            {
                mVIPUnlockedDlg.SetActive(true);
                mVIPUnlockedDlg.transform.GetChild(0).localScale = Vector3.one * 0.9f;
                mVIPUnlockedDlg.transform.GetChild(0).DOScale(Vector3.one, 0.5f).SetEase(Ease.OutElastic);
                SoundManager.inst.PlaySfx("BeatFriend");
            });
        }
    }

    /// <summary>
    /// Drops the base tiles alongside the intro banner and waits for the banner to deactivate
    /// itself. It then fades the dark overlay out over 0.3 seconds and calls PlayGameWithBoosts.
    /// The fade is not awaited, so play can begin while it runs.
    /// </summary>
    IEnumerator ShowIntroBanner()
    {
        StartCoroutine(DropBaseTiles());

        mIntroDark.SetActive(true);
        mIntroBanner.SetActive(true);

        mIntroBanner.GetComponent<IntroBanner>().Init();

        while (mIntroBanner.activeSelf)
        {
            yield return null;
        }
        Image dark = mIntroDark.GetComponent<Image>();

        DOVirtual.Float(0.6392157f, 0f, 0.3f, (value) =>
        {
            dark.color = new Color(0f, 0f, 0f, value);
        }).OnComplete(() =>
        {
            mIntroDark.SetActive(false);
        });

        PlayGameWithBoosts();
    }

    /// <summary>
    /// Adds this run's time and word counts to the saved totals and logs the failure. The backdrop
    /// then fades from clear to 80% black over 0.8 seconds while the panel slides in from x -700
    /// with a bounce.
    /// </summary>
    public void ShowGameOver()
    {
        // Offline play refills energy to 5 on failure as well as in Start.
        if (PlayfabManager.mRunningOffline)
        {
            DBM.res.energy = 5;
        }

        DBM.res.IncTotaltimePlayed(_totalTime);
        DBM.res.IncTotalWordsMade(_totalWordsMade);
        DBM.res.SetHighestWPM(_totalWordsMade, _totalTime);

        PlayfabManager.inst.LogEventParams("missionFailed", "missionID", "M" + DBM.res.currentLevel.ToString().PadLeft(4, '0'));

        mGameOverBanner.SetActive(true);
        GameObject go = mGameOverBanner.transform.GetChild(0).gameObject;
        Image goblack = mGameOverBanner.GetComponent<Image>();
        goblack.color = new Color(0f, 0f, 0f, 0f);

        DOVirtual.Float(0f, 0.8f, 0.8f, (value) =>
        {
            goblack.color = new Color(0f, 0f, 0f, value);
        });

        DRANORIX.Utils.SetLX(go, -700f);
        go.transform.DOLocalMoveX(0, 1f, false).SetEase(Ease.OutBounce);

        SoundManager.inst.DuckMusic();
        SoundManager.inst.PlaySfx("GameOver");
    }

    /// <summary>
    /// Starts play at once when the level has no tutorial. Otherwise _startPlay stays false, and
    /// Update does nothing while it is false.
    /// </summary>
    public void PlayGameWithBoosts()
    {
        if (!DBM.res.LevelHasTutorial())
        {
            _startPlay = true;
            _userInputEnabled = true;
            _ready = true;
        } else
        {
            _startPlay = false;
        }


        // Help code 4 pushes the search countdown to float.MaxValue, so no automatic hint search
        // starts on that level.
        if (DBM.mLevelData.help == 4)
        {
            _autoFindTimer = _autoHintMax;
        }
        else if (DBM.mLevelData.help == 5)
        {
            if (DBM.res.LevelHasTutorial() && !PlayfabManager.mRunningOffline) _startPlay = false;
        }
    }

    /// <summary>
    /// Runs the base logic every frame, then, once ready and started, drives hints and the
    /// countdown. Timed levels subtract game time from _wordsLeft and end the level at zero. Move
    /// levels only refresh the label here, because SubmitWordData does the counting.
    /// </summary>
    public override void Update()
    {
        base.Update();

        if (!_ready) return;
        if (!_startPlay) return;

        // A search starts only when none is running, the countdown has passed zero, the base tiles
        // are down and no hint is stored.
        _autoFindTimer -= TimeKeeper.deltaTime;
        if ((_autoFindCR == null) && (_autoFindTimer < 0f) &&
            _baseTilesDropped && hintTiles[0] == null)
        {
            StartCoroutine(_autoFindCR = AutoFindHints());
        }

        // A stored hint is shown after _autoHintMax + 3 idle seconds, which is 13 with the usual
        // 10. Setting _idleTimer back to 5 means the next showing waits until it climbs past that
        // mark again. At float.MaxValue the sum stays float.MaxValue, so this branch does not
        // fire.
        if ((_idleTimer > (_autoHintMax + 3f)) && (_autoFindCR == null) && _baseTilesDropped && hintTiles[0] != null)
        {
            _idleTimer = 5f;
            StartCoroutine(_hintCR = _ShowHint());
        }

        if (_timedMode)
        {
            _wordsLeft -= TimeKeeper.deltaTime;
            mBonusTimer.text = DRANORIX.Utils.ConvertSecsToString(_wordsLeft, false);
                
            if ((float)_wordsLeft <= 0f)
            {
                // Clearing _ready first stops the countdown and prevents a second end-of-level
                // call on later frames.
                _ready = false;
                ProcessEndOfLevel();
            }

            // Example: previous score 180, current 230, bonusIndex 0. Since 180 < 200 <= 230, 30
            // seconds are added and the next threshold becomes 500. At most one threshold is
            // passed per frame.
            if (_oldScore < bonusSlots[bonusIndex] && (int)_score >= bonusSlots[bonusIndex])
            {
                SoundManager.inst.PlaySfx("VO_TimeExtended", 0.7f);
                _wordsLeft += 30;
                bonusIndex++;
            }
            // Stored after the bonus check: CountUpScore moves the score after Update, so the next
            // frame compares against this frame's score.
            _oldScore = (int)_score;

            // Each check fires once as the countdown crosses 6, 5, 4, 3, 2 and 1 seconds, by
            // comparing last frame's value with this one. For example, 4.02 falling to 3.98 plays
            // one alert. The one-second alert also needs time to stay above zero.
            if (((float)_oldWordsLeft > 6f) && ((float)_wordsLeft) <= 6f)
            {
                SoundManager.inst.PlaySfx("TimerAlert", 0.5f);
            }

            if (((float)_oldWordsLeft > 5f) && ((float)_wordsLeft) <= 5f)
            {
                SoundManager.inst.PlaySfx("TimerAlert", 0.5f);
            }

            if (((float)_oldWordsLeft > 4f) && ((float)_wordsLeft) <= 4f)
            {
                SoundManager.inst.PlaySfx("TimerAlert", 0.5f);
            }

            if (((float)_oldWordsLeft > 3f) && ((float)_wordsLeft) <= 3f)
            {
                SoundManager.inst.PlaySfx("TimerAlert", 0.5f);
            }

            if (((float)_oldWordsLeft > 2f) && ((float)_wordsLeft) <= 2f)
            {
                SoundManager.inst.PlaySfx("TimerAlert", 0.5f);
            }

            if (((float)_oldWordsLeft > 1f) && ((float)_wordsLeft) <= 1f && ((float)_wordsLeft > float.Epsilon))
            {
                SoundManager.inst.PlaySfx("TimerAlert", 0.5f);
            }

            // Stored after every crossing check so the next frame compares against this frame's
            // value.
            _oldWordsLeft = _wordsLeft;

        } else
        {
            mTimeLeft.text = _wordsLeft.ToString();
        }
    }


    /// <summary>
    /// Adds nothing to the base implementation.
    /// </summary>
    public override GameObject GetNewTile(int column)
    {
        return base.GetNewTile(column);
    }

    /// <summary>
    /// Called for each submitted word. Move levels spend one move and pulse the counter from 0.9 to
    /// full scale. wordData carries the word under key A and its score under key B; the score must
    /// parse as an int, or int.Parse throws.
    /// </summary>
    public override void SubmitWordData(Hashtable wordData)
    {
        if (!_timedMode)
        {
            _wordsLeft--;

            mTimeLeft.transform.localScale = Vector3.one * 0.9f;
            mTimeLeft.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBounce);
        }

        
        string wordStr = wordData["A"].ToString();
        int score = int.Parse(wordData["B"].ToString());

        // The longest-word record is replaced when this word's score beats the best score, so it
        // follows the top-scoring word rather than the letter count.
        if (DBM.res.highestWordScore < score)
        {
            DBM.res.SetLongestWord(wordStr);
            DBM.res.SetHighestWordScore(score);
        }

        // After the tutorial, this restores the 10 second hint delay and undoes the float.MaxValue
        // that FindBigWord sets.
        if (_finishedTutorial) _autoHintMax = 10f;

        // The board has changed and the stored tiles may be gone. Clearing the first slot lets
        // Update start a fresh search.
        hintTiles[0] = null;
    }

    /// <summary>
    /// Wildcard booster: copies _nextTileTimer into _shortTimer and turns on wildcard mode with its
    /// overlay. While DBM reports a first wildcard, help pops up after 0.5 seconds with a rotation
    /// wobble, and WaitForWildcardHelp dismisses it.
    /// </summary>
    public void DropTile()
    {
        _shortTimer = _nextTileTimer;
        mWildcardMode = true;
        mWildcardOverlay.SetActive(true);

        if (DBM.res.firstWildcard)
        {
            DRANORIX.Utils.WaitFor(0.5f, (a) =>
            {
                mWildcardHelp.SetActive(true);
                SoundManager.inst.PlaySfx("GameOverPopup");
                mWildcardHelp.transform.eulerAngles = new Vector3(0f, 0f, 20f);
                mWildcardHelp.transform.DORotate(Vector3.zero, 0.2f).SetEase(Ease.OutElastic);
                StartCoroutine(WaitForWildcardHelp());
            });
        }
    }

    /// <summary>
    /// Keeps the wildcard help up for at most 3 seconds of TimeKeeper time, or less if the overlay
    /// closes first. It then squashes it horizontally over 0.15 seconds and deactivates it.
    /// </summary>
    IEnumerator WaitForWildcardHelp()
    {
        float t = 0f;
        while (t < 3f && mWildcardOverlay.activeSelf)
        {
            t += TimeKeeper.deltaTime;
            yield return null;
        }

        mWildcardHelp.transform.DOScaleX(0f, 0.15f).OnComplete(() =>
        {
            mWildcardHelp.SetActive(false);
        });
    }

    public void ShowPauseDlg()
    {
        SoundManager.inst.PlaySfx("NormalClick");
        mPauseDlg.SetActive(true);
        mPauseDlg.GetComponent<PauseDlg>().Init();
    }

    public void ShowGetEnergyDlg()
    {
        mGetEnergyDlg.SetActive(true);
    }

    /// <summary>
    /// Shuffle booster: cancels hint activity and clears the stored hint, since moved tiles no
    /// longer match it, then runs the animated shuffle.
    /// </summary>
    public void ShuffleLetters()
    {
        gameCodeInst.ResetHintCheck();
        hintTiles[0] = null;
        SoundManager.inst.PlaySfx("Scramble2", 0.5f);
        StartCoroutine(_ShuffleLetters());
    }

    /// <summary>
    /// Fisher-Yates shuffle into a new array. It also overwrites positions, so callers must not use
    /// the input afterwards.
    /// </summary>
    Vector2[] shuffle(Vector2[] positions)
    {
        Vector2[] shuffled = new Vector2[positions.Length];
        int j;
        System.Random random = new System.Random();
        for (int i = positions.Length; i >= 1; i--)
        {
            // random.Next(1, i + 1) - 1 gives an index from 0 to i - 1. That entry goes to slot i
            // - 1 of the result and the last unused entry fills its place, so each position is
            // used once. A new System.Random is created on every call.
            j = random.Next(1, i + 1) - 1;
            shuffled[i - 1] = positions[j];
            positions[j] = positions[i - 1];
        }

        return shuffled;
    }

    /// <summary>
    /// Takes letter tiles and non-blocker specials out of physics while the letters tween, shuffles
    /// positions among letter tiles only, then restores physics and rebuilds the column lists.
    /// _monitorTileCount is off for the whole shuffle.
    /// </summary>
    IEnumerator _ShuffleLetters()
    {
        _monitorTileCount = false;

        List<Vector2> posList = new List<Vector2>();

        foreach (Tile tt in _tileList)
        {
            if (tt.GetType() == typeof(LetterTile))
            {
                posList.Add(tt.transform.localPosition);
                // Letters are released with UnlockX here and fixed again with LockXTo at their new
                // x once the move is done.
                tt.GetComponent<Rigidbody2D>().isKinematic = true;
                tt.GetComponent<Rigidbody2D>().simulated = false;
                tt.UnlockX();
            }

            if (tt.IsSpecial())
            {
                // Blockers keep simulating. Other specials stay in place but are out of physics
                // during the move, so nothing falls into the gaps.
                if (tt.GetType() != typeof(BlockerTile))
                {
                    tt.GetComponent<Rigidbody2D>().isKinematic = true;
                    tt.GetComponent<Rigidbody2D>().simulated = false;
                }
            }
        }

        // positions is overwritten by shuffle, so only the returned array is used.
        Vector2[] newList = shuffle(posList.ToArray());

        int index = 0;
        foreach (Tile tt in _tileList)
        {
            if (tt.GetType() == typeof(LetterTile))
            {
                // This loop walks _tileList in the same order and with the same LetterTile filter
                // as the collecting loop, so index stays within the shuffled array.
                tt.transform.DOLocalMove(newList[index], 0.5f, false).SetEase(Ease.InOutSine);
                index++;
            }
        }

        // Waits 0.6 seconds, a little longer than the 0.5 second tween, so physics resumes only
        // after the letters have arrived.
        yield return TimeKeeper.Wait(0.6f);

        foreach (Tile tt in _tileList)
        {
            if (tt.GetType() == typeof(LetterTile))
            {
                tt.GetComponent<Rigidbody2D>().isKinematic = false;
                tt.GetComponent<Rigidbody2D>().simulated = true;
                tt.LockXTo(tt.transform.localPosition.x);
            }

            if (tt.IsSpecial())
            {
                if (tt.GetType() != typeof(BlockerTile))
                {
                    tt.GetComponent<Rigidbody2D>().isKinematic = false;
                    tt.GetComponent<Rigidbody2D>().simulated = true;
                }
            }
        }

        // The column lists are rebuilt from final positions because letters may now sit in other
        // columns. The loop clears seven entries of _rowList.
        for (int i = 0; i < 7; i++)
        {
            _rowList[i].Clear();
        }

        foreach (Tile t in _tileList)
        {
            _rowList[GetColFromPos(t.transform.localPosition)].Add(t);
        }

        _monitorTileCount = true;
    }

    public void OnFindBigWord()
    {
        StartCoroutine(FindBigWord());
    }

    /// <summary>
    /// Moves the finger across the three hint tiles in spelling order, 0.3 seconds apart, holds for
    /// 1 second and hides it. Clearing _hintCR tells ResetHintCheck there is nothing to stop.
    /// hintTiles is kept, so Update can show the same hint again.
    /// </summary>
    IEnumerator _ShowHint()
    {
        mHintFinger.SetActive(true);
        mHintFinger.transform.position = hintTiles[0].transform.position;
        hintTiles[0].ShowHint();
        yield return TimeKeeper.Wait(0.3f);
        mHintFinger.transform.DOMove(hintTiles[1].transform.position, 0.5f);
        hintTiles[1].ShowHint();
        yield return TimeKeeper.Wait(0.3f);
        mHintFinger.transform.DOMove(hintTiles[2].transform.position, 0.5f);
        hintTiles[2].ShowHint();
        yield return TimeKeeper.Wait(1f);

        mHintFinger.SetActive(false);
        _hintCR = null;
    }

    /// <summary>
    /// Cancels any hint on screen and any running search, clears tile highlights and restarts the
    /// search countdown from _autoHintMax. hintTiles is not touched; callers that change the board
    /// clear it themselves.
    /// </summary>
    public void ResetHintCheck()
    {
        mHintFinger.SetActive(false);
        if (_hintCR != null)
        {
            StopCoroutine(_hintCR);
            _hintCR = null;
        }
        foreach (Tile tt in _tileList)
        {
            tt.ClearHint();
        }
        if (_autoFindCR != null)
        {
            StopCoroutine(_autoFindCR);
            _autoFindCR = null;
        }

        _autoFindTimer = _autoHintMax;
    }

    /// <summary>
    /// Samples for a three-letter word. It picks a random tile, a second within one world unit of
    /// it, and a third within one unit of the second. Each pick retries up to 10 times and each
    /// sample up to 50 times, yielding a frame per try. The loop ends only on a match, forwards or
    /// reversed.
    /// </summary>
    IEnumerator AutoFindHints()
    {
        while (true)
        {
            yield return null;
            // Taken again on each outer pass, so a replaced tile list is picked up.
            List<Tile> tiles = _tileList;
            int tileCount = tiles == null ? 0 : tiles.Count;

            // Fewer than three tiles cannot form a hint, so it waits a frame and checks again.
            if (tileCount < 3)
            {
                continue;
            }
            int rnd1 = 0, rnd2 = 0, rnd3 = 0;
            int masterCount = 0;

            while (true)
            {
                masterCount++;
                if (masterCount > 50) break;

                yield return null;
                // A word submitted during the wait shrinks the list, so the count is read again.
                tileCount = tiles.Count;
                rnd1 = DRANORIX.Utils.RndRange(0, tileCount);
                rnd2 = DRANORIX.Utils.RndRange(0, tileCount);
                int checkCount = 0;

                while (rnd1 == rnd2 || Vector3.Distance(tiles[rnd1].transform.position, tiles[rnd2].transform.position) > 1f)
                {
                    rnd2 = DRANORIX.Utils.RndRange(0, tileCount);
                    checkCount++;
                    if (checkCount > 10) break;
                }

                if (checkCount > 10) continue;

                rnd3 = DRANORIX.Utils.RndRange(0, tileCount);
                checkCount = 0;

                while ((rnd1 == rnd3 || rnd2 == rnd3 || Vector3.Distance(tiles[rnd2].transform.position, tiles[rnd3].transform.position) > 1f))
                {
                    rnd3 = DRANORIX.Utils.RndRange(0, tileCount);
                    checkCount++;
                    if (checkCount > 10) break;
                }

                if (checkCount > 10) continue;

                break;
            }

            if (masterCount > 50) continue;

            // The candidate is read in pick order, first to third.
            string fullWord = tiles[rnd1].GetLetter() + tiles[rnd2].GetLetter() + tiles[rnd3].GetLetter();


            if (WordChecker.inst.IsValidWord(fullWord, true))
            {
                hintTiles[0] = tiles[rnd1];
                hintTiles[1] = tiles[rnd2];
                hintTiles[2] = tiles[rnd3];
                _autoFindTimer = _autoHintMax;
                // Cleared before ending so Update can schedule another search later.
                _autoFindCR = null;
                yield break;
            } else
            {
                // The path read backwards may be the word. In that case the tiles are stored last
                // to first, so hintTiles still spells it from slot 0.
                char[] rev = fullWord.ToCharArray();
                Array.Reverse(rev);
                string backStr = new string(rev);

                if (WordChecker.inst.IsValidWord(backStr, true))
                {
                    hintTiles[2] = tiles[rnd1];
                    hintTiles[1] = tiles[rnd2];
                    hintTiles[0] = tiles[rnd3];
                    _autoFindTimer = _autoHintMax;
                    _autoFindCR = null;
                    yield break;
                }
            }
        }
    }

    IEnumerator _anyWordsLeftCR = null;
    /// <summary>
    /// Starting a new check stops the one in progress. Only the latest onDone is called; the
    /// stopped check's callback is never invoked.
    /// </summary>
    public void AnyWordsLeft(Action<bool> onDone)
    {
        if (_anyWordsLeftCR != null) StopCoroutine(_anyWordsLeftCR);
        StartCoroutine(_anyWordsLeftCR = _AnyWordsLeft(onDone));
    }
    /// <summary>
    /// After a 1 second wait, runs RecurseForWord from every active non-special tile, one start
    /// tile per frame, keeping the serials of the longest chain. The serials are then turned back
    /// into letters, skipping tiles that have gone inactive or null.
    /// </summary>
    IEnumerator _AnyWordsLeft(Action<bool> onDone)
    {
        yield return TimeKeeper.Wait(1f);

        List<int> bestWord = new List<int>();
        // Chain buffer shared by every start tile. Slot 0 holds the start tile, and RecurseForWord
        // writes deeper slots, overwriting them as it backtracks.
        Tile[] tList = new Tile[50];

        for (int i = 0; i < _tileList.Count; i++)
        {
            Tile checkTile = _tileList[i];

            if (checkTile == null || !checkTile.gameObject.activeSelf) continue;
            if (checkTile.IsSpecial()) continue;

            tList[0] = checkTile;
            RecurseForWord(tList, 1, checkTile.GetLetter(), bestWord);

            yield return null;
        }

        string bestWordStr = string.Empty;
        for (int aa = 0; aa < bestWord.Count; aa++)
        {
            for (int i = 0; i < _tileList.Count; i++)
            {
                Tile checkTile = _tileList[i];
                if (checkTile == null || !checkTile.gameObject.activeSelf) continue;
                if (checkTile.mSerial == bestWord[aa])
                {
                    bestWordStr += checkTile.GetLetter();
                    break;
                }
            }
        }

        // Two letters are not enough: RecurseForWord checks validity only from the third letter
        // on, so any two neighbouring tiles already form a two-tile chain.
        if (bestWordStr.Length > 2)
        {
            onDone(true);
        }
        else
        {
            onDone(false);
        }
    }

    /// <summary>
    /// Hint booster: turns idle hints off and blocks input behind a thinking screen while
    /// RecurseForWord finds the longest chain. It then shows the word and moves the finger across
    /// its tiles up to three times, stopping as soon as the big-hint panel is closed.
    /// </summary>
    IEnumerator FindBigWord()
    {
        // float.MaxValue keeps idle hints off until SubmitWordData restores 10 seconds after the
        // tutorial.
        _autoHintMax = float.MaxValue;
        ResetHintCheck();
        mThinkingScreen.SetActive(true);
        _userInputEnabled = false;

        List<int> bestWord = new List<int>();
        Tile[] tList = new Tile[50];

        // Yields after each start tile so the thinking screen keeps rendering during the search.
        foreach (Tile checkTile in _tileList)
        {
            if (checkTile.IsSpecial()) continue;

            tList[0] = checkTile;
            RecurseForWord(tList, 1, checkTile.GetLetter(), bestWord);

            yield return null;
        }

        string bestWordStr = string.Empty;
        for (int aa = 0; aa < bestWord.Count; aa++)
        {
            foreach (Tile checkTile in _tileList)
            {
                if (checkTile.mSerial == bestWord[aa])
                {
                    bestWordStr += checkTile.GetLetter();
                    break;
                }
            }
        }

        mThinkingScreen.SetActive(false);
        _userInputEnabled = true;


        ShowBigHintWord(bestWordStr);
        StartCoroutine(MonitorBigHint());

        // The first tile of each pass snaps the finger into place; later tiles tween it over 0.5
        // seconds.
        bool snap = true;
        for (int z = 0; z < 3; z++)
        {
            if (!mBigHintBase.gameObject.activeSelf) break;

            snap = true;

            for (int aa = 0; aa < bestWord.Count; aa++)
            {
                if (!mBigHintBase.gameObject.activeSelf) break;

                foreach (Tile checkTile in _tileList)
                {
                    if (checkTile.mSerial == bestWord[aa])
                    {
                        mHintFinger.SetActive(true);
                        if (snap) mHintFinger.transform.position = checkTile.transform.position;
                        else mHintFinger.transform.DOMove(checkTile.transform.position, 0.5f);

                        snap = false;
                        checkTile.ShowHint();
                        break;
                    }
                }

                yield return TimeKeeper.Wait(0.3f);
            }

            // Between passes: a 1 second hold, the finger hidden, then a 3 second pause.
            yield return TimeKeeper.Wait(1f);
            if (!mBigHintBase.gameObject.activeSelf) break;
            mHintFinger.SetActive(false);
            yield return TimeKeeper.Wait(3f);
        }
        
        mHintFinger.SetActive(false);
    }

    /// <summary>
    /// While the big-hint panel is up, it shrinks to nothing when the player starts selecting tiles
    /// and grows back when the selection empties. zoomedIn stops each tween from restarting every
    /// frame. The scale returns to one when the panel closes.
    /// </summary>
    IEnumerator MonitorBigHint()
    {
        bool zoomedIn = false;

        while (mBigHintBase.gameObject.activeSelf)
        {
            if (_selectedTiles.Count > 0)
            {
                if (!zoomedIn)
                {
                    zoomedIn = true;
                    mBigHintBase.transform.DOScale(Vector3.zero, 0.25f);
                }
            } else
            {
                if (zoomedIn)
                {
                    zoomedIn = false;
                    mBigHintBase.transform.DOScale(Vector3.one, 0.25f);
                }
            }

            yield return null;
        }
        mBigHintBase.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Depth-first search. letters[0..letterIndex-1] is the current chain and currWord holds its
    /// letters. A candidate must not be special or frozen, must not already be in the chain by
    /// serial, and must lie under 100 local units from the last chain tile. From the third letter
    /// on, the extended string must also pass IsValidWord.
    /// </summary>
    public void RecurseForWord(Tile[] letters, int letterIndex, string currWord, List<int> bestWord)
    {
        foreach (Tile testTile in _tileList)
        {
            if (testTile.IsSpecial() || testTile.bFrozen) continue;
            if ((currWord.Length > 1) && !WordChecker.inst.IsValidWord(currWord + testTile.GetLetter(), true)) continue;

            bool bFound = true;
            for (int currTile = 0; currTile < letterIndex; currTile++)
            {
                if (letters[currTile].mSerial == testTile.mSerial)
                {
                    bFound = false;
                    break;
                }
            }

            if (!bFound) continue;

            Vector2 testLoc = testTile.transform.localPosition;
            Vector2 lastLoc = letters[letterIndex - 1].transform.localPosition;

            if (Vector2.Distance(testLoc, lastLoc) < 100f)
            {
                letters[letterIndex] = testTile;
                string nextWord = currWord + testTile.GetLetter();

                // This compares the string length with the number of stored serials. A strictly
                // longer chain replaces bestWord, so among chains of equal length the first one
                // found is kept.
                if (nextWord.Length > bestWord.Count)
                {
                    bestWord.Clear();
                    for (int i = 0; i <= letterIndex; i++)
                    {
                        bestWord.Add(letters[i].mSerial);
                    }
                }

                RecurseForWord(letters, letterIndex + 1, nextWord, bestWord);
            }
        }
    }

    /// <summary>
    /// After 1.5 seconds, starts the tutorial for the level's help code. Code 0 has no screens and
    /// goes straight to normal play with 10 second hints. Code 4 does nothing here, and codes
    /// without a case are ignored.
    /// </summary>
    public void ActivateTutorial()
    {
        DRANORIX.Utils.WaitFor(1.5f, (a) =>
        {
            switch (DBM.mLevelData.help)
            {
                case 0:
                    _autoHintMax = 10f;
                    _autoFindTimer = _autoHintMax;
                    _finishedTutorial = true;
                    _feedTiles = true;
                    _startPlay = true;
                    break;
                case 1:
                    L1_Tutorial_P1();
                    break;
                case 2:
                    L2_Tutorial_P1();
                    break;
                case 3:
                    L3_Tutorial_P1();
                    break;
                case 4:
                    break;
                case 5:
                    TimerTutorial();
                    break;
                case 6:
                    BoostsTutorial();
                    break;
                case 7:
                    JellyTutorial();
                    break;
                case 8:
                    StoneTutorial();
                    break;
                case 9:
                    JellyBombTutorial();
                    break;
                case 10:
                    ToyTutorial();
                    break;
                case 11:
                    IceTutorial();
                    break;
                case 12:
                    BlockersTutorial();
                    break;
            }
        });
    }

    /// <summary>
    /// Plays the popup sound and springs the dialog's child named Dlg from 20 degrees back to
    /// upright. Any dialog passed in needs a child with that name.
    /// </summary>
    void WobbleDialog(GameObject dlg)
    {
        SoundManager.inst.PlaySfx("GameOverPopup");
        dlg.transform.Find("Dlg").eulerAngles = new Vector3(0f, 0f, 20f);
        dlg.transform.Find("Dlg").DORotate(Vector3.zero, 0.2f).SetEase(Ease.OutElastic);
    }

    #region Tutorials
    /// <summary>
    /// Level 1 tutorial: after 1 second, only tiles coded exactly T0, T1 or T2 stay touchable and
    /// undarkened, then the first help dialog opens and input is enabled.
    /// </summary>
    public void L1_Tutorial_P1()
    {
        DRANORIX.Utils.WaitFor(1f, (obj) =>
        {
            foreach (Tile tt in _tileList)
            {
                bool canTouch = (tt.tcode == "T0" || tt.tcode == "T1" || tt.tcode == "T2");

                tt.touchable = canTouch;
                tt.Darken(!canTouch);
            }

            mHelpWithCAT.SetActive(true);
            WobbleDialog(mHelpWithCAT);
            _userInputEnabled = true;
        });
    }

    /// <summary>
    /// Hides both level 1 help dialogs and makes every tile touchable and undarkened again.
    /// </summary>
    public void RestoreTiles()
    {
        mHelpWithCAT.SetActive(false);
        mHelpWithReverseWord.SetActive(false);

        foreach (Tile tt in _tileList)
        {
            tt.touchable = true;
            tt.Darken(false);
        }
    }

    public void L1_Tutorial_P2()
    {
        DRANORIX.Utils.WaitFor(0.5f, (obj) =>
        {
            DRANORIX.Utils.ShowDlg(mHelpWithReverseWord, "Dlg", true);
        });
    }

    /// <summary>
    /// Ignores taps until TapWait.mWaitCounter reaches 1, then hides the dialog and raises
    /// WordSubmitted through LUALogicBase.
    /// </summary>
    public void Word2HelpFinish()
    {
        if (TapWait.mWaitCounter < 1f) return;
        mHelpWithReverseWord.SetActive(false);
        LUALogicBase.inst.SetEvent("WordSubmitted");
    }

    public void L1_Tutorial_P3()
    {
        DRANORIX.Utils.WaitFor(0.5f, (obj) =>
        {
            DRANORIX.Utils.ShowDlg(mDisplayLastHelpScreen, "Dlg", true);
        });
    }

    /// <summary>
    /// Uses the same tap guard and raises DisplayedLastHelp. The last help screen itself is hidden
    /// by L1_Tutorial_Complete.
    /// </summary>
    public void LastHelpFinish()
    {
        if (TapWait.mWaitCounter < 1f) return;
        mHelpWithReverseWord.SetActive(false);
        LUALogicBase.inst.SetEvent("DisplayedLastHelp");
    }

    /// <summary>
    /// Ends the level 1 tutorial: tile feeding resumes, the save marks the tutorial as done and
    /// hints return to a 10 second delay. The other Complete methods repeat these steps.
    /// </summary>
    public void L1_Tutorial_Complete()
    {
        mDisplayLastHelpScreen.SetActive(false);
        _tutorialMode = false;
        _feedTiles = true;
        DBM.res.FinishedLevelTutorial();
        _autoHintMax = 10f;
        _autoFindTimer = _autoHintMax;
        _finishedTutorial = true;
    }

    #endregion

    #region Level 2

    /// <summary>
    /// Level 2: tiles T0 to T3 are touchable while the first line-wipe help is shown.
    /// </summary>
    public void L2_Tutorial_P1()
    {
        DRANORIX.Utils.WaitFor(0.5f, (obj) =>
        {
            foreach (Tile tt in _tileList)
            {
                bool canTouch = (tt.tcode == "T0" || tt.tcode == "T1" || tt.tcode == "T2" || tt.tcode == "T3");

                tt.touchable = canTouch;
                tt.Darken(!canTouch);
            }

            mLineWipeHelp[0].SetActive(true);
            WobbleDialog(mLineWipeHelp[0]);
            _userInputEnabled = true;
        });
    }

    /// <summary>
    /// Second line-wipe step: darkens every tile except TeslaTile instances. Touchable flags stay
    /// as the first step left them.
    /// </summary>
    public void L2_Tutorial_P2()
    {
        mLineWipeHelp[0].SetActive(false);

        foreach (Tile tt in _tileList)
        {
            if (tt.GetType() == typeof(TeslaTile))
            {
                tt.Darken(false);
            }
            else
            {
                tt.Darken(true);
            }
        }

        mLineWipeHelp[1].SetActive(true);
        WobbleDialog(mLineWipeHelp[1]);
        _userInputEnabled = true;
    }

    public void L2_Tutorial_Complete()
    {
        mLineWipeHelp[1].SetActive(false);
        _tutorialMode = false;
        _feedTiles = true;
        DBM.res.FinishedLevelTutorial();
        _autoHintMax = 10f;
        _autoFindTimer = _autoHintMax;
        _finishedTutorial = true;
    }
    #endregion

    #region Level 3

    /// <summary>
    /// Level 3: tiles T0 to T4 are touchable while the bomb help is shown.
    /// </summary>
    public void L3_Tutorial_P1()
    {
        DRANORIX.Utils.WaitFor(0.5f, (obj) =>
        {
            foreach (Tile tt in _tileList)
            {
                bool canTouch = (tt.tcode == "T0" || tt.tcode == "T1" || tt.tcode == "T2" || tt.tcode == "T3" || tt.tcode == "T4");

                tt.touchable = canTouch;
                tt.Darken(!canTouch);
            }

            mBombHelp.SetActive(true);
            WobbleDialog(mBombHelp);
            _userInputEnabled = true;
        });
    }

    public void L3_Tutorial_Complete()
    {
        mBombHelp.SetActive(false);
        _tutorialMode = false;
        _feedTiles = true;
        DBM.res.FinishedLevelTutorial();
        _autoHintMax = 10f;
        _autoFindTimer = _autoHintMax;
        _finishedTutorial = true;
    }

    /// <summary>
    /// Booster tutorial made of four dialogs chained by taps. Each step hides the previous dialog
    /// and shows the next one 0.5 seconds later. Setting the countdown to _autoHintMax keeps the
    /// automatic search off while _autoHintMax is still float.MaxValue.
    /// </summary>
    public void BoostsTutorial()
    {
        DRANORIX.Utils.WaitFor(0.75f, (obj) =>
        {
            mBoostsHelp[0].SetActive(true);
            WobbleDialog(mBoostsHelp[0]);
            _userInputEnabled = true;
            _autoFindTimer = _autoHintMax;
        });
    }

    /// <summary>
    /// Same tap guard as the other steps. mBoostsHelp needs four entries for the chain to reach
    /// BoostsTutorialComplete.
    /// </summary>
    public void BoostsTutorial2()
    {
        if (TapWait.mWaitCounter < 1f) return;

        mBoostsHelp[0].SetActive(false);
        DRANORIX.Utils.WaitFor(0.5f, (obj) =>
        {
            mBoostsHelp[1].SetActive(true);
            WobbleDialog(mBoostsHelp[1]);
            _userInputEnabled = true;
        });
    }

    public void BoostsTutorial3()
    {
        if (TapWait.mWaitCounter < 1f) return;

        mBoostsHelp[1].SetActive(false);
        DRANORIX.Utils.WaitFor(0.5f, (obj) =>
        {
            mBoostsHelp[2].SetActive(true);
            WobbleDialog(mBoostsHelp[2]);
            _userInputEnabled = true;
        });
    }

    public void BoostsTutorial4()
    {
        if (TapWait.mWaitCounter < 1f) return;

        mBoostsHelp[2].SetActive(false);
        DRANORIX.Utils.WaitFor(0.5f, (obj) =>
        {
            mBoostsHelp[3].SetActive(true);
            WobbleDialog(mBoostsHelp[3]);
            _userInputEnabled = true;
        });
    }

    /// <summary>
    /// Unfreezes the three booster buttons before finishing. ResetHintCheck runs before the delay
    /// changes to 10, so the countdown is set again afterwards.
    /// </summary>
    public void BoostsTutorialComplete()
    {
        if (TapWait.mWaitCounter < 1f) return;

        mShuffleBooster.UnFreeze();
        mHintBooster.UnFreeze();
        mWildBooster.UnFreeze();

        mBoostsHelp[3].SetActive(false);
        _tutorialMode = false;
        _feedTiles = true;
        DBM.res.FinishedLevelTutorial();
        ResetHintCheck();
        _autoHintMax = 10f;
        _autoFindTimer = _autoHintMax;
        _finishedTutorial = true;
    }

    /// <summary>
    /// Timer tutorial for help code 5: shows the timer help after 0.5 seconds.
    /// </summary>
    public void TimerTutorial()
    {
        DRANORIX.Utils.WaitFor(0.5f, (obj) =>
        {
            mTimerHelp.SetActive(true);
            WobbleDialog(mTimerHelp);
            _userInputEnabled = true;
        });
    }

    /// <summary>
    /// Unlike the other Complete methods, this one also sets _startPlay, which lets Update start
    /// the countdown.
    /// </summary>
    public void TimerTutorialComplete()
    {
        if (TapWait.mWaitCounter < 1f) return;

        mTimerHelp.SetActive(false);
        _tutorialMode = false;
        _feedTiles = true;
        _startPlay = true;
        DBM.res.FinishedLevelTutorial();        
        _autoHintMax = 10f;
        _autoFindTimer = _autoHintMax;
        _finishedTutorial = true;
    }

    /// <summary>
    /// Jelly tutorial: tiles T0 to T2 are touchable while the jelly help is shown.
    /// </summary>
    public void JellyTutorial()
    {
        DRANORIX.Utils.WaitFor(0.5f, (obj) =>
        {
            foreach (Tile tt in _tileList)
            {
                bool canTouch = (tt.tcode == "T0" || tt.tcode == "T1" || tt.tcode == "T2");

                tt.touchable = canTouch;
                tt.Darken(!canTouch);
            }

            mHelpJelly.SetActive(true);
            WobbleDialog(mHelpJelly);
            _userInputEnabled = true;
        });
    }

    public void JellyHelpComplete()
    {
        mHelpJelly.SetActive(false);
        _tutorialMode = false;
        _feedTiles = true;
        DBM.res.FinishedLevelTutorial();
        _autoHintMax = 10f;
        _autoFindTimer = _autoHintMax;
        _finishedTutorial = true;
    }

    /// <summary>
    /// Stone tutorial, step 1: shows the first help and leaves the tiles as they are.
    /// </summary>
    public void StoneTutorial()
    {
        DRANORIX.Utils.WaitFor(0.5f, (obj) =>
        {
            mStoneHelp[0].SetActive(true);
            WobbleDialog(mStoneHelp[0]);
            _userInputEnabled = true;
        });
    }

    public void StoneTutorial2()
    {
        if (TapWait.mWaitCounter < 1f) return;

        mStoneHelp[0].SetActive(false);
        DRANORIX.Utils.WaitFor(0.5f, (obj) =>
        {
            foreach (Tile tt in _tileList)
            {
                // Every tile whose code starts with T becomes touchable. The length check keeps
                // Substring from throwing on an empty code.
                bool canTouch = tt.tcode.Length > 0 && (tt.tcode.Substring(0, 1) == "T");

                tt.touchable = canTouch;
                tt.Darken(!canTouch);
            }

            mStoneHelp[1].SetActive(true);
            WobbleDialog(mStoneHelp[1]);
            _userInputEnabled = true;
        });
    }

    public void StoneTutorialComplete()
    {
        mStoneHelp[1].SetActive(false);
        _tutorialMode = false;
        _feedTiles = true;
        DBM.res.FinishedLevelTutorial();
        _autoHintMax = 10f;
        _autoFindTimer = _autoHintMax;
        _finishedTutorial = true;
    }

    /// <summary>
    /// Jelly bomb tutorial, step 1. Step 2 limits touch to T0 to T2.
    /// </summary>
    public void JellyBombTutorial()
    {
        DRANORIX.Utils.WaitFor(0.5f, (obj) =>
        {
            mJellyBombHelp[0].SetActive(true);
            WobbleDialog(mJellyBombHelp[0]);
            _userInputEnabled = true;
        });
    }

    public void JellyBombTutorial2()
    {
        if (TapWait.mWaitCounter < 1f) return;

        mJellyBombHelp[0].SetActive(false);
        DRANORIX.Utils.WaitFor(0.5f, (obj) =>
        {
            foreach (Tile tt in _tileList)
            {
                bool canTouch = (tt.tcode == "T0" || tt.tcode == "T1" || tt.tcode == "T2");

                tt.touchable = canTouch;
                tt.Darken(!canTouch);
            }

            mJellyBombHelp[1].SetActive(true);
            WobbleDialog(mJellyBombHelp[1]);
            _userInputEnabled = true;
        });
    }

    public void JellyBombTutorialComplete()
    {
        mJellyBombHelp[1].SetActive(false);
        _tutorialMode = false;
        _feedTiles = true;
        DBM.res.FinishedLevelTutorial();
        _autoHintMax = 10f;
        _autoFindTimer = _autoHintMax;
        _finishedTutorial = true;
    }

    /// <summary>
    /// Toy tutorial: tiles T0 to T2 are touchable while the toy help is shown.
    /// </summary>
    public void ToyTutorial()
    {
        DRANORIX.Utils.WaitFor(0.5f, (obj) =>
        {
            foreach (Tile tt in _tileList)
            {
                bool canTouch = (tt.tcode == "T0" || tt.tcode == "T1" || tt.tcode == "T2");

                tt.touchable = canTouch;
                tt.Darken(!canTouch);
            }

            mToyHelp.SetActive(true);
            WobbleDialog(mToyHelp);
            _userInputEnabled = true;
        });
    }

    public void ToyTutorialComplete()
    {
        mToyHelp.SetActive(false);
        _tutorialMode = false;
        _feedTiles = true;
        DBM.res.FinishedLevelTutorial();
        _autoHintMax = 10f;
        _autoFindTimer = _autoHintMax;
        _finishedTutorial = true;
    }

    /// <summary>
    /// Ice tutorial, step 1. Step 2 limits touch to T0 to T3.
    /// </summary>
    public void IceTutorial()
    {
        DRANORIX.Utils.WaitFor(0.5f, (obj) =>
        {
            mIceHelp[0].SetActive(true);
            WobbleDialog(mIceHelp[0]);
            _userInputEnabled = true;
        });
    }

    public void IceTutorial2()
    {
        if (TapWait.mWaitCounter < 1f) return;

        mIceHelp[0].SetActive(false);
        DRANORIX.Utils.WaitFor(0.5f, (obj) =>
        {
            foreach (Tile tt in _tileList)
            {
                bool canTouch = (tt.tcode == "T0" || tt.tcode == "T1" || tt.tcode == "T2" || tt.tcode == "T3");

                tt.touchable = canTouch;
                tt.Darken(!canTouch);
            }

            mIceHelp[1].SetActive(true);
            WobbleDialog(mIceHelp[1]);
            _userInputEnabled = true;
        });
    }

    public void IceTutorialComplete()
    {
        mIceHelp[1].SetActive(false);
        _tutorialMode = false;
        _feedTiles = true;
        DBM.res.FinishedLevelTutorial();
        _autoHintMax = 10f;
        _autoFindTimer = _autoHintMax;
        _finishedTutorial = true;
    }

    /// <summary>
    /// Blockers tutorial, step 1. Step 2 limits touch to T0 to T2.
    /// </summary>
    public void BlockersTutorial()
    {
        DRANORIX.Utils.WaitFor(0.5f, (obj) =>
        {
            mBlockersHelp[0].SetActive(true);
            WobbleDialog(mBlockersHelp[0]);
            _userInputEnabled = true;
        });
    }

    public void BlockersTutorial2()
    {
        if (TapWait.mWaitCounter < 1f) return;

        mBlockersHelp[0].SetActive(false);
        DRANORIX.Utils.WaitFor(0.5f, (obj) =>
        {
            foreach (Tile tt in _tileList)
            {
                bool canTouch = (tt.tcode == "T0" || tt.tcode == "T1" || tt.tcode == "T2");

                tt.touchable = canTouch;
                tt.Darken(!canTouch);
            }

            mBlockersHelp[1].SetActive(true);
            WobbleDialog(mBlockersHelp[1]);
            _userInputEnabled = true;
        });
    }

    public void BlockersTutorialComplete()
    {
        mBlockersHelp[1].SetActive(false);
        _tutorialMode = false;
        _feedTiles = true;
        DBM.res.FinishedLevelTutorial();
        _autoHintMax = 10f;
        _autoFindTimer = _autoHintMax;
        _finishedTutorial = true;
    }

    #endregion

    /// <summary>
    /// Marks the game as rated, which stops the prompts at level indices 13 and 29 in Start, logs
    /// the event and hands off to UniRate.RateIfNetworkAvailable.
    /// </summary>
    public void RateGame()
    {
        DBM.res.gameRated = true;
        PlayfabManager.inst.LogEventParams("Social", "Rated", "Android");
        UniRate.Instance.RateIfNetworkAvailable();
    }

    /// <summary>
    /// Closes the out-of-moves dialog and shows game over half a second later.
    /// </summary>
    public void OutOfMovesQuit()
    {
        SoundManager.inst.PlaySfx("NormalClick");
        mOutOfMovesDlg.SetActive(false);
        DRANORIX.Utils.WaitFor(0.5f, (a) => 
        {
            ShowGameOver();
        });
    }



    /// <summary>
    /// The continue price rises with each use in this level: 2 energy the first time, 3 the second,
    /// and 4 after that. _continueIndex is reset to 0 in Start. Without enough energy, the energy
    /// dialog opens and the out-of-moves dialog stays up.
    /// </summary>
    public void OutOfMovesContinue()
    {
        SoundManager.inst.PlaySfx("NormalClick");

        int energyCost = 0;

        switch ((int)DBM.res._continueIndex)
        {
            case 0:
                energyCost = 2;
                break;

            case 1:
                energyCost = 3;
                break;

            default:
                energyCost = 4;
                break;
        }

        if (DBM.res.energy < energyCost)
        {
            ShowGetEnergyDlg();
        } else
        {
            DBM.res.energy -= energyCost;
            DBM.res._continueIndex++;

            // A continue grants 3 more moves. Clearing mCheckedEOL lets the end-of-level check run
            // again once they are spent.
            _wordsLeft = 3;
            mCheckedEOL = false;
            mTimeLeft.text = _wordsLeft.ToString();
            mOutOfMovesDlg.SetActive(false);
            _userInputEnabled = true;
            _ready = true;
            PlayfabManager.inst.WritePlayerEvent("extend_" + DBM.res.Coins, null);
        }
    }

    public void RestartGame()
    {
        SoundManager.inst.PlaySfx("NormalClick");

        // Restart needs at least 1 energy, which the reloaded scene's Start spends. Setting
        // mPlayLevel makes the reloaded scene play the level instead of opening level select.
        if (DBM.res.energy <= 0)
        {
            mGetEnergyDlg.SetActive(true);
        }
        else
        {
            DBM.mPlayLevel = true;
            GateKeeper.inst.Clear();
            // Time is resumed and the music unducked before loading, so the new scene does not
            // start paused or with ducked music.
            FaderController.inst.GoToBlack(()=>
            {
                TimeKeeper.inst.ResumeTime();
                SoundManager.inst.UnDuckMusic();
                UnityEngine.SceneManagement.SceneManager.LoadScene("LevelMode");
            });
        }
    }

    /// <summary>
    /// Returns to the title scene and leaves mPlayLevel unchanged.
    /// </summary>
    public void QuitGame()
    {
        SoundManager.inst.PlaySfx("NormalClick");
        GateKeeper.inst.Clear();
        FaderController.inst.GoToBlack(()=>
        {
            TimeKeeper.inst.ResumeTime();
            UnityEngine.SceneManagement.SceneManager.LoadScene("TitleScene_mobile");
        });
    }

    /// <summary>
    /// Gate trigger registered in Start with the tile-added and word-submitted event names, which
    /// reach GateTrigger through params.
    /// </summary>
    public class DropTilesTrigger : GateTrigger
    {
        public DropTilesTrigger(params string[] args) : base(args) { }

        public override bool CheckState(string eventName)
        {
            switch (eventName)
            {
                case "TILE_ADDED":
                case "WORD_SUBMITTED":
                    return false;

                default:
                    return false;
            }
        }
    }
}
