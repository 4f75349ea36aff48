// The Challenge scene (the timed VIP challenge), built in code as its scene file would hold it: the
// challenge code with its board, the seeded numbers, the top-five board and the dialogs it opens.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using B = Build;

/// <summary>
/// Builds the VIP challenge scene in code. On the first call it reroutes Program.BoardSource. It
/// then creates the camera, letter generator, word checker, seeded RndNumbers and point marker, and
/// finally the VIPChallenge component with its tile frame, HUD, top-five leaderboard and dialogs.
/// Each private helper builds one dialog inactive and returns it, and Build stores it in a field of
/// the game. The energy dialog is made before the others because the shop prompt, the time-up
/// dialog and the pause dialog all hold it. Build.Fill runs on a component only after its fields
/// are set, so it blanks just the ones left empty.
/// </summary>
public static class ChallengeScene
{
	/// <summary>The table RndNumbers replays (one number a line), copied beside the player.</summary>
	public static string NumbersFile = Path.Combine(AppContext.BaseDirectory, "data", "rndnumbers.txt");
	/// <summary>
	/// Static, so it lasts across calls of Build: the board source is wrapped once per run, and
	/// repeated builds do not stack wrapper lambdas.
	/// </summary>
	static bool hooked;

	public static void Build()
	{
		if (!hooked)
		{
			// show, drag and tap read the challenge's board while it is the one in play.
			hooked = true;
			// The current source is captured here, so while VIPChallenge.inst is null the wrapper
			// falls back to whatever board the level scene supplies.
			var level = Program.BoardSource;
			Program.BoardSource = () => VIPChallenge.inst != null ? (VIPChallenge.inst.mTopSpots, VIPChallenge.inst._tileList) : level();
		}
		Board.MainCamera();
		B.Add<LetterGenerator>("LetterGenerator");
		// Board.WordLists caches its result, so building this scene after the level scene reuses
		// the same TextAssets instead of reading the dictionary again.
		B.Add<WordChecker>("WordChecker").WordPairs = Board.WordLists();
		// The whole numbers file becomes one TextAsset's text; File.ReadAllText throws if nothing
		// is at NumbersFile, which stops the build here.
		B.Add<RndNumbers>("RndNumbers").nums = new TextAsset(File.ReadAllText(NumbersFile));
		// Active in the scene: the challenge finds it among the active objects, then hides it as its pool's template.
		Board.PointMarker(null).SetActive(true);

		var game = B.Add<VIPChallenge>("VIPChallenge");
		game.CredCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
		// Columns reparents this tile under the tiles' root as column 0's start position, so the
		// Prefabs object ends up with no children; the root sits at the default world y of -1.
		var frame = Board.Columns(null, Board.LetterTilePrefab("Tile", B.Obj("Prefabs").transform).gameObject);
		var root = frame.root.transform;
		game.mTilesRoot = frame.root;
		game.StartPositions = frame.starts;
		game.mTopSpots = frame.tops;
		game.mBottomRail = frame.rail;
		// Only blue and gold chunks are made for the challenge; the level scene also makes green
		// and purple ones.
		game.mBlueChunk = Board.Chunk("BlueChunk", root);
		game.mGoldChunk = Board.Chunk("GoldChunk", root);
		game.mArrowOverlay = B.Obj("ArrowOverlay", root);
		game.mGameFrameArea = B.Add<RectTransform>("GameFrameArea", root);

		var hud = B.Obj("HUD").transform;
		game.mTimerHeader = B.Label("TimerHeader", hud, "TIME");
		game.mTimeLeft = B.Label("TimeLeft", hud);
		game.mScore = B.Label("Score", hud);
		// The listener is bound to this game instance now; mPauseDlg is assigned further down in
		// the same call, before any click can arrive.
		B.Button("PauseBtn", hud, game.ShowPauseDlg);
		game.PreviewWordBkg = B.Add<Image>("PreviewWord", hud);
		game.PreviewWordValue = B.Label("PreviewWordValue", game.PreviewWordBkg.transform);
		game.PreviewWordBkg.gameObject.SetActive(false);
		game.mVOText = B.Label("VOText", hud);
		game.mMiniScoreText = B.Label("MiniScore", hud);
		game.mMiniScoreText.gameObject.SetActive(false);
		game.mWordEffect1 = B.Obj("WordEffect", hud, false);
		Leaderboard(hud);

		var ui = B.Obj("Dialogs").transform;
		// Built first because the shop connect prompt, the time-up dialog and the pause dialog all
		// take this same object.
		var energy = GetEnergyDlg(ui);
		// The shop, behind a Facebook connect in the energy dialog, as on the title.
		game.mShopDlg = TitleScene.Shop(ui);
		game.mNoShopDlg = TitleScene.Dialog("NoShopDlg", ui, "NoShopText", "THE SHOP IS NOT AVAILABLE");
		// A child of the inactive energy dialog, so it can only show while that dialog is active.
		game.mNeedFBConnectForShop = B.Obj("NeedFBConnectForShop", energy.transform);
		B.Label("NeedFBConnectText", game.mNeedFBConnectForShop.transform, "CONNECT TO FACEBOOK FOR THE SHOP");
		B.Button("ShopFBConnectBtn", game.mNeedFBConnectForShop.transform, game.ShopFBConnect);
		game.mShopPleaseWait = B.Label("ShopPleaseWait", ui, "PLEASE WAIT...").gameObject;
		game.mShopPleaseWait.SetActive(false);
		game.mNameInputDlg = NameInput(ui);
		game.mChampsDlg = Champs(ui);
		game.mIntroBannerBlack = B.Add<Image>("IntroBlack", ui);
		game.mIntroBannerBlack.gameObject.SetActive(false);
		game.mIntroBanner = B.Obj("IntroBanner", ui, false);
		B.Label("IntroText", game.mIntroBanner.transform, "VIP CHALLENGE");
		// The GO label lives inside the inactive banner and is hidden on its own too, so
		// activating the banner shows the title text without it.
		game.mIntroBannerGo = B.Label("IntroGo", game.mIntroBanner.transform, "GO!").gameObject;
		game.mIntroBannerGo.SetActive(false);
		game.mHelp1Dlg = B.Obj("Help1Dlg", ui, false);
		var help = B.Obj("Dlg", game.mHelp1Dlg.transform).transform;
		B.Label("HelpText", help, "MAKE AS MANY WORDS AS YOU CAN BEFORE THE TIME RUNS OUT. BIG WORDS ADD TIME!");
		// The OK button deactivates the Help1Dlg root rather than its inner Dlg box.
		B.Button("HelpOkBtn", help, () => game.mHelp1Dlg.SetActive(false));
		game.mTimeUpIntro = B.Obj("TimeUpIntro", ui, false);
		B.Label("TimeUpText", game.mTimeUpIntro.transform, "TIME UP!");
		game.mOutOfMovesDlg = TimeUp(ui, game, energy);
		game.mPauseDlg = Pause(ui, energy);
		// Last, so every field assigned above is kept and only those still empty get placeholders
		// named after the field.
		B.Fill(game);
	}

