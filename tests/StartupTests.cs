public class StartupTests
{
	[Fact]
	public void NewPlayerOnlineGoesStraightToTheFirstLevel()
	{
		string output = PlayerRun.Run("wait 5\nshow\nquit\n");
		Assert.Contains("PREPARING TO START...", output);
		Assert.Contains("VersionLabel: V 1.0", output);
		Assert.EndsWith("== LevelMode ==", output.Trim().Split('\n').Last(l => l.StartsWith("==")));
	}

	[Fact]
	public void FirstOfflineRunWithAnEmptyCacheReachesTheTitle()
	{
		string output = PlayerRun.Run("wait 5\nshow\nquit\n", offline: true);
		Assert.Contains("== TitleScene_mobile ==", output);
		Assert.DoesNotContain("LevelMode", output);
	}
}
