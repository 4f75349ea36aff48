/*
 * Runs the VIP challenge end to end. Player prepares a data folder for a returning player by
 * editing saved resources and server state in playfab.json. PlayerRun.Run then plays a script of
 * waits, clicks, typing, drags and keys against that folder and returns the printed screens. Each
 * screen begins with a "== Name ==" header, which After and the Split calls use to find the screen
 * a test means. Every show during play also prints a TimeLeft line, and TimesLeft collects these
 * lines in order.
 */
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;

public class ChallengeTests
{
	const string Enter = "wait 4\nclick VIPChallengeBtn\nwait 3\n";
	/// <summary>Enters, gives a name, closes the champions and the first-time help: the clock is running.</summary>
	const string Play = Enter + "type NameInput Ada\nclick NameOkBtn\nwait 3\nclick ChampsCloseBtn\nwait 6\nclick HelpOkBtn\nwait 1\nshow\n";
	/// <summary>Words on the board that the title data's seed deals: TOE scores 9, ZAP (Z is gold) 132.</summary>
	const string Toe = "drag 5,5 4,5 3,4\nwait 2.5\nshow\n", Zap = "drag 1,3 2,3 3,3\nwait 2.5\nshow\n";

	/// <summary>
	/// A returning player with `levels` levels (11: past level index 9), their saved obscured ints
	/// (name=value) and a change to the server's state.
	/// </summary>
	static string Player(int levels = 11, string saved = null, Action<JsonObject> server = null)
	{
		// There is one (100, 1) entry per level, so levels sets how far the player has come. From
		// this start the tests expect Energy 4 after one entry and 3 after an entry plus a retry.
		string data = PlayerRun.ReturningPlayer(5, 0, Enumerable.Repeat((100, 1), levels).ToArray());
		string file = Path.Combine(data, "playfab.json");
		var state = JsonNode.Parse(File.ReadAllText(file)).AsObject();
		var me = state["Players"][0].AsObject();
		var resource = JsonNode.Parse(me["UserData"]["X__RESOURCE"].GetValue<string>()).AsObject();
		// Each pair separated by spaces, for example "Energy=0", becomes an obscured entry whose
		// hiddenValue is the parsed int. A value that is not an integer makes int.Parse throw.
		foreach (string pair in saved?.Split(' ') ?? new string[0])
			resource[pair.Split('=')[0]] = new JsonObject { ["currentCryptoKey"] = 0, ["hiddenValue"] = int.Parse(pair.Split('=')[1]) };
		me["UserData"]["X__RESOURCE"] = resource.ToJsonString();
		server?.Invoke(state);
		File.WriteAllText(file, state.ToJsonString());
		return data;
	}

	static JsonObject Me(JsonObject state) => state["Players"][0].AsObject();
	static JsonNode Server(string data) => JsonNode.Parse(File.ReadAllText(Path.Combine(data, "playfab.json")));
	/// <summary>
	/// Cuts from the last occurrence of the marker, so it returns the latest such screen. A missing
	/// marker gives -1, and Substring then throws.
	/// </summary>
	static string After(string output, string marker) => output.Substring(output.LastIndexOf(marker));
	/// <summary>
	/// Skips the ten characters of "TimeLeft: ". The result holds one value per show made while the
	/// clock is on screen, in output order.
	/// </summary>
	static int[] TimesLeft(string output) => output.Split('\n').Where(l => l.StartsWith("TimeLeft: ")).Select(l => int.Parse(l.Substring(10))).ToArray();

	[Fact]
	public void TheVIPButtonSpendsOneEnergyAndEntersTheChallenge()
	{
		string data = Player();
		string output = PlayerRun.Run(Enter + "quit\n", data);
		Assert.Contains("== ChallengeMode ==", output);
		Assert.Equal(4, PlayerRun.SavedResource(data, "Energy"));
	}

	[Fact]
	public void WithoutEnergyTheVIPButtonOpensTheEnergyDialog()
	{
		string output = PlayerRun.Run(Enter + "show\n", Player(saved: "Energy=0"));
		Assert.Contains("RefillText: OUT OF ENERGY? FILL IT UP!", output);
		Assert.DoesNotContain("ChallengeMode", output);
	}