	/// <summary>The top five of the day (name, score, flag), the reset and refresh messages and the player's best.</summary>
	static void Leaderboard(Transform parent)
	{
		var board = B.Add<VIPLeaderboard>("Leaderboard", parent);
		var t = board.transform;
		// Exactly five slots, matching the loop; each slot's name uses the legacy Text component
		// while its score uses a TextMeshPro label.
		board.mSlots = new VIPLeaderboard.SlotInfo[5];
		for (int i = 0; i < 5; i++)
			board.mSlots[i] = new VIPLeaderboard.SlotInfo
			{
				mName = B.Add<Text>("Top" + (i + 1) + "Name", t),
				mScore = B.Label("Top" + (i + 1) + "Score", t),
				mFlag = B.Add<Image>("Top" + (i + 1) + "Flag", t)
			};
		board.mTrophy = B.Obj("Trophy", t, false);
		board.mTrophyCount = B.Label("TrophyCount", board.mTrophy.transform);
		board.mResetMsg = B.Label("ResetMsg", t);
		board.mRankMsg = B.Label("RankMsg", t);
		board.mBestScore = B.Label("BestScore", t);
		// Seven blank Sprites, one per space-separated code in the string, each named after its
		// code.
		board.FlagList = Array.ConvertAll("US GB CA AU IE DE FR".Split(' '), code => new Sprite { name = code });
	}

	static EnterYourNameDlg NameInput(Transform parent)
	{
		// The dialog starts inactive; its message box is a further hidden child carrying a
		// LabelBinder and an empty label.
		var dlg = B.Obj("NameInputDlg", parent, false).AddComponent<EnterYourNameDlg>();
		B.Label("NameTitle", dlg.transform, "ENTER YOUR NAME");
		dlg.mInputField = B.Add<InputField>("NameInput", dlg.transform);
		B.Button("NameOkBtn", dlg.transform, dlg.OnOKBtnPressed);
		dlg.MessageBox = B.Obj("NameMessage", dlg.transform, false);
		dlg.MessageBox.AddComponent<LabelBinder>();
		B.Label("NameMessageText", dlg.MessageBox.transform);
		return dlg;
	}

