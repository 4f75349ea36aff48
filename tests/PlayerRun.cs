using System.Diagnostics;

/// <summary>Runs the start program as a user would: typed commands in, the printed screen out.</summary>
public static class PlayerRun
{
	public static string NewDataFolder() => Directory.CreateTempSubdirectory("wordgame").FullName;

	public static string Run(string commands, string data = null, bool offline = false)
	{
		var psi = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
		psi.ArgumentList.Add(typeof(Program).Assembly.Location);
		psi.ArgumentList.Add("--data");
		psi.ArgumentList.Add(data ?? NewDataFolder());
		if (offline)
			psi.ArgumentList.Add("--offline");
		using var process = Process.Start(psi);
		var error = process.StandardError.ReadToEndAsync();
		process.StandardInput.Write(commands);
		process.StandardInput.Close();
		string output = process.StandardOutput.ReadToEnd();
		Assert.True(process.WaitForExit(120000), "the player did not end");
		Assert.True(process.ExitCode == 0, output + error.Result);
		return output;
	}
}
