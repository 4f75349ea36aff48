using System.Collections;
using System.Reflection;
using System.Text.Json.Nodes;

/// <summary>Playing a level (the LevelMode scene) as a player would, then the rules it rests on.</summary>
[Collection("Game statics")]
public class LevelTests
{
	/// <summary>
	/// A new player's data folder whose server holds a first level with a fixed board (rows top
	/// first; ~ is a jelly I), 100/500/1000 for the stars, a plain second level, and an interstitial
	/// ad before every game. A timed first level has moves seconds.
	/// </summary>
	static string Level(int moves, string collect, string[] rows, int timed = 0)
	{
		var first = new JsonObject
		{
			["stringid"] = "L1", ["moves"] = moves, ["star1"] = 100, ["star2"] = 500, ["star3"] = 1000, ["mode"] = 0, ["timed"] = timed,
			["chance"] = 0, ["collect"] = collect, ["level"] = "", ["help"] = 0,
			// The level string is read backwards from the last cell: each row is written right to left.
			["helplevel"] = string.Concat(rows.Select(r => new string(r.Reverse().ToArray())))
		};
		var second = first.DeepClone();
		second["collect"] = "B4";
		second["helplevel"] = "";
		var ads = new JsonObject { ["ALL"] = new JsonObject { ["stringid"] = "ALL", ["waitcount"] = 0, ["modulo"] = 1, ["friendchance"] = 0, ["introbanners"] = 0 } };
		string data = PlayerRun.NewDataFolder();
		var titleData = new JsonObject { ["DROID_Levels"] = new JsonObject { ["0"] = first, ["1"] = second }.ToJsonString(), ["DROID_AdFreq"] = ads.ToJsonString() };
		File.WriteAllText(Path.Combine(data, "playfab.json"), new JsonObject { ["TitleData"] = titleData }.ToJsonString());
		return data;
	}

	/// <summary>CAT on the bottom row, S, a jelly I and T above it, XQZ above those.</summary>
	static readonly string[] Words = { "ZZZZZZZ", "ZZZZZZZ", "ZZZZZZZ", "ZZZZZZZ", "XQZZZZZ", "S~TZZZZ", "CATZZZZ" };
	/// <summary>Eight CATs, two a row, over four rows.</summary>
	static readonly string[] Cats = { "ZZZZZZZ", "ZZZZZZZ", "ZZZZZZZ", "CATCATZ", "CATCATZ", "CATCATZ", "CATCATZ" };
	const string Cat = "drag 0,0 1,0 2,0\n", Cat2 = "drag 3,0 4,0 5,0\n";

	/// <summary>The screens printed, in order (each from its "== scene ==" line).</summary>
	static string[] Screens(string output) => output.Split("== ").Skip(1).ToArray();

	static JsonNode SavedLevels(string data) => JsonNode.Parse(JsonNode.Parse(File.ReadAllText(Path.Combine(data, "playfab.json")))
		["Players"][0]["UserData"]["X__LEVELDATA"].GetValue<string>());

	[Fact]
	public void AWordScoresItsLettersGoldTimesFourTimesItsLengthTakesAMoveAndTheColumnsRefill()
	{
		// & is a gold P. XQZ is no word and PA too short; the last drag steps onto the T above and back, which takes that T off.
		string[] board = Words.Take(6).Append("&ATZZZZ").ToArray();
		string output = PlayerRun.Run("wait 5\ndrag 0,2 1,2 2,2\ndrag 0,0 1,0\nshow\ndrag 0,0 1,0 2,0 2,1 2,0\nwait 3\nshow\nquit\n",
			Level(10, "J1", board));
		string[] screens = Screens(output);
		Assert.Contains("Moves: 10\nScore: 00000", screens[^2]);
		Assert.Equal(board, PlayerRun.Board(screens[^2]).Select(r => r.Replace('I', '~').Replace('P', '&')).ToArray());
		Assert.Contains("Moves: 9\nScore: 00042", screens[^1]);   // (P 3 x 4 for gold + A 1 + T 1) x 3
		string[] after = PlayerRun.Board(screens[^1]);
		Assert.Equal("SITZZZZ", after[6]);
		Assert.Equal("XQZZZZZ", after[5]);
		Assert.Matches("^[A-Z]{7}$", after[0]);
	}