	[Fact]
	public void BeforeTheUnlockLevelTheVIPButtonShowsTheLockedDialog()
	{
		string output = PlayerRun.Run(Enter + "show\n", Player(levels: 9));
		Assert.Contains("VIPLockedText: THE VIP CHALLENGE OPENS AT LEVEL 10", output);
		Assert.DoesNotContain("ChallengeMode", output);
	}

	[Fact]
	public void AtTheUnlockLevelOrWithTheSavedUnlockTheVIPButtonShowsOpenAndEntersTheChallenge()
	{
		foreach (string data in new[] { Player(levels: 10), Player(levels: 5, saved: "VIPUnlocked=1") })
		{
			// Splitting on the header marker leaves the text before the first header at index 0.
			// The checks treat index 3 as the title before the click and index 4 as the screen the
			// click reaches.
			string[] screens = PlayerRun.Run("wait 4\nshow\nclick VIPChallengeBtn\nwait 3\nquit\n", data).Split("== ");
			Assert.DoesNotContain("VIPChallengeLocked", screens[3]);
			Assert.StartsWith("ChallengeMode", screens[4]);
		}
	}

	[Fact]
	public void TheFirstChallengeAsksForANameOfferingTheFacebookOne()
	{
		string data = Player();
		File.WriteAllText(Path.Combine(data, "facebook.json"), "{\"me\":{\"id\":\"1001\",\"name\":\"Ada Lovelace\"},\"loggedIn\":true,\"token\":\"EAAx\"}");
		// The first OK follows typing nothing and must bring the error message. The second, with
		// "Ada L.", must close the prompt and become the server display name.
		string output = PlayerRun.Run(Enter + "show\ntype NameInput\nclick NameOkBtn\nwait 0.5\nshow\ntype NameInput Ada L.\nclick NameOkBtn\nwait 3\nshow\n", data);
		Assert.Contains("NameInput: Ada L.", output);
		Assert.Contains("NameMessageText: Error with name. Try something else.", output);
		Assert.DoesNotContain("NameTitle", After(output, "== ChallengeMode =="));
		Assert.Equal("Ada L.", Server(data)["Players"][0]["DisplayName"].GetValue<string>());
	}

	[Fact]
	public void TheChampionsDialogListsThePastDaysWinners()
	{
		// Formats a past UTC day as day.month.year without leading zeros, the key form the VIP
		// title data uses here.
		string Day(int back) { var d = DateTime.UtcNow.Date.AddDays(-back); return $"{d.Day}.{d.Month}.{d.Year}"; }
		// Winners from one, two and four days back, of which only the first two are expected on
		// the champions list.
		string vip = $"{{\"seed\":7,\"timeleft\":100,\"{Day(1)}\":{{\"name\":\"LEXI\",\"score\":1790,\"flag\":\"GB\"}},\"{Day(2)}\":{{\"name\":\"QUILL\",\"score\":980,\"flag\":\"AU\"}},\"{Day(4)}\":{{\"name\":\"GONE\",\"score\":1,\"flag\":\"US\"}}}}";
		string output = PlayerRun.Run(Enter + "type NameInput Ada\nclick NameOkBtn\nwait 3\nshow\nclick ChampPlayBtn\nwait 1\nshow\n",
			Player(server: s => s["TitleData"] = new JsonObject { ["VIP"] = vip }));
		Assert.Contains("ChampName: LEXI / 1,790", output);
		Assert.Contains("ChampName: QUILL / 980", output);
		// The date line holds the day, the upper-case invariant three-letter month and the year,
		// all taken from the UTC clock at test time.
		Assert.Contains($"ChampDate: {DateTime.UtcNow.Day} {DateTime.UtcNow.ToString("MMM", System.Globalization.CultureInfo.InvariantCulture).ToUpper()} / {DateTime.UtcNow.Year}", output);
		Assert.DoesNotContain("GONE", output);
		Assert.DoesNotContain("ChampsTitle", After(output, "== ChallengeMode =="));
	}

