/*
 * Plays the Facebook features through PlayerRun. Player writes a playfab.json in which each
 * Facebook friend is also a server player. It also writes a facebook.json holding the account that
 * LocalFacebook reads. Each test runs a script, cuts the printed output at its "== " headers, and
 * then reads both files. SocialRuleTests instead drives FBRankTray on its own, frame by frame, to
 * check where the tray sits when it is shown and hidden.
 */
using System.Text.Json.Nodes;

/// <summary>Facebook connect, the friends' rankings and invites, used as a player would; then their rules.</summary>
public class SocialTests
{
	/// <summary>
	/// A returning player ("Sam", Facebook id 100) with two unlocked levels (300 on the first) whose
	/// server holds their high score and their Facebook friends' (ids 201, 202, ... in order; a null
	/// score: none posted); the invitable friends get ids 301, 302, ... Both levels are the same board,
	/// won by SIT (909 points).
	/// </summary>
	static string Player(bool loggedIn, int myHighScore, string[] invitable, params (string name, int? score)[] friends)
	{
		string data = PlayerRun.ReturningPlayer(3, 0, (300, 2), (0, 0));
		string path = Path.Combine(data, "playfab.json");
		var state = JsonNode.Parse(File.ReadAllText(path));
		state["Players"][0]["DisplayName"] = "Sam";
		state["Players"][0]["Statistics"] = new JsonObject { ["HighScore"] = myHighScore };
		var fbFriends = new JsonArray();
		for (int i = 0; i < friends.Length; i++)
		{
			// Friend ids are "20" plus the 1-based index: "201", "202" and so on up to the ninth,
			// while a tenth friend would get "2010".
			fbFriends.Add(new JsonObject { ["id"] = "20" + (i + 1), ["name"] = friends[i].name });
			// Each friend is also a server player with that FacebookId, so the rankings can find
			// their score. A null score leaves Statistics empty.
			AddPlayer(state, friends[i].name, "20" + (i + 1), friends[i].score);
		}
		// Read backwards from the last cell: CAT on the bottom row, S, a jelly I and T above it, XQ above those.
		string rows = new string('Z', 28) + "ZZZZZQXZZZZT~SZZZZTAC";
		var level = new JsonObject { ["stringid"] = "L", ["moves"] = 10, ["star1"] = 100, ["star2"] = 500, ["star3"] = 1000, ["mode"] = 0,
			["timed"] = 0, ["chance"] = 0, ["collect"] = "J1", ["level"] = "", ["help"] = 0, ["helplevel"] = rows };
		var ads = new JsonObject { ["ALL"] = new JsonObject { ["stringid"] = "ALL", ["waitcount"] = 0, ["modulo"] = 1, ["friendchance"] = 0, ["introbanners"] = 0 } };
		// The second level is a DeepClone because a JsonNode can have only one parent. The levels
		// and the ad settings are stored as JSON strings within TitleData.
		state["TitleData"] = new JsonObject { ["DROID_Levels"] = new JsonObject { ["0"] = level, ["1"] = level.DeepClone() }.ToJsonString(), ["DROID_AdFreq"] = ads.ToJsonString() };
		File.WriteAllText(path, state.ToJsonString());
		var facebook = new JsonObject
		{
			["me"] = new JsonObject { ["id"] = "100", ["name"] = "Sam Player" }, ["friends"] = fbFriends,
			["invitable_friends"] = new JsonArray(invitable.Select((name, i) => (JsonNode)new JsonObject { ["id"] = "30" + (i + 1), ["name"] = name }).ToArray()),
			["loggedIn"] = loggedIn, ["token"] = loggedIn ? "EAAkept" : null
		};
		File.WriteAllText(Path.Combine(data, "facebook.json"), facebook.ToJsonString());
		return data;
	}

	static void AddPlayer(JsonNode state, string name, string facebookId, int? score) =>
		state["Players"].AsArray().Add(new JsonObject { ["PlayFabId"] = "P" + facebookId, ["CustomId"] = "c" + facebookId, ["DisplayName"] = name,
			["FacebookId"] = facebookId, ["Statistics"] = score == null ? new JsonObject() : new JsonObject { ["HighScore"] = score } });

	static readonly string[] Invitable = { "Carol", "Dave" };
	static readonly (string, int?)[] Friends = { ("Alice", 900), ("Bob", 3000) };
	/// <summary>
	/// Opens the first level, plays the SIT drag along row 1, and waits for the level to end.
	/// </summary>
	const string Win = "wait 3\nclick PlayBtn\nwait 5\ndrag 0,1 1,1 2,1\nwait 18\n";

