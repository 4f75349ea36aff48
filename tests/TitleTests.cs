/*
 * Drives the title screen and its dialogs the way a player would, through PlayerRun. Each test
 * builds a fresh returning player's data folder with Player, runs the game with typed commands,
 * then checks the printed screens and the server state file left behind. Player starts from
 * PlayerRun.ReturningPlayer and patches an energy value into the saved resources. ServerGems and
 * PlayerRun.SavedResource read that file back after the run. Output is split on the title scene
 * header, so screens[^1] is the text after the last header and screens[^2] the one before it.
 */
using System.Text.Json.Nodes;

/// <summary>The title screen and its dialogs, used as a player would from a returning player's title.</summary>
public class TitleTests
{
	/// <summary>A returning player with 3 unlocked levels (1 and 3 stars on the first two), and their gems and energy.</summary>
	static string Player(int gems, int energy = 5)
	{
		// Three games played, and three level entries; the third has no score and no stars, so it
		// is unlocked but unplayed.
		string data = PlayerRun.ReturningPlayer(3, gems, (150, 1), (300, 3), (0, 0));
		string path = Path.Combine(data, "playfab.json");
		var state = JsonNode.Parse(File.ReadAllText(path));
		var userData = state["Players"][0]["UserData"];
		// X__RESOURCE holds JSON as a string inside the state JSON, so it is parsed, edited and
		// written back as a string.
		var resource = JsonNode.Parse(userData["X__RESOURCE"].GetValue<string>());
		// Energy gets the same obscured-int shape that ReturningPlayer writes for GamesPlayed.
		resource["Energy"] = new JsonObject { ["currentCryptoKey"] = 0, ["hiddenValue"] = energy };
		userData["X__RESOURCE"] = resource.ToJsonString();
		File.WriteAllText(path, state.ToJsonString());
		return data;
	}

	/// <summary>
	/// The gem balance the server holds after the run, used to check what a dialog spent.
	/// </summary>
	static int ServerGems(string data) =>
		JsonNode.Parse(File.ReadAllText(Path.Combine(data, "playfab.json")))["Players"][0]["VirtualCurrency"]["GM"].GetValue<int>();

	/// <summary>The last screen printed.</summary>
	static string LastScreen(string output) => output.Substring(output.LastIndexOf("== "));

	[Fact]
	public void TheTitleShowsTheReturningPlayersState()
	{
		// The wait lets the title finish loading before show prints it.
		string screen = LastScreen(PlayerRun.Run("wait 3\nshow\nquit\n", Player(gems: 7, energy: 3)));
		Assert.Contains("Coins: 7", screen);
		Assert.Contains("Energy3: *", screen);
		Assert.DoesNotContain("Energy4", screen);
		Assert.Contains("LevelsComplete: (10% DONE)", screen);
		Assert.Contains("VIPChallengeLocked: LOCKED", screen);
		Assert.Contains("RankName: WORDSMITH / 1,850", screen);
		Assert.DoesNotContain("PointyFinger", screen);
		Assert.DoesNotContain("NoInternetText", screen);
	}

	[Fact]
	public void PlayStartsTheLastUnlockedLevel()
	{
		string data = Player(gems: 0);
		string output = PlayerRun.Run("wait 3\nclick PlayBtn\nwait 1\nquit\n", data);
		Assert.Contains("== LevelMode ==", output);
		// The third of three unlocked levels, counted from 0.
		Assert.Equal(2, PlayerRun.SavedResource(data, "CurrentLevel"));
	}

