/// <summary>
/// Drives scripted player runs through startup online, offline and with a newer server version,
/// checking the shown screens and saved resources, and checks how level data loads from keyed JSON.
/// </summary>
public class StartupTests
{
	[Fact]
	public void ANewPlayerOnlineSeesTheBootLabelsThenStartsTheFirstLevelWithItsGoalsAndABoardOfLetters()
	{
		string data = PlayerRun.NewDataFolder();
		// Splitting on "== " leaves any text before the first screen header in screens[0], so
		// screens[1] is the first screen shown.
		string[] screens = PlayerRun.Run("wait 3\nshow\nwait 3\nshow\nquit\n", data).Split("== ");
		PlayerRun.InOrder(screens[1], "Boot ==\nUpdatingLabel: PREPARING TO START...\nVersionLabel: V 1.0");
		// The second-to-last screen is the level with its intro still showing; the last screen,
		// after three more waits, must have dropped it.
		PlayerRun.InOrder(screens[^2], "LevelMode ==", "CurrentLevel: LEVEL 1\nMoves: 10\nScore: 00000", "IntroLevel: Level 1", "BlueTiles: 4 BLUE");
		Assert.DoesNotContain("IntroLevel", screens[^1]);
		Assert.Contains("BlueLeft: 4", screens[^1]);
		Assert.All(PlayerRun.Board(screens[^1]), row => Assert.Matches("^[A-Z]{7}$", row));
		// The saved value is 0 while the screen reads LEVEL 1.
		Assert.Equal(0, PlayerRun.SavedResource(data, "CurrentLevel"));
		Assert.Equal(4, PlayerRun.SavedResource(data, "Energy"));
		Assert.Equal(1, PlayerRun.SavedResource(data, "GamesPlayed"));
	}

	[Fact]
	public void AFirstRunOfflineReachesTheTitleWhichSaysSoAndPlayGoesToTheLevels()
	{
		string output = PlayerRun.Run("wait 3\nshow\nclick NoInternetOkBtn\nclick PlayBtn\nwait 1\nquit\n", offline: true);
		PlayerRun.InOrder(output, "== TitleScene_mobile ==", "NoInternetText: NO INTERNET CONNECTION", "== LevelMode ==");
		Assert.DoesNotContain("LevelsComplete", output);
	}

	[Fact]
	public void AServerVersionOtherThanOneShowsTheNewVersionDialogAndStays()
	{
		string data = PlayerRun.NewDataFolder();
		File.WriteAllText(Path.Combine(data, "playfab.json"), "{\"TitleData\":{\"DROID_VERSION\":\"2\"}}");
		string output = PlayerRun.Run("wait 3\nshow\nquit\n", data);
		Assert.Contains("NewVersionText: A NEW VERSION IS AVAILABLE", output);
		Assert.DoesNotContain("LevelMode", output);
	}

	[Fact]
	public void LevelsLoadOnlyUpToTheFirstMissingKeyAndAFieldALevelLacksIsEmpty()
	{
		var levels = new CD_LevelData();
		// Key "2" is absent, so loading stops there and entry "3" is never counted.
		levels.Load("{\"0\":{\"moves\":10},\"1\":{\"moves\":12,\"star1\":100,\"level\":\"CAT\"},\"3\":{\"moves\":14}}");
		Assert.Equal(2, levels.GetLevelCount());
		Assert.Equal(12, (int)levels.GetData("1").moves);
		// A key the entry lacks reads as 0 or empty, not as the key read before it.
		Assert.Equal(0, (int)levels.GetData("1").star2);
		Assert.Equal("", (string)levels.GetData("1").helpLevel);
	}
}