	[Fact]
	public void MeetingTheGoalsWinsWithABonusForEachMoveLeftAndUnlocksTheNextLevel()
	{
		string data = Level(10, "J1", Words);
		string output = PlayerRun.Run("wait 5\ndrag 0,1 1,1 2,1\nwait 18\nshow\nclick ContinueBtn\nwait 1\nshow\nquit\n", data);
		string[] screens = Screens(output);
		// SIT is (1 + 1 + 1) x 3 = 9, and the 9 moves left add 100 each: 909, two stars against 100/500/1000.
		PlayerRun.InOrder(screens[^2], "LevelValue: Level 1\nStar1: *\nStar2: *\nScoreLabel: SCORE\nScoreValue: 909",
			"[ContinueBtn]\n[ReplayBtn]\n[LevelSelectBtn]", "JellyDone: DONE");
		Assert.Contains("CurrentLevel: LEVEL 2", screens[^1]);
		Assert.Equal(909, SavedLevels(data)["0"]["top_score"].GetValue<int>());
		Assert.Equal(2, SavedLevels(data)["0"]["stars"].GetValue<int>());
		Assert.NotNull(SavedLevels(data)["1"]);
	}

	[Fact]
	public void ATimedLevelClearedOfTilesKeepsTheClearedBonusInItsScore()
	{
		string data = Level(30, "", new[] { "CAT" }, timed: 1);
		// The three tiles slide to columns 1-3. CAT 15, 28 seconds left at 100 each, and 1000 for each second and one more.
		string output = PlayerRun.Run("wait 5\ndrag 1,0 2,0 3,0\nwait 16\nshow\nquit\n", data);
		PlayerRun.InOrder(output, "BonusScore: 31815", "ClearedBonus: 29,000 / BONUS!", "ScoreValue: 31,815");
		Assert.Equal(31815, SavedLevels(data)["0"]["top_score"].GetValue<int>());
	}

	[Fact]
	public void OutOfMovesContinuesCostTwoThenThreeThenFourEnergyAndQuittingShowsGameOver()
	{
		string data = Level(1, "J1", Cats);
		string output = PlayerRun.Run("wait 5\n" + Cat + "wait 2\nshow\nclick ContinueBtn\nshow\n"
			+ Cat + Cat2 + "wait 1\n" + Cat + "wait 2\nshow\nclick ContinueBtn\nshow\n"
			+ "click WatchMovieBtn\nwait 1\nclick ContinueBtn\n" + Cat2 + "wait 1\n" + Cat + Cat2 + "wait 2\nshow\nclick ContinueBtn\nshow\n"
			+ "click CloseBtn\nclick QuitBtn\nwait 2\nshow\nclick RestartBtn\nwait 3\nshow\n"
			+ "wait 2\n" + Cat + "wait 2\nclick QuitBtn\nwait 2\nshow\nclick QuitBtn\nwait 1\nquit\n", data);
		PlayerRun.InOrder(output, "Offer: +3 MOVES FOR 2 ENERGY", "Moves: 3",
			"Offer: +3 MOVES FOR 3 ENERGY", "GetEnergyText",   // 2 energy left
			"Offer: +3 MOVES FOR 4 ENERGY", "GetEnergyText",   // the video refilled it to 5 and the continue took 3
			"GameOverText: GAME OVER\n[RestartBtn]\n[QuitBtn]", "== LevelMode ==", "Moves: 1\n", "GAME OVER", "== TitleScene_mobile ==");
		Assert.Equal(1, PlayerRun.SavedResource(data, "Energy"));   // the restart spent one of the 2 left
	}