	[Fact]
	public void AWordScoresAgainstTheClockOnTheSeededBoard()
	{
		string output = PlayerRun.Run(Play + Toe, Player(server: s => Me(s)["Statistics"] = new JsonObject { ["VIP"] = 300 }));
		Assert.Contains("LOWUXID", output);
		Assert.Contains("Top1Name: WORDSMITH", output);
		Assert.Contains("Top5Name: INKWELL", output);
		Assert.Contains("BestScore: OLD BEST: 300", output);
		Assert.Contains("Score: 00009", After(output, "== ChallengeMode =="));
		int[] times = TimesLeft(output);
		// The clock must have fallen between the show at the end of Play and the show after TOE.
		Assert.True(times[1] < times[0], string.Join(",", times));
	}

	[Fact]
	public void ABigWordAddsATenthOfItsScoreInSeconds()
	{
		int[] times = TimesLeft(PlayerRun.Run(Play + Zap + Toe, Player()));
		// The same time passes over each word; ZAP (132) adds 13.2 s more, TOE (9, not above 20) nothing.
		Assert.InRange(times[1] - times[0], 9, 11);
		// Over TOE the clock only falls, by about 2.5. The two differences therefore part by about
		// 10.7 + 2.5 = 13.2, which is ZAP's bonus alone.
		Assert.InRange(times[1] - times[0] - (times[2] - times[1]), 12, 14);
	}

	[Fact]
	public void AWordThatTakesTheScorePastTheNextBonusSlotAddsThirtySeconds()
	{
		// After ZAP, QUIP (Q gold) scores 180: 312 passes 200, so 18 seconds for the word and 30 for the slot.
		string output = PlayerRun.Run(Play + Zap + "drag 2,3 1,2 1,3 0,4\nwait 2.5\nshow\n", Player());
		Assert.Contains("Score: 00312", output);
		int[] times = TimesLeft(output);
		Assert.InRange(times[2] - times[1], 44, 47);   // 48 added over the 2.5 seconds that pass
	}

	[Fact]
	public void TimeUpPostsTheScoreShowsTheRankAndRetryReloadsTheChallenge()
	{
		string data = Player();
		// The 55-second wait runs the clock out, and Retry then reloads the challenge.
		string output = PlayerRun.Run(Play + Zap + "wait 55\nshow\nclick RetryBtn\nwait 3\nshow\nquit\n", data);
		// Cutting the output at the Retry click keeps After on the time-up screen rather than on
		// the reloaded challenge.
		string timeUp = After(output.Substring(0, output.IndexOf("[RetryBtn]")), "== ChallengeMode ==");
		Assert.Contains("TimeUpText: TIME UP!", timeUp);
		Assert.Contains("TimeUpScore: 132", timeUp);
		Assert.Contains("ScoreLabel: NEW HIGH SCORE", timeUp);
		Assert.Contains("TimeUpRank: 1st", timeUp);
		Assert.Equal(132, (int)Server(data)["Players"][0]["Statistics"]["VIP"]);
		Assert.Contains("BestScore: OLD BEST: 132", After(output, "== ChallengeMode =="));
		// Entering and retrying each spend one energy: 4 after the entry, then 3 after the retry.
		Assert.Equal(3, PlayerRun.SavedResource(data, "Energy"));
	}

	[Fact]
	public void ThePauseDialogResumesRetriesAndQuits()
	{
		string data = Player();
		string output = PlayerRun.Run(Play + "key escape\nwait 2\nshow\nclick ResumeBtn\nwait 1\nshow\nclick PauseBtn\nclick RetryBtn\nwait 3\nshow\nclick PauseBtn\nclick QuitBtn\nwait 2\nquit\n", data);
		Assert.Contains("PauseTitle: PAUSED", output);
		int[] times = TimesLeft(output);
		// times[0] is from Play's show and times[1] comes after two paused seconds, so equal
		// values mean the pause stopped the clock. times[2] follows one running second after
		// Resume.
		Assert.Equal(times[0], times[1]);
		Assert.True(times[2] < times[1]);
		Assert.Contains("IntroText: VIP CHALLENGE", After(output, "== ChallengeMode =="));
		Assert.EndsWith("== TitleScene_mobile ==", output.Trim().Split('\n').Last(l => l.StartsWith("==")));
		Assert.Equal(3, PlayerRun.SavedResource(data, "Energy"));
	}

	[Fact]
	public void TheTitleShowsTheTopPlayerAndAWinTheServerRecorded()
	{
		string output = PlayerRun.Run("wait 5\nshow\n", Player(server: s => Me(s)["ReadOnlyData"] = new JsonObject { ["VIPWins"] = "1" }));
		Assert.Contains("RankName: WORDSMITH / 1,850", output);
		Assert.Contains("VIPYouWonText: YOU WON THE VIP CHALLENGE!", output);
	}

