/*
 * Runs a seven-column word-tile board. It pools and spawns tiles and feeds new ones into the
 * columns. It turns touch drags into chains of selected letters, scores valid words and fires the
 * blast power tiles. It also drives the end-of-level, game-over and daily-win sequences. InitPools
 * must run first to fill the pools, build the seven column lists and read level settings;
 * InitCoroutines then starts the input loop, and DropBaseTiles lays the opening board before
 * starting the monitors that refill columns or, on timed levels, slide tiles together. Points are
 * added to _finalScore and counted up into the displayed _score, and the static inst gives other
 * components the running instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;

public class CoreLoopBase : MonoBehaviour {
    /// <summary>
    /// One entry per column: a tile is placed in a column by locking its x to that entry's local x,
    /// and element 0's local y is the normal drop height. Element 0 is also the prefab for the
    /// plain TILE pool. The loops here assume exactly seven entries.
    /// </summary>
    public GameObject[] StartPositions;
    public GameObject RockTile;
    public GameObject MoltenTile;

    public GameObject BalloonTile;
    public GameObject BlockerTile;
    public GameObject SolidTile;
    public GameObject JellyTile;
    public GameObject WildcardTile;
    public GameObject Toy1Tile;

    public GameObject FrozenTile;
    public GameObject TeslaTile;
    public GameObject Bomb1Tile;
    public GameObject RocketTile;

    /// <summary>
    /// Only element 0 is used, as the prefab for the GRAV_BLOB splat pool.
    /// </summary>
    public GameObject[] JellyBlob;

    public GameObject WipeChevron;
    public GameObject By2MatchExplode;
    public GameObject TeslaExplode;

    public GameObject mGameFrame;

    public GameObject mHorizZap;
    public GameObject mVertZap;

    /// <summary>
    /// The two pieces of the horizontal zap effect, moved to the blast row's y by WipeX; mVertZapP
    /// does the same for columns in WipeY.
    /// </summary>
    public GameObject[] mHorizZapP;
    public GameObject[] mVertZapP;

    public TMPro.TextMeshProUGUI mScore;
    public TMPro.TextMeshProUGUI mTimerHeader;
    public TMPro.TextMeshProUGUI mDailyWord;

    public TMPro.TextMeshProUGUI mTargetScoreLabel;

    public Camera nGUICam;
    public Camera m3DCam;

    public GameObject SpacePointPrefab;
    public GameObject SpaceCoinPrefab;
    public GameObject WordScoreDisplay;
    public GameOverDlg mGameOverDlg;
    public GameOverDlg mGameOverZeroDlg;
    public GameObject mDailyWinDlg;
    public GameObject mEndOfLevelDlg;
    public GameObject mPreviewWordBase;
    public GameObject mArrowOverlay;

    public RectTransform mGameFrameArea;

    public GameObject mBottomRail;
    /// <summary>
    /// World position of the top cell of each column. Both board monitors probe downward from these
    /// in steps of 0.829 world units to find the seven cells of a column.
    /// </summary>
    public GameObject[] mTopSpots;

    public GameObject mBlueChunk;
    public GameObject mGoldChunk;
    public GameObject mGreenChunk;
    public GameObject mPurpleChunk;

    public AudioSource mBonusUp;

    public GameObject FrontTile;
    public AudioSource mWarningSound;

    /// <summary>
    /// Motion curve handed to every flying score point that DisplayWordScore and DisplayBonusScore
    /// spawn.
    /// </summary>
    public AnimationCurve CredCurve = new AnimationCurve();

    public GameObject mSpacePointEndGlow;
    public GameObject mTilesRoot;
    public GameObject mFGRoot;

    public GameObject mWordEffect1;

    public GameObject mTimeExtendEffect;
    public GameObject mLevelCompleteAnim;
    public TMPro.TextMeshProUGUI mCompletedLevelLabel;
    public AnimationCurve mShakeCurve = new AnimationCurve();
    public GameObject mOutOfMovesDlg;

    /// <summary>
    /// Holds the per-type tile and effect pools that InitPools fills; SpawnTile and the effects
    /// take their objects from here.
    /// </summary>
    public GobPool pool = new GobPool();

    public GameObject mGemDisplay;

    public UnityEngine.UI.Image PreviewWordBkg;
    public TMPro.TextMeshProUGUI PreviewWordValue;
    public UnityEngine.UI.Image mBigHintBase;
    public TMPro.TextMeshProUGUI mBigHintWordValue;
    /// <summary>
    /// Current state of the UserInput loop. LateUpdate only pins resting tiles while this is
    /// DRAGGING.
    /// </summary>
    DragState _dragState;
    public GameObject mHintFinger;

    /// <summary>
    /// Tiles moving together as one column drag. The first entry is the anchor, and each vOfs is
    /// that tile's offset from the anchor when it was added.
    /// </summary>
    List<ObGob> _dragList;
    GameObject _startTile;
    IEnumerator _scoreCR;
    IEnumerator _ShakeCR;

    Vector3 _dragStart = Vector3.zero;

    /// <summary>
    /// Resting tiles outside the current drag, with their local positions, so LateUpdate can hold
    /// their x still while DRAGGING.
    /// </summary>
    List<ObGob> _nonMoveableList = new List<ObGob>();
    /// <summary>
    /// Tiles in the current letter chain, in the order they were selected; the last entry matches
    /// lastTile.
    /// </summary>
    public List<GameObject> _selectedTiles = new List<GameObject>();

    public bool _ready;
    public bool _completedCalled;
    public bool _baseTilesDropped;
    /// <summary>
    /// Raw letters of the current chain. Wildcards stay unexpanded here and are only expanded for
    /// the preview text and for validation.
    /// </summary>
    protected string CurrentWordStr = string.Empty;
    /// <summary>
    /// Each UnDrag lowers this by 0.05 and clamps it at 1, and SlowDownTimer raises it by 3.
    /// </summary>
    public ObscuredFloat _nextTileTimer = (ObscuredFloat)10;
    public ObscuredFloat _shortTimer = (ObscuredFloat)10f;
    /// <summary>
    /// The score the label is showing, moved toward _finalScore by CountUpScore; _finalScore is the
    /// true running total that words and blasts add to.
    /// </summary>
    protected ObscuredInt _score = (ObscuredInt)0;
    ObscuredInt _finalScore = (ObscuredInt)0;
    public bool _userInputEnabled = true;
    public bool _dblTapped;
    public bool _startPlay = false;
    public bool _monitorTileCount = false;
    public bool _monitorTimedMode = false;
    protected bool _feedTiles = true;
    public bool _tutorialMode = true;
    public bool mWildcardMode = false;
    /// <summary>
    /// Index of the next tutorial step. IsLetterOK accepts only a tile whose tcode is "T" followed
    /// by this number and then advances it; it is reset to 0 when a chain ends.
    /// </summary>
    protected int _tutorialLetterBase = 0;
    protected int _tutorialLetterOffset = 0;
    /// <summary>
    /// Queue of column indexes that GetRndSlot hands out one at a time. When it is empty it is
    /// refilled with the columns that are not full and shuffled.
    /// </summary>
    List<int> rndSlots = new List<int>();
    string longestWordThisGame = "--";
    public bool mCheckedEOL = false;
    public bool _timedMode = false;
    public int _totalWordsMade = 0;
    ObscuredFloat bonusStartFreq = (ObscuredFloat)1f;
    /// <summary>
    /// Every tile spawned through SpawnTile or SetCustomBoard is added here and to the column list
    /// of _rowList that matches its column.
    /// </summary>
    public List<Tile> _tileList = new List<Tile>();
    public List<Tile>[] _rowList = new List<Tile>[7];
    /// <summary>
    /// Scores from earlier levels, added in front of _score by UpdateScoreText so the label shows a
    /// running total across levels.
    /// </summary>
    int _baseGlobalScore = 0;
    /// <summary>
    /// Countdown that holds off MonitorTimedMode. It is set to 1 when a tile is consumed or a word
    /// is made and to 4 while tiles are still falling, and the monitor lowers it by 0.2 on each
    /// tick of roughly 0.1 s, so a value of 4 holds the monitor for about 2 s.
    /// </summary>
    float _matchWait = 0;
    /// <summary>
    /// World corners of mGameFrameArea, filled once in InitPools.
    /// </summary>
    Vector3[] corners = new Vector3[4];
    Vector3 softPos = Vector3.zero;
    float selectFreq = 1f;

    public ObscuredInt mTargetScore = (ObscuredInt)0;
    /// <summary>
    /// Chooses the direction of the next LineBlast: true sweeps a row and false sweeps a column.
    /// The flag flips after every blast.
    /// </summary>
    bool bBlastX = true;
    /// <summary>
    /// Words remaining. ObjectiveReached treats a value of 0 or less as done on timed levels, and
    /// leftover words become bombs and bonus points at level end.
    /// </summary>
    public ObscuredFloat _wordsLeft = (ObscuredFloat)20f;
    public ObscuredFloat _oldWordsLeft = (ObscuredFloat)0f;

    [Header("Core Loop Base")]
    public float __mADJUSTX = 0.87f;
    /// <summary>
    /// Number of adjusted positions kept by this class, with _dragTargetPos and mLevelAdUse set
    /// aside for drag targeting and ad tracking.
    /// </summary>
    Vector3 _dragTargetPos = new Vector3();
    public int mLevelAdUse = 0;

    [Header("HUD Collects")]
    public GameObject mBaseNeedRoot;
    public GameObject mJellyCollectRoot;
    public GameObject mToyCollectRoot;
    public TMPro.TextMeshProUGUI mJellyValue;
    public TMPro.TextMeshProUGUI mToyCollectValue;
    /// <summary>
    /// Jelly tiles collected so far and the target, shown as "value/max"; IncJelly stops counting
    /// at the target.
    /// </summary>
    public ObscuredInt _collectValue = (ObscuredInt)0;
    public ObscuredInt _collectMax = (ObscuredInt)0;

    [Header("HUD ROOTS")]
    public GameObject mNormalHUDRoot;
    public GameObject mBonusRoundHUDRoot;
    public GameObject mStarNormalPos;
    public GameObject mStarBonusPos;

    [Header("BONUS ROUND")]
    public TMPro.TextMeshProUGUI mBonusTimer;
    public TMPro.TextMeshProUGUI mBonusScore;
    public GameObject mNoMoreWordsAnim;
    public GameObject mClearedLevel;

    [Header("Voice Over")]
    public TMPro.TextMeshProUGUI mVOText;
    public TMPro.TextMeshProUGUI mMiniScoreText;
    public TMPro.TextMeshProUGUI mTimeLeft;
    public float _totalTime;
    Tile lastTile;
    Tile beforeLastTile;
    /// <summary>
    /// Highlight amount for dragged tiles. It grows by 0.03 for each tile added, so tiles higher in
    /// a dragged column get a larger value; AddToDragListUp resets it.
    /// </summary>
    float _dragSpring = 0;
    /// <summary>
    /// Last touch read by IsLMB, and the touch count seen with it; a count of 0 means no finger is
    /// being tracked.
    /// </summary>
    Touch _touchFinger;
    /// <summary>
    /// Cooldown for voice callouts. VOScore sets it to 5 s and Update lowers it with
    /// Time.deltaTime.
    /// </summary>
    float _VOTimer = 0;
    /// <summary>
    /// Seconds of play without a touch. Any new touch resets it and the hint check.
    /// </summary>
    public float _idleTimer = 0;
    /// <summary>
    /// Latch so CheckforStarBonusReveal records the reveal only once.
    /// </summary>
    bool _revealedBonus = false;
    int _touchFingered = 0;
    /// <summary>
    /// Read position in helpLevel. DropBaseTiles advances it and GetNewTile reads the character at
    /// it while helpMode is on.
    /// </summary>
    int helpModeIndex = 0;
    [Header("Help Mode")]
    string helpLevel = string.Empty;
    bool helpMode = true;
    /// <summary>
    /// Level mode and spawn chance, copied from level data by GetLevelTile on its first call; -1
    /// means not read yet.
    /// </summary>
    int _levelMode = -1;
    int _chance = -1;

    public enum DragState {
        IDLE,
        WAITING,
        DRAGGING,
        SELECTING
    }

    /// <summary>
    /// Pairs a game object with a vector whose meaning depends on the list: an offset from the drag
    /// anchor in _dragList, a resting position in _nonMoveableList, or a launch velocity in
    /// frontTileList, where rot is the spin rate in degrees per second.
    /// </summary>
    public class ObGob {
        public GameObject obj;
        public Vector3 vOfs;
        public float rot;
        public ObGob(GameObject _obj, Vector3 _vOfs) {
            obj = _obj;
            vOfs = _vOfs;
        }
    }

    /// <summary>
    /// Set by Awake and again by InitPools; other code here reaches the live instance's tile list
    /// through it.
    /// </summary>
    public static CoreLoopBase inst = null;
    /// <summary>
    /// Shared by every instance, so PlaySplat is limited to one sound per 100 ms across the whole
    /// game.
    /// </summary>
    static System.DateTime lastSplat = System.DateTime.Now;

    void Awake() {
        inst = this;
    }

    /// <summary>
    /// Fills every pool, creates the seven column lists and the random-column queue, and reads the
    /// level's settings: tutorial flag, base score, timed flag and help layout. The column lists
    /// must exist before any spawn, because SpawnTile indexes into them.
    /// </summary>
    public virtual void InitPools() {
        inst = this;
        // The plain letter tile pool uses StartPositions[0] as its prefab, with room for 200.
        pool.InitPool(GobPool.TYPES.TILE, StartPositions[0], 200);
        pool.InitPool(GobPool.TYPES.ROCK_TILE, RockTile, 100, true);
        pool.InitPool(GobPool.TYPES.WILDCARD_TILE, WildcardTile, 100, true);

        pool.InitPool(GobPool.TYPES.POINTS, DRANORIX.Utils.FindClass<SpacePointController>(true).gameObject, 100, true);
        pool.InitPool(GobPool.TYPES.JELLY_TILE, JellyTile, 100, true);
        pool.InitPool(GobPool.TYPES.FROZEN_TILE, FrozenTile, 100, true);

        pool.InitPool(GobPool.TYPES.GRAV_BLOB, JellyBlob[0], 32, true);
        pool.InitPool(GobPool.TYPES.JELLY_BOMB, BalloonTile, 32, true);
        pool.InitPool(GobPool.TYPES.TOY1_TILE, Toy1Tile, 32, true);
        pool.InitPool(GobPool.TYPES.BLOCKER_TILE, BlockerTile, 32, true);
        pool.InitPool(GobPool.TYPES.SOLID_TILE, SolidTile, 32, true);
        pool.InitPool(GobPool.TYPES.TESLA_TILE, TeslaTile, 49, true);
        pool.InitPool(GobPool.TYPES.BOMB1_TILE, Bomb1Tile, 49, true);
        pool.InitPool(GobPool.TYPES.ROCKET_TILE, RocketTile, 14, true);
        pool.InitPool(GobPool.TYPES.BLUE_CHUNK, mBlueChunk, 100, true);
        pool.InitPool(GobPool.TYPES.GOLD_CHUNK, mGoldChunk, 100, true);
        pool.InitPool(GobPool.TYPES.GREEN_CHUNK, mGreenChunk, 100, true);
        pool.InitPool(GobPool.TYPES.PURPLE_CHUNK, mPurpleChunk, 100, true);
        pool.InitPool(GobPool.TYPES.WIPE_CHEVRON, WipeChevron, 100, true);
        _dragList = new List<ObGob>();
        for (int i = 0; i < 7; i++) {
            _rowList[i] = new List<Tile>();
        }

        mGameFrameArea.GetWorldCorners(corners);
        // The queue starts as 0 to 6 in order and is only shuffled once it has been emptied, so
        // the first seven random drops go to columns 0, 1, 2 and so on in turn.
        for (int i = 0; i < 7; i++) {
            rndSlots.Add(i);
        }

        // The tutorial runs only when the level has one and the game is online.
        _tutorialMode = DBM.res.LevelHasTutorial() && !PlayfabManager.mRunningOffline;
        longestWordThisGame = "--";

        _baseGlobalScore = DBM.res.CumulateScores(DBM.res.currentLevel);
        UpdateScoreText();
        DBM.res.IncGamesPlayed();
        // On timed levels the level's moves value is shown as a clock, for example 90 shows as the
        // string ConvertSecsToString makes for 90 seconds.
        if (DBM.mLevelData.timed > 0) {
            mTimeLeft.text = DRANORIX.Utils.ConvertSecsToString((int)DBM.mLevelData.moves);
            _timedMode = true;
        }
        ProcessHelpLevel();

        // Loops start muted when sound is off; DuckLoops only unmutes them while sound is on.
        if (!DBM.res.SoundOn) {
            DuckLoops(true);
        }
    }

    /// <summary>
    /// Loads this level's help layout, removes newlines and reverses it, so the last character
    /// stored is the first tile dropped: a stored "AB\nC" becomes "CBA". Help mode stays on only
    /// when something is left after the newlines are removed.
    /// </summary>
    void ProcessHelpLevel() {
        string newHelp = (string)CDM.inst.mLevels.GetData(DBM.res.currentLevel.ToString()).helpLevel;
        newHelp = newHelp.Replace("\n", string.Empty);
        newHelp = reverseLevel(newHelp);
        helpMode = false;
        if (newHelp.Length > 0) {
            helpLevel = newHelp;
            helpModeIndex = 0;
            helpMode = true;
        }
    }

    /// <summary>
    /// Starts the input loop and chooses the monitor for the level type: untimed levels refill
    /// columns through MonitorTileCount, and timed levels compact rows through MonitorTimedMode.
    /// Both monitors are started later by DropBaseTiles and do nothing until their flag is set
    /// here.
    /// </summary>
    public void InitCoroutines() {
        StartCoroutine(UserInput());
        if (DBM.mLevelData.timed == 0) {
            _monitorTileCount = true;
        } else {
            _monitorTimedMode = true;
        }
    }

    string reverseLevel(string oldLevel) {
        char[] charArray = oldLevel.ToCharArray();
        System.Array.Reverse(charArray);
        return new string(charArray);
    }

    //--------------

    public GameObject SpawnTile(GobPool.TYPES theType, int column) {
        // Takes a tile of the given type from the pool and records it in _tileList and in the
        // column's list. It returns null once the column already holds seven tiles. The tile is
        // not activated or positioned, so the caller must do that. The column must be 0 to 6.
        if (_rowList[column].Count >= 7) {
            return null;
        }
        GameObject newTile = pool.Spawn(theType);
        _tileList.Add(newTile.GetComponent<Tile>());
        _rowList[column].Add(newTile.GetComponent<Tile>());
        return newTile;
    }

    /// <summary>
    /// Removes the tile from _tileList and from the first column list that holds it. It does not
    /// deactivate the tile or return it to the pool.
    /// </summary>
    public void KillTile(GameObject theTile) {
        _tileList.Remove(theTile.GetComponent<Tile>());
        for (int i = 0; i < 7; i++) {
            if (_rowList[i].Contains(theTile.GetComponent<Tile>())) {
                _rowList[i].Remove(theTile.GetComponent<Tile>());
                break;
            }
        }
    }

    /// <summary>
    /// Lays out fixed obstacles from the level string. Newlines are removed and the string is
    /// reversed, then its first 49 characters are read as cells: cell i goes in column i % 7, row i
    /// / 7, at local y = -200 + 65 * row. For example, cell 10 lands in column 3 at y -135. The
    /// five listed characters become blocker, toy, jelly bomb, solid and rocket tiles, and any
    /// other character leaves the cell empty. These tiles do not go through SpawnTile, so the
    /// seven-per-column cap is not checked and no Reset is called.
    /// </summary>
    public void SetCustomBoard() {
        if (DBM.mLevelData.level.ToString().Length > 0) {
            char[] charArray = DBM.mLevelData.level.ToString().Replace("\n", string.Empty).ToCharArray();
            System.Array.Reverse(charArray);
            for (int i = 0; i < 49; i++) {
                GameObject spawnTile = null;
                switch (charArray[i]) {
                case '!': spawnTile = pool.Spawn(GobPool.TYPES.BLOCKER_TILE); break;
                case '"': spawnTile = pool.Spawn(GobPool.TYPES.TOY1_TILE); break;
                case '$': spawnTile = pool.Spawn(GobPool.TYPES.JELLY_BOMB); break;
                case '@': spawnTile = pool.Spawn(GobPool.TYPES.SOLID_TILE); break;
                case ':': spawnTile = pool.Spawn(GobPool.TYPES.ROCKET_TILE); break;
                }
                if (spawnTile != null) {
                    spawnTile.SetActive(true);
                    // lock down the X and position the Y
                    spawnTile.GetComponent<Tile>().LockXTo(StartPositions[i % 7].transform.localPosition.x);
                    DRANORIX.Utils.SetLY(spawnTile, -200 + (65 * (i / 7)));
                    _tileList.Add(spawnTile.GetComponent<Tile>());
                    _rowList[i % 7].Add(spawnTile.GetComponent<Tile>());
                }
            }
        }
    }

    //--------------

    public IEnumerator DropBaseTiles() {
        // Waits one frame, lays the custom board, then drops one tile for each help-layout
        // character into column index % 7 at the drop height. On levels with no fixed layout, or
        // tutorial levels, it pauses 0.15 s after each row of seven and raises the next row by 50.
        // Afterwards it turns help mode off, so later tiles come from GetLevelTile, enables
        // feeding unless a tutorial is running, and starts both monitors.
        yield return null;
        SetCustomBoard();

        bool bLevelData = DBM.mLevelData.level.ToString().Length > 0;
        bool bTutorialLevel = DBM.mLevelData.helpLevel.ToString().Length > 0;
        int colCount = StartPositions.Length;
        float yOfs = StartPositions[0].transform.localPosition.y;
        int lines = 0;

        while (helpModeIndex < helpLevel.Length) {
            lines++;
            GameObject newTile = GetNewTile((helpModeIndex) % 7);
            newTile.SetActive(true);
            // From level 3 on, letter tiles use the gold look.
            if (DBM.res.currentLevel > 2 && newTile.GetComponent<LetterTile>() != null) {
                newTile.GetComponent<LetterTile>().bUseGold = true;
            }
            // lock down the X and position the Y
            newTile.GetComponent<Tile>().LockXTo(StartPositions[(helpModeIndex) % 7].transform.localPosition.x);
            DRANORIX.Utils.SetLY(newTile, yOfs);

            if (!bLevelData || bTutorialLevel) {
                if (lines == 7) {
                    yield return TimeKeeper.Wait(0.15f);
                    lines = 0;
                    yOfs += 50f;
                }
            }
            helpModeIndex++;
        }

        _feedTiles = !_tutorialMode;
        LUALogicBase.inst.SetEvent("BaseTilesDropped");
        _baseTilesDropped = true;
        helpMode = false;
        StartCoroutine(MonitorTileCount());
        StartCoroutine(MonitorTimedMode());
    }

    /// <summary>
    /// Shuffles the list in place by swapping each position with one picked by RndRange(i, Count)
    /// from that position onward.
    /// </summary>
    void reshuffle(List<int> items) {
        for (int i = 0; i < items.Count; i++) {
            int val = items[i];
            int rndAnother = DRANORIX.Utils.RndRange(i, items.Count);
            items[i] = items[rndAnother];
            items[rndAnother] = val;
        }
    }

    /// <summary>
    /// Returns the next column for a random drop. When the queue is empty it refills it with every
    /// column holding fewer than seven tiles and shuffles it, and it returns -1 when all columns
    /// are full. A queued column can fill up before it is used; SpawnTile then returns null and
    /// DropATile passes that null on.
    /// </summary>
    int GetRndSlot() {
        if (rndSlots.Count == 0) {
            for (int i = 0; i < 7; i++) {
                if (_rowList[i].Count < 7) {
                    rndSlots.Add(i);
                }
            }
            reshuffle(rndSlots);
        }
        if (rndSlots.Count == 0) {
            return -1;
        }
        int slot = rndSlots[0];
        rndSlots.RemoveAt(0);
        return slot;
    }

    /// <summary>
    /// Maps a digit tutorial code to a letter of the word chosen by the level's help number. For
    /// example, code "2" with help 1 gives "T" from "CAT". An unlisted help number gives an empty
    /// string, and a digit past the end of the word throws.
    /// </summary>
    string GetHelpChar(string code) {
        switch (DBM.mLevelData.help) {
        case 1: {
                string str = "CAT";
                return str[int.Parse(code)].ToString();
            }
        case 2: {
                string str = "FOOT";
                return str[int.Parse(code)].ToString();
            }
        case 3: {
                string str = "JUICY";
                return str[int.Parse(code)].ToString();
            }
        case 7: {
                string str = "TIN";
                return str[int.Parse(code)].ToString();
            }
        case 8: {
                string str = "STONE";
                return str[int.Parse(code)].ToString();
            }
        case 9: {
                string str = "HOT";
                return str[int.Parse(code)].ToString();
            }
        case 10: {
                string str = "POT";
                return str[int.Parse(code)].ToString();
            }
        case 11: {
                string str = "SOFT";
                return str[int.Parse(code)].ToString();
            }
        case 12: {
                string str = "FAN";
                return str[int.Parse(code)].ToString();
            }
        default:
            return string.Empty;
        }
    }

    /// <summary>
    /// Picks the tile type for a fed tile from the level mode. Mode 2 adds jelly, 3 rock, 4 a jelly
    /// bomb, 5 a toy and 6 frozen tiles, each when Chance(_chance) passes. In mode 4 a plain tile
    /// is used instead while any JellyBombTile is on the board, so only one jelly bomb exists at a
    /// time. Mode 7 on a hit flips a coin between a jelly bomb (rock if one exists) and rock. Any
    /// other mode gives plain tiles. bForceNormal blocks the special types in every mode except 2.
    /// </summary>
    GameObject GetLevelTile(int column, bool bForceNormal = false) {
        if (_levelMode < 0) {
            _levelMode = DBM.mLevelData.mode;
            _chance = DBM.mLevelData.chance;
        }
        switch (_levelMode) {
        case 2: {
                if (DRANORIX.Utils.Chance(_chance)) {
                    return SpawnTile(GobPool.TYPES.JELLY_TILE, column);
                } else {
                    return SpawnTile(GobPool.TYPES.TILE, column);
                }

            }
        case 3: {
                if (DRANORIX.Utils.Chance(_chance) && !bForceNormal) {
                    return SpawnTile(GobPool.TYPES.ROCK_TILE, column);
                } else {
                    return SpawnTile(GobPool.TYPES.TILE, column);
                }
            }
        case 4: {
                if (DRANORIX.Utils.Chance(_chance) && !bForceNormal) {
                    foreach (Tile theTile in CoreLoopBase.inst._tileList) {
                        if (theTile.GetType() == typeof(JellyBombTile)) {
                            return SpawnTile(GobPool.TYPES.TILE, column);
                        }
                    }
                    return SpawnTile(GobPool.TYPES.JELLY_BOMB, column);
                } else {
                    return SpawnTile(GobPool.TYPES.TILE, column);
                }
            }
        case 5: {
                if (DRANORIX.Utils.Chance(_chance) && !bForceNormal) {
                    return SpawnTile(GobPool.TYPES.TOY1_TILE, column);
                } else {
                    return SpawnTile(GobPool.TYPES.TILE, column);
                }
            }
        case 6: {
                if (DRANORIX.Utils.Chance(_chance) && !bForceNormal) {
                    return SpawnTile(GobPool.TYPES.FROZEN_TILE, column);
                } else {
                    return SpawnTile(GobPool.TYPES.TILE, column);
                }
            }
        case 7: {
                if (DRANORIX.Utils.Chance(_chance) && !bForceNormal) {
                    if (DRANORIX.Utils.Chance(50)) {
                        foreach (Tile theTile in CoreLoopBase.inst._tileList) {
                            if (theTile.GetType() == typeof(JellyBombTile)) {
                                return SpawnTile(GobPool.TYPES.ROCK_TILE, column);
                            }
                        }
                        return SpawnTile(GobPool.TYPES.JELLY_BOMB, column);
                    }
                    return SpawnTile(GobPool.TYPES.ROCK_TILE, column);
                } else {
                    return SpawnTile(GobPool.TYPES.TILE, column);
                }
            }
        default: {
                return SpawnTile(GobPool.TYPES.TILE, column);
            }
        }
    }

    public virtual GameObject GetNewTile(int column) {
        // Every tile request raises TILE_ADDED, including requests that later fail because the
        // column is full.
        GateKeeper.inst.TriggerEvent("TILE_ADDED");
        GameObject newTile = null;
        // In help mode the tile comes from the help character at helpModeIndex, which this method
        // reads but does not advance. Codes ~ # $ " ^ & pick a jelly tile (letter I, tutorial step
        // 1), rock, jelly bomb, toy, frozen tile and gold P. "-" defers to the level's random
        // choice, a digit becomes tutorial step "T<digit>" with its letter from GetHelpChar, and
        // any other character is used as the letter itself.
        if (helpMode) {
            if (helpModeIndex - 1 < helpLevel.Length) {
                string tcode = helpLevel[helpModeIndex].ToString();
                if (tcode == "~") {
                    newTile = SpawnTile(GobPool.TYPES.JELLY_TILE, column);
                    LetterTile newLetter = newTile.GetComponent<LetterTile>();
                    newLetter.Reset();
                    newLetter.tcode = "T1";
                    newLetter.OverrideInfo("I");
                    return newTile;
                }
                if (tcode == "#") {
                    newTile = SpawnTile(GobPool.TYPES.ROCK_TILE, column);
                    RockTile r = newTile.GetComponent<RockTile>();
                    r.Reset();
                    return newTile;
                }
                if (tcode == "$") {
                    newTile = SpawnTile(GobPool.TYPES.JELLY_BOMB, column);
                    JellyBombTile jb = newTile.GetComponent<JellyBombTile>();
                    jb.Reset();
                    return newTile;
                }
                if (tcode == "\"") {
                    newTile = SpawnTile(GobPool.TYPES.TOY1_TILE, column);
                    ToyTile newToy = newTile.GetComponent<ToyTile>();
                    newToy.Reset();
                    return newTile;
                }
                if (tcode == "^") {
                    newTile = SpawnTile(GobPool.TYPES.FROZEN_TILE, column);
                    LetterTile newLetter = newTile.GetComponent<LetterTile>();
                    newLetter.Reset();
                    return newTile;
                }
                if (tcode == "&") {
                    newTile = SpawnTile(GobPool.TYPES.TILE, column);
                    LetterTile newLetter = newTile.GetComponent<LetterTile>();
                    newLetter.Reset();
                    newLetter.SetToGold(true);
                    newLetter.OverrideInfo("P");
                    return newTile;
                }
                if (tcode == "-") {
                    newTile = GetLevelTile(column);
                    if (newTile != null) {
                        newTile.GetComponent<Tile>().Reset();
                    }
                    return newTile;
                }
                newTile = SpawnTile(GobPool.TYPES.TILE, column);
                LetterTile l = newTile.GetComponent<LetterTile>();
                l.Reset();
                if ("0123456789".IndexOf(tcode) > -1) {
                    l.tcode = "T" + tcode;
                    tcode = GetHelpChar(tcode);
                }
                l.OverrideInfo(tcode);
                return newTile;
            }
        }
        newTile = GetLevelTile(column);
        if (newTile != null) {
            newTile.GetComponent<Tile>().Reset();
        }
        return newTile;
    }

    public Tile DropATile(float? ypos) {
        // Drops a new tile into a random column that has room, at the given local y or at the
        // column drop height. It returns null when every column is full or the spawn fails.
        int slot = GetRndSlot();
        if (slot < 0) {
            return null;
        } else {
            GameObject newTile = GetNewTile(slot);
            if (newTile == null) {
                return null;
            }
            newTile.SetActive(true);
            // From level 3 on, letter tiles use the gold look, as in DropBaseTiles.
            if (DBM.res.currentLevel > 2 && newTile.GetComponent<LetterTile>() != null) {
                newTile.GetComponent<LetterTile>().bUseGold = true;
            }
            newTile.GetComponent<Tile>().Reset();
            // lock down the X and position the Y
            newTile.GetComponent<Tile>().LockXTo(StartPositions[slot].transform.localPosition.x);
            if (ypos != null) {
                DRANORIX.Utils.SetLY(newTile, (float)ypos);
            } else {
                DRANORIX.Utils.SetLY(newTile, StartPositions[0].transform.localPosition.y);
            }
            return newTile.GetComponent<Tile>();
        }
    }

    /// <summary>
    /// Finds the column whose start x lies within 5 local units of the given x, and returns -1 if
    /// none does.
    /// </summary>
    public int GetColFromPos(Vector2 pos) {
        for (int i = 0; i < 7; i++) {
            if (Mathf.Abs(pos.x - StartPositions[i].transform.localPosition.x) < 5f) {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Spawns a tile at an exact local position, for example where another tile is being replaced.
    /// The column is found from the x, but the tile is locked to the given x rather than the
    /// column's start x.
    /// </summary>
    public GameObject SpawnTileAt(GobPool.TYPES theType, Vector2 position) {
        GameObject theTile = SpawnTile(theType, GetColFromPos(position));
        theTile.SetActive(true);
        theTile.GetComponent<Tile>().Reset();
        // lock down the X and position the Y
        theTile.GetComponent<Tile>().LockXTo(position.x);
        DRANORIX.Utils.SetLY(theTile, position.y);
        return theTile;
    }

    /// <summary>
    /// Plays a throttled splat and throws 15 jelly blobs from the pool, each placed with a small
    /// random jitter around the position.
    /// </summary>
    public void PopBalloonEffect(Vector3 pos) {
        PlaySplat();
        for (int i = 0; i < 15; i++) {
            GameObject popEffect = pool.Spawn(GobPool.TYPES.GRAV_BLOB);
            popEffect.transform.localPosition = pos + DRANORIX.Utils.JitterVec(5, 5, 0);
            popEffect.SetActive(true);
        }
    }
    #region Touch Handlers

    public bool InDragList(GameObject obj) {
        foreach (ObGob og in _dragList) {
            if (og.obj == obj) return true;
        }
        return false;
    }

    /// <summary>
    /// Adds a tile to the column being dragged, ignoring repeats. The first tile is the anchor with
    /// a zero offset. Later tiles are snapped to the anchor's x, optionally placed 66 above the
    /// current top tile, and store their offset from the anchor. For example, a tile at (103, -134)
    /// joining an anchor at (100, -200) is snapped to x 100 and stores (0, 66). Each added tile is
    /// made kinematic so physics stops moving it during the drag.
    /// </summary>
    public void AddToDragList(GameObject obj, bool bForceTop) {
        if (InDragList(obj)) return;
        Vector3 vOfs = obj.transform.localPosition;
        if (_dragList.Count > 0) {
            DRANORIX.Utils.SetLX(obj, _dragList[0].obj.transform.localPosition.x);
            if (bForceTop) {
                GameObject topTile = _dragList[_dragList.Count - 1].obj;
                DRANORIX.Utils.SetLY(obj, topTile.transform.localPosition.y + 66);
            }
            vOfs = _dragList[0].obj.transform.localPosition;
        }
        _dragList.Add(new ObGob(obj, (obj.transform.localPosition - vOfs)));
        obj.GetComponent<Tile>().UnlockX();
        obj.GetComponent<Tile>().DragHighlight(_dragSpring += 0.03f);
        obj.GetComponent<Rigidbody2D>().isKinematic = true;
    }

    /// <summary>
    /// Records every resting tile that is not being dragged, with its current local position, so
    /// LateUpdate can hold those tiles in place.
    /// </summary>
    void AddNonMovableList() {
        foreach (Tile t in CoreLoopBase.inst._tileList) {
            if (!t.IsFalling()) {
                if (!InDragList(t.gameObject)) {
                    _nonMoveableList.Add(new ObGob(t.gameObject, t.gameObject.transform.localPosition));
                }
            }
        }
    }

    /// <summary>
    /// Starts a column drag from one tile. The tile and every resting tile above it whose x is
    /// within 0.05 join the drag, in _tileList order, and all other resting tiles are recorded as
    /// fixed.
    /// </summary>
    void AddToDragListUp(GameObject obj) {
        _dragSpring = 0;
        AddToDragList(obj, false);
        foreach (Tile t in CoreLoopBase.inst._tileList) {
            if (!t.IsFalling()) {
                if (Mathf.Abs(t.transform.localPosition.x - obj.transform.localPosition.x) < 0.05f) {
                    if (t.transform.localPosition.y > obj.transform.localPosition.y) {
                        AddToDragList(t.gameObject, false);
                    }
                }
            }
        }
        AddNonMovableList();
    }

    /// <summary>
    /// Reads touch only: it returns the tracked finger's screen position, or zero when no finger is
    /// down, so it is meaningful only after IsLMB returned true.
    /// </summary>
    Vector3 GetMouseXY() {
        if (_touchFingered > 0) {
            return _touchFinger.position;
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Shows a hint word in a bubble sized to the text width plus 50 of padding. The width is
    /// measured again 0.01 s later through WaitFor, so a text width that settles after this frame
    /// still resizes the bubble.
    /// </summary>
    public void ShowBigHintWord(string word) {
        mBigHintWordValue.text = word;
        mBigHintWordValue.ForceMeshUpdate();
        Vector2 newS = mBigHintBase.rectTransform.sizeDelta;
        newS.x = mBigHintWordValue.preferredWidth + 50;
        mBigHintBase.rectTransform.sizeDelta = newS;
        DRANORIX.Utils.WaitFor(0.01f, (obj) => {
            newS = mBigHintBase.rectTransform.sizeDelta;
            newS.x = mBigHintWordValue.preferredWidth + 50;
            mBigHintBase.rectTransform.sizeDelta = newS;
        });
        mBigHintBase.gameObject.SetActive(true);
    }

    public void ClearBigHintWord() {
        mBigHintBase.gameObject.SetActive(false);
    }

    public void ClearWord() {
        CurrentWordStr = string.Empty;
        PreviewWordBkg.gameObject.SetActive(false);
    }

    /// <summary>
    /// Appends a letter to the chain and refreshes the preview bubble with wildcards expanded. A
    /// chain of three or more letters that validates turns green, plays a sound and pulses. The
    /// sound's pitch rises 1/8 for each letter beyond three: 3 letters play at 1.0 and 5 at 1.25,
    /// counted from the raw string. The bubble is then placed one world unit above the highest
    /// selected tile.
    /// </summary>
    public void AddWordLetter(string letter) {
        CurrentWordStr += letter;
        string validateStr = WordChecker.inst.ExpandWildCard(CurrentWordStr);
        PreviewWordValue.text = validateStr;
        PreviewWordValue.ForceMeshUpdate();
        Vector2 newS = PreviewWordBkg.rectTransform.sizeDelta;
        newS.x = PreviewWordValue.preferredWidth + 50;
        PreviewWordBkg.rectTransform.sizeDelta = newS;
        DRANORIX.Utils.WaitFor(0.01f, (obj) => {
            newS = PreviewWordBkg.rectTransform.sizeDelta;
            newS.x = PreviewWordValue.preferredWidth + 50;
            PreviewWordBkg.rectTransform.sizeDelta = newS;
        });

        if (validateStr.Length > 2 && WordChecker.inst.IsValidWord(validateStr, true)) {
            PreviewWordValue.color = Color.green;
            SoundManager.inst.PlaySfx("GoodWord", 1.0f, (1.0f + ((CurrentWordStr.Length - 3) / 8f)));
            PreviewWordValue.transform.localScale = Vector3.one;
            PreviewWordValue.transform.DOScale(Vector3.one * 1.2f, 0.5f).SetEase(Ease.OutElastic).OnComplete(() => {
                PreviewWordValue.transform.DOScale(Vector3.one, 0.5f);
            });
        } else {
            PreviewWordValue.transform.localScale = Vector3.one;
            PreviewWordValue.color = Color.white;
        }


        float maxY = float.MinValue;
        foreach (GameObject t in _selectedTiles) {
            if (t.transform.position.y > maxY) {
                maxY = t.transform.position.y;
            }
        }
        DRANORIX.Utils.SetY(PreviewWordBkg.gameObject, maxY + 1);
        PreviewWordBkg.gameObject.SetActive(true);
    }

    /// <summary>
    /// Undoes the last letter when the chain backs up. It also steps the tutorial index back so the
    /// dropped tile can be accepted again, and hides the bubble once the text is empty. The chain
    /// must hold at least one letter, or Substring throws.
    /// </summary>
    public void RemoveWordLetter() {
        _tutorialLetterOffset--;
        CurrentWordStr = CurrentWordStr.Substring(0, CurrentWordStr.Length - 1);
        string validateStr = WordChecker.inst.ExpandWildCard(CurrentWordStr);
        PreviewWordValue.text = validateStr;
        PreviewWordValue.ForceMeshUpdate();
        Vector2 newS = PreviewWordBkg.rectTransform.sizeDelta;
        newS.x = PreviewWordValue.preferredWidth + 50;
        PreviewWordBkg.rectTransform.sizeDelta = newS;
        if (validateStr.Length > 2 && WordChecker.inst.IsValidWord(validateStr, true)) {
            PreviewWordValue.color = Color.green;
            PreviewWordValue.transform.localScale = Vector3.one;
            PreviewWordValue.transform.DOScale(Vector3.one * 1.2f, 0.5f).SetEase(Ease.OutElastic).OnComplete(() => {
                PreviewWordValue.transform.DOScale(Vector3.one, 0.5f);
            });

        } else {
            PreviewWordValue.transform.localScale = Vector3.one;
            PreviewWordValue.color = Color.white;
        }

        float maxY = float.MinValue;
        foreach (GameObject t in _selectedTiles) {
            if (t.transform.position.y > maxY) {
                maxY = t.transform.position.y;
            }
        }
        DRANORIX.Utils.SetY(PreviewWordBkg.gameObject, maxY + 1);
        PreviewWordBkg.gameObject.SetActive(PreviewWordValue.text.Length > 0);
    }

    /// <summary>
    /// Ends a column drag by snapping every dragged tile to the column whose start x is nearest the
    /// anchor's x and giving the tiles back to physics. For example, an anchor at x 130 between
    /// columns at 100 and 170 goes to 100, a distance of 30 against 40. The fixed-tile snapshot is
    /// cleared even when nothing was being dragged.
    /// </summary>
    public void FixDragList() {
        _nonMoveableList.Clear();
        if (_dragList.Count < 1) return;
        // find closest start pos
        float bestDist = float.MaxValue;
        GameObject bestCol = null;
        foreach (GameObject spot in StartPositions) {
            Vector2 spotPos = spot.transform.localPosition;
            spotPos.y = 0;
            Vector2 dragPos = _dragList[0].obj.transform.localPosition;
            dragPos.y = 0;
            if (Vector2.Distance(spotPos, dragPos) < bestDist) {
                bestDist = Vector2.Distance(spotPos, dragPos);
                bestCol = spot;
            }
        }
        // snap later tiles to have same x as first tile
        foreach (ObGob og in _dragList) {
            og.obj.GetComponent<Tile>().LockXTo(bestCol.transform.localPosition.x);
            og.obj.GetComponent<Rigidbody2D>().isKinematic = false;
        }
        _dragList.Clear();
    }
    #endregion

    #region Update Score and Pings
    protected void UpdateScoreText() {
        // Shows earlier levels' total plus this level's score, zero-padded to at least five
        // digits: 42 shows as "00042", while 123456 is shown unchanged.
        string newNum = (_baseGlobalScore + _score).ToString();
        if (newNum.Length < 5) {
            string pad = "00000".Substring(0, 5 - newNum.Length);
            mScore.text = pad + newNum;
        } else {
            mScore.text = newNum;
        }
    }

    public virtual void StopAllMiniGames() {
    }

    public virtual void UpdateBtnStatus() {
    }

    /// <summary>
    /// Plays the splat sound at most once per 100 ms, using the shared lastSplat time.
    /// </summary>
    void PlaySplat() {
        if ((System.DateTime.Now - lastSplat).TotalMilliseconds < 100) return;
        lastSplat = System.DateTime.Now;
        SoundManager.inst.PlaySfx("Splat", 1.0f, 1.0f);
    }

    /// <summary>
    /// Counts one collected jelly toward the goal and bounces the counter, doing nothing once the
    /// goal is met.
    /// </summary>
    void IncJelly() {
        if (_collectValue < _collectMax) {
            _collectValue++;
            mJellyValue.text = _collectValue + "/" + _collectMax;
            mJellyCollectRoot.transform.localScale = Vector3.one * 0.9f;
            mJellyCollectRoot.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBounce);
        }
    }

    void IncToy() {
    }

    /// <summary>
    /// Applies a hit to one tile and returns true when the tile was used up, which only happens for
    /// jelly tiles and plain or letter tiles. In this class, tileType is -1 for word tiles and
    /// timed-level clearout, 0 for line blasts and 1 for bomb blasts. Untimed levels report the
    /// tile to NeedManager, but toy tiles only count on a -1 hit. Toy, solid and rocket tiles are
    /// left alone here. Tesla and bomb tiles fire their own blast unless already triggered, and
    /// frozen tiles ignore the hit. Every tile then receives the blast through Pop, and the hint
    /// check restarts.
    /// </summary>
    public virtual bool BlowUpTile(Tile theTile, int tileType) {
        bool consumed = false;
        if (DBM.mLevelData.timed == 0) {
            if (theTile.GetType() == typeof(ToyTile)) {
                if (tileType == -1) {
                    NeedManager.inst.ProcessTile(theTile);
                }
            } else {
                NeedManager.inst.ProcessTile(theTile);
            }
        }

        if (theTile.GetType() == typeof(ToyTile)) {
        } else if (theTile.GetType() == typeof(SolidTile)) {
        } else if (theTile.GetType() == typeof(RocketTile)) {
        } else if (theTile.isTesla) {
            theTile.gameObject.SetActive(false);
            if (!theTile.GetComponent<TeslaTile>().bTriggered) {
                LineBlast(theTile.transform.localPosition, 0, 100f);
            }
        } else if (theTile.isBomb1) {
            if (!theTile.GetComponent<Bomb1Tile>().bTriggered) {
                theTile.GetComponent<Bomb1Tile>().TriggerBomb(false);
            }
        } else if (theTile.bJelly) {
            PlaySplat();
            for (int i = 0; i < 5; i++) {
                GameObject popEffect = pool.Spawn(GobPool.TYPES.GRAV_BLOB);
                popEffect.transform.localPosition = theTile.transform.localPosition + DRANORIX.Utils.JitterVec(5, 5, 0);
                popEffect.SetActive(true);
            }
            theTile.gameObject.SetActive(false);
            IncJelly();
            _matchWait = 1;
            consumed = true;
        } else if (theTile.bFrozen) {
            //ignore
        } else {
            if (theTile.GetType() == typeof(LetterTile)) {
                // Letter tiles burst into coloured chunks: 10 with eight times the sideways speed
                // for a bomb hit, otherwise 5.
                int chunkCount = tileType == 1 ? 10 : 5;
                switch (theTile.GetComponent<LetterTile>().mTileColor) {
                case NeedManager.NeedTypes.BLUE_TILE: {
                        for (int i = 0; i < chunkCount; i++) {
                            GameObject popEffect = pool.Spawn(GobPool.TYPES.BLUE_CHUNK);
                            popEffect.transform.position = theTile.transform.position;
                            popEffect.SetActive(true);
                            if (tileType == 1) popEffect.GetComponent<FakeGravity>().vel.x *= 8f;
                        }
                        break;
                    }
                case NeedManager.NeedTypes.GREEN_TILE: {
                        for (int i = 0; i < chunkCount; i++) {
                            GameObject popEffect = pool.Spawn(GobPool.TYPES.GREEN_CHUNK);
                            popEffect.transform.position = theTile.transform.position;
                            if (tileType == 1) popEffect.GetComponent<FakeGravity>().vel.x *= 8f;
                            popEffect.SetActive(true);
                        }
                        break;
                    }
                case NeedManager.NeedTypes.GOLD_TILE: {
                        for (int i = 0; i < chunkCount; i++) {
                            GameObject popEffect = pool.Spawn(GobPool.TYPES.GOLD_CHUNK);
                            popEffect.transform.position = theTile.transform.position;
                            if (tileType == 1) popEffect.GetComponent<FakeGravity>().vel.x *= 8f;
                            popEffect.SetActive(true);
                        }
                        break;
                    }
                case NeedManager.NeedTypes.PURPLE_TILE: {
                        for (int i = 0; i < chunkCount; i++) {
                            GameObject popEffect = pool.Spawn(GobPool.TYPES.PURPLE_CHUNK);
                            popEffect.transform.position = theTile.transform.position;
                            if (tileType == 1) popEffect.GetComponent<FakeGravity>().vel.x *= 8f;
                            popEffect.SetActive(true);
                        }
                        break;
                    }
                }
            }
            theTile.gameObject.SetActive(false);
            _matchWait = 1;
            consumed = true;
        }
        // Every tile on the board, including the one just hit, gets the blast position and type
        // through Pop, walking the list from the end and skipping null entries.
        for (int i = _tileList.Count - 1; i >= 0; i--) {
            Tile t = _tileList[i];
            if (t == null) continue;
            t.Pop(theTile.transform.localPosition, tileType);
        }

        #region reset it all to detect next hint
        ChallengeGameCode.gameCodeInst.ResetHintCheck();
        ChallengeGameCode.gameCodeInst.hintTiles[0] = null;
        #endregion

        return consumed;
    }

    protected void SlowDownTimer() {
        _nextTileTimer += 3f;
    }

    void AddCoinAnim(Vector3 from) {
    }

    /// <summary>
    /// Plays a burst effect and shows a floating copy of the mini-score label at the given world
    /// position. The label grows from 0.3 to full size, rises 0.5 units over 1.5 s, shrinks to
    /// nothing after a 0.5 s hold and is then destroyed.
    /// </summary>
    void ShowMiniScore(Vector3 pos, int score) {
        GameObject tEffect = DRANORIX.Utils.DuplicateGOB(mWordEffect1);
        tEffect.SetActive(true);
        tEffect.transform.position = pos;

        GameObject newMini = DRANORIX.Utils.DuplicateGOB(mMiniScoreText.gameObject);
        newMini.SetActive(true);
        newMini.GetComponent<TMPro.TextMeshProUGUI>().text = DRANORIX.Utils.FormatThousands(score);
        newMini.transform.localScale = Vector3.one * 0.3f;
        newMini.transform.position = pos;
        newMini.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutElastic).OnComplete(() => {
            newMini.transform.DOScale(Vector3.zero, 0.5f).SetDelay(0.5f).OnComplete(() => {
                Destroy(newMini);
            });
        });
        newMini.transform.DOMoveY(pos.y + 0.5f, 1.5f);
    }

    /// <summary>
    /// Shows and banks a word's score. It starts a possible voice callout, adds to the stored
    /// total, counts the word, pops the mini score at the average of the tile positions and feeds
    /// the star meter. Untimed levels add the score to the meter. Timed levels set the meter from
    /// how full the board is, 1 - max(tiles - 7, 0) / 49: with 28 tiles this gives 1 - 21/49, about
    /// 0.57. At most 32 points fly to the score label, and the first to arrive restarts the
    /// count-up toward _finalScore, which the caller has already raised; a score of 0 sends no
    /// points and starts no count-up.
    /// </summary>
    void DisplayWordScore(int score, List<Vector3> tilePosList) {
        StartCoroutine(VOScore(tilePosList.Count));
        DBM.res.IncTotalScore(score);
        _totalWordsMade++;
        Vector3 avgPos = Vector3.zero;
        for (int i = 0; i < tilePosList.Count; i++) {
            avgPos += tilePosList[i];
        }
        avgPos /= tilePosList.Count;
        avgPos.z = 0;
        ShowMiniScore(avgPos, score);
        if (DBM.mLevelData.timed == 0) {
            StarBonusController.inst.AddScore(score);
        } else {
            StarBonusController.inst.SetScorePercent(1 - (Mathf.Max((_tileList.Count - 7), 0) / 49f));
        }
        bool bDoOnce = true;

        for (int i = 0; i < Mathf.Min(32, score); i++) {
            GameObject sPoint = pool.Spawn(GobPool.TYPES.POINTS);
            sPoint.SetActive(true);
            sPoint.GetComponent<SpacePointController>().Init();
            sPoint.GetComponent<SpacePointController>().DoMoveXY(avgPos, mScore.transform.position, CredCurve, () => {
                if (bDoOnce) {
                    if (_scoreCR != null) {
                        StopCoroutine(_scoreCR);
                    }
                    StartCoroutine(_scoreCR = CountUpScore(score));
                    bDoOnce = false;
                }
            });

        }
    }

    /// <summary>
    /// Banks a blast's bonus. Unlike DisplayWordScore it adds to _finalScore itself, checks the
    /// star reveal and makes the score label bounce for each point that arrives, starting the
    /// count-up on the first arrival.
    /// </summary>
    void DisplayBonusScore(int score, List<Vector3> tilePosList) {
        DBM.res.IncTotalScore(score);
        _finalScore += score;


        if (DBM.mLevelData.timed == 0) {
            StarBonusController.inst.AddScore(score);
        } else {
            StarBonusController.inst.SetScorePercent(1 - (Mathf.Max((_tileList.Count - 7), 0) / 49f));
        }
        CheckforStarBonusReveal();
        Vector3 avgPos = Vector3.zero;
        for (int i = 0; i < tilePosList.Count; i++) {
            avgPos += tilePosList[i];
        }
        avgPos /= tilePosList.Count;
        avgPos.z = 0;
        bool bDoOnce = true;
        for (int i = 0; i < Mathf.Min(32, score); i++) {
            GameObject sPoint = pool.Spawn(GobPool.TYPES.POINTS);
            sPoint.SetActive(true);
            sPoint.GetComponent<SpacePointController>().Init();
            sPoint.GetComponent<SpacePointController>().DoMoveXY(avgPos, mScore.transform.position, CredCurve, () => {
                mScore.transform.localScale = Vector3.one * 0.9f;
                mScore.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBounce);
                if (bDoOnce) {
                    if (_scoreCR != null) {
                        StopCoroutine(_scoreCR);
                    }
                    StartCoroutine(_scoreCR = CountUpScore(score));
                    bDoOnce = false;
                }
            });
        }
    }

    public virtual void CountTimerUp(int letters) {
    }

    /// <summary>
    /// Plays a spoken compliment for long words, at most once every 5 s. Words under five letters
    /// get none, five letters get "good" or "excellent" and six or more get "outstanding" or
    /// "brilliant", chosen by a coin flip after a 0.25 s delay.
    /// </summary>
    IEnumerator VOScore(int letters) {
        if (_VOTimer > 0f) {

            yield break;
        }

        if (letters < 5) {
            yield break;
        }
        yield return TimeKeeper.Wait(0.25f);
        _VOTimer = 5f;
        if (letters > 5) {
            if (DRANORIX.Utils.Chance(50)) {
                SoundManager.inst.PlaySfx("Outstanding", 0.7f, 1);
                SoundManager.inst.PlaySfx("Outstanding", 0.7f, 1);
                mVOText.text = "OUTSTANDING";
            } else {
                SoundManager.inst.PlaySfx("Brilliant", 0.7f, 1);
                SoundManager.inst.PlaySfx("Brilliant", 0.7f, 1);
                mVOText.text = "BRILLIANT";
            }
        } else {
            if (DRANORIX.Utils.Chance(50)) {
                SoundManager.inst.PlaySfx("Good", 0.7f, 1);
                SoundManager.inst.PlaySfx("Good", 0.7f, 1);
                mVOText.text = "GOOD";
            } else {
                SoundManager.inst.PlaySfx("Excellent", 0.7f, 1);
                SoundManager.inst.PlaySfx("Excellent", 0.7f, 1);
                mVOText.text = "EXCELLENT";
            }
        }
    }

    /// <summary>
    /// Moves the shown score from its current value to _finalScore over 0.75 s of TimeKeeper time,
    /// then snaps to the end. For example, going from 100 to 400, the label shows about 250 halfway
    /// through.
    /// </summary>
    IEnumerator CountUpScore(int score) {
        int startScore = _score;
        int endScore = _finalScore;
        float t = 0;
        while (t < 0.75f) {
            _score = (int)Mathf.Lerp(startScore, endScore, t / 0.75f);
            UpdateScoreText();
            yield return null;
            t += TimeKeeper.deltaTime;
        }
        _score = endScore;
        UpdateScoreText();
    }

    public virtual void SubmitWordData(System.Collections.Hashtable wordData) {
    }

    public virtual void SubmitMiniScore(int miniScore) {
    }

    public virtual bool CheckSpecialWord(string theWord) {
        return false;
    }

    public virtual void RemoveSpecialTiles(List<GameObject> specialTiles) {
    }

    public virtual string ReplaceSpecialWord(string srcWord) {
        return srcWord;
    }
    #endregion

    #region Timed-mode Tile Monitors
    IEnumerator MonitorTimedMode() {
        // Keeps a timed level's rows packed toward the centre. Each tick of roughly 0.1 s lowers
        // _matchWait by 0.2, and the monitor acts only once the base tiles are down, its flag is
        // on, _matchWait has run out and no non-blocker tile is falling. With fewer than three
        // tiles left it blows them all up, fills the star meter and completes the level.
        yield return TimeKeeper.Wait(1f);
        while (true) {
            yield return new WaitForSeconds(0.1f);
            _matchWait -= 0.2f;
            if (!_baseTilesDropped || !_monitorTimedMode || _matchWait > 0) continue;

            #region Check if there are tiles too close
            bool bStillFalling = false;
            foreach (Tile tt in _tileList) {
                if (tt.isBlocker) continue;
                if (tt.IsFalling()) {
                    bStillFalling = true;
                    break;
                }
            }
            if (bStillFalling) {
                _matchWait = 4f;//wait until there are no tiles falling
                continue;
            }
            #endregion

            if (_tileList.Count < 3) {
                for (int i = _tileList.Count - 1; i >= 0; i--) {
                    BlowUpTile(_tileList[i], -1);
                }
                StarBonusController.inst.SetScorePercent(1f);

                _monitorTimedMode = false;
                DoCompletedLevel();
                yield break;
            }

            // Builds a 7x7 grid, with row 0 at the top, by matching each cell's world point (top
            // spot minus y * 0.829) to a tile within 0.2 units on both axes.
            int lmask = ~(1 << LayerMask.NameToLayer("SELECT"));
            GameObject[,] tileGrid = new GameObject[7, 7];
            bool[,] tileFixed = new bool[7, 7];
            int totalTiles = 0;
            for (int y = 0; y < 7; y++) {
                for (int x = 0; x < 7; x++) {
                    tileFixed[x, y] = false;
                    Vector3 checkSpot = mTopSpots[x].transform.position - new Vector3(0, y * 0.829f, 0);
                    for (int i = 0; i < _tileList.Count; i++) {
                        Tile tt = _tileList[i];
                        if (Mathf.Abs(tt.transform.position.y - checkSpot.y) > 0.2f) continue;
                        if (Mathf.Abs(tt.transform.position.x - checkSpot.x) < 0.2f) {
                            tileGrid[x, y] = tt.gameObject;
                            totalTiles++;
                            break;
                        }
                    }
                }
            }

            // Compacts each row centre-out in the order 3, 2, 4, 1, 5, 0, 6. An empty cell pulls
            // the nearest tile from its outer side (leftward for cells up to 3, rightward from 3),
            // stopping at a cell already filled this pass. For example, a row holding only columns
            // 0 and 6 ends with those tiles in columns 3 and 4.
            int[] order = { 3, 2, 4, 1, 5, 0, 6 };
            int movingtiles = 0;
            for (int y = 0; y < 7; y++) {
                for (int x = 0; x < 7; x++) {
                    if (tileGrid[order[x], y] == null) {
                        bool bFound = false;
                        if (order[x] <= 3) {
                            for (int rx = order[x]; rx >= 0; rx--) {
                                if (tileFixed[rx, y]) break;
                                if (tileGrid[rx, y] != null) {
                                    tileGrid[order[x], y] = tileGrid[rx, y];
                                    tileFixed[order[x], y] = true;
                                    tileGrid[rx, y] = null;
                                    bFound = true;
                                    movingtiles++;
                                    break;
                                }
                            }
                        }
                        if (!bFound && order[x] >= 3) {
                            for (int rx = order[x]; rx < 7; rx++) {
                                if (tileFixed[rx, y]) break;
                                if (tileGrid[rx, y] != null) {
                                    tileGrid[order[x], y] = tileGrid[rx, y];
                                    tileFixed[order[x], y] = true;
                                    tileGrid[rx, y] = null;
                                    movingtiles++;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // Slides every tile whose x differs from its new column's start x into place.
            for (int y = 0; y < 7; y++) {
                for (int x = 0; x < 7; x++) {
                    GameObject fTile = tileGrid[x, y];
                    if (fTile == null) {
                        continue;
                    }
                    if (Mathf.Abs(fTile.transform.position.x - StartPositions[x].transform.position.x) < Mathf.Epsilon) continue;
                    fTile.GetComponent<Tile>().UnlockX();
                    StartCoroutine(MoveTo(fTile, StartPositions[x].transform.localPosition, x));
                }
            }
            // After a pass the monitor sleeps until something sets _matchWait above zero again,
            // such as a made word or a consumed tile.
            while (_matchWait <= 0f) {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Slides a tile's local x to the column over 1/8 s (t grows at eight times the frame time).
    /// The y and z stay at their starting values during the slide, and the x is locked to the
    /// column at the end.
    /// </summary>
    IEnumerator MoveTo(GameObject gob, Vector3 newpos, int column) {
        // newpos is the column's local position, so the slide runs in local space.
        Vector3 startPos = gob.transform.localPosition;
        float startX = startPos.x;
        float endPos = newpos.x;
        float t = 0;
        while (t < 2) {
            bool bDone = false;
            if (t > 1) {
                t = 1;
                bDone = true;
            }
            startPos.x = Mathf.Lerp(startX, endPos, t);
            gob.transform.localPosition = startPos;
            if (bDone) break;
            yield return null;
            t += TimeKeeper.deltaTime * 8f;
        }
        Tile tile = gob.GetComponent<Tile>();
        tile.LockXTo(StartPositions[column].transform.localPosition.x);
    }

    IEnumerator MonitorTileCount() {
        // Keeps untimed levels' columns full. Each tick of roughly 0.1 s it first checks whether
        // the needs are finished, which ends the level once because of ProcessEndOfLevel's guard.
        // It then skips the tick while any non-blocker tile is falling or feeding is off.
        yield return TimeKeeper.Wait(1f);
        while (true) {
            yield return new WaitForSeconds(0.1f);
            if (!_baseTilesDropped || !_monitorTileCount) continue;
            if (NeedManager.inst.IsFinished()) {
                ProcessEndOfLevel();
            }
            #region Check if there are tiles too close
            bool bStillFalling = false;
            foreach (Tile tt in _tileList) {
                if (tt.isBlocker) continue;
                if (tt.IsFalling()) {
                    bStillFalling = true;
                    break;
                }
            }
            #endregion
            // Feeding is off during a tutorial and once the level has ended.
            if (bStillFalling || !_feedTiles) continue;
            int lmask = ~(1 << LayerMask.NameToLayer("SELECT"));
            bool bAddedTile = false;
            // For each column, it probes cells from the top down with a point raycast that ignores
            // the SELECT layer. Each empty cell gets a new tile dropped at the drop height,
            // stacked 66 higher for every extra tile in the same column, and the first occupied
            // cell ends the column. For example, two empty top cells give tiles at the drop height
            // y and y + 66.
            for (int i = 0; i < mTopSpots.Length; i++) {
                GameObject spot = mTopSpots[i];
                float ypos = StartPositions[0].transform.localPosition.y;
                for (int k = 0; k < 7; k++) {
                    RaycastHit2D hit = Physics2D.Raycast(new Vector2(spot.transform.position.x, spot.transform.position.y - (k * 0.829f)), (Vector2.zero), Mathf.Infinity, lmask);
                    if (hit.collider == null) {
                        GameObject newGOB = GetNewTile(i);
                        if (newGOB != null) {
                            newGOB.SetActive(true);
                            Tile newTile = newGOB.GetComponent<Tile>();
                            if (newTile) {
                                DRANORIX.Utils.SetLY(newTile.gameObject, ypos);
                                newTile.LockXTo(StartPositions[i].transform.localPosition.x);
                                ypos += 66f;
                                bAddedTile = true;
                            }
                        }
                    } else {
                        break;
                    }
                }
            }
        }
    }
    public void ReturnUserControl() {
        _userInputEnabled = true;
    }
    #endregion

    #region HandleTouch
    /// <summary>
    /// Decides whether a tile may join the chain. Outside a tutorial, frozen tiles are refused,
    /// non-special tiles are accepted, special letters T, N, R and B are refused and % and * are
    /// accepted; any other special letter falls through to the tutorial test. The tutorial test
    /// accepts only the tile whose tcode is the next step and advances the step, so a second call
    /// for the same tile fails.
    /// </summary>
    bool IsLetterOK(Tile theTile, int selectMode) {
        if (!_tutorialMode) {
            if (theTile.bFrozen) return false;
            if (!theTile.IsSpecial()) return true;
            switch (theTile.GetLetter()) {
            case "T": return false;
            case "N": return false;
            case "R": return false;
            case "B": return false;
            case "%": return true;
            case "*": return true;
            }
        }
        if (theTile.tcode == "T" + _tutorialLetterOffset) {
            _tutorialLetterOffset++;
            return true;
        }
        return false;
    }

    public virtual void OnTilesDragged() {
        LUALogicBase.inst.SetEvent("TilesDragged");
    }

    public void OnDblTap() {
    }

    /// <summary>
    /// Points an arrow from tile1 toward tile2. The indexes run clockwise from 0 (up) through 2
    /// (right), 4 (down) and 6 (left), with the odd numbers as diagonals, and offsets under 5 local
    /// units count as zero. For example, dx 60 and dy 3 give 2. No arrow is drawn when the tiles
    /// share a spot or tile1 is null, and tile2's own arrow is always cleared.
    /// </summary>
    public void LinkTilesWithArrow(Tile tile1, Tile tile2) {
        if (tile1 != null) {
            float dx = tile2.transform.localPosition.x - tile1.transform.localPosition.x;
            float dy = tile2.transform.localPosition.y - tile1.transform.localPosition.y;
            if (Mathf.Abs(dx) < 5f) dx = 0;
            if (Mathf.Abs(dy) < 5f) dy = 0;
            if (Mathf.Abs(dx) < float.Epsilon) {
                if (dy > 0) {
                    tile1.ShowArrow(0, mArrowOverlay);
                } else if (dy < 0) {
                    tile1.ShowArrow(4, mArrowOverlay);
                }
            } else if (dx < 0) {
                if (Mathf.Abs(dy) < float.Epsilon) {
                    tile1.ShowArrow(6, mArrowOverlay);
                } else if (dy > 0) {
                    tile1.ShowArrow(7, mArrowOverlay);
                } else if (dy < 0) {
                    tile1.ShowArrow(5, mArrowOverlay);
                }
            } else if (dx > 0) {
                if (Mathf.Abs(dy) < float.Epsilon) {
                    tile1.ShowArrow(2, mArrowOverlay);
                } else if (dy > 0) {
                    tile1.ShowArrow(1, mArrowOverlay);
                } else if (dy < 0) {
                    tile1.ShowArrow(3, mArrowOverlay);
                }
            }
        }
        tile2.ShowArrow(-1, null); //unlink the new tile
    }

    /// <summary>
    /// Ends a column drag: raises the drag event, resets the tutorial step, settles the dragged
    /// tiles, returns to IDLE, shortens the next-tile timer by 0.05 down to a floor of 1 and clears
    /// every selection.
    /// </summary>
    void UnDrag() {
        OnTilesDragged();
        _tutorialLetterOffset = 0;
        FixDragList();
        _dragState = DragState.IDLE;
        _nextTileTimer -= 0.05f;
        if (_nextTileTimer < 1) _nextTileTimer = 1;
        foreach (Tile t in CoreLoopBase.inst._tileList) {
            t.UnSelect(true);
        }
    }

    /// <summary>
    /// Returns true while a finger is down and input is enabled, tracking the last touch in the
    /// list. If the tracked touch had already ended when the previous call stored it, the call
    /// returns false once and forgets it, so a lift is reported even while another finger stays
    /// down. Mouse input is not read.
    /// </summary>
    bool IsLMB() {
        if (!_userInputEnabled) return false;
        if (Input.touchCount > 0) {
            if (_touchFingered > 0 && _touchFinger.phase == TouchPhase.Ended) {
                _touchFingered = 0;
                return false;
            }
            _touchFingered = Input.touchCount;
            _touchFinger = Input.GetTouch(Input.touchCount - 1);
            return true;
        } else {
            _touchFingered = 0;
        }
        return false;
    }

    /// <summary>
    /// Runs once per frame as a three-state touch machine. IDLE looks for a touch on a tile.
    /// WAITING holds until the finger has moved enough to start a chain. SELECTING grows or trims
    /// the chain while the finger is down and scores it on release.
    /// </summary>
    IEnumerator UserInput() {
        Vector3 _initDrag = Vector3.zero;
        while (true) {
            switch (_dragState) {
            case DragState.IDLE: {
                    if (IsLMB()) {
                        #region reset it all to detect next hint
                        if(_idleTimer > 0f) {
                            ChallengeGameCode.gameCodeInst.ResetHintCheck();
                            _idleTimer = 0f;
                        }
                        #endregion

                        // Touches over anything on the MASK layer are ignored. A hit on an
                        // untriggered tesla fires a line blast, whose direction comes from bBlastX
                        // inside LineBlast, and a hit on an untriggered bomb sets it off. A
                        // touchable tile is turned into a wildcard when wildcard mode is on;
                        // otherwise it becomes the chain's start tile.
                        Vector3 worldTouch = Camera.main.ScreenToWorldPoint(GetMouseXY());
                        RaycastHit2D maskhit = Physics2D.Raycast(new Vector2(worldTouch.x, worldTouch.y), (Vector2.zero), Mathf.Infinity, (1 << LayerMask.NameToLayer("MASK")));
                        RaycastHit2D hit = Physics2D.Raycast(new Vector2(worldTouch.x, worldTouch.y), (Vector2.zero), Mathf.Infinity, ~(1 << LayerMask.NameToLayer("SELECT")));
                        if (maskhit.collider == null && hit.collider != null && hit.collider.gameObject.tag == "DTile") {
                            Tile firstTile = hit.collider.gameObject.GetComponent<Tile>();
                            if (firstTile.isTesla && !firstTile.GetComponent<TeslaTile>().bTriggered) {
                                firstTile.DisableSelect();
                                if (DRANORIX.Utils.Chance(50)) {
                                    LineBlast(firstTile.transform.localPosition, 2, 100f);
                                } else {
                                    LineBlast(firstTile.transform.localPosition, 3, 100f);
                                }
                            } else if (firstTile.isBomb1 && !firstTile.GetComponent<Bomb1Tile>().bTriggered) {
                                firstTile.GetComponent<Bomb1Tile>().TriggerBomb(true);
                            } else if (firstTile.touchable) {
                                if (mWildcardMode) {
                                    SetWildcardTile(hit.collider.gameObject);
                                    mWildcardMode = false;
                                    ChallengeGameCode.gameCodeInst.mWildcardHelp.SetActive(false);
                                    ChallengeGameCode.gameCodeInst.mWildcardOverlay.SetActive(false);
                                } else {
                                    _dragState = DragState.WAITING;
                                    _startTile = hit.collider.gameObject;
                                    _dragStart = worldTouch;
                                }
                            }
                        }
                    } else if (_baseTilesDropped && _startPlay) {
                        _idleTimer += TimeKeeper.deltaTime;
                    }
                    break;
                }
            case DragState.WAITING: {
                    if (IsLMB()) {
                        #region reset it all to detect next hint
                        if(_idleTimer > 0f) {
                            ChallengeGameCode.gameCodeInst.ResetHintCheck();
                            _idleTimer = 0f;
                        }
                        #endregion

                        Vector3 worldTouch = Camera.main.ScreenToWorldPoint(GetMouseXY());
                        // The chain starts once the finger is more than 0.1 world units from where
                        // it landed, or at once in a tutorial, and only if the start tile is
                        // allowed.
                        if (IsLetterOK(_startTile.GetComponent<Tile>(), 1)) {
                            if (_tutorialMode || (Vector3.Distance(_dragStart, worldTouch) > 0.1f)) {
                                _dragState = DragState.SELECTING;
                                SoundManager.inst.PlaySfx("SelectTile", 1, 1);
                                _startTile.GetComponent<Tile>().Select();
                                _selectedTiles.Add(_startTile);
                                AddWordLetter(_startTile.GetComponent<Tile>().GetLetter());
                                lastTile = _startTile.GetComponent<Tile>();
                                selectFreq = 1f;
                            }
                        }
                    } else {
                        _dragState = DragState.IDLE;
                    }
                    break;
                }
            case DragState.SELECTING: {
                    if (IsLMB()) {
                        #region reset it all to detect next hint
                        if(_idleTimer > 0f) {
                            ChallengeGameCode.gameCodeInst.ResetHintCheck();
                            _idleTimer = 0f;
                        }
                        #endregion

                        // Walks from the last anchor point toward the finger in steps of 0.2 world
                        // units (the direction divided by 5), for at most 100 steps. It stops
                        // after more than 8 steps that hit no selectable tile. A finger 1 unit
                        // away takes about 5 steps.
                        Vector3 worldTouch = Camera.main.ScreenToWorldPoint(GetMouseXY());
                        Vector3 startPos = _dragStart;
                        int missCount = 0;
                        Vector3 uv = worldTouch - startPos;
                        Vector3 unitV = uv.normalized / 5.0f;
                        int bail = 0;
                        while (Vector3.Distance(startPos, worldTouch) > 0.1f) {
                            bail++;
                            if (bail > 100) break;
                            RaycastHit2D maskhit = Physics2D.Raycast(new Vector2(startPos.x, startPos.y), (Vector2.zero), Mathf.Infinity, (1 << LayerMask.NameToLayer("MASK")));
                            RaycastHit2D hit = Physics2D.Raycast(new Vector2(startPos.x, startPos.y), (Vector2.zero), Mathf.Infinity, (1 << LayerMask.NameToLayer("SELECT")));
                            if (hit.collider != null && maskhit.collider == null) {
                                if (hit.collider.gameObject.tag == "DTile") {
                                    // The SELECT-layer collider is a child of the tile, so the
                                    // tile is read from the parent.
                                    Tile theTile = hit.collider.transform.parent.gameObject.GetComponent<Tile>();
                                    if (theTile != lastTile) {
                                        // Moving back onto the tile before the last one trims the
                                        // chain by one and lowers the pitch by 0.2, but only while
                                        // the pitch is above 1.
                                        if (theTile == beforeLastTile) {
                                            if (selectFreq > 1f) {
                                                selectFreq -= 0.2f;
                                            }
                                            SoundManager.inst.PlaySfx("SelectTile", 1, selectFreq);
                                            RemoveWordLetter();
                                            Tile lastDTile = _selectedTiles[_selectedTiles.Count - 1].GetComponent<Tile>();
                                            lastDTile.UnSelect(true);
                                            lastDTile.ShowArrow(-1, null);
                                            _selectedTiles.Remove(lastDTile.gameObject);
                                            lastTile = _selectedTiles[_selectedTiles.Count - 1].GetComponent<Tile>();
                                            lastTile.ShowArrow(-1, null);
                                            beforeLastTile = _selectedTiles.Count > 1 ? _selectedTiles[_selectedTiles.Count - 2].GetComponent<Tile>() : null;
                                            _dragStart = worldTouch;
                                        } else if (!theTile.IsSelected()) {
                                            string letter = theTile.GetLetter();
                                            // A blank "-" tile or a special tile other than * ends
                                            // the walk at once, through the large missCount.
                                            if (letter != "-" && (!theTile.IsSpecial() || letter == "*")) {
                                                if (IsLetterOK(theTile, 1)) {
                                                    // Only tiles within 1.5 world units of the last tile
                                                    // can join, which keeps the chain to neighbouring
                                                    // tiles. The pitch climbs 0.2 per tile, only while
                                                    // it is below 2.
                                                    if (Vector3.Distance(theTile.transform.position, lastTile.transform.position) < 1.5f) {
                                                        SoundManager.inst.PlaySfx("SelectTile", 1.0f, selectFreq);
                                                        if (selectFreq < 2.0f) {
                                                            selectFreq += 0.2f;
                                                        }
                                                        theTile.Select();
                                                        LinkTilesWithArrow(lastTile, theTile);
                                                        _selectedTiles.Add(theTile.gameObject);
                                                        AddWordLetter(letter);
                                                        beforeLastTile = lastTile;
                                                        lastTile = theTile;
                                                        _dragStart = worldTouch;
                                                    }
                                                }
                                            } else {
                                                missCount = 100;
                                            }
                                        }
                                    }
                                } else {
                                    missCount++;
                                }
                            } else {
                                missCount++;
                            }
                            startPos += unitV;
                            if (missCount > 8) {
                                break;
                            }
                        }
                    } else {
                        #region reset it all to detect next hint
                        // On release, a chain of three or more letters is first offered to the
                        // special-word hook; otherwise it is checked against the dictionary.
                        ChallengeGameCode.gameCodeInst.ResetHintCheck();
                        #endregion

                        if (CurrentWordStr.Length > 2) {
                            if (CheckSpecialWord(CurrentWordStr)) {
                                RemoveSpecialTiles(_selectedTiles);
                            } else {
                                bool bValid = WordChecker.inst.IsValidWord(CurrentWordStr, true);
                                if (bValid) {
                                    ClearBigHintWord();
                                    SoundManager.inst.PlaySfx("MadeWord", 1.0f, 1.0f);

                                    #region reset it all to detect next hint
                                    ChallengeGameCode.gameCodeInst.ResetHintCheck();
                                    #endregion

                                    int miniScore = 0;
                                    _matchWait = 1;
                                    if (CurrentWordStr.Length > longestWordThisGame.Length) {
                                        longestWordThisGame = CurrentWordStr;
                                    }
                                    int pow = CheckForSpecialPow(_selectedTiles);
                                    System.Collections.Hashtable wordData = new System.Collections.Hashtable();
                                    wordData.Add("A", CurrentWordStr);
                                    int letterIndex = 0;
                                    Vector3 powLoc = Vector3.zero;
                                    int effectCount = 0;
                                    List<Vector3> tilePosList = new List<Vector3>();
                                    foreach (GameObject tile in _selectedTiles) {
                                        
                                        // A tile is worth its score plus three times its score per
                                        // gold level: a 2-point tile with gold 1 is worth 2 + 6 =
                                        // 8. Only tiles that BlowUpTile consumes add their worth.
                                        int tileWorth = tile.GetComponent<Tile>().GetScore();
                                        tileWorth += (tileWorth * tile.GetComponent<Tile>().GetGold() * 3);
                                        if (BlowUpTile(tile.GetComponent<Tile>(), -1)) {
                                            miniScore += tileWorth;
                                            effectCount++;
                                        }
                                        powLoc += tile.transform.localPosition;
                                        tile.GetComponent<Tile>().UnSelect(true);
                                        tilePosList.Add(tile.transform.position);
                                        letterIndex++;
                                    }
                                    // The sum is multiplied by the number of consumed tiles:
                                    // worths 2, 2 and 8 give 12 * 3 = 36. Timed levels then apply
                                    // the bonus multiplier and feed the base value into the bonus
                                    // boost.
                                    miniScore *= effectCount;
                                    powLoc /= (float)_selectedTiles.Count;
                                    int baseMiniScore = miniScore;
                                    if (DBM.mLevelData.timed > 0) {
                                        miniScore = (int)(miniScore * BonusController.inst.Multiplier);
                                        BonusController.inst.Boost(baseMiniScore);
                                    }
                                    wordData.Add("B", miniScore);
                                    // _finalScore is raised before DisplayWordScore so that the
                                    // count-up it starts ends at the new total.
                                    _finalScore += miniScore;

                                    DisplayWordScore(miniScore, tilePosList);

                                    SubmitWordData(wordData);
                                    SubmitMiniScore(miniScore);
                                    LUALogicBase.inst.SetEvent("WordSubmitted");
                                    GateKeeper.inst.TriggerEvent("WORD_SUBMITTED");
                                    if (!_timedMode) {
                                        mTimeLeft.text = _wordsLeft.ToString();
                                    }
                                    // A four-tile word makes a line blast and a longer word a
                                    // bomb, each centred on a random tile of the word. Timed
                                    // levels fire the blast at once, with the direction forced to
                                    // a row; other levels turn that tile into a tesla or bomb tile
                                    // for later.
                                    if (pow == 2) {
                                        int rndTile = DRANORIX.Utils.RndRange(0, _selectedTiles.Count);
                                        if (DBM.mLevelData.timed > 0) {
                                            bBlastX = true;
                                            LineBlast(_selectedTiles[rndTile].transform.localPosition, 0, 100f);
                                        } else {
                                            SetTeslaTile(_selectedTiles[rndTile]);
                                        }
                                    }
                                    if (pow == 1) {
                                        int rndTile = DRANORIX.Utils.RndRange(0, _selectedTiles.Count);
                                        if (DBM.mLevelData.timed > 0) {
                                            BlowUpBlocks(_selectedTiles[rndTile].transform.localPosition, 100);
                                        } else {
                                            SetBomb1Tile(_selectedTiles[rndTile]);
                                        }
                                    }
                                    CheckforStarBonusReveal();
                                    if (!_timedMode) {
                                        if (_wordsLeft == 0f) {
                                            ProcessEndOfLevel();
                                        }
                                        if (ObjectiveReached()) {
                                            ProcessEndOfLevel();
                                        }
                                    }

                                } else {
                                    SoundManager.inst.PlaySfx("BadWord", 1, 1);
                                }
                            }
                        }
                        // Every release clears the preview, the tutorial step, all selections and
                        // arrows and the chain, then returns to IDLE, whether or not a word was
                        // scored.
                        ClearWord();
                        _tutorialLetterOffset = 0;
                        foreach (Tile t in CoreLoopBase.inst._tileList) {
                            t.UnSelect(true);
                            t.ShowArrow(-1, null);
                        }
                        lastTile = beforeLastTile = null;
                        _selectedTiles.Clear();
                        _dragState = DragState.IDLE;
                        _startTile = null;
                    }
                    break;
                }
            }
            yield return null;
        }
    }
    #endregion

    public virtual void Update() {
        // Total play time follows TimeKeeper, while the voice cooldown follows Unity's
        // Time.deltaTime. Holding Escape opens the pause dialog if it is not already active.
        _totalTime += TimeKeeper.deltaTime;
        _VOTimer -= Time.deltaTime;
        if (Input.GetKey(KeyCode.Escape) ) {
            PauseDlg pauseDlg = DRANORIX.Utils.FindClass<PauseDlg>(true);
            if(!pauseDlg.isActiveAndEnabled) {
                pauseDlg.gameObject.SetActive(true);
                pauseDlg.Init();
            }
        }
    }

    /// <summary>
    /// Runs after the frame's other updates, so while DRAGGING the resting tiles' x is put back to
    /// its recorded value each frame.
    /// </summary>
    void LateUpdate() {
        if (_dragState == DragState.DRAGGING) {
            foreach (ObGob o in _nonMoveableList) {
                DRANORIX.Utils.SetLX(o.obj, o.vOfs.x);
            }
        }
    }

    /// <summary>
    /// Reports whether any DTile at the point is neither the drag anchor nor in the drag list. It
    /// needs at least one dragged tile.
    /// </summary>
    bool CheckDot(Vector3 checkPos) {
        RaycastHit2D[] hits;
        hits = Physics2D.RaycastAll(new Vector2(checkPos.x, checkPos.y), Vector2.zero, Mathf.Infinity);
        foreach (RaycastHit2D hit in hits) {
            if (hit.collider.gameObject != _dragList[0].obj) {
                if (hit.collider.gameObject.tag == "DTile") {
                    if (!InDragList(hit.collider.gameObject)) {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Draws a small yellow X at a world point for debugging, visible for stayTime seconds in the
    /// editor's scene view.
    /// </summary>
    public void DebugX(Vector3 spot, float stayTime = 0.1f) {
        Debug.DrawLine(spot + new Vector3(-0.1f, -0.1f), spot + new Vector3(0.1f, 0.1f), Color.yellow, stayTime);
        Debug.DrawLine(spot + new Vector3(0.1f, -0.1f), spot + new Vector3(-0.1f, 0.1f), Color.yellow, stayTime);
    }

    public void DebugX(Vector3 spot, Color col) {
        Debug.DrawLine(spot + new Vector3(-0.1f, -0.1f), spot + new Vector3(0.1f, 0.1f), col, 0.1f);
        Debug.DrawLine(spot + new Vector3(0.1f, -0.1f), spot + new Vector3(-0.1f, 0.1f), col, 0.1f);
    }

    #region POWER TILES
    //--------------
    //       THE USE OF SPECIAL TILES
    //--------------
    //      4 TILES IN CHAIN = LIGHTNING
    //      5 OR MORE TILES IN CHAIN = BOMB
    //--------------
    public int CheckForSpecialPow(List<GameObject> tiles) {
        if (tiles.Count > 4) {
            return 1;
        } else if (tiles.Count == 4) {
            return 2;
        } else {
            return 0;
        }
    }

    /// <summary>
    /// Fires a tesla burst and, 0.5 s later, a sweep across the row (WipeX) or the column (WipeY)
    /// through loc, depending on bBlastX. The flag then flips, so back-to-back blasts alternate
    /// between row and column.
    /// </summary>
    void LineBlast(Vector2 loc, int powType, float scoreM) {
        LUALogicBase.inst.SetEvent("LineBlast");

        #region reset it all to detect next hint
        ChallengeGameCode.gameCodeInst.ResetHintCheck();
        #endregion

        GameObject newBomb = DRANORIX.Utils.DuplicateGOB(TeslaExplode);
        newBomb.transform.localPosition = loc;
        newBomb.SetActive(true);
        newBomb.GetComponent<ParticleSystem>().Play();
        SoundManager.inst.PlaySfx("Bang", 1f, 1f);
        DRANORIX.Utils.WaitFor(0.5f, (obj) => {
            if (bBlastX) {
                SoundManager.inst.PlaySfx("Whoosh", 1f, 1f);
                StartCoroutine(WipeX(loc, scoreM));
            } else {
                SoundManager.inst.PlaySfx("Whoosh", 1f, 1f);
                StartCoroutine(WipeY(loc, scoreM));
            }
            bBlastX = !bBlastX;
        });
    }

    /// <summary>
    /// Shows the horizontal zap on the blast row. After 0.3 s it hits, with type 0, every tile
    /// whose local y is within 15 of the row, banks 50 bonus points at their average position,
    /// hides the zap 0.5 s later and checks for the star reveal and the end of the level.
    /// </summary>
    IEnumerator WipeX(Vector3 startPos, float scoreM) {
        mHorizZap.SetActive(true);
        DRANORIX.Utils.SetLY(mHorizZapP[0], startPos.y);
        DRANORIX.Utils.SetLY(mHorizZapP[1], startPos.y);
        yield return TimeKeeper.Wait(0.3f);
        List<Vector3> hitList = new List<Vector3>();
        for (int i = _tileList.Count - 1; i >= 0; i--) {
            Tile tile = _tileList[i];
            if (tile == null) continue;
            if (Mathf.Abs(startPos.y - tile.transform.localPosition.y) < 15) {
                BlowUpTile(tile, 0);
                hitList.Add(tile.transform.position);
            }
        }
        DisplayBonusScore(50, hitList);
        yield return TimeKeeper.Wait(0.5f);
        mHorizZap.SetActive(false);
        CheckforStarBonusReveal();
        if (ObjectiveReached()) {
            ProcessEndOfLevel();
        }
    }

    /// <summary>
    /// Same as WipeX, for the column: tiles whose local x is within 20 of the blast x.
    /// </summary>
    IEnumerator WipeY(Vector3 startPos, float scoreM) {
        mVertZap.SetActive(true);
        DRANORIX.Utils.SetLX(mVertZapP[0], startPos.x);
        DRANORIX.Utils.SetLX(mVertZapP[1], startPos.x);
        yield return TimeKeeper.Wait(0.3f);
        List<Vector3> hitList = new List<Vector3>();
        for (int i = _tileList.Count - 1; i >= 0; i--) {
            Tile tile = _tileList[i];
            if (tile == null) continue;
            if (Mathf.Abs(startPos.x - tile.transform.localPosition.x) < 20) {
                BlowUpTile(tile, 0);
                hitList.Add(tile.transform.position);
            }
        }
        DisplayBonusScore(50, hitList);
        yield return TimeKeeper.Wait(0.5f);
        mVertZap.SetActive(false);
        CheckforStarBonusReveal();
        if (ObjectiveReached()) {
            ProcessEndOfLevel();
        }
    }

    /// <summary>
    /// Shakes the frame and plays an explosion that is destroyed after 2 s. After 0.3 s it hits,
    /// with type 1, every tile within 125 local units of loc, banks 100 bonus points and checks for
    /// the end of the level.
    /// </summary>
    public void BlowUpBlocks(Vector3 loc, int powType) {
        #region reset it all to detect next hint
        ChallengeGameCode.gameCodeInst.ResetHintCheck();
        #endregion

        ShakeFrame();
        GameObject newBomb = DRANORIX.Utils.DuplicateGOB(By2MatchExplode);
        newBomb.transform.localPosition = loc;
        newBomb.SetActive(true);
        newBomb.GetComponent<ParticleSystem>().Play();
        SoundManager.inst.PlaySfx("Boom3", 0.75f, 1f);
        DRANORIX.Utils.WaitFor(2f, (obj) => {
            Destroy(newBomb);
        });
        DRANORIX.Utils.WaitFor(0.3f, 
            (a) => {
                List<Vector3> hitList = new List<Vector3>();
                for (int i = _tileList.Count - 1; i >= 0; i--) {
                    // Each hit can set off further blasts, so the index is checked against the
                    // list's current count before reading.
                    Tile tile = i < _tileList.Count ? _tileList[i] : null;
                    if (tile == null) continue;
                    if (Vector2.Distance(loc, tile.transform.localPosition) < 125) {
                        BlowUpTile(tile, 1);
                        hitList.Add(tile.transform.position);
                    }
                }
                DisplayBonusScore(100, hitList);
                if (ObjectiveReached()) {
                    ProcessEndOfLevel();
                }
        });
    }

    /// <summary>
    /// Hides the tile and spawns a wildcard at its local position; SetTeslaTile and SetBomb1Tile do
    /// the same with their tile types.
    /// </summary>
    void SetWildcardTile(GameObject oldTile) {
        oldTile.SetActive(false);
        GameObject theWild = SpawnTileAt(GobPool.TYPES.WILDCARD_TILE, oldTile.transform.localPosition);
        theWild.SetActive(true);
    }

    void SetTeslaTile(GameObject oldTile) {
        oldTile.SetActive(false);
        GameObject theTesla = SpawnTileAt(GobPool.TYPES.TESLA_TILE, oldTile.transform.localPosition);
        theTesla.SetActive(true);
    }

    void SetBomb1Tile(GameObject oldTile) {
        oldTile.SetActive(false);
        GameObject theBomb = SpawnTileAt(GobPool.TYPES.BOMB1_TILE, oldTile.transform.localPosition);
        theBomb.SetActive(true);
    }
    #endregion

    /// <summary>
    /// Restarts the frame shake. A running shake is stopped and the frame put back to its rest
    /// position first, so offsets never build up.
    /// </summary>
    void ShakeFrame() {
        if (_ShakeCR != null) {
            StopCoroutine(_ShakeCR);
            mGameFrame.transform.localPosition = _frameBase;
        }
        StartCoroutine(_ShakeCR = _ShakeFrame());
    }

    /// <summary>
    /// Rest position of the game frame, restored after every shake.
    /// </summary>
    Vector3 _frameBase = new Vector3(2f, -2.9f, 0);
    /// <summary>
    /// Moves the frame diagonally in a random direction by up to 20 units times the shake curve,
    /// over 0.5 s (t grows at twice the frame time), then returns it to rest.
    /// </summary>
    IEnumerator _ShakeFrame() {
        int flipX = DRANORIX.Utils.Chance(50) ? 1 : -1;
        int flipY = DRANORIX.Utils.Chance(50) ? 1 : -1;
        float t = 0;
        while(t < 1f) {
            float cpos = mShakeCurve.Evaluate(t);
            mGameFrame.transform.localPosition = _frameBase + new Vector3(20 * cpos * flipX, 20 * cpos * flipY, 0);
            yield return null;
            t += TimeKeeper.deltaTime * 2f;
        }
        mGameFrame.transform.localPosition = _frameBase;
        _ShakeCR = null;
    }

    public void CheckforStarBonusReveal() {
        if(_revealedBonus) return;
        if (ObjectiveReached()) {
            _revealedBonus = true;
        }
    }

    /// <summary>
    /// Locks input, counts an ad skip and, after 1 s, shows the out-of-moves offer. Continue index
    /// 0 and 1 pick offers 0 and 1, and anything higher picks offer 2.
    /// </summary>
    public void DoOutOfMoves() {
        _userInputEnabled = false;
        DBM.res.adSkips = DBM.res.adSkips + 1;
        DRANORIX.Utils.WaitFor(1, (g) => {
            int offerVID;
            switch ((int)DBM.res._continueIndex) {
            case 0: offerVID = 0; break;
            case 1: offerVID = 1; break;
            default: offerVID = 2; break;
            }
            mOutOfMovesDlg.GetComponent<GOBGroups>().Show(offerVID);
            mOutOfMovesDlg.SetActive(true);
        });
    }

    /// <summary>
    /// Timed levels are won once no words are left; all other levels are won when NeedManager
    /// reports its needs finished.
    /// </summary>
    bool ObjectiveReached() {
        if (DBM.mLevelData.timed > 0) {
            return (_wordsLeft <= 0);
        } else {
            return NeedManager.inst.IsFinished();
        }
    }
    #region End of Level
    /// <summary>
    /// Runs at most once per level, because of mCheckedEOL. A reached objective completes the
    /// level. Otherwise the retry count goes up and the energy needed to continue is set: 2, 3 or 4
    /// by continue index when offline, -1 online. More than three retries or too little energy
    /// leads to game over after 0.5 s; otherwise the out-of-moves offer is shown.
    /// </summary>
    public void ProcessEndOfLevel() {
        if (mCheckedEOL) return;
        mCheckedEOL = true;

        if (AdManager.inst.mDoIntroBanners) {
            AdManager.inst.HideBanner();
        }
        if (ObjectiveReached()) {
            DoCompletedLevel();
            return;
        } else {
            DBM.RetryCount++;
            int amt = -1;
            if (PlayfabManager.mRunningOffline) {
                switch ((int)DBM.res._continueIndex) {
                case 0:
                    amt = 2;
                    break;
                case 1:
                    amt = 3;
                    break;
                default:
                    amt = 4;
                    break;
                }
            }
            if (DBM.RetryCount > 3 || DBM.res.energy < amt) {
                DRANORIX.Utils.WaitFor(0.5f, (g) => {
                    ChallengeGameCode.gameCodeInst.ShowGameOver();
                });
            } else {
                DoOutOfMoves();
                return;
            }
        }

    }

    /// <summary>
    /// Starts the win sequence once. It stops input, feeding and readiness and records play time,
    /// words made and best words per minute first.
    /// </summary>
    public void DoCompletedLevel() {
        if (_completedCalled) {
            return;
        }
        _completedCalled = true;
        _ready = false;
        _userInputEnabled = false;
        _feedTiles = false;
        DBM.res.IncTotaltimePlayed(_totalTime);
        DBM.res.IncTotalWordsMade(_totalWordsMade);
        DBM.res.SetHighestWPM(_totalWordsMade, _totalTime);
        StartCoroutine(_DoCompletedLevel());
    }

    /// <summary>
    /// Turns a random non-special tile into a bomb, re-rolling until it finds one, then waits 0.25
    /// s.
    /// </summary>
    IEnumerator AddRandomBomb() {
        int rndTile = DRANORIX.Utils.RndRange(0, _tileList.Count);
        while (_tileList[rndTile].IsSpecial()) {
            rndTile = DRANORIX.Utils.RndRange(0, _tileList.Count);
        }
        SetBomb1Tile(_tileList[rndTile].gameObject);
        yield return TimeKeeper.Wait(0.25f);
    }

    /// <summary>
    /// Adds 100 for each untriggered bomb and 50 for each tesla tile, triggered or not: two bombs
    /// and one tesla give 250.
    /// </summary>
    int CompileExtraScores() {
        int score = 0;
        for (int i = 0; i < _tileList.Count; i++) {
            if (_tileList[i].isBomb1 && !_tileList[i].GetComponent<Bomb1Tile>().bTriggered) {
                score += 100;
            } else if (_tileList[i].isTesla) {
                score += 50;
            }
        }
        return score;
    }

    /// <summary>
    /// Sets off the extras one at a time: the first untriggered bomb (then waits 0.5 s) or the
    /// first tesla, fired and hidden (then waits 1 s). The scan restarts from the start after each,
    /// since blasts change the board, and ends when a full scan finds none.
    /// </summary>
    IEnumerator ExplodeExtras() {
        for (int i = 0; i < _tileList.Count;) {
            if (_tileList[i].isBomb1 && !_tileList[i].GetComponent<Bomb1Tile>().bTriggered) {
                _tileList[i].GetComponent<Bomb1Tile>().TriggerBomb(false);
                yield return TimeKeeper.Wait(0.5f);
                i = 0;
                continue;
            } else if (_tileList[i].isTesla) {
                LineBlast(_tileList[i].transform.localPosition, DRANORIX.Utils.Chance(50) ? 2 : 3, 100f);
                _tileList[i].gameObject.SetActive(false);
                yield return TimeKeeper.Wait(1f);
                i = 0;
                continue;
            }
            ++i;
        }
    }

    IEnumerator _DoCompletedLevel() {
        PlayfabManager.inst.WritePlayerEvent("beatlevel_" + DBM.res.currentLevel, DRANORIX.Utils.Hash(new object[]{
            "Level",DBM.res.currentLevel,
            "Playtime",DRANORIX.Utils.ConvertSecsToString(
                DBM.res.totalTimePlayed + _totalTime), 
            "CC",(string.IsNullOrEmpty(DBM.res.ccode) ? "-" : DBM.res.ccode)
        }));
        // Cleared once the level result has been saved, and the closing dialog waits on it.
        bool bWaiting = true;
        // The final score adds 100 for each untriggered bomb, 50 for each tesla and 100 for each
        // word left, and on a timed level cleared of tiles the bonus that _DoClearedLevelAnim
        // counts up.
        int finalScore = _finalScore + CompileExtraScores() + ((int)_wordsLeft * 100);
        if (DBM.mLevelData.timed > 0 && _tileList.Count == 0) {
            finalScore += (Mathf.Max((int)_wordsLeft, 1) + 1) * 1000;
        }
        int stars = StarBonusController.inst.GetStars(finalScore);
        PlayfabManager.inst.LogEventParams("missionCompleted", 
            "missionID", ("M" + DBM.res.currentLevel.ToString().PadLeft(4, '0')),
            "userScore", finalScore, "stars", stars);
        DBM.res.SetLevelInfo(DBM.res.currentLevel, finalScore, stars).Done(() => {
            bWaiting = false;
        });
        yield return TimeKeeper.Wait(1f);
        SoundManager.inst.DuckMusic();
        // A timed level with no tiles left plays the cleared-board bonus count before the
        // level-complete banner.
        if (DBM.mLevelData.timed > 0 && _tileList.Count == 0) {
            yield return StartCoroutine(_DoClearedLevelAnim());
        }
        mCompletedLevelLabel.text = "LEVEL " + (DBM.res.currentLevel + 1);
        mLevelCompleteAnim.SetActive(true);
        SoundManager.inst.PlaySfx("EOL_Win", 0.7f, 1f);
        yield return TimeKeeper.Wait(3f);
        // On untimed levels each leftover word becomes a random bomb, counting down the words
        // label, and then every bomb and tesla is set off. A 3 s pause follows only when bombs
        // were added.
        if (DBM.mLevelData.timed == 0) {
            bool bBombs = _wordsLeft > 0;
            while (_wordsLeft > 0) {
                _wordsLeft--;
                mTimeLeft.text = _wordsLeft.ToString();
                yield return AddRandomBomb();
            }
            yield return ExplodeExtras();
            yield return TimeKeeper.Wait(bBombs ? 3f : 0.01f);
        }
        yield return TimeKeeper.Wait(0.15f);
        // The label is set to the finalScore computed at the start of the sequence, so any
        // count-up from the extra blasts is replaced by it.
        _score = finalScore;
        UpdateScoreText();
        _monitorTileCount = false;
        mBottomRail.GetComponent<BoxCollider2D>().enabled = false;
        yield return TimeKeeper.Wait(0.75f);
        while (bWaiting) {
            yield return null;
        }
        mEndOfLevelDlg.SetActive(true);
        mEndOfLevelDlg.GetComponent<EndOfLevelDlg>().Init(DBM.res.currentLevel + 1, finalScore, stars);
    }

    /// <summary>
    /// Counts the cleared-board bonus from the words left (at least 1) down to 0, adding 1000 per
    /// step to the shown score and the bonus label every 0.05 s. For example, 3 words left gives
    /// four steps and 4000, then the banner animation plays.
    /// </summary>
    IEnumerator _DoClearedLevelAnim() {
        mClearedLevel.SetActive(true);
        DRANORIX.Utils.WaitFor(0.5f, 
            (obj) => {
                SoundManager.inst.PlaySfx("ClearedLevel", 1f, 1f);
        });
        yield return TimeKeeper.Wait(2.5f);
        LabelBinder lb = mClearedLevel.GetComponent<LabelBinder>();
        int totalExtra = 0;
        int wl = (int)_wordsLeft;
        if (wl < 1) wl = 1;
        for (int i = wl; i >= 0; i--) {
            totalExtra += (1000);
            lb.SetLabels(new object[] {
                (DRANORIX.Utils.FormatThousands(totalExtra) + "\nBONUS!")
            });
            _score += 1000;
            UpdateScoreText();
            SoundManager.inst.PlaySfx("ComputerBlip", 1, 1);
            mBonusTimer.text = i.ToString();
            yield return TimeKeeper.Wait(0.05f);
        }
        mClearedLevel.GetComponent<Animator>().enabled = true;
        SoundManager.inst.PlaySfx("WonRace1", 1, 1);
        yield return TimeKeeper.Wait(1.5f);
    }

    public void ShowNoMoreWords() {
        SoundManager.inst.DuckMusic();
        StartCoroutine(_ShowNoMoreWords());
    }

    /// <summary>
    /// Plays the out-of-words animation and sound, then after 2 s sets the words left to 0, which
    /// counts as the objective on timed levels.
    /// </summary>
    IEnumerator _ShowNoMoreWords() {
        mNoMoreWordsAnim.SetActive(true);
        DRANORIX.Utils.WaitFor(0.5f, 
                (obj) => {
                SoundManager.inst.PlaySfx("OutOfWords", 1f, 1f);
            });
        yield return TimeKeeper.Wait(2f);
        _wordsLeft = 0;
    }
    #endregion

    /// <summary>
    /// Ends play for a daily-word win: it stops readiness and feeding, plays a sound and shows the
    /// win dialog.
    /// </summary>
    public void ShowDailySuccess() {
        _ready = false;
        _monitorTileCount = false;
        _feedTiles = false;

        SoundManager.inst.PlaySfx("NewHighScoreBling", 1, 1);
        DRANORIX.Utils.ShowDlg(mDailyWinDlg, "Dlg");
        StartCoroutine(_WaitForDailyWinDlg());
    }

    /// <summary>
    /// Waits for the dialog to close, then clears GateKeeper and fades to black before loading the
    /// ScratchAndWin scene.
    /// </summary>
    IEnumerator _WaitForDailyWinDlg() {
        while (mDailyWinDlg.activeSelf) {
            yield return null;
        }
        GateKeeper.inst.Clear();
        SoundManager.inst.PlaySfx("NormalClick", 1, 1);
        FaderController.inst.GoToBlack(() => {
            SceneManager.LoadScene("ScratchAndWin");
        });
    }

    public void AnimateHideTiles() {
        StartCoroutine(_AnimateHideTiles());
    }

    /// <summary>
    /// Makes every tile untouchable and fades it from full alpha to 0.05 over about a second. The
    /// tiles stay faint and untouchable until AnimateUnHideTiles runs.
    /// </summary>
    IEnumerator _AnimateHideTiles() {
        foreach (Tile t in inst._tileList) {
            t.touchable = false;
        }
        float alpha = 1;
        while (alpha > 0.05f) {
            yield return null;
            foreach (Tile t in inst._tileList) {
                t.SetAlpha(alpha);
            }
            alpha -= TimeKeeper.deltaTime;
        }
    }

    public void AnimateUnHideTiles() {
        StartCoroutine(_AnimateUnHideTiles());
    }

    /// <summary>
    /// Fades the tiles back from 0.05 to full over about a second, then makes them touchable and
    /// sets full alpha.
    /// </summary>
    IEnumerator _AnimateUnHideTiles() {
        float alpha = 0.05f;
        while (alpha < 1) {
            yield return null;
            foreach (Tile t in inst._tileList) {
                t.SetAlpha(alpha);
            }
            alpha += TimeKeeper.deltaTime;
        }
        foreach (Tile t in inst._tileList) {
            t.touchable = true;
            t.SetAlpha(1f);
        }
    }

    /// <summary>
    /// Stops input, feeding and mini-games, moves the tile root under the foreground root, throws
    /// the tiles off the board and records play statistics. After 2.5 s it shows the zero-score
    /// game-over dialog if nothing was scored, or the normal one otherwise.
    /// </summary>
    public void TriggerGameOver() {
        PlayfabManager.inst.WritePlayerEvent("gameover", null);
        SoundManager.inst.DuckMusic();
        SoundManager.inst.PlaySfx("GameOver", 1f, 1f);
        mWarningSound.volume = 0f;
        _userInputEnabled = false;
        _feedTiles = false;
        StopAllMiniGames();
        mTilesRoot.transform.SetParent(mFGRoot.transform);
        StartCoroutine(ExplodeTilesOff());
        DBM.res.IncTotaltimePlayed(_totalTime);
        DBM.res.IncTotalWordsMade(_totalWordsMade);
        DBM.res.SetHighestWPM(_totalWordsMade, _totalTime);
        DRANORIX.Utils.WaitFor(2.5f, (a) => {
            if (_finalScore == 0) {
                mGameOverZeroDlg.gameObject.SetActive(true);
            } else {
                mGameOverDlg.gameObject.SetActive(true);
            }
        });
    }

    /// <summary>
    /// Launches every tile with physics and its collider off, a random velocity (x -20 to 20, y 50
    /// to 100, times 5) and a spin of -100 to 100 degrees per second. For 5 s each tile moves by
    /// its velocity / 1000 world units each frame, loses 300 per second of upward velocity and
    /// fades from 1 to 0. For example, a y velocity of 400 first moves the tile 0.4 units per
    /// frame.
    /// </summary>
    IEnumerator ExplodeTilesOff() {
        foreach (Tile tl in inst._tileList) {
            frontTileList.Add(new ObGob(tl.gameObject, Vector3.zero));
            tl.UnlockX();
            tl.GetComponent<BoxCollider2D>().enabled = false;
            tl.GetComponent<Rigidbody2D>().simulated = false;
        }
        foreach (ObGob og in frontTileList) {
            og.vOfs = new Vector3(DRANORIX.Utils.RndRange(-20, 20), DRANORIX.Utils.RndRange(50, 100), 0) * 5f;
            og.rot = (DRANORIX.Utils.RndRange(-100, 100));
        }
        Vector3 oldPos = Vector3.zero;
        float alpha = 1;
        float t = 0;
        while (t < 5) {
            alpha = DRANORIX.Utils.GraphLerp(0, 5f, 1f, 0f, t);
            foreach (ObGob og in frontTileList) {
                oldPos = (og.obj.transform.position);
                oldPos += (og.vOfs / 1000f);
                og.obj.transform.position = oldPos;
                og.vOfs.y -= TimeKeeper.deltaTime * 300f;
                og.obj.GetComponent<Tile>().SetAlpha(alpha);
                Vector3 ea = og.obj.transform.eulerAngles;
                ea.z += og.rot * TimeKeeper.deltaTime;
                og.obj.transform.eulerAngles = ea;
            }
            yield return null;
            t += TimeKeeper.deltaTime;
        }
    }

    /// <summary>
    /// The tiles thrown off the board by ExplodeTilesOff, each with its velocity and spin.
    /// </summary>
    List<ObGob> frontTileList = new List<ObGob>();

    public void RewardFreeCoins() {
        for (int i = 0; i < 50; i++) {
            SpawnFreeCoin();
        }
    }

    public void JumbleBoard() {
    }

    void SpawnFreeCoin() {
    }

    /// <summary>
    /// Muting is always applied; unmuting happens only while sound is on.
    /// </summary>
    public void DuckLoops(bool bDuck) {
        if (bDuck) {
            mBonusUp.mute = true;
        } else if (DBM.res.SoundOn) {
            mBonusUp.mute = false;
        }
    }

    /// <summary>
    /// Sorts the board's tiles into vowels and consonants, where Y is in neither, and returns as
    /// soon as any pattern gives a valid word. The patterns are tried in the order CVCC, CVCV,
    /// CVVC, CVV, VVC. It returns early when either group is empty.
    /// </summary>
    public void GenerateHint() {
        string vowels = "AEIOU";
        string consonants = "BCDFGHJKLMNPQRSTVWXZ";

        List<Tile> v = new List<Tile>();
        List<Tile> c = new List<Tile>();
        foreach(Tile t in CoreLoopBase.inst._tileList) {
            if (vowels.IndexOf(t.GetLetter()) > -1) {
                v.Add(t);
            }
            if (consonants.IndexOf(t.GetLetter()) > -1) {
                c.Add(t);
            }
        }
        if (v.Count == 0 || c.Count == 0) {
            //no combos possible
            return;
        }

        WordChecker wc = WordChecker.inst;

        //CVCC
        for (int i = 0; i < c.Count; i++) {
            for (int j = 0; j < v.Count; j++) {
                for (int k = i + 1; k < c.Count; k++) {
                    for(int l = k + 1; l < c.Count; l++) {
                        string word = c[i].GetLetter() + v[j].GetLetter() + c[k].GetLetter() + c[l].GetLetter();
                        if (wc.IsValidWord(word, true)) {
                            return;
                        }    
                    }
                }
            }
        }
        //CVCV
        for (int i = 0; i < c.Count; i++) {
            for (int j = 0; j < v.Count; j++) {
                for (int k = i + 1; k < c.Count; k++) {
                    for (int l = j + 1; l < v.Count; l++) {
                        string word = c[i].GetLetter() + v[j].GetLetter() + c[k].GetLetter() + v[l].GetLetter();
                        if (wc.IsValidWord(word, true)) {
                            return;
                        }
                    }
                }
            }
        }
        //CVVC
        for (int i = 0; i < c.Count; i++) {
            for (int j = 0; j < v.Count; j++) {
                for (int k = j + 1; k < v.Count; k++) {
                    for (int l = i + 1; l < c.Count; l++) {
                        string word = c[i].GetLetter() + v[j].GetLetter() + v[k].GetLetter() + c[l].GetLetter();
                        if (wc.IsValidWord(word, true)) {
                            return;
                        }
                    }
                }
            }
        }
        //CVV
        for (int i = 0; i < c.Count; i++) {
            for (int j = 0; j < v.Count; j++) {
                for (int k = j + 1; k < v.Count; k++) {
                    string word = c[i].GetLetter() + v[j].GetLetter() + v[k].GetLetter();
                    if (wc.IsValidWord(word, true)) {
                        return;
                    }
                }
            }
        }
        //VVC
        for (int i = 0; i < v.Count; i++) {
            for (int j = i + 1; j < v.Count; j++) {
                for (int k = 0; k < c.Count; k++) {
                    string word = v[i].GetLetter() + v[j].GetLetter() + c[k].GetLetter();
                    if (wc.IsValidWord(word, true)) {
                        return;
                    }
                }
            }
        }
    }
}
