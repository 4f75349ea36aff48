public class StartupTests
{
	[Fact]
	public void NewPlayerOnlineGoesStraightToTheFirstLevel()
	{
		string data = PlayerRun.NewDataFolder();
		string output = PlayerRun.Run("wait 5\nshow\nquit\n", data);
		Assert.Contains("PREPARING TO START...", output);
		Assert.Contains("VersionLabel: V 1.0", output);
		Assert.EndsWith("== LevelMode ==", output.Trim().Split('\n').Last(l => l.StartsWith("==")));
		Assert.Equal(0, PlayerRun.SavedResource(data, "CurrentLevel"));
	}

	[Fact]
	public void FirstOfflineRunWithAnEmptyCacheReachesTheTitle()
	{
		string output = PlayerRun.Run("wait 5\nshow\nquit\n", offline: true);
		Assert.Contains("== TitleScene_mobile ==", output);
		Assert.DoesNotContain("LevelMode", output);
	}

	[Fact]
	public void ReturningPlayerGoesToTheTitle()
	{
		string output = PlayerRun.Run("wait 5\nquit\n", PlayerRun.ReturningPlayer(3, 0, (150, 1), (0, 0)));
		Assert.Contains("== TitleScene_mobile ==", output);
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
	public void LevelsLoadOnlyUpToTheFirstMissingKey()
	{
		var levels = new CD_LevelData();
		levels.Load("{\"0\":{\"moves\":10},\"1\":{\"moves\":12},\"3\":{\"moves\":14}}");
		Assert.Equal(2, levels.GetLevelCount());
		Assert.Equal(12, (int)levels.GetData("1").moves);
	}

	[Fact]
	public void AnEmptyCacheLoadsEmptyTables()
	{
		var config = new CD_ConfigData();
		var banners = new CD_BannerData();
		var levels = new CD_LevelData();
		config.Load(string.Empty);
		banners.Load(string.Empty);
		levels.Load(string.Empty);
		Assert.Equal("x", config.GetData("PAGE_NAMES", "x").value);
		Assert.Equal(0, banners.GetCount());
		Assert.Equal(0, levels.GetLevelCount());
	}
}