	[Fact]
	public void PauseStopsInputAndResumesRestartsPicksALevelTogglesSoundAndQuits()
	{
		string output = PlayerRun.Run("wait 5\nclick PauseBtn\nshow\n" + Cat + "click SoundOnBtn\nclick MusicOnBtn\nshow\nclick ResumeBtn\nwait 0.5\n"
			+ Cat + "wait 3\nshow\nkey escape\nclick RestartBtn\nwait 6\nshow\nkey escape\nclick LevelsBtn\nwait 1\nshow\nclick LevelBtn\nwait 6\nshow\n"
			+ "click PauseBtn\nclick QuitBtn\nwait 1\nquit\n", Level(10, "J1", Words));
		PlayerRun.InOrder(output, "PauseTitle: PAUSED", "SoundOnLabel: ON", "MusicOnLabel: ON",
			"Score: 00000", "SoundOnLabel: OFF", "MusicOnLabel: OFF",   // a drag while paused does nothing
			"Moves: 9\nScore: 00015",
			"Moves: 10\nScore: 00000", "CATZZZZ",   // restarted
			"LevelSelectTitle: SELECT A LEVEL", "LevelNr: 1\n[LevelBtn]\n[LevelBtn]\nLocked: LOCKED",
			"Moves: 10\nScore: 00000", "== TitleScene_mobile ==");
	}

	[Fact]
	public void AWonLevelsStarsAndTheNextLevelAreThereInANewRun()
	{
		string data = Level(10, "J1", Words);
		PlayerRun.Run("wait 5\ndrag 0,1 1,1 2,1\nwait 1\nquit\n", data);
		string output = PlayerRun.Run("wait 4\nclick PlayBtn\nwait 5\nshow\nclick PauseBtn\nclick LevelsBtn\nwait 1\nshow\nquit\n", data);
		PlayerRun.InOrder(output, "== TitleScene_mobile ==", "CurrentLevel: LEVEL 2",
			"LevelNr: 1\n[LevelBtn]\nStar1: *\nStar2: *\nLevelNr: 2\n[LevelBtn]\n[LevelBtn]\nUnderConstruction: COMING SOON");
	}

	[Fact]
	public void ATileMoreThanOneCellAwayIsNotAddedButADiagonalNeighbourIs()
	{
		string[] board = { "ZZZZZZZ", "ZZZZZZZ", "ZZZZZZZ", "ZZZZZZZ", "ZZTZZZT", "ZAZZZZA", "CZZZCZZ" };
		string output = PlayerRun.Run("wait 5\ndrag 4,0 6,1 6,2\nshow\ndrag 0,0 1,1 2,2\nwait 3\nshow\nquit\n", Level(10, "J1", board));
		PlayerRun.InOrder(output, "Moves: 10\nScore: 00000", "Moves: 9\nScore: 00015");
	}