	/// <summary>The past days' winners: a row for today (with a play button) and one for each earlier day the title data names.</summary>
	static GameObject Champs(Transform parent)
	{
		var dlg = B.Obj("ChampsDlg", parent, false).AddComponent<ChampDlg>();
		B.Obj("Bkg", dlg.transform);
		B.Label("ChampsTitle", dlg.transform, "VIP CHAMPIONS");
		dlg.mWaiting = B.Label("ChampsWaiting", dlg.transform, "LOADING...").gameObject;
		dlg.mDragXForm = B.Add<RectTransform>("ChampsList", dlg.transform);
		// The single ChampBox is an inactive row template under the list's RectTransform, kept in
		// dlg.ChampBox.
		var box = B.Obj("ChampBox", dlg.mDragXForm.transform, false).AddComponent<ChampBox>();
		box.mFlag = B.Add<Image>("ChampFlag", box.transform);
		box.mNameScore = B.Label("ChampName", box.transform);
		box.mDate = B.Label("ChampDate", box.transform);
		// The row's play button gets the same OnCancelDlg handler as the close button below.
		box.mPlayBtn = B.Button("ChampPlayBtn", box.transform, dlg.OnCancelDlg).gameObject;
		box.mArrow = B.Obj("ChampArrow", box.transform);
		dlg.ChampBox = box.gameObject;
		B.Button("ChampsCloseBtn", dlg.transform, dlg.OnCancelDlg);
		return dlg.gameObject;
	}

	static GameObject TimeUp(Transform parent, VIPChallenge game, GameObject energy)
	{
		var dlg = B.Obj("TimeUpDlg", parent, false).AddComponent<VIPTimeUp>();
		var box = B.Obj("Dlg", dlg.transform).transform;
		dlg.mBestScoreLabel = B.Label("BestScoreLabel", box, "OLD BEST");
		dlg.mBestScore = B.Label("TimeUpBest", box);
		dlg.mScoreLabel = B.Label("ScoreLabel", box, "SCORE");
		dlg.mScore = B.Label("TimeUpScore", box);
		dlg.mRankLabel = B.Label("RankLabel", box, "RANK");
		dlg.mRank = B.Label("TimeUpRank", box);
		dlg.mNewHSBit = B.Obj("NewHighScore", box, false);
		B.Label("NewHighScoreText", dlg.mNewHSBit.transform, "NEW HIGH SCORE!");
		dlg.mNHSScore = B.Label("NewHighScoreValue", dlg.mNewHSBit.transform);
		dlg.mFreeRetryBtn = B.Button("RetryBtn", box, dlg.OnFreeRetryPressed).gameObject;
		// The only use of the game reference here: the cancel button calls its QuitToTitle.
		dlg.mCancelBtn = B.Button("CancelBtn", box, game.QuitToTitle).gameObject;
		dlg.mGetEnergyDlg = energy;
		return B.Fill(dlg).gameObject;
	}

	static GameObject Pause(Transform parent, GameObject energy)
	{
		var pause = B.Obj("PauseDlg", parent, false).AddComponent<PauseDlg>();
		var box = B.Obj("DlgBox", pause.transform).transform;
		pause.DlgBox = box.gameObject;
		B.Label("PauseTitle", box, "PAUSED");
		B.Button("ResumeBtn", box, pause.ResumeGame);
		B.Button("RetryBtn", box, pause.RestartVIPGame);
		B.Button("QuitBtn", box, pause.QuitGame);
		pause.SoundOnBtn = LevelScene.Toggle("SoundOnBtn", box, pause.ToggleSound);
		pause.MusicOnBtn = LevelScene.Toggle("MusicOnBtn", box, pause.ToggleMusic);
		// A bare LevelSelectDlg on an inactive child, without the pages, buttons and template the
		// level scene gives its own.
		pause.mLevelSelectDlg = B.Obj("LevelSelectDlg", pause.transform, false).AddComponent<LevelSelectDlg>();
		pause.mGetEnergyDlg = energy;
		return B.Fill(pause).gameObject;
	}

	static GameObject GetEnergyDlg(Transform parent)
	{
		// Created inactive through Obj, so no SetActive follows Fill; unlike the level scene's
		// version it has no PayGemsBtn or CreditsBtn.
		var dlg = B.Obj("GetEnergyDlg", parent, false).AddComponent<FillEnergyDlg>();
		B.Label("GetEnergyText", dlg.transform, "OUT OF ENERGY: WATCH A VIDEO TO REFILL");
		B.Button("WatchMovieBtn", dlg.transform, dlg.OnWatchMovie);
		dlg.GemRoot = B.Obj("GemRoot", dlg.transform);
		B.Button("CloseBtn", dlg.transform, () => dlg.gameObject.SetActive(false));
		return B.Fill(dlg).gameObject;
	}
}