	[Fact]
	public void LevelSelectShowsTheFirstPageAndPlaysThePickedLevel()
	{
		string data = Player(gems: 0);
		// The saved CurrentLevel of 1 below is the picked level, counted from 0.
		string output = PlayerRun.Run("wait 3\nclick LevelsBtn\nwait 0.5\nshow\nclick LevelBtn 2\nwait 1\nquit\n", data);
		string page = output.Substring(output.IndexOf("PageName"));
		Assert.StartsWith("PageName: MORNING MEADOW", page);
		// Level 3 shows no stars because its saved entry has none, and the button after it is
		// marked locked.
		Assert.Contains("LevelNr: 1\nStar1: *\n[LevelBtn]\nLevelNr: 2\nStar1: *\nStar2: *\nStar3: *\n[LevelBtn]\nLevelNr: 3\n[LevelBtn]\nLocked: LOCKED", page);
		Assert.Contains("== LevelMode ==", output);
		Assert.Equal(1, PlayerRun.SavedResource(data, "CurrentLevel"));
	}

	[Fact]
	public void ALockedLevelDoesNothingAndWithoutEnergyAnUnlockedOneAsksForEnergy()
	{
		// With zero energy, LevelBtn 4 is locked and LevelBtn 2 is unlocked, so the two clicks
		// reach different branches.
		string output = PlayerRun.Run("wait 3\nclick LevelsBtn\nwait 0.5\nclick LevelBtn 4\nwait 1\nshow\nclick LevelBtn 2\nwait 1\nshow\nquit\n", Player(gems: 0, energy: 0));
		Assert.DoesNotContain("LevelMode", output);
		Assert.Contains("button LevelBtn is not interactable", output);
		// screens[^2] is the show after the locked click, and screens[^1] the show after the
		// unlocked one.
		string[] screens = output.Split("== TitleScene_mobile ==");
		Assert.DoesNotContain("RefillText", screens[^2]);
		Assert.Contains("RefillText: OUT OF ENERGY? FILL IT UP!", screens[^1]);
	}

	[Fact]
	public void AButtonListenersExceptionIsLoggedAndTheGameGoesOn()
	{
		// Offline with an empty cache the level select has no pages to turn to: its right arrow throws.
		string output = PlayerRun.Run("wait 3\nclick LevelsBtn\nwait 0.5\nclick RightBtn\nwait 0.5\nshow\nquit\n", offline: true);
		// The run still exits with code 0, as Run asserts, and the later show prints the arrows,
		// so the thrown exception did not stop the game.
		Assert.Contains("[LeftBtn]\n[RightBtn]", output.Split("== TitleScene_mobile ==")[^1]);
	}

	[Fact]
	public void LevelSelectPagesStopAtTheFirstAndTheFifth()
	{
		// LeftBtn on the first page leaves it there. Three RightBtn clicks reach the fourth page,
		// and two more stop at the fifth, which has no level buttons.
		string output = PlayerRun.Run("wait 3\nclick LevelsBtn\nclick LeftBtn\nshow\nclick RightBtn\nclick RightBtn\nclick RightBtn\nwait 0.5\nshow\n"
			+ "click RightBtn\nclick RightBtn\nshow\nquit\n", Player(gems: 0));
		string[] screens = output.Split("== TitleScene_mobile ==");
		Assert.Contains("PageName: MORNING MEADOW", screens[^3]);
		// The fourth page holds levels 24 to 31 (from 0); the slot just past the last of the 30 is under construction.
		Assert.Contains("PageName: CRYSTAL CAVES", screens[^2]);
		Assert.Contains("UnderConstruction: COMING SOON", screens[^2]);
		Assert.Contains("PageName: DESERT DUNES", screens[^1]);
		Assert.DoesNotContain("LevelBtn", screens[^1]);
	}

	[Fact]
	public void SettingsTurnTheSoundOffAndItStaysOff()
	{
		string data = Player(gems: 0);
		string output = PlayerRun.Run("wait 3\nclick ConfigBtn\nshow\nclick SoundOnBtn\nshow\nclick ConfigCloseBtn\nwait 0.5\nshow\nquit\n", data);
		string[] screens = output.Split("== TitleScene_mobile ==");
		Assert.Contains("SoundOnLabel: ON", screens[^3]);
		Assert.Contains("SoundOnLabel: OFF\n[MusicOnBtn]\nMusicOnLabel: ON", screens[^2]);
		Assert.DoesNotContain("SoundOnBtn", screens[^1]);
		// The sound choice persists: the saved SFXOn is 0, so it stays off.
		Assert.Equal(0, PlayerRun.SavedResource(data, "SFXOn"));
	}

