using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level features on the levels of data/titledata.json, played as a returning player who has
/// unlocked the level: power tiles, special tiles, goals, boosters, tutorials, timed levels and
/// the milestones. Each board is printed rows top first, columns 0-6 from the left.
/// </summary>
public class FeatureTests
{
	static JsonNode Level(int index) =>
		JsonNode.Parse(JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "titledata.json")))["DROID_Levels"].ToJsonString())[index.ToString()];

	static string Reverse(string s) => new string(s.Reverse().ToArray());

	/// <summary>A level's helplevel as rows, top first: read backwards, 7 to a row from the bottom; a tutorial digit is that letter of its word.</summary>
	static string[] Rows(int index, string word = "") =>
		Enumerable.Range(0, 7).Select(r => Reverse(Level(index)["helplevel"].GetValue<string>()).Substring(42 - 7 * r, 7))
			.Select(row => string.Concat(row.Select(c => char.IsDigit(c) ? word[c - '0'] : c))).ToArray();

	static string Unlocked(int index) => PlayerRun.ReturningPlayer(3, 0, Enumerable.Repeat((0, 0), index + 1).ToArray());

	/// <summary>Plays the last unlocked level from the title: a screen during its intro banner, then the commands.</summary>
	static string Play(string data, string commands) => PlayerRun.Run("wait 3\nclick PlayBtn\nwait 2.5\nshow\nwait 4.5\n" + commands + "quit\n", data);

	/// <summary>The level's screens that show commands printed, in order (each with its HUD and board).</summary>
	static string[] Screens(string output) => output.Split("== ").Where(s => s.StartsWith("LevelMode") && s.Contains("CurrentLevel:")).ToArray();

	static char Cell(string[] board, int column, int row) => board[6 - row][column];

	static string Column(string[] board, int column) => string.Concat(Enumerable.Range(0, 7).Select(r => Cell(board, column, r)));

	static JsonNode Resource(string data) => JsonNode.Parse(JsonNode.Parse(File.ReadAllText(Path.Combine(data, "playfab.json")))
		["Players"][0]["UserData"]["X__RESOURCE"].GetValue<string>());

	static bool SavedFlag(string data, string field) => Resource(data)[field] is JsonObject o
		? o["hiddenValue"].GetValue<int>() != o["currentCryptoKey"].GetValue<int>() : Resource(data)[field].GetValue<bool>();

	[Fact]
	public void AFourTileWordLeavesATeslaWhoseTapBlastsItsRowThenTheNextOneItsColumn()
	{
		string[] s = Screens(Play(Unlocked(2), "show\ndrag 3,0 3,1 3,2 3,3\nwait 2\nshow\ntap 3,0\nwait 3\nshow\n"
			+ "drag 5,0 5,1 5,2 5,3\nwait 2\nshow\ntap 5,0\nwait 3\nshow\n"));
		string[] start = PlayerRun.Board(s[1]), tesla = PlayerRun.Board(s[2]), row = PlayerRun.Board(s[3]), tesla2 = PlayerRun.Board(s[4]), column = PlayerRun.Board(s[5]);
		Assert.Equal(Rows(2, "FOOT"), start);
		Assert.Contains("LineWipeHelpText", s[1]);
		// FOOT goes up column 3; its Tesla drops to the bottom under the letters above.
		Assert.Equal('{', Cell(tesla, 3, 0));
		Assert.StartsWith(Column(start, 3).Substring(4, 3), Column(tesla, 3).Substring(1));
		Assert.Contains("Moves: 11\nScore: 00028", s[2]);
		// The first blast takes the whole bottom row (7 tiles) and nothing above it: every column drops by one
		// (column 3, not fed during the tutorial, fills up once it ends).
		Assert.All(Enumerable.Range(0, 7), c => Assert.StartsWith(Column(tesla, c).Substring(1).TrimEnd('.'), Column(row, c)));
		Assert.Contains("Score: 00078", s[3]);
		Assert.DoesNotContain("HelpText", s[3]);
		// WORD then stands in column 5; the next blast takes that column only.
		Assert.Equal("WORD", Column(row, 5).Substring(0, 4));
		Assert.Equal('{', Cell(tesla2, 5, 0));
		Assert.All(new[] { 0, 1, 2, 3, 4, 6 }, c => Assert.Equal(Column(tesla2, c), Column(column, c)));
		Assert.DoesNotContain('{', Column(column, 5));
		Assert.Contains("Moves: 10\nScore: 00160", s[5]);   // + WORD (4 + 1 + 1 + 2) x 4 + 50
	}

	[Fact]
	public void AFiveTileWordLeavesABombWhoseTapClearsTheTilesAroundIt()
	{
		string[] s = Screens(Play(Unlocked(3), "show\ndrag 3,0 3,1 3,2 3,3 3,4\nwait 3\nshow\ntap 3,0\nwait 3\nshow\n"));
		string[] start = PlayerRun.Board(s[1]), bomb = PlayerRun.Board(s[2]), after = PlayerRun.Board(s[3]);
		Assert.Equal(Rows(3, "JUICY"), start);
		Assert.Equal('[', Cell(bomb, 3, 0));
		Assert.Contains("Score: 00085", s[2]);
		// Within 125 units: the 8 around it (diagonals 92 away); two cells off (130) stay, but above the
		// bomb the letters fall as it goes, and the blast 0.3 s later takes the two that fell nearest.
		foreach (int c in new[] { 2, 4 })
			Assert.Equal(Column(bomb, c).Substring(2, 5), Column(after, c).Substring(0, 5));
		Assert.Equal(Column(bomb, 3).Substring(3, 4), Column(after, 3).Substring(0, 4));
		Assert.All(new[] { 0, 1, 5, 6 }, c => Assert.Equal(Column(bomb, c), Column(after, c)));
		Assert.Contains("Score: 00185", s[3]);
	}

	[Fact]
	public void BlockersHoldToysUpUntilAWordBesideThemAndToysAtTheBottomAreCollectedWhileTheSolidStays()
	{
		string[] s = Screens(Play(Unlocked(15), "show\ndrag 1,0 1,1 1,2\nwait 2\nshow\ndrag 5,0 5,1 5,2\nwait 2\nshow\n"));
		string[] start = PlayerRun.Board(s[1]), one = PlayerRun.Board(s[2]), two = PlayerRun.Board(s[3]);
		Assert.Equal("!CK@ID!", start[6]);
		Assert.Equal("\"AMRRO\"", start[5]);
		Assert.Contains("ToyLeft: 2", s[1]);
		// CAT beside the left blocker clears it; its toy falls to the bottom and is collected.
		Assert.Equal(Column(start, 0).Substring(2, 5), Column(one, 0).Substring(0, 5));
		Assert.Equal("!\"", Column(one, 6).Substring(0, 2));
		Assert.Contains("ToyLeft: 1", s[2]);
		// DOG does the same on the right: both toys are in and the level is won. The solid never moves.
		Assert.DoesNotContain('"', string.Concat(two));
		Assert.Contains("ToyDone: DONE", s[3]);
		Assert.Contains("LevelCompleteText: COMPLETE!", s[3]);
		Assert.All(new[] { start, one, two }, b => Assert.Equal('@', Cell(b, 3, 0)));
	}

	[Fact]
	public void TheCollectGoalsShowInTheBannerCountDownAsTheirTilesGoAndWinTheLevel()
	{
		string data = Unlocked(4);
		string[] s = Screens(Play(data, "drag 0,0 1,0 2,0\nwait 1.5\nshow\ndrag 4,0 5,0 6,0\nwait 1.5\nshow\ndrag 4,0 5,0 6,0\nwait 1.5\nshow\n"
			+ "drag 4,0 5,0 6,0\nwait 12\nshow\n"));
		Assert.Contains("IntroLevel: Level 5\nJellyTiles: 4 JELLY", s[0]);
		Assert.Contains("JellyLeft: 4", s[0]);
		// TIN, SIT, PIN and WIN each take one jelly I (~).
		string[] rows = Rows(4, "TIN");
		Assert.Equal(new[] { "T~N", "S~T", "P~N", "W~N" }, new[] { rows[6].Substring(0, 3) }.Concat(new[] { 6, 5, 4 }.Select(r => rows[r].Substring(4))));
		Assert.Contains("JellyLeft: 3", s[1]);
		Assert.Contains("JellyLeft: 2", s[2]);
		Assert.Contains("JellyLeft: 1", s[3]);
		Assert.Contains("EndOfLevelTitle: LEVEL COMPLETE\nLevelValue: Level 5\nStar1: *", s[4]);
		Assert.Contains("JellyDone: DONE", s[4]);
		Assert.NotNull(JsonNode.Parse(JsonNode.Parse(File.ReadAllText(Path.Combine(data, "playfab.json")))["Players"][0]["UserData"]["X__LEVELDATA"].GetValue<string>())["5"]);
	}

	[Fact]
	public void BoostersFromLevelSixShuffleHintTheBiggestWordFoundAndMakeAJokerForAnEnergyEach()
	{
		string data = Unlocked(5);
		string[] s = Screens(Play(data, "show\nclick HintBooster\nwait 1.2\nclick NextBtn\nwait 1.6\nclick NextBtn\nwait 1.6\nclick NextBtn\nwait 1.6\nclick NextBtn\n"
			+ "click HintBooster\nwait 2\nshow\nclick WildBooster\nwait 1\nshow\ntap 0,0\nwait 1\nshow\nclick ShuffleBooster\nwait 2\nshow\n"));
		Assert.Contains("[ShuffleBooster]\n[HintBooster]\n[WildBooster]", s[1]);
		Assert.Contains("BoostsHelpText", s[1]);
		Assert.Contains("BigHintWord: PANELS", s[2]);   // P (3,2), A (2,2), N (3,1), E (4,2), L (4,1), S (3,0)
		Assert.Contains("WildcardText: TAP A TILE TO MAKE IT A JOKER", s[3]);
		string[] joker = PlayerRun.Board(s[4]), shuffled = PlayerRun.Board(s[5]);
		Assert.Equal("*ELSAKE", joker[6]);
		Assert.Equal(string.Concat(joker.SelectMany(r => r).Order()), string.Concat(shuffled.SelectMany(r => r).Order()));
		Assert.NotEqual(joker, shuffled);
		Assert.Equal('*', Cell(shuffled, 0, 0));
		// 5, less 1 for the level and 1 for each booster; the hint pressed during the tutorial was frozen.
		Assert.Equal(1, PlayerRun.SavedResource(data, "Energy"));
	}

	[Fact]
	public void ATutorialKeepsToItsStepsOnItsBoardUntilCompleteAndIsNotShownAgain()
	{
		string data = Unlocked(1);
		string output = Play(data, "show\ndrag 1,1 2,1 3,1\nwait 0.5\nshow\ndrag 0,0 1,0 2,0\nwait 1.5\nshow\ndrag 6,0 5,0 4,0\nwait 2\nshow\n"
			+ "click NextBtn\nwait 0.5\nshow\nclick PauseBtn\nclick RestartBtn\nwait 7\nshow\ndrag 1,1 2,1 3,1\nwait 0.5\nshow\n");
		string[] s = Screens(output);
		Assert.Equal(Rows(1, "CAT"), PlayerRun.Board(s[1]));
		Assert.Contains("HelpWithCATText", s[1]);
		Assert.Contains("Moves: 12", s[2]);   // EGO is not a step: its tiles are dark
		Assert.Contains("Moves: 11", s[3]);
		Assert.Contains("HelpWithReverseWordText", s[3]);   // then CAT from the right
		Assert.Contains("Moves: 10", s[4]);
		Assert.Contains("LastHelpText", s[4]);
		Assert.DoesNotContain("HelpText", s[5]);
		Assert.Contains("1,", Resource(data)["tutorialsFinished"].GetValue<string>());
		// Restarted, the level plays on the same board without the tutorial, and EGO is a word.
		Assert.Equal(Rows(1, "CAT"), PlayerRun.Board(s[6]));
		Assert.DoesNotContain("HelpWith", s[6]);
		Assert.Contains("Moves: 11", s[7]);
	}

	[Fact]
	public void ATimedLevelCountsItsSecondsMultipliesScoresDoesNotRefillAndEndsWhenTheClockRunsOut()
	{
		string[] s = Screens(Play(Unlocked(8), "show\nclick NextBtn\nwait 1\nshow\ndrag 0,0 1,0 2,0\nwait 0.5\ndrag 0,0 1,0 2,0\nwait 0.5\ndrag 0,0 1,0 2,0\nwait 2\nshow\nwait 34\nshow\n"));
		Assert.Contains("CLEAR ALL LETTERS IN 30 SECONDS", s[0]);
		Assert.Contains("TimeLeft: 0:30", s[1]);   // still, while the timer help is up
		Assert.Contains("TimeLeft: 0:28", s[2]);
		// JAB 12 x 3 and FEZ 15 x 3 fill the bonus bar past x2, so WAX scores 13 x 3 x 2.
		Assert.Contains("BonusScore: 00159", s[3]);
		string[] board = PlayerRun.Board(s[3]);
		Assert.Equal(Rows(8), PlayerRun.Board(s[1]));
		Assert.All(board.Take(3), row => Assert.StartsWith("...", row));
		Assert.Equal(Rows(8).Select(r => r.Substring(3)), board.Select(r => r.Substring(3)));
		Assert.Contains("TimeLeft: 0:00", s[4]);
		Assert.Contains("EndOfLevelTitle: LEVEL COMPLETE\nLevelValue: Level 9\nStar1: *\nScoreLabel: SCORE\nScoreValue: 159", s[4]);
	}

	[Fact]
	public void AWordThatTakesATimedLevelsScorePastTheNextBonusSlotAddsThirtySeconds()
	{
		string[] s = Screens(Play(Unlocked(8), "click NextBtn\nwait 1\ndrag 0,0 1,0 2,0\nwait 0.5\ndrag 0,0 1,0 2,0\nwait 0.5\ndrag 0,0 1,0 2,0\nwait 2\nshow\n"
			+ "drag 0,2 1,2 2,2 3,2\nwait 2\nshow\n"));
		Assert.Contains("TimeLeft: 0:25\nBonusScore: 00159", s[1]);
		Assert.Contains("TimeLeft: 0:53", s[2]);   // QUAD passes 200: 2 seconds on, 30 added
	}

	[Fact]
	public void LevelFourteenAsksOnceForARatingAndFromLevelTenVIPIsUnlocked()
	{
		string data = Unlocked(13);
		string first = PlayerRun.Run("wait 3\nclick PlayBtn\nwait 2\nshow\nclick RateBtn\nwait 2\nshow\nwait 3\nshow\nquit\n", data);
		string[] s = first.Split("== ");
		Assert.Contains("RateText: ENJOYING THE GAME? RATE IT!\n[OkBtn]\n[RateBtn]", s[^3]);
		Assert.DoesNotContain("VIPUnlockedText", s[^2]);
		Assert.Contains("VIPUnlockedText: VIP CHALLENGE UNLOCKED!", s[^1]);   // 3 seconds in
		Assert.True(SavedFlag(data, "GameRated"));
		Assert.True(SavedFlag(data, "VIPUnlocked"));
		string again = PlayerRun.Run("wait 3\nclick PlayBtn\nwait 7\nshow\nquit\n", data);
		Assert.Contains("CurrentLevel: LEVEL 14", again);
		Assert.DoesNotContain("RateText", again);
		Assert.DoesNotContain("VIPUnlockedText", again);
	}

	[Fact]
	public void TheLevelStringAndHelpLevelAreReadBackwardsSevenCellsToARowFromTheBottomLeft()
	{
		string[] board = PlayerRun.Board(Screens(Play(Unlocked(15), "show\n"))[1]);
		string level = Reverse(Level(15)["level"].GetValue<string>()), help = Reverse(Level(15)["helplevel"].GetValue<string>());
		// Each column holds its level-string tiles where they were put, then its help tiles in order on top.
		for (int c = 0; c < 7; c++)
		{
			string placed = string.Concat(Enumerable.Range(0, 7).Select(r => level[7 * r + c]).Where(ch => ch != '.'));
			string dropped = string.Concat(help.Where((ch, i) => i % 7 == c));
			Assert.StartsWith(placed + dropped, Column(board, c));
		}
	}
}

