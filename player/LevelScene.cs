// The Level scene, built in code as its scene file would hold it: the game code (ChallengeGameCode with
// its ChallengeLUACode), the board and its tile prefabs, the HUD and the dialogs the game code opens.
using UnityEngine;
using UnityEngine.UI;
using B = Build;

/// <summary>
/// Builds the level scene in code. The camera, letter generator and word checker come first. One
/// GameCode object then holds both ChallengeGameCode and ChallengeLUACode, and the helpers assign
/// the first one's fields in turn: HUD elements, the tile frame and special-tile prefabs, the
/// dialogs and the tutorial screens. Most of what the helpers create starts inactive, as dialogs
/// and templates the game code activates later. Build.Fill runs once on each of the two components
/// after all helpers, so it only supplies placeholders for fields no helper set.
/// </summary>
public static class LevelScene
{
	public static void Build()
	{
		Board.MainCamera();
		B.Add<LetterGenerator>("LetterGenerator");
		B.Add<WordChecker>("WordChecker").WordPairs = Board.WordLists();
		// Unlike the challenge scene, the marker is left hidden here.
		Board.PointMarker(null);

		var game = B.Obj("GameCode");
		var code = game.AddComponent<ChallengeGameCode>();
		// Both game components share one GameObject, which is how Build fetches ChallengeLUACode
		// back with GetComponent for its own Fill.
		game.AddComponent<ChallengeLUACode>();
		Hud(code);
		BoardObjects(code);
		Dialogs(code);
		Tutorials(code, B.Obj("Tutorials").transform);
		// Fill must follow all four helpers: run first, it would create placeholder children for
		// fields the helpers then overwrite, leaving those children behind in the hierarchy.
		B.Fill(code);
		B.Fill(game.GetComponent<ChallengeLUACode>());
	}

	static void BoardObjects(ChallengeGameCode code)
	{
		var prefabs = B.Obj("Prefabs").transform;
		// As in the challenge scene, Columns reparents this tile under the tiles' root as column
		// 0's start, so Prefabs is left empty; the special tiles below go directly under the root.
		var frame = Board.Columns(null, Board.LetterTilePrefab("Tile", prefabs).gameObject);
		var root = frame.root.transform;
		code.mTilesRoot = frame.root;
		code.StartPositions = frame.starts;
		code.mTopSpots = frame.tops;
		code.mBottomRail = frame.rail;
		// Each special tile is an inactive prefab under the root, built by Board.SpecialTile for
		// its pool type.
		code.RockTile = Board.SpecialTile(GobPool.TYPES.ROCK_TILE, root);
		code.WildcardTile = Board.SpecialTile(GobPool.TYPES.WILDCARD_TILE, root);
		code.JellyTile = Board.SpecialTile(GobPool.TYPES.JELLY_TILE, root);
		code.FrozenTile = Board.SpecialTile(GobPool.TYPES.FROZEN_TILE, root);
		code.BalloonTile = Board.SpecialTile(GobPool.TYPES.JELLY_BOMB, root);
		code.Toy1Tile = Board.SpecialTile(GobPool.TYPES.TOY1_TILE, root);
		code.BlockerTile = Board.SpecialTile(GobPool.TYPES.BLOCKER_TILE, root);
		code.SolidTile = Board.SpecialTile(GobPool.TYPES.SOLID_TILE, root);
		code.TeslaTile = Board.SpecialTile(GobPool.TYPES.TESLA_TILE, root);
		code.Bomb1Tile = Board.SpecialTile(GobPool.TYPES.BOMB1_TILE, root);
		// The thrust is built first, hidden under the root, and passed in, so the rocket prefab's
		// Thrust points at it rather than at a child of the tile.
		code.RocketTile = Board.SpecialTile(GobPool.TYPES.ROCKET_TILE, root, Board.RocketThrust(root));
		// A one-element array: a single blob template.
		code.JellyBlob = new[] { Board.Chunk("JellyBlob", root) };
		code.mBlueChunk = Board.Chunk("BlueChunk", root);
		code.mGoldChunk = Board.Chunk("GoldChunk", root);
		code.mGreenChunk = Board.Chunk("GreenChunk", root);
		code.mPurpleChunk = Board.Chunk("PurpleChunk", root);
		code.TeslaExplode = B.Add<ParticleSystem>("TeslaExplode", root).gameObject;
		code.By2MatchExplode = B.Add<ParticleSystem>("By2MatchExplode", root).gameObject;
		// Both particle objects are hidden once built; the zap objects below stay active.
		code.TeslaExplode.SetActive(false);
		code.By2MatchExplode.SetActive(false);
		code.mHorizZapP = new[] { B.Obj("HorizZap0", root), B.Obj("HorizZap1", root) };
		code.mVertZapP = new[] { B.Obj("VertZap0", root), B.Obj("VertZap1", root) };
		code.mArrowOverlay = B.Obj("ArrowOverlay", root);
		code.mGameFrame = B.Obj("GameFrame");
		// mGameFrame has no parent, so this local position is also its world position.
		code.mGameFrame.transform.localPosition = new Vector3(2f, -2.9f, 0);
		code.mGameFrameArea = B.Add<RectTransform>("GameFrameArea", code.mGameFrame.transform);
	}