	static JsonNode Me(string data) => JsonNode.Parse(File.ReadAllText(Path.Combine(data, "playfab.json")))["Players"][0];
	static JsonNode Facebook(string data) => JsonNode.Parse(File.ReadAllText(Path.Combine(data, "facebook.json")));
	static string LastScreen(string output) => output.Substring(output.LastIndexOf("== "));

	/// <summary>The cards' or rows' lines of one kind (e.g. "FriendName: "), in screen order.</summary>
	static string[] Lines(string screen, string kind) =>
		screen.Split('\n').Where(l => l.StartsWith(kind)).Select(l => l.Substring(kind.Length)).ToArray();

	[Fact]
	public void ConnectingFromTheTitleLinksTheAccountAndShowsTheFriends()
	{
		string data = Player(false, 300, Invitable, Friends);
		string output = PlayerRun.Run("wait 3\nshow\nclick FBConnectBtn\nshow\nwait 2\nshow\nquit\n", data);
		// The connecting screen must print after the click and before any later header, so it
		// appears at once, before the wait.
		PlayerRun.InOrder(output, "[FBConnectBtn]", "ConnectingScreen: CONNECTING TO FACEBOOK...", "== ");
		string screen = LastScreen(output);
		Assert.DoesNotContain("FBConnectBtn", screen);
		Assert.DoesNotContain("ConnectingScreen", screen);
		Assert.Contains("FriendName: Me", screen);
		Assert.Equal("100", Me(data)["FacebookId"].GetValue<string>());
	}