	[Fact]
	public void TheSavedWinCountFollowsTheServerAndOnlyAHigherOneIsAWin()
	{
		// The saved count of 3 is above the server's 2. The title must then show no win, and the
		// saved count follows the server down to 2.
		string data = Player(saved: "VIPWins=3", server: s => Me(s)["ReadOnlyData"] = new JsonObject { ["VIPWins"] = "2" });
		string output = PlayerRun.Run("wait 5\nshow\nquit\n", data);
		Assert.DoesNotContain("VIPYouWon", output);
		Assert.Equal(2, PlayerRun.SavedResource(data, "VIPWins"));
	}

	[Fact]
	public void TheRankIsTheLeaderboardPositionWithItsOrdinalAndALowerScoreKeepsTheBest()
	{
		string data = Player(server: s =>
		{
			Me(s)["Statistics"] = new JsonObject { ["VIP"] = 500 };
			for (int i = 0; i < 10; i++)
				s["Players"].AsArray().Add(new JsonObject { ["PlayFabId"] = "OTHER" + i, ["Statistics"] = new JsonObject { ["VIP"] = 600 + i } });
		});
		// With no word played, the round scores nothing before time runs out, and Cancel then
		// leads back to the title.
		string output = PlayerRun.Run(Play + "wait 45\nshow\nclick CancelBtn\nwait 2\nquit\n", data);
		// Ten higher scores, 600 to 609, put the 500 eleventh, printed with the th suffix.
		Assert.Contains("TimeUpRank: 11th", output);
		Assert.Contains("TimeUpBest: 500", output);
		Assert.Equal(500, (int)Server(data)["Players"][0]["Statistics"]["VIP"]);
		Assert.EndsWith("== TitleScene_mobile ==", output.Trim().Split('\n').Last(l => l.StartsWith("==")));
	}

	[Fact]
	public void BadWordsInTheNameAreMaskedAsThePlayerTypes()
	{
		string data = Player();
		string output = PlayerRun.Run(Enter + "type NameInput Ada shit\nwait 0.5\nshow\nclick NameOkBtn\nwait 1\nquit\n", data);
		Assert.Contains("NameInput: Ada ****", output);
		Assert.Equal("Ada ****", Server(data)["Players"][0]["DisplayName"].GetValue<string>());
	}

	[Fact]
	public void TheSeedIsTheReadPositionInTheNumbersTable()
	{
		var numbers = new RndNumbers { nums = new TextAsset(File.ReadAllText(ChallengeScene.NumbersFile)) };
		// Start is non-public and is normally called by the engine, so it is invoked through
		// reflection to read the table.
		typeof(RndNumbers).GetMethod("Start", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(numbers, null);
		// Sets the static seed, which every RndNumbers shares, then takes twenty RndRange(0, 26)
		// draws.
		int[] Draw(uint seed) { RndNumbers.seed = seed; return Enumerable.Range(0, 20).Select(_ => numbers.RndRange(0, 26)).ToArray(); }
		Assert.Equal(Draw(7), Draw(7));
		// Seed 8 gives seed 7's draws shifted by one, so its first value is seed 7's second. This
		// shows the seed is a read position in the table.
		Assert.Equal(Draw(7).Skip(1), Draw(8).Take(19));
		Assert.NotEqual(Draw(7), Draw(300));
	}

	[Fact]
	public void ConnectingToFacebookFromTheEnergyDialogOpensTheShop()
	{
		// One saved energy is spent on entry. Retry at time-up therefore opens the energy dialog,
		// and its shop asks for a Facebook connection first.
		string output = PlayerRun.Run(Play + "wait 45\nclick RetryBtn\nwait 1\nshow\nclick ShopFBConnectBtn\nwait 3\nshow\nquit\n", Player(saved: "Energy=1"));
		Assert.Contains("NeedFBConnectText: CONNECT TO FACEBOOK FOR THE SHOP", output);
		string after = After(output, "== ChallengeMode ==");
		Assert.Contains("Item1: 10 GEMS", after);
		Assert.DoesNotContain("[ShopFBConnectBtn]", after);
	}
}