	[Fact]
	public void WatchingAnAdFillsTheEnergy()
	{
		string data = Player(gems: 7, energy: 1);
		string output = PlayerRun.Run("wait 3\nclick EnergyBtn\nclick WatchMovieBtn\nwait 1\nshow\nquit\n", data);
		Assert.Contains("Energy5: *", LastScreen(output));
		Assert.DoesNotContain("RefillText", LastScreen(output));
		Assert.Equal(5, PlayerRun.SavedResource(data, "Energy"));
		// The ad refill leaves the gems at 7, so nothing was spent.
		Assert.Equal(7, ServerGems(data));
	}

	[Fact]
	public void FiveGemsFillTheEnergy()
	{
		string data = Player(gems: 7, energy: 1);
		PlayerRun.Run("wait 3\nclick EnergyBtn\nclick PayGemsBtn\nwait 1\nquit\n", data);
		Assert.Equal(5, PlayerRun.SavedResource(data, "Energy"));
		// The refill costs five of the 7 gems.
		Assert.Equal(2, ServerGems(data));
	}

	[Fact]
	public void WithTooFewGemsTheShopOpensAndNothingIsSpent()
	{
		// Four gems are fewer than the five the refill costs.
		string data = Player(gems: 4, energy: 1);
		string output = PlayerRun.Run("wait 3\nclick EnergyBtn\nclick PayGemsBtn\nshow\nclick ShopCloseBtn\nwait 0.5\nquit\n", data);
		Assert.Contains("Item1: 10 GEMS", LastScreen(output));
		Assert.Equal(1, PlayerRun.SavedResource(data, "Energy"));
		Assert.Equal(4, ServerGems(data));
	}

	[Fact]
	public void TheShopListsTheCatalogAndAPurchaseIsNotPaidFor()
	{
		string data = Player(gems: 7, energy: 1);
		string output = PlayerRun.Run("wait 3\nclick EnergyBtn\nclick CreditsBtn\nclick BuyBtn3\nwait 0.5\nshow\nquit\n", data);
		string screen = LastScreen(output);
		Assert.Contains("Item1: 10 GEMS\n[BuyBtn1]\nItem2: 50 GEMS\n[BuyBtn2]\nItem3: 120 GEMS\n[BuyBtn3]", screen);
		Assert.Contains("PurchaseFailedText: THE PURCHASE DID NOT GO THROUGH", screen);
		Assert.DoesNotContain("NoShopText", screen);
		// The failed purchase adds no gems.
		Assert.Equal(7, ServerGems(data));
	}

	[Fact]
	public void EscapeAsksBeforeQuitting()
	{
		// The input has no quit line, because QuitYesBtn ends the program itself, and QuitNoBtn
		// only closes the dialog.
		string output = PlayerRun.Run("wait 3\nkey escape\nshow\nclick QuitNoBtn\nshow\nkey escape\nclick QuitYesBtn\nwait 1\nshow\n", Player(gems: 0));
		string[] screens = output.Split("== TitleScene_mobile ==");
		Assert.Contains("QuitText: QUIT THE GAME?", screens[^2]);
		// The last show, after the confirmed quit, never ran.
		Assert.DoesNotContain("QuitText", screens[^1]);
	}

	[Fact]
	public void ThePushReminderClosesOnYes()
	{
		string output = PlayerRun.Run("wait 3\nclick MobilePushBtn\nshow\nclick PNYesBtn\nshow\nquit\n", Player(gems: 0));
		string[] screens = output.Split("== TitleScene_mobile ==");
		Assert.Contains("PushText: TURN ON NOTIFICATIONS?", screens[^2]);
		// After the yes click, the reminder text is gone from the next screen.
		Assert.DoesNotContain("PushText", screens[^1]);
	}
}