	static WordChecker Checker()
	{
		var checker = new WordChecker { WordPairs = global::Board.WordLists() };
		((IEnumerator)typeof(WordChecker).GetMethod("Start", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(checker, null)).MoveNext();
		return checker;
	}

	[Fact]
	public void TheWordListsAreKeyedByTheirFirstTwoLettersAndTakeWordsOfThreeLettersOrMore()
	{
		Assert.All(global::Board.WordLists(), list => Assert.StartsWith(list.name, list.text));
		WordChecker checker = Checker();
		Assert.True(checker.IsValidWord("CAT"));
		Assert.True(checker.IsValidWord("ZOOLOGY"));
		Assert.False(checker.IsValidWord("AT"));       // in the list's source, but too short
		Assert.False(checker.IsValidWord("AACHEN"));   // a capitalised name
		Assert.False(checker.IsValidWord("ISNT"));     // isn't: not all letters
		Assert.False(checker.IsValidWord("QXZ"));      // no list for QX
		Assert.True(checker.IsValidWord("C*T"));
		Assert.Equal("CAT", checker.ExpandWildCard("C*T"));   // the first letter from A that makes a word
		Assert.Equal("Q*X", checker.ExpandWildCard("Q*X"));
		Assert.False(checker.IsValidWord("Q*X"));
		// A random word asked for before Start has split its list still comes from it.
		var unsplit = new WordChecker();
		((Hashtable)typeof(WordChecker).GetField("TreePairs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(unsplit)).Add("BA", new WordChecker.PairGroup("BAT,BAD"));
		var word = Task.Run(() => unsplit.GetLetterWord(3));
		Assert.True(word.Wait(5000), "no word");
		Assert.Contains(word.Result, new[] { "BAT", "BAD" });
	}

	[Fact]
	public void TheLetterDrawTakesAConsonantWhenVowelsOutnumberConsonantsAndElseAVowelNotTheLastOneDrawn()
	{
		var letters = new LetterGenerator();
		LetterGenerator.inst = letters;
		letters.BuildLetterPool();
		var game = new ChallengeGameCode();
		CoreLoopBase.inst = ChallengeGameCode.gameCodeInst = game;
		void Board(string onBoard)
		{
			game._tileList.Clear();
			foreach (char c in onBoard)
			{
				var tile = new LetterTile { Letter = new TMPro.TextMeshProUGUI(), LetterScore = new TMPro.TextMeshProUGUI() };
				tile.OverrideInfo(c.ToString());
				game._tileList.Add(tile);
			}
		}
		bool Vowel(string l) => "AEIOU".Contains(l);
		Board("AEIOUTS");
		Assert.All(Enumerable.Range(0, 20), _ => Assert.False(Vowel(letters.GetNextLetter().Glyph)));
		Board("AETS");
		string last = null;
		foreach (int _ in Enumerable.Range(0, 20))
		{
			string drawn = letters.GetNextLetter().Glyph;
			Assert.True(Vowel(drawn));
			Assert.NotEqual(last, drawn);
			last = drawn;
		}
	}

	[Fact]
	public void ALetterTileSetUpAgainFromThePoolIsNoLongerGold()
	{
		LetterGenerator.inst = new LetterGenerator();
		LetterGenerator.inst.BuildLetterPool();
		CoreLoopBase.inst = ChallengeGameCode.gameCodeInst = new ChallengeGameCode();
		DBM.mLevelData = new CD_LevelData.Data();
		LetterTile tile = global::Board.LetterTilePrefab("Tile", new UnityEngine.GameObject("Tiles").transform);
		tile.SetToGold(true);   // a level string's &
		tile.SetTile();         // the copy back as an ordinary letter
		Assert.Equal(0, tile.GetGold());
	}

	[Fact]
	public void StoppedMusicStaysStoppedAndThePauseTogglesAndAnInterlevelAdKeepItMutedWhileSoundOrMusicIsOff()
	{
		(DBM dbm, SoundManager sound, CDM cdm) = (DBM.inst, SoundManager.inst, CDM.inst);
		try
		{
			DBM.inst = new DBM();
			var manager = new UnityEngine.GameObject("SoundManager");
			new UnityEngine.GameObject("SFXSources").transform.SetParent(manager.transform, false);
			SoundManager.inst = manager.AddComponent<SoundManager>();
			SoundManager.inst.sfx = new UnityEngine.AudioClip[0];
			UnityEngine.AudioSource music = SoundManager.inst._musicSrc;
			SoundManager.inst.PlayMusicQuick(new UnityEngine.AudioClip { name = "Title" });
			SoundManager.inst.StopMusic();
			typeof(SoundManager).GetMethod("Update", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(SoundManager.inst, null);
			Assert.False(music.isPlaying);
			var pause = new UnityEngine.GameObject("PauseDlg").AddComponent<PauseDlg>();
			pause.SoundOnBtn = LevelScene.Toggle("SoundOnBtn", pause.transform, pause.ToggleSound);
			pause.MusicOnBtn = LevelScene.Toggle("MusicOnBtn", pause.transform, pause.ToggleMusic);
			// Sound off, music off, music on, music off, sound on, music on.
			Action[] toggles = { pause.ToggleSound, pause.ToggleMusic, pause.ToggleMusic, pause.ToggleMusic, pause.ToggleSound, pause.ToggleMusic };
			Assert.Equal(new[] { true, true, true, true, true, false }, toggles.Select(toggle => { toggle(); return music.mute; }));
			// With music off, an interlevel ad leaves it muted when it ends.
			pause.ToggleMusic();
			CDM.inst = new CDM();
			CDM.inst.mAdFreq.Load("{\"ALL\":{\"modulo\":1}}");
			new UnityEngine.GameObject("BlockerScreen").AddComponent<GOBHelpers>();
			var ads = new UnityEngine.GameObject("AdManager").AddComponent<AdManager>();
			ads.StartCoroutine(ads.ShowInterlevelAd());
			for (int i = 0; i < 5; i++) UnityEngine.Engine.RunFrame();
			Assert.True(music.mute);
		}
		finally
		{
			(DBM.inst, SoundManager.inst, CDM.inst) = (dbm, sound, cdm);
		}
	}

	[Fact]
	public void StarsAreCountedAgainstInclusiveThresholds()
	{
		var stars = new StarBonusController();
		foreach (var (field, value) in new[] { ("star1", 100), ("star2", 500), ("star3", 1000) })
			typeof(StarBonusController).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(stars, value);
		Assert.Equal(new[] { 0, 1, 1, 2, 2, 3, 3 }, new[] { 99, 100, 499, 500, 999, 1000, 5000 }.Select(s => stars.GetStars(s)));
	}

	[Fact]
	public void SavingALevelKeepsTheBestScoreAndStarsAndUnlocksTheNextLevelButNoneAfterTheLast()
	{
		bool wasOffline = PlayfabManager.mRunningOffline;
		string folder = UnityEngine.Engine.DataFolder;
		PlayfabManager.mRunningOffline = true;
		try
		{
			PlayfabManager.inst = new PlayfabManager();
			CDM.inst = new CDM();
			CDM.inst.mLevels.Load("{\"0\":{\"moves\":10},\"1\":{\"moves\":10}}");
			var res = new DB_Resources();
			res.Load();
			bool saved = false;
			res.SetLevelInfo(0, 500, 2).Done(() => saved = true);
			Assert.True(saved);
			res.SetLevelInfo(0, 300, 3);
			res.SetLevelInfo(0, 400, 1);
			Assert.Equal((500, 3), (res.GetLevelData(0).topScore, res.GetLevelData(0).stars));
			Assert.Equal(2, res.GetLevelCount());
			res.SetLevelInfo(1, 200, 1);
			Assert.Equal(2, res.GetLevelCount());
			Assert.Equal(700, res.globalHS);
			// Online, the save also finishes when the high score upload fails (a data folder whose
			// server is not logged in to refuses requests, as one that cannot be reached would).
			PlayfabManager.mRunningOffline = false;
			UnityEngine.Engine.DataFolder = PlayerRun.NewDataFolder();
			saved = false;
			res.SetLevelInfo(1, 300, 2).Done(() => saved = true);
			UnityEngine.Engine.RunFrame();
			Assert.True(saved);
		}
		finally
		{
			PlayfabManager.mRunningOffline = wasOffline;
			UnityEngine.Engine.DataFolder = folder;
		}
	}

	[Fact]
	public void AFailedLoadSendsNothingOverTheSavedDataAndAFailedSaveIsSentAgain()
	{
		bool wasOffline = PlayfabManager.mRunningOffline;
		string folder = UnityEngine.Engine.DataFolder;
		DBM dbm = DBM.inst;
		void LogIn(string id)
		{
			PlayFab.PlayFabClientAPI.LoginWithCustomID(new PlayFab.ClientModels.LoginWithCustomIDRequest { CustomId = id, CreateAccount = true }, null, null);
			UnityEngine.Engine.RunFrame();
		}
		try
		{
			PlayfabManager.inst = new PlayfabManager();
			DBM.inst = new DBM();
			DBM.userData.Clear();
			// Requests sent before the login fail, as they would with the server out of reach.
			PlayfabManager.mRunningOffline = false;
			string data = UnityEngine.Engine.DataFolder = PlayerRun.ReturningPlayer(7);
			DBM.inst.LoadDatabases();
			UnityEngine.Engine.RunFrame();
			LogIn("returning");
			DBM.inst.PurgeDBM();
			Assert.Equal(7, PlayerRun.SavedResource(data, "GamesPlayed"));

			PlayfabManager.mRunningOffline = false;
			data = UnityEngine.Engine.DataFolder = PlayerRun.NewDataFolder();
			DBM.res.IncGamesPlayed();
			DBM.inst.PurgeDBM();
			UnityEngine.Engine.RunFrame();
			LogIn("new");
			DBM.inst.PurgeDBM();
			Assert.Equal(1, PlayerRun.SavedResource(data, "GamesPlayed"));
		}
		finally
		{
			PlayfabManager.mRunningOffline = wasOffline;
			UnityEngine.Engine.DataFolder = folder;
			DBM.inst = dbm;
			DBM.userData.Clear();
		}
	}
}