	[Fact]
	public void ACancelledLoginFromTheEnergyDialogLeavesItAsItWas()
	{
		string data = PlayerRun.ReturningPlayer(3, 0, (300, 2));
		// With loginCancels set, FB.LogInWithReadPermissions answers with a cancelled result. No
		// "me" is given, so FacebookState's default player applies.
		File.WriteAllText(Path.Combine(data, "facebook.json"), "{\"loginCancels\":true}");
		var state = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "playfab.json")));
		var resource = JsonNode.Parse(state["Players"][0]["UserData"]["X__RESOURCE"].GetValue<string>());
		resource["Energy"] = new JsonObject { ["currentCryptoKey"] = 0, ["hiddenValue"] = 2 };
		state["Players"][0]["UserData"]["X__RESOURCE"] = resource.ToJsonString();
		File.WriteAllText(Path.Combine(data, "playfab.json"), state.ToJsonString());
		string output = PlayerRun.Run("wait 3\nclick EnergyBtn\nclick ShopFBConnectBtn\nshow\nwait 1\nshow\nquit\n", data);
		PlayerRun.InOrder(output, "WaitScreen: PLEASE WAIT...", "== ", "NeedFBConnectText: CONNECT TO FACEBOOK FOR THE SHOP\n[ShopFBConnectBtn]");
		string screen = LastScreen(output);
		Assert.DoesNotContain("PLEASE WAIT", screen);
		Assert.DoesNotContain("ShopCloseBtn", screen);
		Assert.Contains("[FBConnectBtn]", screen);
		// NotEqual(true, ...) passes whether loggedIn is false or missing, because the
		// null-conditional gives null for a missing key.
		Assert.NotEqual(true, Facebook(data)["loggedIn"]?.GetValue<bool>());
		Assert.Null(Me(data)["FacebookId"]);
	}

	[Fact]
	public void TheTitleTrayRanksMeAndTheFriendsThenInviteCardsAndPages()
	{
		string output = PlayerRun.Run("wait 4\nshow\nclick TrayRightBtn\nwait 1\nshow\nquit\n", Player(true, 300, Invitable, Friends));
		string[] screens = output.Split("== ");
		// screens[^2] is the tray before paging, and screens[^1] is the tray after one
		// TrayRightBtn step.
		string tray = screens[^2];
		Assert.DoesNotContain("FBConnectBtn", tray);
		Assert.Equal(new[] { "1", "2", "3" }, Lines(tray, "FriendRank: "));
		Assert.Equal(new[] { "Bob", "Alice", "Me" }, Lines(tray, "FriendName: "));
		// Scores on the tray are comma-grouped, and Sam's 300, labelled Me, ranks last of the
		// three.
		Assert.Equal(new[] { "3,000", "900", "300" }, Lines(tray, "FriendScore: "));
		Assert.Equal(3, Lines(tray, "InviteText: ").Length);
		// Three ranked cards plus three invite cards make six, shown five at a time, so one step
		// moves the view to 2-6.
		Assert.Contains("TrayView: cards 1-5 of 6", tray);
		Assert.Contains("TrayView: cards 2-6 of 6", screens[^1]);
	}

	[Fact]
	public void WinningALevelPostsTheSumOfTopScoresAndRefreshesTheRankings()
	{
		string data = Player(true, 300, Invitable, Friends);
		string screen = LastScreen(PlayerRun.Run(Win + "show\nquit\n", data));
		// 300 on the first level and 909 on the second.
		Assert.Equal(1209, Me(data)["Statistics"]["HighScore"].GetValue<int>());
		// The new 1209 falls between Bob's 3000 and Alice's 900, and this list prints scores
		// without grouping.
		Assert.Equal(new[] { "Bob", "Sam", "Alice" }, Lines(screen, "FriendName: "));
		Assert.Equal(new[] { "3000", "1209", "900" }, Lines(screen, "FriendScore: "));
	}

	[Fact]
	public void TheEndOfLevelDialogConnectsThenShowsTheTopThreeAndInviteRows()
	{
		string data = Player(false, 300, Invitable, ("Alice", 900), ("Bob", 3000), ("Cid", 100));
		string output = PlayerRun.Run(Win + "show\nclick FBConnectBtn\nshow\nwait 1.5\nshow\nquit\n", data);
		string[] screens = output.Split("== ");
		// screens[^3] is the end-of-level dialog before connecting, screens[^2] comes right after
		// the click, and screens[^1] comes after 1.5 seconds.
		Assert.Contains("ConnectText: CONNECT TO FACEBOOK TO SEE YOUR FRIENDS\n[FBConnectBtn]", screens[^3]);
		Assert.Contains("PleaseWait: PLEASE WAIT...", screens[^2]);
		string friends = screens[^1];
		Assert.DoesNotContain("ConnectText", friends);
		Assert.DoesNotContain("PleaseWait", friends);
		// Only the top three are ranked (Bob 3000, Sam 1209, Alice 900), so Cid's 100 is left out.
		Assert.Equal(new[] { "1.", "2.", "3." }, Lines(friends, "FriendRank: "));
		Assert.Equal(new[] { "Bob", "Sam", "Alice" }, Lines(friends, "FriendName: "));
		Assert.Equal(new[] { "4.", "5." }, Lines(friends, "InviteRank: "));
		// The order of the invite rows is not checked, only that both invitable names appear.
		Assert.Equal(Invitable, Lines(friends, "InviteName: ").OrderBy(n => n));
	}

	[Fact]
	public void TickedFriendsAreInvitedAndCounted()
	{
		string data = Player(true, 300, Invitable, Friends);
		// InviteRow 2 ticks the second row, Dave (id 302). The dialog is then opened again and
		// sent with nothing ticked.
		string output = PlayerRun.Run("wait 4\nclick InviteCardBtn\nwait 1\nshow\nclick InviteRow 2\nclick SendInvitesBtn\nwait 0.1\nshow\n"
			+ "click InviteSentOkBtn\nwait 0.1\nshow\nclick InviteCardBtn\nwait 1\nclick SendInvitesBtn\nwait 0.1\nquit\n", data);
		string[] screens = output.Split("== ");
		PlayerRun.InOrder(screens[^3], "[InviteRow]\nInviteName: Carol\nTickOff: [ ]", "[InviteRow]\nInviteName: Dave\nTickOff: [ ]");
		PlayerRun.InOrder(screens[^2], "InviteSentText: YOUR INVITES ARE ON THEIR WAY!", "InviteName: Dave\nTickOn: [x]");
		Assert.DoesNotContain("InviteFriendsTitle", screens[^1]);
		Assert.Equal("[\"302\"]", Facebook(data)["invites"].ToJsonString());
		Assert.Equal(1, PlayerRun.SavedResource(data, "FriendInvites"));   // sent again with none ticked: nothing more
	}

	[Fact]
	public void WithNoInvitableFriendsTheNoFriendsNoticeShowsAndClosesTheDialog()
	{
		string output = PlayerRun.Run("wait 4\nclick InviteCardBtn\nwait 1\nshow\nclick NoFriendsOkBtn\nwait 0.1\nshow\nquit\n",
			Player(true, 300, new string[0], Friends));
		string[] screens = output.Split("== ");
		Assert.Contains("NoFriendsText: NO FRIENDS TO INVITE YET", screens[^2]);
		Assert.DoesNotContain("InviteRow", screens[^2]);
		Assert.DoesNotContain("InviteFriendsTitle", screens[^1]);
	}

	[Fact]
	public void RankingsHoldOnlyFriendsWithAScoreBestFirstAndTheSelfCardIsMe()
	{
		// Cid has no score, so he is dropped. FBuser's 10 still ranks, but the name shows blank,
		// so it appears among the scores and not among the names.
		string data = Player(true, 950, Invitable, ("Alice", 900), ("Bob", 3000), ("Cid", null), ("FBuser", 10));
		string path = Path.Combine(data, "playfab.json");
		var state = JsonNode.Parse(File.ReadAllText(path));
		// Stranger has the highest score but is not among the account's Facebook friends, so the
		// rankings must leave it out.
		AddPlayer(state, "Stranger", "999", 5000);
		File.WriteAllText(path, state.ToJsonString());
		string screen = LastScreen(PlayerRun.Run("wait 4\nshow\nquit\n", data));
		// A name starting with FB shows blank (so it is not printed).
		Assert.Equal(new[] { "Bob", "Me", "Alice" }, Lines(screen, "FriendName: "));
		Assert.Equal(new[] { "3,000", "950", "900", "10" }, Lines(screen, "FriendScore: "));
	}

	[Fact]
	public void PagingStopsAtBothEndsOfTheTray()
	{
		var friends = Enumerable.Range(1, 6).Select(i => ("F" + i, (int?)(i * 100))).ToArray();
		// The first TrayLeftBtn is already at the start and leaves cards 1-5. Four TrayRightBtn
		// clicks would pass the end, but the view stops after three steps. One TrayLeftBtn then
		// gives 3-7.
		string output = PlayerRun.Run("wait 4\nclick TrayLeftBtn\nwait 1\nshow\n" + string.Concat(Enumerable.Repeat("click TrayRightBtn\n", 4))
			+ "wait 1\nshow\nclick TrayLeftBtn\nwait 1\nshow\nquit\n", Player(true, 50, Invitable, friends));
		// 7 ranked cards and one invite card: the window of 5 moves up to cards 4-8.
		PlayerRun.InOrder(output, "TrayView: cards 1-5 of 8", "TrayView: cards 4-8 of 8", "TrayView: cards 3-7 of 8");
	}
}

