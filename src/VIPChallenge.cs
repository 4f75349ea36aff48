/*
 * Runs a timed word-building round in which tiles fill seven columns and the player traces a touch
 * path through neighbouring letter tiles; a released path that forms a valid word scores, removes
 * its tiles and can add time. Start waits for the screen fade, starts music and fills the object
 * pools, then shows a name prompt or the intro banner, which drops the base grid and reaches
 * StartGame through the help dialog or directly. Once _ready is set, Update counts _timeLeft down,
 * awards score milestones and ends the round at zero through ProcessEndOfLevel and DoOutOfMoves.
 * The UserInput coroutine steps through IDLE, WAITING and SELECTING to build CurrentWordStr and
 * _selectedTiles, and on release banks points in _finalScore, which CountUpScore animates into the
 * displayed _score. MonitorTileCount refills empty column positions whenever no non-blocker tile
 * is falling.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class VIPChallenge : MonoBehaviour
{
	[Header("Core Loop Base")]
    public float __mADJUSTX = 0.87f;
	/// <summary>
	/// Motion curve handed to every point sprite that DisplayWordScore and DisplayBonusScore send
	/// flying from the word to the score label.
	/// </summary>
	public AnimationCurve CredCurve = new AnimationCurve();

	/// <summary>
	/// One marker per column. Their local x values are the column x positions, the y of element 0
	/// is the spawn height, and element 0 is also the template for the tile pool. The loops in this
	/// class assume seven of them.
	/// </summary>
	public GameObject[] StartPositions;
	public GobPool pool = new GobPool();

	public GameObject mGameFrame;

	public TextMeshProUGUI mScore;
	public TextMeshProUGUI mTimerHeader;
	public TextMeshProUGUI mTargetScoreLabel;

	public GameObject SpacePointPrefab;
	public GameObject SpaceCoinPrefab;
	public GameObject WordScoreDisplay;

	public GameObject mEndOfLevelDlg;
	public GameObject mChampsDlg;

	public GameObject mPreviewWordBase;

	public GameObject mArrowOverlay;
	public RectTransform mGameFrameArea;
	public GameObject mBottomRail;
	/// <summary>
	/// Per-column raycast origins for MonitorTileCount; index i here is also the column index
	/// passed to GetNewTile and StartPositions.
	/// </summary>
	public GameObject[] mTopSpots;

	public GameObject mBlueChunk;
	public GameObject mGoldChunk;
	public GameObject mGreenChunk;
	public GameObject mPurpleChunk;

	public AudioSource mBonusUp;

	public GameObject FrontTile;

	public GameObject mSpacePointEndGlow;
	public GameObject mTilesRoot;
	public GameObject mFGRoot;

	public GameObject mWordEffect1;

	public GameObject mTimeExtendEffect;
	
	public GameObject mLevelCompleteAnim;
	public TextMeshProUGUI mCompletedLevelLabel;
	public GameObject mOutOfMovesDlg;
	public GameObject mGemDisplay;
	public GameObject mTimeUpIntro;
	public GameObject mHelp1Dlg;

	public Image PreviewWordBkg;
	public TextMeshProUGUI PreviewWordValue;

	/// <summary>
	/// UserInput's switch handles IDLE, WAITING and SELECTING, while LateUpdate reacts to DRAGGING.
	/// </summary>
	public enum DragState
	{
	  IDLE,
	  WAITING,
	  DRAGGING,
	  SELECTING,
	}

	[HeaderAttribute("Voice Over")]
	public TextMeshProUGUI mVOText;
	public TextMeshProUGUI mMiniScoreText;

	private DragState _dragState = DragState.IDLE;
	/// <summary>
	/// Raw letters of the current path, wildcards included. Display and the live preview check use
	/// the wildcard-expanded form, but release-time validation and longestWordThisGame use this raw
	/// string.
	/// </summary>
	protected string CurrentWordStr = string.Empty;
	/// <summary>
	/// Pairs a tile with an offset. In _dragList the offset is relative to the first dragged tile;
	/// in _nonMoveableList vOfs holds the tile's own local position, and LateUpdate pins the tile's
	/// x to it.
	/// </summary>
	public class ObGob
	{
		public GameObject obj;
		public Vector3 vOfs;
		public float rot;
		public ObGob(GameObject _obj, Vector3 _vOfs)
		{
			obj = _obj;
			vOfs = _vOfs;
		}
	}

	Vector3 _dragStart = Vector3.zero;
	private List<ObGob> _dragList = new List<ObGob>();
	private List<ObGob> _nonMoveableList = new List<ObGob>(); 
	/// <summary>
	/// Tiles of the current path in selection order; the last entry is removed when the finger
	/// backtracks.
	/// </summary>
	public List<GameObject> _selectedTiles = new List<GameObject>();
	private GameObject _startTile = null;
	private IEnumerator _scoreCR = null;
	private IEnumerator _ShakeCR = null;

	/// <summary>
	/// Drops by 0.05 on each UnDrag down to a floor of 1, and rises by 3 in SlowDownTimer. DropTile
	/// copies it into _shortTimer.
	/// </summary>
	public ObscuredFloat _nextTileTimer = (ObscuredFloat)10.0f;
	public ObscuredFloat _shortTimer = (ObscuredFloat)10.0f;
	/// <summary>
	/// Displayed score, moved toward _finalScore by CountUpScore. Word points are banked in
	/// _finalScore first.
	/// </summary>
	protected ObscuredInt _score = (ObscuredInt)0;
	private ObscuredInt _finalScore = (ObscuredInt)0;
	public int _bestScore = 0;
	public bool _userInputEnabled = true;
	protected bool _feedTiles = true;
	public bool _baseTilesDropped = false;
	public bool _monitorTileCount = false;
    public bool _monitorTimedMode = false;
    /// <summary>
    /// Set by ProcessEndOfLevel so the end-of-round sequence starts once.
    /// </summary>
    public bool mCheckedEOL = false;

    Vector3 _dragTargetPos = Vector3.zero;

	/// <summary>
	/// Bag of column indices drained by GetRndSlot. InitPools fills it in order 0..6, so the first
	/// seven random drops land in columns 0 to 6 in sequence; only later refills are shuffled.
	/// </summary>
	List<int> rndSlots = new List<int>();

	public bool _ready = false;
	public bool _completedCalled = false;
    public bool _dblTapped = false;
    public bool _startPlay = false;

    public bool mWildcardMode = false;

	/// <summary>
	/// Starts as a two-character placeholder, so any accepted word, which must exceed two letters,
	/// replaces it.
	/// </summary>
	string longestWordThisGame = "--";

	public bool _timedMode = false;

	private int _totalWordsMade = 0;
	public int mLevelAdUse = 0;

    [Header("Challenge Mode")]
    public AudioClip mMusic;

    public TextMeshProUGUI mCurrentLevelLabel;

    public TextMeshProUGUI mTimeLeft;
    public GameObject mShopDlg;
    public GameObject mNoShopDlg;
    public GameObject mNeedFBConnectForShop;
    public GameObject mShopPleaseWait;
    /// <summary>
    /// Last tile on the current path; new tiles must lie within 1.5 world units of it.
    /// </summary>
    Tile lastTile;

    /// <summary>
    /// Tile selected just before lastTile. Touching it again during SELECTING backtracks one step.
    /// </summary>
    Tile beforeLastTile;
	public EnterYourNameDlg mNameInputDlg;

	public GameObject mGameOverBanner;

    public GameObject WatchAdWaiting;

	[HeaderAttribute("Buttons")]
    public GameObject mPauseDlg;
    public GameObject mStar;

	[HeaderAttribute("Game Over")]
    public GameObject mSkipLevelBtn;

    [HeaderAttribute("Intro Banner")]
    public GameObject mIntroBanner;
    public Image mIntroBannerBlack;
    public GameObject mIntroBannerGo;

	// TL stuff
	private ObscuredFloat _timeLeft = (ObscuredFloat)30.0f;
	private ObscuredFloat _maxTime = (ObscuredFloat)30.0f;
	/// <summary>
	/// Last frame's time, used to detect crossings of the 6-second warning line in either
	/// direction.
	/// </summary>
	private ObscuredFloat _oldTimeLeft = (ObscuredFloat)0f;
	/// <summary>
	/// Grows by 0.03 for each tile added to the drag list and is passed to DragHighlight, so a
	/// stack gets 0.03, 0.06, 0.09 and so on. AddToDragListUp resets it.
	/// </summary>
	private float _dragSpring = 0.0f;
	/// <summary>
	/// Last touch captured by IsLMB; GetMouseXY reads its position.
	/// </summary>
	private Touch _touchFinger;
	/// <summary>
	/// Voice-over cooldown. Update counts it down, and VOScore refuses to play while it is
	/// positive, then resets it to 5 seconds.
	/// </summary>
	private float _VOTimer = 0f;

	/// <summary>
	/// Accumulates TimeKeeper time while no touch is held in IDLE, once the base tiles have dropped
	/// and _startPlay is set.
	/// </summary>
	public float _idleTimer = 0f;
	public ObscuredInt _collectValue = (ObscuredInt)0;
	public ObscuredInt _collectMax = (ObscuredInt)0;
	/// <summary>
	/// Score from the previous Update, so a milestone counts only when the score crosses it, not
	/// while it stays above it.
	/// </summary>
	private int _oldScore;

	/// <summary>
	/// Ascending score milestones. Each one reached adds 30 seconds in Update.
	/// </summary>
	private ObscuredInt[] bonusSlots = new ObscuredInt[] { (ObscuredInt)200, (ObscuredInt)500, (ObscuredInt)1000,
															(ObscuredInt)2000, (ObscuredInt)4000, (ObscuredInt)6000,
															(ObscuredInt)8000, (ObscuredInt)10000, (ObscuredInt)15000,
															(ObscuredInt)20000, (ObscuredInt)30000, (ObscuredInt)50000,
															(ObscuredInt)100000, (ObscuredInt)500000, (ObscuredInt)1000000 };

	private ObscuredInt bonusIndex = 0;
    private bool _revealedBonus = false;
    public ObscuredInt mTargetScore = 0;

    /// <summary>
    /// Touch count seen by the last IsLMB call; zero means no active touch.
    /// </summary>
    private int _touchFingered = 0;
    /// <summary>
    /// True while the low-time loop plays, keeping start and stop calls paired.
    /// </summary>
    private bool _ticktok = false;

	/// <summary>
	/// World corners of mGameFrameArea, filled by InitPools.
	/// </summary>
	private Vector3[] corners = new Vector3[4];
	/// <summary>
	/// Pitch of the select sound. It rises by 0.2 per appended tile while below 2 and falls by 0.2
	/// per backtrack while above 1, and is reset to 1 when a path starts.
	/// </summary>
	private float selectFreq = 1f;

    public static VIPChallenge inst = null;
    
	/// <summary>
	/// Sets the static inst before any Start runs, so other components can reach this instance from
	/// their own Start.
	/// </summary>
	void Awake()
	{
		inst = this;
	}

    /// <summary>
    /// Clears RndNumbers.seed here; ShowIntroBanner then stalls until the seed becomes nonzero, so
    /// base tiles are not dropped before that value is set.
    /// </summary>
    IEnumerator Start()
    {
		RndNumbers.seed = 0;

		// Generates named sound effects from parameter strings. VIP_GO is played by
		// ShowIntroBanner.
		DRANORIX.Utils.GenerateSFX("ExtendTime", "7,.326,.1009,.1599,.2515,.4608,.6076,.6742,,-.3071,.03,-.1185,-.0245,.7596,.519,.5752,.6826,.326,.7548,.131,.5444,.0002,.0612,.0757,-.8775,.4755,-.1347,.1444,.0381,.8302,.7457,-.9665");
		DRANORIX.Utils.GenerateSFX("HintSound", "2,.383,,.1941,.034,.137,.3,.3897,,.1251,,,,,,,,,,,.4601,,.6955,,,1,,,,,,");
		DRANORIX.Utils.GenerateSFX("VIP_GO", "2,.46,,.019,,.411,.3,.336,,.1194,,,,,,,,,,,,,.6,,,1,,,,,,");

		yield return FaderController.inst.WaitForFade();

		// Registers a gate trigger for tile-added and word-submitted events. QuitToTitle,
		// RestartGame and QuitGame clear GateKeeper before leaving the scene.
		GateKeeper.inst.Add(new DropTilesTrigger(EVDB.TILE_ADDED, EVDB.WORD_SUBMITTED));

        mMusic = Resources.Load("Music/ChallengeLoop") as AudioClip;
        SoundManager.inst.PlayMusic(mMusic);
		InitPools();

		FaderController.inst.GoToClear();

		// A player with no display name must enter one before the intro banner. ShowNameInput
		// chains into ShowIntroBanner, so both paths end the same way.
		if (string.IsNullOrEmpty(DBM.res.displayName))
		{
			yield return StartCoroutine(ShowNameInput());
		}
		else
		{
			yield return StartCoroutine(ShowIntroBanner());
		}

		yield return StartCoroutine(AdManager.inst.ShowInterlevelAd());
        
		// In offline mode the base tiles are dropped here and _startPlay is set, which lets
		// UserInput run its idle timer.
		if (PlayfabManager.mRunningOffline)
		{
			StartCoroutine(DropBaseTiles());
            _startPlay = true;
		}

		// Starts input handling only after the intro, name prompt and interlevel ad have finished.
		InitCoroutines();

		// Resets the clock to 30 seconds at the end of setup, whatever the fields held before.
		_timeLeft = 30f;
		UpdateScoreText();
	}

	/// <summary>
	/// Guarded by _ticktok so repeated threshold crossings start the low-time loop only once.
	/// </summary>
	void PlayRunningOutMusic()
	{
		if (_ticktok)
			return;

		_ticktok = true;

		SoundManager.inst.PlayLoopSpecial(Resources.Load("Music/VIPTimeLow") as AudioClip);
	}

	void StopRunningOutMusic()
	{
		if (!_ticktok)
			return;

		SoundManager.inst.StopSpecial();
		_ticktok = false;
	}

	/// <summary>
	/// Arms the round. Setting _ready starts the countdown in Update, and _feedTiles is turned off.
	/// The event reports vipGamesPlayed before its post-increment, so the first game logs 0.
	/// </summary>
	void StartGame()
	{
		_feedTiles = false;
		_timedMode = true;
		_userInputEnabled = true;
		_ready = true;
		PlayfabManager.inst.WritePlayerEvent("VIPBattle", DRANORIX.Utils.Hash("games", DBM.res.vipGamesPlayed++));
	}

	/// <summary>
	/// Polls each frame until the name dialog deactivates itself, then continues into the intro
	/// banner.
	/// </summary>
	IEnumerator ShowNameInput()
	{
		mNameInputDlg.gameObject.SetActive(true);
		while (mNameInputDlg.gameObject.activeSelf)
			yield return null;

		yield return StartCoroutine(ShowIntroBanner());
	}

	IEnumerator ShowIntroBanner()
	{
		// Waits for the seed cleared in Start to become nonzero.
		while (RndNumbers.seed == 0)
			yield return null;

		// Input stays off while the base grid drops and the banner plays. StartGame turns it back
		// on for both the help path and the direct path.
		_userInputEnabled = false;
		StartCoroutine(DropBaseTiles());

		yield return TimeKeeper.Wait(2f);

		if (DBM.ShowChamps)
		{
			mChampsDlg.SetActive(true);
			while (mChampsDlg.activeSelf)
				yield return null;
			yield return TimeKeeper.Wait(1f);
		}

		mIntroBannerBlack.gameObject.SetActive(true);
		// Darkens the screen from transparent to 0.8 alpha over 0.25 seconds behind the banner.
		DOVirtual.Float(0f, .8f, .25f, (float val) =>
		{
			mIntroBannerBlack.color = new Color(0f, 0f, 0f, val);
		});

		mIntroBanner.SetActive(true);
		// Slides the banner in from x = -750 to 0, then later out to 740, where it is deactivated.
		DRANORIX.Utils.SetLX(mIntroBanner, -750f);
		mIntroBanner.transform.DOLocalMoveX(0f, .4f).SetEase(Ease.OutCubic);

		yield return TimeKeeper.Wait(1.5f);

		mIntroBannerGo.SetActive(true);
		SoundManager.inst.PlaySfx("VIP_GO");
		mIntroBannerGo.transform.localScale = Vector3.one * 0.5f;
		mIntroBannerGo.transform.DOScale(Vector3.one, .25f).SetEase(Ease.OutBounce);

		yield return TimeKeeper.Wait(1.5f);
		mIntroBanner.transform.DOLocalMoveX(740f, .4f).SetEase(Ease.OutCubic).OnComplete(() => { mIntroBanner.SetActive(false); });
		DOVirtual.Float(.8f, 0f, .25f, (float val) =>
		{
			mIntroBannerBlack.color = new Color(0f, 0f, 0f, val);
		}).OnComplete(() =>
		{
			mIntroBannerBlack.gameObject.SetActive(false);
		});

		yield return TimeKeeper.Wait(1f);

		// Let's check for vip help
		if (DBM.res.vipFirstTime)
		{
			// Clears the first-time flag before the help screen, so help is shown once. HelpScreen
			// calls StartGame after the dialog closes.
			DBM.res.vipFirstTime = false;
			StartCoroutine(HelpScreen());
		}
		else
		{
			StartGame();
			_userInputEnabled = true;
		}

		mGemDisplay.transform.DOLocalMoveX(188, .5f);
	}

	IEnumerator HelpScreen()
	{
		yield return TimeKeeper.Wait(.5f);
		SoundManager.inst.PlaySfx("GameOverPopup");
		mHelp1Dlg.SetActive(true);
		mHelp1Dlg.transform.GetChild(0).localScale = Vector3.one * 0.9f;
		mHelp1Dlg.transform.GetChild(0).DOScale(Vector3.one, .25f).SetEase(Ease.OutBounce);
		while (mHelp1Dlg.activeSelf)
			yield return null;

		SoundManager.inst.PlaySfx("NormalClick");
		StartGame();
	}

	public void ShowGameOver()
	{

	}

	/// <summary>
	/// Adds one second for every 10 points of the word, capped at 30. For example, 150 points gives
	/// 15 seconds and 400 points is capped to 30. The added time is eased in over about a third of
	/// a second, since t rises by three times the frame delta. _ready is cleared meanwhile, so
	/// Update's countdown and milestone checks pause until the final value is written.
	/// </summary>
	IEnumerator BoostTime(float amount)
	{
		_ready = false;
		amount /= 10f;
		if (amount > 30f) amount = 30f;

		ObscuredFloat oldTimeLeft = _timeLeft;
		float t = 0f;
		while (t < 1f)
		{
			_timeLeft = (ObscuredFloat)(Mathf.Lerp((float)oldTimeLeft, (float)oldTimeLeft + amount, t));
			mTimeLeft.text = ((int)(float)_timeLeft).ToString();
			yield return null;
			t += TimeKeeper.deltaTime * 3f;
		}

		_timeLeft = (ObscuredFloat)((float)oldTimeLeft + amount);
		mTimeLeft.text = ((int)(float)_timeLeft).ToString();

		_ready = true;
	}

	/// <summary>
	/// Counts the round clock down, awards score milestones, switches the low-time music at 6
	/// seconds, and refreshes the time label.
	/// </summary>
	public void Update()
	{
		_VOTimer -= Time.deltaTime;

		// Escape opens the pause dialog at any stage, even before the round is ready, and only
		// when it is not already showing.
		if (Input.GetKey(KeyCode.Escape))
		{
            PauseDlg dlg = DRANORIX.Utils.FindClass<PauseDlg>(true);
			if (!dlg.isActiveAndEnabled)
			{
				dlg.gameObject.SetActive(true);
				dlg.Init();
			}
		}

		if (!_ready)
			return;

		// Monitor timer
		_timeLeft -= TimeKeeper.deltaTime;
		// Clearing _ready first makes the end of round fire once; Update returns early on later
		// frames.
		if ((float)_timeLeft <= 0f)
		{
			_ready = false;
			ProcessEndOfLevel();
		}

		// When the score crosses the next milestone in bonusSlots, 30 seconds are added and the
		// index moves on. At most one milestone is awarded per frame. _oldScore is last frame's
		// score: CountUpScore changes _score after Update, and _oldScore is stored after this check.
		if (_oldScore < (int)bonusSlots[bonusIndex] && (int)_score >= (int)bonusSlots[bonusIndex])
		{
			// Bonus!
			SoundManager.inst.PlaySfx("VO_TimeExtended", .7f);
			_timeLeft += 30f;
			bonusIndex += 1;
		}
		_oldScore = (int)_score;

		// Do time run out sound
		if ((float)_oldTimeLeft > 6f && (float)_timeLeft <= 6f)
		{
			// Dropping through 6 seconds starts the low-time loop and ducks the music. A boost
			// that lifts the clock back above 6 reverses both.
			PlayRunningOutMusic();
			SoundManager.inst.DuckMusic();
		}
		else if ((float)_oldTimeLeft <= 6f && (float)_timeLeft > 6f)
		{
			StopRunningOutMusic();
			SoundManager.inst.UnDuckMusic();
		}

		_oldTimeLeft = _timeLeft;
		mTimeLeft.text = ((int)(float)_timeLeft).ToString();
	}

	/// <summary>
	/// Outside timed mode each word costs one second, with a small pulse on the time label. The
	/// word's score is parsed from its string form, and when it beats the stored best word score,
	/// both that score and the word are saved to DBM.res.
	/// </summary>
	public void SubmitWordData(Hashtable wordData)
	{
		if (!_timedMode)
		{
			_timeLeft--;
			this.mTimeLeft.transform.localScale = Vector3.one * 0.9f;
			this.mTimeLeft.transform.DOScale(Vector3.one, .25f).SetEase(Ease.OutBounce);
		}

		string currentWord = wordData[DBM.WORD_KEY].ToString();
		int wordScore = int.Parse(wordData[DBM.SCORE_KEY].ToString());

		if (DBM.res.highestWordScore < wordScore)
		{
            DBM.res.SetLongestWord(currentWord);
            DBM.res.SetHighestWordScore(wordScore);
		}
	}

	/// <summary>
	/// Arms wildcard mode. The next touch on a tile in IDLE only clears the mode and hides its help
	/// overlays, instead of starting a path.
	/// </summary>
	public void DropTile()
	{
		_shortTimer = _nextTileTimer;
		mWildcardMode = true;
	}

    public void ShowPauseDlg()
    {
        SoundManager.inst.PlaySfx("NormalClick");
        mPauseDlg.SetActive(true);
        mPauseDlg.GetComponent<PauseDlg>().Init();
    }

    /// <summary>
    /// Clears gate triggers, fades to black, and resumes TimeKeeper before loading the title scene.
    /// </summary>
    public void QuitToTitle()
    {
        SoundManager.inst.PlaySfx("NormalClick");
		GateKeeper.inst.Clear();
        FaderController.inst.GoToBlack(() =>
        { TimeKeeper.inst.ResumeTime(); SceneManager.LoadScene("TitleScene_mobile"); });
    }

    /// <summary>
    /// Opens the shop when the store module has initialised, and otherwise shows the no-shop
    /// dialog.
    /// </summary>
    public void OnOpenShopDlg()
    {
        if (UnityStoreModule.inst.IsInitialized())
        {
            mShopDlg.SetActive(true);
            mShopDlg.GetComponent<ShopDlg>().Init();
        }
        else
        {
			DRANORIX.Utils.ShowDlg(mNoShopDlg);
        }
    }

    /// <summary>
    /// Shows a wait overlay and starts the connect call after 0.5 seconds. Both results hide the
    /// overlay; success also closes the connect prompt and reopens the shop through OnOpenShopDlg.
    /// </summary>
    public void ShopFBConnect()
    {
        mShopPleaseWait.SetActive(true);

        SoundManager.inst.PlaySfx("NormalClick");
        PlayfabManager.inst.LogEventParams("fbconnect", "level", DBM.res.currentLevel);
        DRANORIX.Utils.WaitFor(0.5f, (object obj) =>
        {
            PlayfabManager.inst.FacebookConnect(true).Fail(() =>
            {
                PlayfabManager.inst.LogEventParams("fbconnect", "result", "failed");
                mShopPleaseWait.SetActive(false);
            }).Done((object o) =>
            {
                PlayfabManager.inst.LogEventParams("fbconnect", "result", "good");
                mShopPleaseWait.SetActive(false);
                mNeedFBConnectForShop.SetActive(false);
                OnOpenShopDlg();
            });
        });
    }

    /// <summary>
    /// Same exit path as QuitToTitle, but it also unducks the music and loads the LevelMode scene.
    /// </summary>
    public void RestartGame()
    {
        SoundManager.inst.PlaySfx("NormalClick");
		GateKeeper.inst.Clear();
        FaderController.inst.GoToBlack(() =>
        { TimeKeeper.inst.ResumeTime(); SoundManager.inst.UnDuckMusic(); SceneManager.LoadScene("LevelMode"); } );
      }

    public void QuitGame()
    {
		GateKeeper.inst.Clear();

        SoundManager.inst.PlaySfx("NormalClick");
		GateKeeper.inst.Clear();
        FaderController.inst.GoToBlack(() =>
        { TimeKeeper.inst.ResumeTime(); SceneManager.LoadScene("TitleScene_mobile"); });
      }

  /// <summary>
  /// Creates the pools: 500 tiles from StartPositions[0], 100 point sprites from the scene's
  /// SpacePointController, and 100 each of blue and gold chunks. It then makes one list per column
  /// in _rowList and seeds rndSlots with columns 0 to 6.
  /// </summary>
  public virtual void InitPools()
  {
    inst = this;
    pool.InitPool(GobPool.TYPES.TILE, StartPositions[0], 500, true);
    pool.InitPool(GobPool.TYPES.POINTS, DRANORIX.Utils.FindClass<SpacePointController>().gameObject, 100, true);
      pool.InitPool(GobPool.TYPES.BLUE_CHUNK, mBlueChunk, 100, true);
      pool.InitPool(GobPool.TYPES.GOLD_CHUNK, mGoldChunk, 100, true);

    _dragList = new List<ObGob>();

    for(int i = 0; i < 7; i++)
	    _rowList[i] = new List<Tile>();

	    mGameFrameArea.GetWorldCorners(corners);
	    for(int i = 0; i < 7; i++)
		    rndSlots.Add(i);

        longestWordThisGame = "--";

		UpdateScoreText();
    }

	public void InitCoroutines()
	{
		StartCoroutine(UserInput());
    	_monitorTileCount = true;
	}

  /// <summary>
  /// Returns the characters in reverse order, so "123" becomes "321".
  /// </summary>
  string reverseLevel(string oldLevel)
  {
    char[] charArray = oldLevel.ToCharArray();
    System.Array.Reverse(charArray);
    return new string(charArray);
  }

	public List<Tile> _tileList = new List<Tile>();
	/// <summary>
	/// Despite the name, each entry holds the tiles of one column. SpawnTile limits each to 7
	/// entries and KillTile removes from them.
	/// </summary>
	public List<Tile>[] _rowList = new List<Tile>[7];

  /// <summary>
  /// Returns null when the column already holds 7 tiles, so callers must check. Otherwise it takes
  /// a tile from the pool and records it in both _tileList and the column list.
  /// </summary>
  public GameObject SpawnTile(GobPool.TYPES theType, int column)
  {
    if(_rowList[column].Count >= 7)
	    return null;
    GameObject newGOB = pool.Spawn(theType);
    _tileList.Add(newGOB.GetComponent<Tile>());
    _rowList[column].Add(newGOB.GetComponent<Tile>());
    return newGOB;
  }

  /// <summary>
  /// Unregisters a tile from _tileList and from the first column list that contains it.
  /// </summary>
  public void KillTile(GameObject theTile)
  {
    _tileList.Remove(theTile.GetComponent<Tile>());
	    int i = 0;
	    for( i = 0; i < 7; i++)
	    {
	    	if(_rowList[i].Contains(theTile.GetComponent<Tile>()))
	    	{
	      		_rowList[i].Remove(theTile.GetComponent<Tile>());
	      		break;
	    	}
	    }
  }

	/// <summary>
	/// Waits one frame, then asks for 49 tiles in column order (i % 7). After every seventh tile it
	/// pauses 0.15 seconds and raises the spawn height by 50, so row k starts at the base height
	/// plus 50·k. Tiles on levels above 2 are set to gold. When all rows are placed it sets
	/// _baseTilesDropped and starts MonitorTileCount.
	/// </summary>
	public IEnumerator DropBaseTiles()
	{
		yield return null;
		_feedTiles = true;

		int colCount = StartPositions.Length;

		float yOfs = StartPositions[0].transform.localPosition.y;

		int lines = 0;
		for(int i = 0; i < 49; i++)
		{
			lines++;
			GameObject newTile = GetNewTile(i % 7);
			newTile.SetActive(true);
            if (DBM.res.currentLevel > 2)
            {
                if (newTile.GetComponent<LetterTile>() != null)
                {
                    newTile.GetComponent<LetterTile>().bUseGold = true;
                }
            }
			newTile.GetComponent<Tile>().LockXTo(StartPositions[i % 7].transform.localPosition.x);
			DRANORIX.Utils.SetLY(newTile, yOfs);

			if(lines == 7)
			{
				yield return TimeKeeper.Wait(0.15f);
				lines = 0;
				yOfs += 50f;
			}

		}


		_baseTilesDropped = true;
		StartCoroutine(MonitorTileCount());
	}

	void reshuffle(List<int> items)
	{
		// Each position is swapped with one taken from DRANORIX.Utils.RndRange(i, items.Count).
		for (var i = 0; i < items.Count; i++) {
			var tmp = items[i];
			var r = DRANORIX.Utils.RndRange(i, items.Count);
			items[i] = items[r];
			items[r] = tmp;
		}
	}

	/// <summary>
	/// Deals columns from a shuffled bag. When the bag is empty it is refilled with every column
	/// holding fewer than 7 tiles and then shuffled. It returns -1 when no column has room. A dealt
	/// column can still fill before use, in which case SpawnTile returns null.
	/// </summary>
	int GetRndSlot()
	{
		if(rndSlots.Count == 0)
		{
			int i;
			for(i = 0; i < 7; i++)
			{
				if(_rowList[i].Count < 7)
				    rndSlots.Add(i);
			}

			reshuffle(rndSlots);
		}

		if(rndSlots.Count == 0)
	    	return -1;

		int slot = rndSlots[0];
		rndSlots.RemoveAt(0);
		return slot;
	}

  /// <summary>
  /// Spawns a plain TILE into the column; bForceNormal does not affect the result.
  /// </summary>
  GameObject GetLevelTile(int column, bool bForceNormal = false)
  {
      return SpawnTile(GobPool.TYPES.TILE, column);
  }

  /// <summary>
  /// Fires TILE_ADDED before spawning, so the event is raised even when the column is full and null
  /// is returned. A spawned tile is Reset before it is handed back.
  /// </summary>
  public virtual GameObject GetNewTile(int column)
  {
		GateKeeper.inst.TriggerEvent(EVDB.TILE_ADDED);

		GameObject newGOB = null;
      
		newGOB = GetLevelTile(column);

		if (newGOB != null)
		{
			newGOB.GetComponent<Tile>().Reset();
		}

		return newGOB;
	}


  /// <summary>
  /// Drops a tile into a randomly dealt column, at ypos when given and otherwise at the spawn
  /// height. It returns null when no column has room or the spawn fails.
  /// </summary>
  public Tile DropATile(float? ypos)
  {
    int slot = GetRndSlot();
      if (slot < 0)
    {
      return null;
    }
      
    GameObject newGOB = GetNewTile(slot);
    if (newGOB == null) return null;
    newGOB.SetActive(true);
      if (DBM.res.currentLevel > 2)
      {
          if (newGOB.GetComponent<LetterTile>() != null)
          {
              newGOB.GetComponent<LetterTile>().bUseGold = true;
          }
      }
      newGOB.GetComponent<Tile>().Reset();
      newGOB.GetComponent<Tile>().LockXTo(StartPositions[slot].transform.localPosition.x);

    if(ypos != null)
      DRANORIX.Utils.SetLY(newGOB, (float)ypos);
    else
      DRANORIX.Utils.SetLY(newGOB, StartPositions[0].transform.localPosition.y);

    return newGOB.GetComponent<Tile>();
  }


  /// <summary>
  /// Matches the x position to a column within 5 units. For example, a column x plus 4 returns that
  /// column, while plus 6 returns -1 unless another column lies within range.
  /// </summary>
  public int GetColFromPos(Vector2 pos)
  {
    for(int i = 0; i < 7; i++)
    {
      if(Mathf.Abs(pos.x - StartPositions[i].transform.localPosition.x) < 5f)
        return i;

    }

    return -1;
  }

  /// <summary>
  /// Spawns a tile at a given local position; the column is found from its x through GetColFromPos.
  /// </summary>
  public GameObject SpawnTileAt(GobPool.TYPES theType,Vector2 position)
  {
    GameObject newGOB = SpawnTile(theType,GetColFromPos(position));
    newGOB.SetActive(true);
    newGOB.GetComponent<Tile>().Reset();
    newGOB.GetComponent<Tile>().LockXTo(position.x);
    DRANORIX.Utils.SetLY(newGOB, position.y);

    return newGOB;
  }

    /// <summary>
    /// Linear search by object over the drag list.
    /// </summary>
    public bool InDragList(GameObject obj)
	{
		foreach(ObGob og in _dragList)
		{
			if(og.obj == obj)
				return true;
		}

		return false;
	}

    /// <summary>
    /// Adds a tile once. The first entry keeps offset zero. Later entries snap to the first tile's
    /// x, optionally sit 66 units above the current top entry, and store their offset from the
    /// first tile. Making the body kinematic keeps physics from moving it until FixDragList
    /// restores it.
    /// </summary>
    public void AddToDragList(GameObject obj, bool bForceTop)
    {
        // First check if already exists
        if (InDragList(obj))
            return;

        Vector3 offset = obj.transform.localPosition;
        if(_dragList.Count > 0)
        {
            DRANORIX.Utils.SetLX(obj, _dragList[0].obj.transform.localPosition.x);

            if(bForceTop)
            {
                var topTile = _dragList[_dragList.Count - 1].obj;
                DRANORIX.Utils.SetLY(obj, topTile.transform.localPosition.y + 66f);
            }
            offset = _dragList[0].obj.transform.localPosition;
        }

        _dragList.Add(new ObGob(obj, obj.transform.localPosition - offset));
        obj.GetComponent<Tile>().UnlockX();

        obj.GetComponent<Tile>().DragHighlight(_dragSpring += 0.03f);

        obj.GetComponent<Rigidbody2D>().isKinematic = true;
    }

    /// <summary>
    /// Records every resting tile not being dragged, with its current local position, so LateUpdate
    /// can hold its x fixed while a drag is in progress. It reads CoreLoopBase.inst._tileList, not
    /// this class's list.
    /// </summary>
    private void AddNonMovableList()
    {
        foreach( Tile tile in CoreLoopBase.inst._tileList)
        {
            if(tile.IsFalling() == false && InDragList(tile.gameObject) == false)
            {
                _nonMoveableList.Add(new ObGob(tile.gameObject, tile.gameObject.transform.localPosition));
            }
        }
    }

    /// <summary>
    /// Starts a drag at obj and adds every resting tile in the same column above it (x within
    /// 0.05). Tiles are added in _tileList order, not by height. It then records the remaining
    /// resting tiles as non-movable.
    /// </summary>
    private void AddToDragListUp(GameObject obj)
    {
        _dragSpring = 0f;
        AddToDragList(obj, false);

        foreach(Tile tile in CoreLoopBase.inst._tileList)
        {
            if(tile.IsFalling() == false)
            {
                // Is it in the same column?
                if(Mathf.Abs(tile.transform.localPosition.x - obj.transform.localPosition.x) < 0.05f)
                {
                    if(tile.transform.localPosition.y > obj.transform.localPosition.y)
                        AddToDragList(tile.gameObject, false);
                    
                }
            }
        }

        AddNonMovableList();
    }

    /// <summary>
    /// Empties the word and hides the preview bubble.
    /// </summary>
    public void ClearWord()
    {
        CurrentWordStr = string.Empty;
        PreviewWordBkg.gameObject.SetActive(false);
    }

    /// <summary>
    /// Appends the letter and shows the wildcard-expanded word. The bubble is widened to the text's
    /// preferred width plus 50, and widened again 0.01 seconds later using the width measured then.
    /// A valid preview longer than two letters turns green and plays a pitch of 1 + (length - 3)/8,
    /// so 3 letters give 1 and 7 give 1.5. The bubble sits one world unit above the highest
    /// selected tile.
    /// </summary>
    public void AddWordLetter(string letter)
    {
        CurrentWordStr += letter;
        string realword = WordChecker.inst.ExpandWildCard(CurrentWordStr);
        PreviewWordValue.text = realword;
        PreviewWordValue.ForceMeshUpdate();

        Vector2 s = PreviewWordBkg.rectTransform.sizeDelta;
        s.x = PreviewWordValue.preferredWidth + 50f;
        PreviewWordBkg.rectTransform.sizeDelta = s;
        DRANORIX.Utils.WaitFor(0.01f, (object a) =>
        {
            s = PreviewWordBkg.rectTransform.sizeDelta;
            s.x = PreviewWordValue.preferredWidth + 50f;
            PreviewWordBkg.rectTransform.sizeDelta = s;
        });

        if (realword.Length > 2 && WordChecker.inst.IsValidWord(realword))
        {
            PreviewWordValue.color = Color.green;

            SoundManager.inst.PlaySfx("GoodWord", 1f, 1f + (CurrentWordStr.Length - 3) / 8f);
			PreviewWordValue.transform.localScale = Vector3.one;
			PreviewWordValue.transform.DOScale(Vector3.one * 1.2f, 0.5f).SetEase(Ease.OutElastic).OnComplete(() =>
            {
                PreviewWordValue.transform.DOScale(Vector3.one, 0.5f);
            });
		}
        else
        {
            PreviewWordValue.transform.localScale = Vector3.one;
            PreviewWordValue.color = Color.white;
        }

        float highestY = float.MinValue;

        foreach (GameObject theTile in _selectedTiles)
        {
            if (theTile.transform.position.y > highestY)
                highestY = theTile.transform.position.y;
        }

        DRANORIX.Utils.SetY(PreviewWordBkg.gameObject, highestY + 1f);

        PreviewWordBkg.gameObject.SetActive(true);
    }

    /// <summary>
    /// Drops the last raw letter, so CurrentWordStr must be non-empty. The SELECTING backtrack
    /// calls this only with at least two tiles on the path. It shows the same preview as
    /// AddWordLetter, without the pitch sound, and hides the bubble once the text is empty.
    /// </summary>
    public void RemoveWordLetter()
    {
        CurrentWordStr = CurrentWordStr.Substring(0, CurrentWordStr.Length-1);
        string realword = WordChecker.inst.ExpandWildCard(CurrentWordStr);
        PreviewWordValue.text = realword;
        PreviewWordValue.ForceMeshUpdate();

        Vector2 s = PreviewWordBkg.rectTransform.sizeDelta;
        s.x = PreviewWordValue.preferredWidth + 50f;
        PreviewWordBkg.rectTransform.sizeDelta = s;

        if (realword.Length > 2 && WordChecker.inst.IsValidWord(realword))
        {
            PreviewWordValue.color = Color.green;

			PreviewWordValue.transform.localScale = Vector3.one;
			PreviewWordValue.transform.DOScale(Vector3.one * 1.2f, 0.5f).SetEase(Ease.OutElastic).OnComplete(() =>
              {
                PreviewWordValue.transform.DOScale(Vector3.one, 0.5f);
            });
        }
        else
        {
            PreviewWordValue.transform.localScale = Vector3.one;
            PreviewWordValue.color = Color.white;
        }

        float highestY = float.MinValue;

        foreach (GameObject theTile in _selectedTiles)
        {
            if (theTile.transform.position.y > highestY)
                highestY = theTile.transform.position.y;
        }

        DRANORIX.Utils.SetY(PreviewWordBkg.gameObject, highestY + 1f);

        PreviewWordBkg.gameObject.SetActive(PreviewWordValue.text.Length > 0);
    }


    /// <summary>
    /// Ends a drag. It clears the non-movable list, finds the column marker nearest in x to the
    /// first dragged tile, locks every dragged tile to that column's x, returns their bodies to
    /// physics, and empties the drag list. With an empty drag list only the non-movable list is
    /// cleared.
    /// </summary>
    public void FixDragList()
    {
        _nonMoveableList.Clear();
        if(_dragList.Count < 1)
        return;

        float bestDist = float.MaxValue;
        GameObject bestCol = null;

        foreach(GameObject spot in StartPositions)
        {
            Vector2 spotPos = spot.transform.localPosition;
            spotPos.y = 0;
            Vector2 dragPos = _dragList[0].obj.transform.localPosition;
            dragPos.y = 0;

            if(Vector2.Distance(spotPos, dragPos) < bestDist)
            {
                bestDist = Vector2.Distance(spotPos, dragPos);
                bestCol = spot;    
            }
        }

        foreach(ObGob og in _dragList)
        {
            og.obj.GetComponent<Tile>().LockXTo(bestCol.transform.localPosition.x);
            og.obj.GetComponent<Rigidbody2D>().isKinematic = false;
        }

        _dragList.Clear();

    }
    
	/// <summary>
	/// Zero-pads the score to five digits, so 42 shows as "00042"; scores of five or more digits
	/// are shown unchanged.
	/// </summary>
	protected void UpdateScoreText()
	{
		string newNum = _score.ToString();

		if(newNum.Length < 5)
		{
			string pad = "00000".Substring(0, 5 - newNum.Length);
			mScore.text = pad + newNum;
		}
		else
			mScore.text = newNum;
	}

	/// <summary>
	/// For an object whose exact type is LetterTile (subclasses fail the GetType test), it spawns
	/// chunks in the tile's colour: 10 with eight times the horizontal velocity when tileType is 1,
	/// otherwise 5. The tile is then deactivated and true is returned in every case. Word scoring
	/// passes -1, giving 5 chunks.
	/// </summary>
	public virtual bool BlowUpTile(Tile theTile, int tileType)
	{
		bool consumed = false;
		if(theTile.GetType() == typeof(LetterTile))
		{
			int chunkCount = (tileType == 1) ? 10 : 5;
			switch(theTile.GetComponent<LetterTile>().mTileColor)
			{
			case NeedManager.NeedTypes.BLUE_TILE:
				for(int i = 0; i < chunkCount; i++)
				{
					GameObject e = pool.Spawn(GobPool.TYPES.BLUE_CHUNK);
					e.transform.position = theTile.transform.position;
					e.SetActive(true);
					if(tileType == 1)
						e.GetComponent<FakeGravity>().vel.x *= 8f;
				}
				break;
			case NeedManager.NeedTypes.GREEN_TILE:
				for(int i = 0; i < chunkCount; i++)
				{
					GameObject e = pool.Spawn(GobPool.TYPES.GREEN_CHUNK);
					e.transform.position = theTile.transform.position;
					if(tileType == 1)
						e.GetComponent<FakeGravity>().vel.x *= 8f;
					e.SetActive(true);
				}
				break;
			case NeedManager.NeedTypes.GOLD_TILE:
				for(int i = 0; i < chunkCount; i++)
				{
					GameObject e = pool.Spawn(GobPool.TYPES.GOLD_CHUNK);
					e.transform.position = theTile.transform.position;
					if(tileType == 1)
						e.GetComponent<FakeGravity>().vel.x *= 8f;
					e.SetActive(true);
				}
				break;
			case NeedManager.NeedTypes.PURPLE_TILE:
				for(int i = 0; i < chunkCount; i++)
				{
					GameObject e = pool.Spawn(GobPool.TYPES.PURPLE_CHUNK);
					e.transform.position = theTile.transform.position;
					if(tileType == 1)
						e.GetComponent<FakeGravity>().vel.x *= 8f;
					e.SetActive(true);
				}
				break;
			}
		}

		theTile.gameObject.SetActive(false);
		consumed = true;

		return consumed;
	}

	/// <summary>
	/// Adds 3 to _nextTileTimer, the value DropTile copies into _shortTimer.
	/// </summary>
	protected void SlowDownTimer()
	{
		_nextTileTimer += 3f;
	}

  /// <summary>
  /// Shows a hit effect and a floating score label at pos. The label grows from 0.3 to full size
  /// over 0.5 seconds, waits 0.5, shrinks over 0.5 and is destroyed, while rising 0.5 world units
  /// over 1.5 seconds.
  /// </summary>
  void ShowMiniScore(Vector3 pos, int score)
  {
    GameObject go = DRANORIX.Utils.DuplicateGOB(mWordEffect1);
    go.SetActive(true);
        go.transform.position = pos;
        GameObject newMini = DRANORIX.Utils.DuplicateGOB(mMiniScoreText.gameObject);
        newMini.SetActive(true);
        newMini.GetComponent<TextMeshProUGUI>().text = DRANORIX.Utils.FormatThousands(score);
        newMini.transform.localScale = Vector3.one * 0.3f;
        newMini.transform.position = pos;
        newMini.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutElastic).OnComplete(() =>
        {
            newMini.transform.DOScale(Vector3.zero, 0.5f).SetDelay(0.5f).OnComplete(() =>
            {
                Destroy(newMini);
            });
        });
        newMini.transform.DOMoveY(pos.y + 0.5f, 1.5f);
  }

    /// <summary>
    /// Triggers the voice-over by letter count, adds to the lifetime total, and launches min(32,
    /// score) point sprites from the average tile position: 12 points give 12 sprites and 150 give
    /// 32. The first sprite to arrive restarts CountUpScore; a score of 0 launches none and starts
    /// no count-up. The caller has already added the score to _finalScore.
    /// </summary>
    void DisplayWordScore(int score, List<Vector3> tilePosList)
    {
        StartCoroutine(VOScore(tilePosList.Count));
        DBM.res.IncTotalScore(score);
        _totalWordsMade++;

        Vector3 startPos = Vector3.zero;
        for (int i = 0; i < tilePosList.Count; i++)
        {
            startPos += tilePosList[i];
        }
        startPos /= tilePosList.Count;
        startPos.z = 0;

        ShowMiniScore(startPos, score);
        bool bDoOnce = true;
        for (int i = 0; i < Mathf.Min(32, score); i++){
            GameObject newSpacePnt = pool.Spawn(GobPool.TYPES.POINTS);
            newSpacePnt.SetActive(true);
            newSpacePnt.GetComponent<SpacePointController>().Init();
            newSpacePnt.GetComponent<SpacePointController>().DoMoveXY(startPos, mScore.transform.position, CredCurve, delegate{
                if(bDoOnce) 
                {
                    if(_scoreCR != null)
                        StopCoroutine(_scoreCR);

                    StartCoroutine(_scoreCR = CountUpScore(score));
                    bDoOnce = false;
                }
            });
        }
    }

    /// <summary>
    /// Unlike DisplayWordScore, this adds the score to _finalScore itself and feeds
    /// StarBonusController. Every arriving sprite pulses the score label, and the first one
    /// restarts the count-up.
    /// </summary>
    void DisplayBonusScore(int score, List<Vector3> tilePosList)
    {
        DBM.res.IncTotalScore(score);
        _finalScore += score;
        StarBonusController.inst.AddScore(score);
        CheckforStarBonusReveal();


        Vector3 startPos = Vector3.zero;
        for (int i = 0; i < tilePosList.Count; i++)
        {
            startPos += tilePosList[i];
        }
        startPos /= tilePosList.Count;
        startPos.z = 0;

        bool bDoOnce = true;
        for (int i = 0; i < Mathf.Min(32, score); i++)
        {
            GameObject newSpacePnt = pool.Spawn(GobPool.TYPES.POINTS);
            newSpacePnt.SetActive(true);
            newSpacePnt.GetComponent<SpacePointController>().Init();
            newSpacePnt.GetComponent<SpacePointController>().DoMoveXY(startPos, mScore.transform.position, CredCurve, delegate {
                                        mScore.transform.localScale = Vector3.one * .9f;
                        mScore.transform.DOScale(Vector3.one, .25f).SetEase(Ease.OutBounce);
                if (bDoOnce)
                {
                    if (_scoreCR != null)
                        StopCoroutine(_scoreCR);

                    StartCoroutine(_scoreCR = CountUpScore(score));
                    bDoOnce = false;
                }
            });
        }
    }

    /// <summary>
    /// Plays nothing during the 5-second cooldown or for words under 5 letters. After a 0.25-second
    /// delay it starts the cooldown and picks one of two lines at even odds: an outstanding or
    /// brilliant line for 6 or more letters, a good or excellent line for exactly 5.
    /// </summary>
    IEnumerator VOScore(int letters)
    {
        if (_VOTimer > 0f)
        {
            yield break;
        }
        if (letters < 5)
            yield break;

        yield return TimeKeeper.Wait(0.25f);
        _VOTimer = 5f;
        if (letters > 5){
            if (DRANORIX.Utils.Chance(50))
            {
                SoundManager.inst.PlaySfx("Outstanding", .7f);
                SoundManager.inst.PlaySfx("Outstanding", .7f);
                mVOText.text = "OUTSTANDING";

            }
            else
            {
                SoundManager.inst.PlaySfx("Brilliant", .7f);
                SoundManager.inst.PlaySfx("Brilliant", .7f);
                mVOText.text = "BRILLIANT";
            }
        }
        else
        {
            if (DRANORIX.Utils.Chance(50))
            {
                SoundManager.inst.PlaySfx("Good", .7f);
                SoundManager.inst.PlaySfx("Good", .7f);
                mVOText.text = "GOOD";
            }
            else
            {
                SoundManager.inst.PlaySfx("Excellent", .7f);
                SoundManager.inst.PlaySfx("Excellent", .7f);
                mVOText.text = "EXCELLENT";
            }
        }
    }

    /// <summary>
    /// Eases the displayed score toward _finalScore over 0.75 seconds, then snaps to it. For
    /// example, from 100 toward 250 it shows about 175 halfway through. Because the target is
    /// _finalScore, a restarted count includes every word banked so far.
    /// </summary>
    private IEnumerator CountUpScore(int score)
    {
        int startScore = _score;
        int endScore = _finalScore;

        float t = 0f;
        while (t < 0.75f)
        {
            _score = (int)Mathf.Lerp(startScore, endScore, t / 0.75f);
            UpdateScoreText();
            yield return null;
            t += TimeKeeper.deltaTime;
        }

        _score = endScore;
        UpdateScoreText();
    }

    /// <summary>
    /// Slides the object's x to newpos.x over about 1/8 second while keeping its starting y and z.
    /// It then locks the tile to the column matching its final local position.
    /// </summary>
    private IEnumerator MoveTo(GameObject gob, Vector3 newpos)
    {
        Vector3 startPos = gob.transform.position;
        float startX = startPos.x;
        float endPos = newpos.x;
        float t = 0f;
        while( t < 2f)
        {
            bool bDone = false;
            if (t > 1f)
            {
                t = 1f;
                bDone = true;
            }

            startPos.x = Mathf.Lerp(startX, endPos, t);
            gob.transform.position = startPos;

            if (bDone)
            {
                break;
            }

            yield return null;
            t += TimeKeeper.deltaTime * 8f;
        }



        Tile tile = gob.GetComponent<Tile>();
        tile.LockXTo(StartPositions[GetColFromPos(gob.transform.localPosition)].transform.localPosition.x);
    }

    /// <summary>
    /// Refills the grid. After one second it checks every 0.1 seconds, skipping rounds until the
    /// base grid is down, monitoring is enabled, and no non-blocker tile is falling. Each column is
    /// then probed downward from its top spot in seven steps of 0.829 world units. Each empty probe
    /// requests a tile, stacked upward from the spawn height by 66, and the first occupied probe
    /// ends that column. For example, two free positions at the top of a column yield tiles at the
    /// base height and the base height plus 66.
    /// </summary>
    private IEnumerator MonitorTileCount()
    {
        yield return TimeKeeper.Wait(1f);
        while (true)
        {
            yield return new WaitForSeconds(.1f);
            if(_baseTilesDropped == false || _monitorTileCount == false)
                continue;

            bool bStillFalling = false;
            foreach(Tile tt in _tileList)
            {
                if(tt.isBlocker)
                    continue;
                if(tt.IsFalling())
                {
                    bStillFalling = true;
                    break;
                }
            }

            if(bStillFalling)
                continue;

            // Nothing is falling
            // Find column full
            int lmask = ~(1 << LayerMask.NameToLayer("SELECT"));
            // The layer mask excludes the SELECT layer, so the probes hit tile bodies rather than
            // their selection colliders.
            bool bAddedTile = false;
            for(int i = 0; i < mTopSpots.Length; ++i)
            {
                GameObject spot = mTopSpots[i];

                float ypos = StartPositions[0].transform.localPosition.y;
                for(int j=0;j < 7; ++j)
                {
                    RaycastHit2D hit = Physics2D.Raycast(new Vector2(spot.transform.position.x, spot.transform.position.y - (j * 0.829f)), Vector2.zero, Mathf.Infinity, lmask);
                    if(hit.collider == null)
                    {
                        GameObject newGOB = GetNewTile(i);
                        if(newGOB != null)
                        {
                            newGOB.SetActive(true);

                            Tile newTile = newGOB.GetComponent<Tile>();
                            if(newTile)
                            {
                                DRANORIX.Utils.SetLY(newTile.gameObject, ypos);
                                newTile.LockXTo(StartPositions[i].transform.localPosition.x);

                                ypos += 66f;
                                bAddedTile = true;
                            }
                       }
                    }
                    else
                        break;
                    
                }
            }
        }
    }

    public void ReturnUserControl()
    {
        _userInputEnabled = true;
    }

    /// <summary>
    /// Accepts every tile for any select mode.
    /// </summary>
    bool IsLetterOK(Tile theTile, int selectMode)
    {
        return true;
    }

    /// <summary>
    /// Empty hook that UnDrag calls before settling the drag list.
    /// </summary>
    public virtual void OnTilesDragged()
    {
    }

    /// <summary>
    /// Points tile1's arrow toward tile2, with indices running clockwise from up: 0 up, 1 up-right,
    /// 2 right, 3 down-right, 4 down, 5 down-left, 6 left, 7 up-left. Offsets under 5 units count
    /// as zero, so dx = -70 and dy = 3 gives 6. tile2's arrow is always cleared, even when tile1 is
    /// null.
    /// </summary>
    public void LinkTilesWithArrow(Tile tile1, Tile tile2)
    {
        if (tile1 != null)
        {
            float x = tile2.transform.localPosition.x - tile1.transform.localPosition.x;
            float y = tile2.transform.localPosition.y - tile1.transform.localPosition.y;

            if (Mathf.Abs(x) < 5f)
                x = 0f;

            if (Mathf.Abs(y) < 5f)
                y = 0f;

			if (Mathf.Abs(x) < Mathf.Epsilon)
			{
				if (y > 0)
				{
					tile1.ShowArrow(0, mArrowOverlay);
				}
				else if (y < 0)
				{
					tile1.ShowArrow(4, mArrowOverlay);
				}
			}
			else if (x < 0)
			{
				if (Mathf.Abs(y) < Mathf.Epsilon)
				{
					tile1.ShowArrow(6, mArrowOverlay);
				}
				else if (y > 0)
				{
					tile1.ShowArrow(7, mArrowOverlay);
				}
				else if (y < 0)
				{
					tile1.ShowArrow(5, mArrowOverlay);
				}
			}
			else if (x > 0)
			{
				if (Mathf.Abs(y) < Mathf.Epsilon)
				{
					tile1.ShowArrow(2, mArrowOverlay);
				}
				else if (y > 0)
				{
					tile1.ShowArrow(1, mArrowOverlay);
				}
				else if (y < 0)
				{
					tile1.ShowArrow(3, mArrowOverlay);
				}
			}
		}

		tile2.ShowArrow(-1, null);
	}


	/// <summary>
	/// Runs the drag hook, settles the dragged tiles, returns to IDLE, shortens _nextTileTimer by
	/// 0.05 down to a floor of 1, and unselects every tile.
	/// </summary>
	private void UnDrag()
	{
        OnTilesDragged();
		FixDragList();
		_dragState = DragState.IDLE;
		_nextTileTimer -= .05f;
		if (_nextTileTimer < 1f)
			_nextTileTimer = 1f;

		foreach (Tile tile in CoreLoopBase.inst._tileList)
			tile.UnSelect(true);
	}

	/// <summary>
	/// Reports whether a touch is held, reading touch input only. After a stored touch has ended it
	/// returns false once and resets, even if touches remain. Otherwise it stores the newest touch.
	/// With input disabled it returns false without changing the stored touch.
	/// </summary>
	bool IsLMB()
	{
		if(_userInputEnabled == false)
			return false;

		if(Input.touchCount > 0)
		{
			if(_touchFingered > 0 && _touchFinger.phase == TouchPhase.Ended)
			{
				_touchFingered = 0;
				return false;
			}
			_touchFingered = Input.touchCount;
			_touchFinger = Input.GetTouch(Input.touchCount-1);
			return true;
		}

		_touchFingered = 0;
		return false;
	}

	/// <summary>
	/// Screen position of the stored touch, or zero when no touch is recorded.
	/// </summary>
	Vector3 GetMouseXY()
	{
		if(_touchFingered > 0)
			return _touchFinger.position;

		return Vector3.zero;
	}

	/// <summary>
	/// Advances the selection state machine once per frame for the rest of the scene.
	/// </summary>
	IEnumerator UserInput()
	{
		Vector3 _initDrag = Vector3.zero;
		while(true)
		{
			switch (_dragState)
			{
			case DragState.IDLE:
				if (IsLMB())
				{
					Vector3 worldTouch = Camera.main.ScreenToWorldPoint(GetMouseXY());
					int layerMask = 1 << LayerMask.NameToLayer("MASK");
					RaycastHit2D maskhit = Physics2D.Raycast(new Vector2(worldTouch.x, worldTouch.y), Vector2.zero, Mathf.Infinity, layerMask);

					layerMask = ~(1 << LayerMask.NameToLayer("SELECT"));
					RaycastHit2D hit = Physics2D.Raycast(new Vector2(worldTouch.x, worldTouch.y), Vector2.zero, Mathf.Infinity, layerMask);

					if (maskhit.collider == null && hit.collider != null && hit.collider.gameObject.tag == "DTile")
					{
                        Tile firstTile = hit.collider.gameObject.GetComponent<Tile>();
                        if (firstTile.touchable == true)
                        {
                            if( mWildcardMode)
                            {
                                mWildcardMode = false;
                                ChallengeGameCode.gameCodeInst.mWildcardHelp.SetActive(false);
                                ChallengeGameCode.gameCodeInst.mWildcardOverlay.SetActive(false);
                                // Leaves the switch so this touch only dismisses wildcard mode.
                                break;
                            }

                            _dragState = DragState.WAITING;
                            _startTile = hit.collider.gameObject;
                            _dragStart = worldTouch;
                        }
					}
				}
				else if(_baseTilesDropped && _startPlay)
				{
					_idleTimer += TimeKeeper.deltaTime;
				}
				break;
			// Promotes to SELECTING once the finger moves more than 0.1 world units from where it
			// landed, selecting the starting tile. Lifting the finger before that returns to IDLE
			// with nothing selected.
			case DragState.WAITING:
				if (IsLMB())
				{
					Vector3 worldTouch = Camera.main.ScreenToWorldPoint(GetMouseXY());
					if (IsLetterOK(_startTile.GetComponent<Tile>(), 1) && Vector3.Distance(_dragStart, worldTouch) > 0.1f)
					{
						_dragState = DragState.SELECTING;

						SoundManager.inst.PlaySfx("SelectTile");
						_startTile.GetComponent<Tile>().Select();
						_selectedTiles.Add(_startTile);
						AddWordLetter(_startTile.GetComponent<Tile>().GetLetter());
						lastTile = _startTile.GetComponent<Tile>();
						selectFreq = 1f;
					}
				}
				else
				{
					_dragState = DragState.IDLE;
				}
				break;
            // Walks from _dragStart toward the finger in steps of 0.2 world units, probing the
            // SELECT layer at each step, so a finger 1 unit away is covered in about five probes.
            // The walk stops after 100 steps or once more than 10 probes miss.
            case DragState.SELECTING:
				if (IsLMB())
				{
					Vector3 worldTouch = Camera.main.ScreenToWorldPoint(GetMouseXY());
                    Vector3 startPos = _dragStart;
                    int missCount = 0;
                    Vector3 unitV = (worldTouch- startPos).normalized / 5f;
                    int bail = 0;
                    while (Vector3.Distance(startPos, worldTouch) > 0.1f)
                    {
                        bail += 1;
                        if (bail > 100)
                            break;

                        int layerMask = 1 << LayerMask.NameToLayer("MASK");
                        RaycastHit2D maskhit = Physics2D.Raycast(new Vector2(startPos.x, startPos.y), Vector2.zero, Mathf.Infinity, layerMask);

                        layerMask = 1 << LayerMask.NameToLayer("SELECT");
                        RaycastHit2D hit = Physics2D.Raycast(new Vector2(startPos.x, startPos.y), Vector2.zero, Mathf.Infinity, layerMask);

                        if (hit.collider != null && maskhit.collider == null)
                        {
                            if (hit.collider.gameObject.tag == "DTile")
                            {
                                // Get the parent Tile
                                Tile theTile = hit.collider.transform.parent.gameObject.GetComponent<Tile>();
                                // The Tile component sits on the parent of the SELECT collider.
                                // Re-touching the current last tile does nothing.
                                if (theTile != lastTile)
                                {
                                    // Backtracking to the tile before last removes the last letter
                                    // and tile, clears their arrows, and rebuilds lastTile and
                                    // beforeLastTile from the shortened path.
                                    if (theTile == beforeLastTile)
                                    {
                                        if (selectFreq > 1f)
                                            selectFreq -= 0.2f;
                                        SoundManager.inst.PlaySfx("SelectTile", 1f, selectFreq);

                                        RemoveWordLetter();
                                        Tile lastDTile = _selectedTiles[_selectedTiles.Count - 1].GetComponent<Tile>();
                                        lastDTile.UnSelect(true);
                                        lastDTile.ShowArrow(-1, null);
                                        _selectedTiles.Remove(lastDTile.gameObject);
                                        lastTile = _selectedTiles[_selectedTiles.Count - 1].GetComponent<Tile>();
                                        lastTile.ShowArrow(-1, null);
                                        beforeLastTile = _selectedTiles.Count > 1 ? _selectedTiles[_selectedTiles.Count - 2].GetComponent<Tile>() : null;
                                        _dragStart = worldTouch;
                                    }
                                    else  if (!theTile.IsSelected())
                                    {
                                        // Append it to current
                                        string letter = theTile.GetLetter();

                                        // A "-" letter sets missCount to 100, which ends the walk.
                                        // Other letters are appended only when the tile lies
                                        // within 1.5 world units of lastTile, which keeps the path
                                        // to neighbouring tiles. _dragStart then moves to the
                                        // finger.
                                        if (letter != "-")
                                        {
                                            if (IsLetterOK(theTile, 1) && Vector3.Distance(theTile.transform.position, lastTile.transform.position) < 1.5f)
                                            {
                                                SoundManager.inst.PlaySfx("SelectTile", 1f, selectFreq);
                                                if (selectFreq < 2f)
                                                    selectFreq += 0.2f;

                                                theTile.Select();
                                                LinkTilesWithArrow(lastTile, theTile);
                                                _selectedTiles.Add(theTile.gameObject);
                                                // Update the CurrentWord
                                                AddWordLetter(letter);
                                                beforeLastTile = lastTile;
                                                lastTile = theTile;
                                                _dragStart = worldTouch;
                                            }
                                        }
                                        else
                                            missCount = 100;
                                    }
                                }
                            }
                            else
                            {
                                missCount++;
                            }
                        }
                        else
                        {
                            missCount++;
                        }

                        startPos += unitV;
                        if (missCount > 10)
                            break;
                    }
                }
                else
				{
					// see if we validate a word

					if (CurrentWordStr.Length > 2)
					{
                        // Each tile is worth its score plus score × gold × 3, so worth 2 with gold
                        // 1 gives 8. The sum is multiplied by the number of tiles blown up: tiles
                        // worth 2, 3 and 8 give 13 × 3 = 39. Above 20 points the word also adds
                        // time through BoostTime, 3.9 seconds in that example.
                        bool bValid = WordChecker.inst.IsValidWord(CurrentWordStr);
                        if (bValid)
                        {
                            SoundManager.inst.PlaySfx("MadeWord");

                            int miniScore = 0;
                            if (CurrentWordStr.Length > longestWordThisGame.Length)
                            {
                                longestWordThisGame = CurrentWordStr;
                            }
                            Hashtable wordData = new Hashtable();
                            wordData.Add(DBM.WORD_KEY, CurrentWordStr);
                            int letterIndex = 0;
                            Vector3 powLoc = Vector3.zero;
                            int effectCount = 0;

                            List<Vector3> tilePosList = new List<Vector3>();
                            foreach (GameObject tile in _selectedTiles)
                            {
                                int tileWorth = tile.GetComponent<Tile>().GetScore();
                                tileWorth += tileWorth * tile.GetComponent<Tile>().GetGold() * 3;

                                if (BlowUpTile(tile.GetComponent<Tile>(), -1))
                                {
                                    miniScore += tileWorth;
                                    effectCount += 1;
                                }
                                powLoc += tile.transform.localPosition;
                                tile.GetComponent<Tile>().UnSelect(true);

                                tilePosList.Add(tile.transform.position);
                                letterIndex++;
                            }

                            miniScore *= effectCount;
                            powLoc /= _selectedTiles.Count;
                            wordData.Add(DBM.SCORE_KEY, miniScore);

                            _finalScore += miniScore;
                            DisplayWordScore(miniScore, tilePosList);
                            if (miniScore > 20)
                                StartCoroutine(BoostTime(miniScore));

                            SubmitWordData(wordData);

							GateKeeper.inst.TriggerEvent(EVDB.WORD_SUBMITTED);
                        }
                        else
                        {
                            SoundManager.inst.PlaySfx("BadWord");
                        }
                    }
					// Cleanup runs on every release, including words that are too short or
					// invalid, and clears selection and arrows on all tiles.
					ClearWord();
					foreach (Tile tile in _tileList)
					{
						tile.UnSelect(true);
						tile.ShowArrow(-1, null);
					}

					lastTile = beforeLastTile = null;

					_selectedTiles.Clear();
					_dragState = DragState.IDLE;
					_startTile = null;
				}
				break;
			}

		yield return null;

		}
	}

    

    /// <summary>
    /// Runs its reveal branch at most once, guarded by _revealedBonus, and only when
    /// ObjectiveReached returns true.
    /// </summary>
    public void CheckforStarBonusReveal()
    {
        if (_revealedBonus)
            return;

        if(ObjectiveReached())
        {
            _revealedBonus = true;
            // Start up the reveal!
            GameObject goStar = StarBonusController.inst.gameObject;

        }

    }

    /// <summary>
    /// Locks input. After 0.5 seconds it shows the time-up intro and stops the low-time loop, ducks
    /// the music 0.5 seconds later, and opens the result dialog 1.5 seconds after the intro. The
    /// dialog gets the displayed _score, which can still trail _finalScore while a count-up runs.
    /// </summary>
    public void DoOutOfMoves()
    {
        _userInputEnabled = false;
        DRANORIX.Utils.WaitFor(0.5f, (object a) => {
            mTimeUpIntro.SetActive(true);
            SoundManager.inst.PlaySfx("OutOfWords");
            SoundManager.inst.StopSpecial();
            DRANORIX.Utils.WaitFor(0.5f, (object obj) =>
            {
                SoundManager.inst.DuckMusic();
            });
            DRANORIX.Utils.WaitFor(1.5f, (object b) => {
                mOutOfMovesDlg.SetActive(true);
                mOutOfMovesDlg.GetComponent<VIPTimeUp>().Init((int)_score, _bestScore);
            });
        });
    }

    bool ObjectiveReached()
    {
        return false;
    }

    /// <summary>
    /// Guarded by mCheckedEOL so the end of round starts once. Banner ads are hidden first when
    /// enabled.
    /// </summary>
    public void ProcessEndOfLevel()
    {
        if (mCheckedEOL)
            return;
        mCheckedEOL = true;


        if ((bool)AdManager.inst.mDoIntroBanners)
        {
            AdManager.inst.HideBanner();
        }

        DoOutOfMoves();
    }

    /// <summary>
    /// Runs once. It stops the clock, input and tile feed without showing any dialog.
    /// </summary>
    public void DoCompletedLevel()
    {
        if (_completedCalled)
            return;
        _completedCalled = true;

        _ready = false;
        _userInputEnabled = false;
        _feedTiles = false;
  }

    /// <summary>
    /// While in DRAGGING, pins each non-movable tile's x to its recorded value after the frame's
    /// updates have run.
    /// </summary>
    private void LateUpdate()
    {
        if (_dragState == DragState.DRAGGING)
        {
            foreach (ObGob og in _nonMoveableList)
            {
                DRANORIX.Utils.SetLX(og.obj, og.vOfs.x);
            }
        }
    }


    public class DropTilesTrigger : GateTrigger
    {
        public DropTilesTrigger(params string[] args) : base(args)
        {
        }

        /// <summary>
        /// Returns false for TILE_ADDED, for WORD_SUBMITTED and for any other event name.
        /// </summary>
        public override bool CheckState(string eventName)
        {
            switch (eventName)
            {
                case EVDB.TILE_ADDED:
                case EVDB.WORD_SUBMITTED:
                    return false;
            }
            return false;
        }

    }
}