/// <summary>
/// The rules beneath the features, run here: the collect column, GetLevelTile's choice by mode and
/// chance, the boosters' price, a help's tap wait, a frame animation, the timed-mode slide, the
/// auto-hint search and the UFO's pick. They set the game's statics that LevelTests' own checks set
/// too, so both are in one collection and never run side by side.
/// </summary>
[Collection("Game statics")]
public class FeatureRuleTests
{
	static T Child<T>(string name, Transform parent) where T : Component
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go.AddComponent<T>();
	}

	[Fact]
	public void AFrozenTileWhoseIceBrokeComesBackFromThePoolFrozen()
	{
		var pool = new GobPool();
		pool.InitPool(GobPool.TYPES.FROZEN_TILE, global::Board.LetterTilePrefab("FrozenTile", new GameObject("Tiles").transform, frozen: true).gameObject, 1);
		GameObject used = pool.Spawn(GobPool.TYPES.FROZEN_TILE);
		// A blast breaks its ice as LetterTile.Pop does; then a word takes it.
		used.transform.Find("SelectZone").gameObject.SetActive(true);
		used.GetComponent<LetterTile>().UnFreeze();
		used.SetActive(false);
		GameObject again = pool.Spawn(GobPool.TYPES.FROZEN_TILE);
		Assert.Same(used, again);
		Assert.True(again.GetComponent<LetterTile>().bFrozen);
		Assert.True(again.transform.Find("FrozenOverlay").gameObject.activeSelf);
		Assert.False(again.transform.Find("SelectZone").gameObject.activeSelf);
	}

	[Fact]
	public void AHelpsTapWaitFillsItsCircleAgainWhenItIsShownAgain()
	{
		var help = new GameObject("Help");
		help.SetActive(false);
		var wait = help.AddComponent<TapWait>();
		wait.mCircle = Child<Image>("Circle", help.transform);
		wait.mMessage = Child<TMPro.TextMeshProUGUI>("TapToContinue", help.transform).gameObject;
		help.SetActive(true);
		for (int i = 0; i < 70; i++)
			Engine.RunFrame();
		Assert.True(wait.mMessage.activeSelf);
		help.SetActive(false);
		help.SetActive(true);
		Engine.RunFrame();
		Assert.True(wait.mCircle.gameObject.activeSelf && wait.mCircle.fillAmount > 0);
		Assert.False(wait.mMessage.activeSelf);
	}

	[Fact]
	public void AOneShotFrameAnimationEndsOnItsLastFrame()
	{
		var anim = new GameObject("Anim").AddComponent<AdvancedFrameAnimator>();
		anim.mTargetSprite = Child<Image>("Image", anim.transform);
		anim.mSprites = new[] { new Sprite(), new Sprite(), new Sprite() };
		(anim.mAnimationList, anim.mLoop) = ("0-2", false);
		for (int i = 0; i < 70; i++)
			Engine.RunFrame();
		Assert.Same(anim.mSprites[2], anim.mTargetSprite.sprite);
	}

	[Fact]
	public void CollectIsCommaSeparatedCodesEachWithACountAndUnknownOrCountlessCodesAreSkipped()
	{
		var needs = new GameObject("Goals").AddComponent<NeedManager>();
		NeedController Need(string kind)
		{
			var need = Child<NeedController>(kind, needs.transform);
			need.mTick = Child<Image>("Tick", need.transform);
			need.mCount = Child<TMPro.TextMeshProUGUI>("Count", need.transform);
			need.mIcon = Child<Image>("Icon", need.transform);
			need.gameObject.SetActive(false);
			return need;
		}
		(needs.mBlueTile, needs.mGreenTile, needs.mGoldTile, needs.mPurpleTile) = (Need("Blue"), Need("Green"), Need("Gold"), Need("Purple"));
		(needs.mJelly, needs.mToy, needs.mRocket) = (Need("Jelly"), Need("Toy"), Need("Rocket"));
		Assert.True(needs.IsFinished());   // no goals: a level with an empty collect is won at once
		needs.Parse("O12,J5,X3,T,R2");
		var goals = needs.GetComponentsInChildren<NeedController>().Select(n => (n.needType, n.mCount.text));
		Assert.Equal(new[] { (NeedManager.NeedTypes.GOLD_TILE, "12"), (NeedManager.NeedTypes.JELLY, "5"), (NeedManager.NeedTypes.ROCKET, "2") }, goals);
		Assert.False(needs.IsFinished());
	}

	[Fact]
	public void GetLevelTileSpawnsTheModesSpecialTileByChanceWithOneJellyBombAtATime()
	{
		var kinds = new Dictionary<GobPool.TYPES, Type> { [GobPool.TYPES.TILE] = typeof(LetterTile), [GobPool.TYPES.JELLY_TILE] = typeof(LetterTile),
			[GobPool.TYPES.ROCK_TILE] = typeof(RockTile), [GobPool.TYPES.JELLY_BOMB] = typeof(JellyBombTile),
			[GobPool.TYPES.TOY1_TILE] = typeof(ToyTile), [GobPool.TYPES.FROZEN_TILE] = typeof(LetterTile) };
		MethodInfo getLevelTile = typeof(CoreLoopBase).GetMethod("GetLevelTile", BindingFlags.NonPublic | BindingFlags.Instance);
		string[] Draw(int mode, int chance, int count)
		{
			var game = new ChallengeGameCode();
			for (int i = 0; i < 7; i++)
				game._rowList[i] = new List<Tile>();
			foreach (var kind in kinds)
			{
				var template = new GameObject(kind.Key.ToString());
				template.SetActive(false);
				template.AddComponent(kind.Value);
				game.pool.InitPool(kind.Key, template, 0);
			}
			CoreLoopBase.inst = game;
			DBM.mLevelData = new CD_LevelData.Data { mode = mode, chance = chance };
			return Enumerable.Range(0, count).Select(i => ((GameObject)getLevelTile.Invoke(game, new object[] { i % 7, false })).name).ToArray();
		}
		Assert.All(new[] { 0, 2, 3, 4, 5, 6, 7 }, mode => Assert.All(Draw(mode, 0, 7), name => Assert.Equal("TILE", name)));
		Assert.All(Draw(0, 100, 7), name => Assert.Equal("TILE", name));
		Assert.All(Draw(2, 100, 7), name => Assert.Equal("JELLY_TILE", name));
		Assert.All(Draw(3, 100, 7), name => Assert.Equal("ROCK_TILE", name));
		Assert.Equal(new[] { "JELLY_BOMB", "TILE", "TILE" }, Draw(4, 100, 3));
		Assert.All(Draw(5, 100, 7), name => Assert.Equal("TOY1_TILE", name));
		Assert.All(Draw(6, 100, 7), name => Assert.Equal("FROZEN_TILE", name));
		string[] rockOrBomb = Draw(7, 100, 40);
		Assert.All(rockOrBomb, name => Assert.Contains(name, new[] { "ROCK_TILE", "JELLY_BOMB" }));
		Assert.True(rockOrBomb.Count(n => n == "JELLY_BOMB") <= 1);
	}

	[Fact]
	public void ABoosterCostsOneEnergyOnlineAndTwoOfflineAndIsDisabledWhenEnergyIsShort()
	{
		bool wasOffline = PlayfabManager.mRunningOffline;
		DBM dbm = DBM.inst;
		try
		{
			DBM.inst = new DBM();
			DBM.res.SetCurrentLevel(6);
			foreach (var (offline, spent) in new[] { (false, new[] { 2, 1, 0, 0 }), (true, new[] { 1, 1, 1, 1 }) })
			{
				PlayfabManager.mRunningOffline = offline;
				DBM.res.energy = 3;
				var booster = new GameObject("Booster").AddComponent<BoosterBtn>();
				booster.mBtnTop = Child<Image>("Top", booster.transform);
				booster.mBtn = booster.gameObject.AddComponent<Button>();
				booster.EnergyIcons = new Image[0];
				typeof(BoosterBtn).GetMethod("Start", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(booster, null);
				Assert.Equal(spent, spent.Select(_ => { booster.BtnClicked(); return DBM.res.energy; }));
				Assert.False(booster.mBtn.interactable);
			}
		}
		finally
		{
			PlayfabManager.mRunningOffline = wasOffline;
			DBM.inst = dbm;
		}
	}

	[Fact]
	public void ATimedModeTileSlidesStraightToItsNewColumn()
	{
		var frame = global::Board.Columns(new GameObject("Board").transform, new GameObject("Template"));
		var game = new ChallengeGameCode { StartPositions = frame.starts };
		var tile = Child<LetterTile>("Tile", frame.root.transform);
		tile.transform.localPosition = new Vector3(global::Board.ColumnX(1), global::Board.RowY(3), 0);
		tile.UnlockX();
		float from = tile.transform.position.x, to = frame.starts[2].transform.position.x;
		// As MonitorTimedMode moves it: to the new column's local position.
		var slide = (System.Collections.IEnumerator)typeof(CoreLoopBase).GetMethod("MoveTo", BindingFlags.NonPublic | BindingFlags.Instance)
			.Invoke(game, new object[] { tile.gameObject, frame.starts[2].transform.localPosition, 2 });
		while (slide.MoveNext())
		{
			Assert.InRange(tile.transform.position.x, from - 0.01f, to + 0.01f);
			Engine.RunFrame();
		}
		Assert.Equal(to, tile.transform.position.x, 3);
	}

	[Fact]
	public void TheAutoHintSearchGoesOnWhenAWordShrinksTheBoardWhileItWaits()
	{
		var game = new ChallengeGameCode();
		for (int i = 0; i < 9; i++)
		{
			var tile = new GameObject("Tile").AddComponent<LetterTile>();
			tile.transform.position = new Vector3(2f * i, 0, 0);   // none within reach of another: the search keeps drawing
			game._tileList.Add(tile);
		}
		var search = (System.Collections.IEnumerator)typeof(ChallengeGameCode).GetMethod("AutoFindHints", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(game, null);
		search.MoveNext();
		search.MoveNext();   // a round has counted 9 tiles and waits a frame
		game._tileList.RemoveRange(3, 6);
		for (int i = 0; i < 200; i++)
			search.MoveNext();
	}

	[Fact]
	public void AUFOWithNoLowSettledLetterToFreezeEndsItsEventAtOnce()
	{
		GateKeeper.inst = new GateKeeper();
		var ufo = new GameObject("UFO");
		ufo.SetActive(false);
		bool done = false;
		ufo.AddComponent<UFOController>().BlastATile(new GameObject[7], () => done = true);
		Assert.True(done);
	}
}