/// <summary>The rank tray's rules, on the game's own class.</summary>
[Collection("Game statics")]
public class SocialRuleTests
{
	/// <summary>
	/// The test belongs to the "Game statics" collection because it replaces Engine.DataFolder and
	/// PlayfabManager.inst, which tests in that collection share. xUnit runs no two of them at the
	/// same time.
	/// </summary>
	[Fact]
	public void AHiddenTrayStaysDownWithTheRankingsLoadedUntilItIsShownAgain()
	{
		string folder = UnityEngine.Engine.DataFolder;
		// Sixty frames give deferred work time to run, such as FB.Init's callback through
		// Engine.NextFrame, and give the tray time to settle at its position.
		void Wait() { for (int i = 0; i < 60; i++) UnityEngine.Engine.RunFrame(); }
		try
		{
			UnityEngine.Engine.DataFolder = PlayerRun.NewDataFolder();
			File.WriteAllText(Path.Combine(UnityEngine.Engine.DataFolder, "facebook.json"), "{\"loggedIn\":true,\"token\":\"EAAx\"}");
			// Init marks the SDK as initialised only on the next frame, so IsLoggedIn stays false
			// until the first Wait.
			Facebook.Unity.FB.Init();
			PlayfabManager.inst = new PlayfabManager();
			PlayfabManager.inst.mRankings[0] = new PlayfabManager.FriendData { name = "Bob", lastScore = 3000 };
			PlayfabManager.inst.mRankings[1] = new PlayfabManager.FriendData { name = "Alice", lastScore = 900 };
			var tray = new UnityEngine.GameObject("FBRankTray").AddComponent<FBRankTray>();
			// RankCard is a private static method of TitleScene, so it is called through
			// reflection to build the card template under the tray.
			tray.mRankItem = (UnityEngine.GameObject)typeof(TitleScene).GetMethod("RankCard", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
				.Invoke(null, new object[] { tray.transform });
			tray.mInviteItem = new UnityEngine.GameObject("InviteItem");
			tray.mInviteItem.SetActive(false);
			Wait();
			tray.Init();
			Wait();
			// 28.8 is the shown height and -140 the hidden one, each compared to three decimal
			// places.
			Assert.Equal(28.8f, tray.transform.localPosition.y, 3);
			tray.Hide();
			Wait();
			Assert.Equal(-140f, tray.transform.localPosition.y, 3);
			tray.Show();
			Wait();
			Assert.Equal(28.8f, tray.transform.localPosition.y, 3);
		}
		finally
		{
			UnityEngine.Engine.DataFolder = folder;
		}
	}
}