	static void Hud(ChallengeGameCode code)
	{
		var hud = B.Obj("HUD").transform;
		code.mCurrentLevelLabel = B.Label("CurrentLevel", hud);
		code.mNormalHUDRoot = B.Obj("NormalHUD", hud);
		// The label named Moves fills the mTimeLeft field.
		code.mTimeLeft = B.Label("Moves", code.mNormalHUDRoot.transform);
		code.mScore = B.Label("Score", code.mNormalHUDRoot.transform);
		// The bonus-round HUD starts hidden; its timer, score and bar show only once this root is
		// activated.
		code.mBonusRoundHUDRoot = B.Obj("BonusHUD", hud, false);
		code.mBonusTimer = B.Label("TimeLeft", code.mBonusRoundHUDRoot.transform);
		code.mBonusScore = B.Label("BonusScore", code.mBonusRoundHUDRoot.transform);
		// The bar's fill Image is a sibling under the bonus HUD root, not a child of the bar
		// itself.
		B.Add<BonusController>("BonusBar", code.mBonusRoundHUDRoot.transform).fgImage = B.Add<Image>("BonusFill", code.mBonusRoundHUDRoot.transform);

		var stars = B.Add<StarBonusController>("StarBar", hud);
		stars.fgImage = B.Add<Image>("StarFill", stars.transform);
		stars.mStar1 = B.Add<Image>("StarMark1", stars.transform);
		stars.mStar2 = B.Add<Image>("StarMark2", stars.transform);
		stars.mStar3 = B.Add<Image>("StarMark3", stars.transform);
		// Only the third mark is moved, to x=200; the other two stay at the bar's origin.
		stars.mStar3.transform.localPosition = new Vector3(200, 0, 0);

		var needs = B.Add<NeedManager>("Goals", hud);
		needs.yCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
		// The loop covers whatever mCurves array NeedManager already holds; curve i passes through
		// (0.5, 0.5*(1-i)) and returns to 0, so i=0 peaks at 0.5, i=1 stays flat at 0 and i=2 dips
		// to -0.5.
		for (int i = 0; i < needs.mCurves.Length; i++)
			needs.mCurves[i] = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 0.5f * (1 - i)), new Keyframe(1, 0));
		needs.mBlueTile = Need("Blue", needs.transform);
		needs.mGreenTile = Need("Green", needs.transform);
		needs.mGoldTile = Need("Gold", needs.transform);
		needs.mPurpleTile = Need("Purple", needs.transform);
		needs.mJelly = Need("Jelly", needs.transform);
		needs.mToy = Need("Toy", needs.transform);
		needs.mRocket = Need("Rocket", needs.transform);
		// The jelly counter starts hidden along with its value label.
		code.mJellyCollectRoot = B.Obj("JellyCollect", hud, false);
		code.mJellyValue = B.Label("JellyValue", code.mJellyCollectRoot.transform);

		B.Button("PauseBtn", hud, code.ShowPauseDlg);
		// Each booster is a BoosterBtn whose own Button sends clicks to BtnClicked.
		code.mShuffleBooster = Booster("ShuffleBooster", hud);
		code.mHintBooster = Booster("HintBooster", hud);
		code.mWildBooster = Booster("WildBooster", hud);

		code.PreviewWordBkg = B.Add<Image>("PreviewWord", hud);
		code.PreviewWordValue = B.Label("PreviewWordValue", code.PreviewWordBkg.transform);
		code.PreviewWordBkg.gameObject.SetActive(false);
		code.mBigHintBase = B.Add<Image>("BigHint", hud);
		code.mBigHintWordValue = B.Label("BigHintWord", code.mBigHintBase.transform);
		code.mBigHintBase.gameObject.SetActive(false);
		code.mVOText = B.Label("VOText", hud);
		code.mMiniScoreText = B.Label("MiniScore", hud);
		code.mMiniScoreText.gameObject.SetActive(false);
		code.mWordEffect1 = B.Obj("WordEffect", hud, false);
	}

	/// <summary>A goal's counter (NeedManager copies it for each goal of the level): a count, a tick when done, an icon.</summary>
	static NeedController Need(string kind, Transform parent)
	{
		// Returned inactive; the DONE text sits under the tick image, so it shows and hides with
		// the tick.
		var need = B.Add<NeedController>(kind + "Need", parent);
		need.mCount = B.Label(kind + "Left", need.transform);
		need.mTick = B.Add<Image>("Tick", need.transform);
		B.Label(kind + "Done", need.mTick.transform, "DONE");
		need.mIcon = B.Add<Image>("Icon", need.transform);
		need.gameObject.SetActive(false);
		return need;
	}

	static BoosterBtn Booster(string name, Transform parent)
	{
		var booster = B.Add<BoosterBtn>(name, parent);
		// The Button sits on the booster's own object, not a child, and is set before Fill, so
		// Fill leaves mBtn and mBtnTop alone.
		booster.mBtn = booster.gameObject.AddComponent<Button>();
		booster.mBtn.onClick.AddListener(booster.BtnClicked);
		booster.mBtnTop = B.Add<Image>("Top", booster.transform);
		return B.Fill(booster);
	}

	static void Dialogs(ChallengeGameCode code)
	{
		var ui = B.Obj("Dialogs").transform;
		// Made first because the code, the level select and the pause dialog all hold this object.
		var energy = GetEnergyDlg(ui);
		code.mGetEnergyDlg = energy;
		var levels = LevelSelect(ui, energy);
		// The code keeps only the GameObject, while the pause dialog below keeps the
		// LevelSelectDlg component of the same dialog.
		code.mLevelSelectDlg = levels.gameObject;

		code.mIntroDark = B.Add<Image>("IntroDark", ui).gameObject;
		code.mIntroDark.SetActive(false);
		code.mIntroBanner = IntroBanner(ui);

		// Add creates the pause dialog active; it is hidden only after Fill at the end of this
		// block.
		var pause = B.Add<PauseDlg>("PauseDlg", ui);
		var box = B.Obj("DlgBox", pause.transform).transform;
		pause.DlgBox = box.gameObject;
		B.Label("PauseTitle", box, "PAUSED");
		B.Button("ResumeBtn", box, pause.ResumeGame);
		// Restart calls the game code directly, while resume, levels and quit go through the pause
		// dialog's own handlers.
		B.Button("RestartBtn", box, code.RestartGame);
		B.Button("LevelsBtn", box, pause.PickLevel);
		B.Button("QuitBtn", box, pause.QuitGame);
		pause.SoundOnBtn = Toggle("SoundOnBtn", box, pause.ToggleSound);
		pause.MusicOnBtn = Toggle("MusicOnBtn", box, pause.ToggleMusic);
		pause.mLevelSelectDlg = levels;
		pause.mGetEnergyDlg = energy;
		B.Fill(pause).gameObject.SetActive(false);
		code.mPauseDlg = pause.gameObject;

		var moves = B.Add<GOBGroups>("OutOfMovesDlg", ui);
		B.Label("OutOfMovesText", moves.transform, "OUT OF MOVES!");
		// Three offers for i = 0, 1, 2, priced 2, 3 and 4 energy; all three objects share the name
		// Offer.
		moves.mGroups = new GameObject[3];
		for (int i = 0; i < 3; i++)
			moves.mGroups[i] = B.Label("Offer", moves.transform, "+3 MOVES FOR " + (i + 2) + " ENERGY").gameObject;
		B.Button("ContinueBtn", moves.transform, code.OutOfMovesContinue);
		B.Button("QuitBtn", moves.transform, code.OutOfMovesQuit);
		moves.gameObject.SetActive(false);
		code.mOutOfMovesDlg = moves.gameObject;

		var over = B.Add<Image>("GameOverBanner", ui);
		var overBox = B.Obj("GameOverBox", over.transform).transform;
		B.Label("GameOverText", overBox, "GAME OVER");
		B.Button("RestartBtn", overBox, code.RestartGame);
		B.Button("QuitBtn", overBox, code.QuitGame);
		over.gameObject.SetActive(false);
		code.mGameOverBanner = over.gameObject;

		code.mLevelCompleteAnim = B.Obj("LevelCompleteAnim", ui, false);
		B.Label("LevelCompleteText", code.mLevelCompleteAnim.transform, "COMPLETE!");
		code.mCompletedLevelLabel = B.Label("CompletedLevel", code.mLevelCompleteAnim.transform);
		code.mClearedLevel = B.Add<LabelBinder>("ClearedLevel", ui).gameObject;
		// The Animator is attached but disabled.
		code.mClearedLevel.AddComponent<Animator>().enabled = false;
		B.Label("ClearedBonus", code.mClearedLevel.transform);
		code.mClearedLevel.SetActive(false);
		code.mEndOfLevelDlg = EndOfLevel(ui, levels.gameObject);

		// Message gives each of these an inactive dialog with an OK button that closes it.
		code.mNoInternetDlg = Message("NoInternetDlg", ui, "NO INTERNET CONNECTION");
		code.mRateDlg = Message("RateDlg", ui, "ENJOYING THE GAME? RATE IT!");
		// RateDlg ends up with two buttons: Message's OkBtn, and RateBtn, which calls RateGame
		// before closing the dialog.
		B.Button("RateBtn", code.mRateDlg.transform, () => { code.RateGame(); code.mRateDlg.SetActive(false); });
		// Chained assignment: vip is the same object just stored in mVIPUnlockedDlg, and the OK
		// button's lambda closes it.
		var vip = code.mVIPUnlockedDlg = B.Obj("VIPUnlockedDlg", ui, false);
		B.Label("VIPUnlockedText", B.Obj("Dlg", vip.transform).transform, "VIP CHALLENGE UNLOCKED!");
		B.Button("OkBtn", vip.transform, () => vip.SetActive(false));
		// The blocker screen is stored in no field; it stays hidden in the hierarchy.
		B.Add<GOBHelpers>("BlockerScreen", ui).gameObject.SetActive(false);
	}

	/// <summary>
	/// The tutorials' help dialogs, each a Dlg box with its text (the steps wobble it). A step the
	/// player closes has a TapWait (taps in its first second do nothing) and a NextBtn.
	/// </summary>
	static void Tutorials(ChallengeGameCode code, Transform parent)
	{
		// Builds one inactive help screen under parent, with its text inside a Dlg child.
		GameObject Help(string name, string text, UnityEngine.Events.UnityAction next = null)
		{
			var help = B.Obj(name, parent, false);
			B.Label(name + "Text", B.Obj("Dlg", help.transform).transform, text);
			// A step built without a handler gets no TapWait and no NextBtn of its own.
			if (next != null)
			{
				var wait = help.AddComponent<TapWait>();
				wait.mCircle = B.Add<Image>("Circle", help.transform);
				wait.mMessage = B.Label("TapToContinue", help.transform, "TAP TO CONTINUE").gameObject;
				B.Button("NextBtn", help.transform, next);
			}
			return help;
		}
		code.mHelpWithCAT = Help("HelpWithCAT", "DRAG ACROSS C-A-T TO MAKE A WORD");
		code.mHelpWithReverseWord = Help("HelpWithReverseWord", "WORDS CAN GO ANY WAY: DRAG C-A-T FROM THE RIGHT", code.Word2HelpFinish);
		code.mDisplayLastHelpScreen = Help("LastHelp", "MEET THE GOALS BEFORE YOUR MOVES RUN OUT", code.LastHelpFinish);
		// A two-screen array; neither screen has a next handler.
		code.mLineWipeHelp = new[] { Help("LineWipeHelp", "A WORD OF 4 TILES MAKES A TESLA: DRAG F-O-O-T"), Help("TeslaHelp", "TAP THE TESLA TO BLAST ITS LINE") };
		code.mBombHelp = Help("BombHelp", "5 TILES OR MORE MAKE A BOMB: DRAG J-U-I-C-Y, THEN TAP THE BOMB");
		// Each booster step's NextBtn calls the handler for the following step, and the fourth
		// calls BoostsTutorialComplete.
		code.mBoostsHelp = new[] {
			Help("BoostsHelp", "BOOSTERS HELP WHEN YOU ARE STUCK; EACH COSTS ENERGY", code.BoostsTutorial2),
			Help("ShuffleHelp", "SHUFFLE MIXES THE LETTERS", code.BoostsTutorial3),
			Help("HintHelp", "HINT FINDS THE BIGGEST WORD ON THE BOARD", code.BoostsTutorial4),
			Help("WildHelp", "WILD TURNS THE NEXT TILE YOU TAP INTO A JOKER", code.BoostsTutorialComplete) };
		code.mTimerHelp = Help("TimerHelp", "BEAT THE CLOCK: CLEAR THE LETTERS; BIG SCORES ADD TIME", code.TimerTutorialComplete);
		code.mHelpJelly = Help("JellyHelp", "USE JELLY TILES IN WORDS TO COLLECT THEM: DRAG T-I-N");
		// In these two-screen arrays only the first screen has a NextBtn, which calls the
		// second-step handler.
		code.mStoneHelp = new[] { Help("StoneHelp", "STONES CANNOT GO IN WORDS: BLAST THEM AWAY", code.StoneTutorial2), Help("StoneWordHelp", "DRAG S-T-O-N-E TO MAKE A BOMB") };
		code.mJellyBombHelp = new[] { Help("JellyBombHelp", "A WORD BESIDE A JELLY BOMB LIGHTS IT: IT TURNS ITS NEIGHBOURS TO JELLY", code.JellyBombTutorial2), Help("JellyBombWordHelp", "DRAG H-O-T") };
		code.mToyHelp = Help("ToyHelp", "BRING THE TOYS DOWN TO THE BOTTOM: DRAG P-O-T");
		code.mIceHelp = new[] { Help("IceHelp", "FROZEN TILES THAW IN A BLAST BESIDE THEM", code.IceTutorial2), Help("IceWordHelp", "DRAG S-O-F-T, THEN TAP THE TESLA") };
		code.mBlockersHelp = new[] { Help("BlockersHelp", "A WORD BESIDE A BLOCKER CLEARS IT", code.BlockersTutorial2), Help("BlockersWordHelp", "DRAG F-A-N") };
		// These overlays are plain inactive objects with a label and no Dlg box.
		code.mWildcardOverlay = B.Obj("WildcardOverlay", parent, false);
		B.Label("WildcardText", code.mWildcardOverlay.transform, "TAP A TILE TO MAKE IT A JOKER");
		code.mWildcardHelp = B.Obj("WildcardHelp", parent, false);
		B.Label("WildcardHelpText", code.mWildcardHelp.transform, "A JOKER STANDS FOR ANY LETTER");
		code.mThinkingScreen = B.Obj("ThinkingScreen", parent, false);
		B.Label("ThinkingText", code.mThinkingScreen.transform, "THINKING...");
	}

	/// <summary>An inactive dialog with a message and an OK button that closes it.</summary>
	static GameObject Message(string name, Transform parent, string text)
	{
		var dlg = B.Obj(name, parent, false);
		// The label name drops "Dlg": NoInternetDlg gives NoInternetText, RateDlg gives RateText.
		B.Label(name.Replace("Dlg", "") + "Text", dlg.transform, text);
		// The lambda captures dlg, so OK closes this dialog's own object.
		B.Button("OkBtn", dlg.transform, () => dlg.SetActive(false));
		return dlg;
	}

	/// <summary>A pause dialog's on/off switch: its label (LabelBinder) and the Btn/Top image it colours.</summary>
	public static GameObject Toggle(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
	{
		// Public because the challenge scene's pause dialog uses it too; for SoundOnBtn the label
		// is named SoundOnLabel, and the Top image sits under a Btn child.
		var btn = B.Button(name, parent, onClick).gameObject;
		btn.AddComponent<LabelBinder>();
		B.Add<Image>("Top", B.Obj("Btn", btn.transform).transform);
		B.Label(name.Replace("Btn", "Label"), btn.transform);
		return btn;
	}

	static GameObject IntroBanner(Transform parent)
	{
		var intro = B.Add<IntroBanner>("IntroBanner", parent);
		intro.mLevel = B.Label("IntroLevel", intro.transform);
		intro.mBonusRoot = B.Obj("BonusGoal", intro.transform, false);
		intro.mBonusDesc = B.Label("BonusDesc", intro.mBonusRoot.transform);
		intro.mCollectRoot = B.Obj("CollectGoals", intro.transform, false);
		// One hidden goal row per tile kind under the inactive CollectGoals root; its text keeps a
		// {0} slot before the upper-cased kind, for example "{0} BLUE".
		GameObject Goal(string kind)
		{
			var goal = B.Add<LabelBinder>(kind + "Goal", intro.mCollectRoot.transform).gameObject;
			B.Label(kind + "Tiles", goal.transform, "{0} " + kind.ToUpper());
			goal.SetActive(false);
			return goal;
		}
		intro.mBlueTile = Goal("Blue");
		intro.mGreenTile = Goal("Green");
		intro.mGoldTile = Goal("Gold");
		intro.mPurpleTile = Goal("Purple");
		intro.mJellyTile = Goal("Jelly");
		intro.mToyTile = Goal("Toy");
		intro.mRocketTile = Goal("Rocket");
		intro.gameObject.SetActive(false);
		return intro.gameObject;
	}

	static GameObject EndOfLevel(Transform parent, GameObject levelSelect)
	{
		var eol = B.Add<EndOfLevelDlg>("EndOfLevelDlg", parent);
		var box = B.Obj("DlgBox", eol.transform).transform;
		eol.DlgBox = box.gameObject;
		B.Label("EndOfLevelTitle", box, "LEVEL COMPLETE");
		eol.mLevelValue = B.Label("LevelValue", box);
		eol.mStars = new GameObject[3];
		for (int i = 0; i < 3; i++)
			eol.mStars[i] = Hidden(B.Label("Star" + (i + 1), box, "*").gameObject);
		eol.mScoreLabel = B.Label("ScoreLabel", box, "SCORE");
		eol.mScoreValue = B.Label("ScoreValue", box);
		eol.mScoreLabel.gameObject.SetActive(false);
		eol.mScoreValue.gameObject.SetActive(false);
		// All four buttons are wired to their handlers and then hidden.
		eol.mContinueBtn = Hidden(B.Button("ContinueBtn", box, eol.OnContinuePressed).gameObject);
		eol.mReplayBtn = Hidden(B.Button("ReplayBtn", box, eol.OnReplayPressed).gameObject);
		eol.mLevelSelectBtn = Hidden(B.Button("LevelSelectBtn", box, eol.OnLevelSelectPressed).gameObject);
		eol.mCancelBtn = Hidden(B.Button("CancelBtn", box, eol.OnCancelPressed).gameObject);
		eol.LevelSelectDlg = levelSelect;
		eol.HelpNextLevel = B.Label("HelpNextLevel", box, "TAP CONTINUE TO PLAY THE NEXT LEVEL").gameObject;
		var friends = B.Add<GOBGroups>("FriendDlg", box);
		friends.gameObject.AddComponent<CanvasGroup>();
		// mGroups[0] holds the friend list and mGroups[1] the connect prompt; both start inactive.
		friends.mGroups = new[] { B.Obj("FriendList", friends.transform, false), B.Obj("ConnectPrompt", friends.transform, false) };
		B.Label("ConnectText", friends.mGroups[1].transform, "CONNECT TO FACEBOOK TO SEE YOUR FRIENDS");
		B.Button("FBConnectBtn", friends.mGroups[1].transform, eol.OnFBConnect);
		eol.mPleaseWait = Hidden(B.Label("PleaseWait", box, "PLEASE WAIT...").gameObject);
		eol.mFriendDlg = friends.gameObject;
		// Two hidden row templates inside the friend list; their labels are added just below.
		eol.mFriendItem = Hidden(B.Add<LabelBinder>("FriendItem", friends.mGroups[0].transform).gameObject);
		eol.mInviteItem = Hidden(B.Add<LabelBinder>("InviteItem", friends.mGroups[0].transform).gameObject);
		foreach (string label in new[] { "FriendRank", "FriendName", "FriendScore" })
			B.Label(label, eol.mFriendItem.transform);
		foreach (string label in new[] { "InviteRank", "InviteName" })
			B.Label(label, eol.mInviteItem.transform);
		// The invite button sits two levels below its row, where OnInviteFriendBtnPressed looks for it.
		B.Button("InviteBtn", B.Obj("InviteBtnRoot", eol.mInviteItem.transform).transform, eol.OnInviteFriendBtnPressed);
		// The invite dialog is built under this dialog by TitleScene, with OnCloseInviteSent
		// passed as its handler.
		eol.mInviteFriendDlg = TitleScene.InviteFriends(eol.transform, eol.OnCloseInviteSent);
		B.Fill(eol).gameObject.SetActive(false);
		return eol.gameObject;
	}

	static LevelSelectDlg LevelSelect(Transform parent, GameObject getEnergy)
	{
		var dlg = B.Add<LevelSelectDlg>("LevelSelectDlg", parent);
		B.Label("LevelSelectTitle", dlg.transform, "SELECT A LEVEL");
		dlg.mPageName = B.Label("PageName", dlg.transform);
		dlg.mLeftBtn = B.Button("LeftBtn", dlg.transform, dlg.OnPagePrev).gameObject;
		dlg.mRightBtn = B.Button("RightBtn", dlg.transform, dlg.OnPageNext).gameObject;
		B.Button("CancelBtn", dlg.transform, dlg.OnCancelBtn);
		dlg.mGetEnergyDlg = getEnergy;

		var btn = B.Add<LevelButton>("LevelButton", dlg.transform);
		btn.mLevelNr = B.Label("LevelNr", btn.transform);
		// One Image fills both mButton and mButtonColor.
		btn.mButton = btn.mButtonColor = B.Add<Image>("LevelBtn", btn.transform);
		// The click handler is on a Button added to that image's object, not to the LevelButton
		// root.
		btn.mButton.gameObject.AddComponent<Button>().onClick.AddListener(btn.OnButtonClicked);
		btn.mStars = new Image[3];
		for (int i = 0; i < 3; i++)
		{
			btn.mStars[i] = B.Add<Image>("Star" + (i + 1), btn.transform);
			btn.mStars[i].gameObject.AddComponent<TMPro.TextMeshProUGUI>().text = "*";
		}
		btn.mLockedImage = Hidden(B.Label("Locked", btn.transform, "LOCKED").gameObject);
		btn.mUnderContructionImage = Hidden(B.Label("UnderConstruction", btn.transform, "COMING SOON").gameObject);
		btn.mRays = new[] { B.Obj("Rays0", btn.transform), B.Obj("Rays1", btn.transform) };
		// The whole LevelButton is hidden and stored as mLevelBtnPrefab.
		dlg.mLevelBtnPrefab = Hidden(btn.gameObject);
		B.Fill(dlg).gameObject.SetActive(false);
		return dlg;
	}

	static GameObject GetEnergyDlg(Transform parent)
	{
		var dlg = B.Add<FillEnergyDlg>("GetEnergyDlg", parent);
		B.Label("GetEnergyText", dlg.transform, "OUT OF ENERGY: WATCH A VIDEO TO REFILL");
		B.Button("WatchMovieBtn", dlg.transform, dlg.OnWatchMovie);
		// PayGemsBtn and CreditsBtn are plain objects with no Button component, so they take no
		// clicks.
		B.Obj("PayGemsBtn", dlg.transform);
		dlg.GemRoot = B.Obj("GemRoot", dlg.transform);
		B.Obj("CreditsBtn", dlg.GemRoot.transform);
		B.Button("CloseBtn", dlg.transform, () => dlg.gameObject.SetActive(false));
		// Unlike the challenge scene's copy, this dialog is created active by Add and hidden only
		// after Fill.
		B.Fill(dlg).gameObject.SetActive(false);
		return dlg.gameObject;
	}

	/// <summary>
	/// Deactivates and returns the same object, so it can wrap a builder call inline.
	/// </summary>
	static GameObject Hidden(GameObject go)
	{
		go.SetActive(false);
		return go;
	}
}
