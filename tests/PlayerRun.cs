using System.Diagnostics;
using System.Text.Json;
using System.Text.Json.Nodes;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>Runs the start program as a user would: typed commands in, the printed screen out.</summary>
public static class PlayerRun
{
	public static string NewDataFolder() => Directory.CreateTempSubdirectory("wordgame").FullName;

	/// <summary>
	/// A data folder whose player has played before: the server holds their saved data (obscured
	/// values with a zero key read as they are), their levels' top scores and stars, and their gems.
	/// </summary>
	public static string ReturningPlayer(int gamesPlayed, int gems = 0, params (int top, int stars)[] levels)
	{
		string data = NewDataFolder();
		File.WriteAllText(Path.Combine(data, "prefs.json"), "{\"ints\":{\"FirstRun\":1},\"strings\":{\"PFCustomID\":\"returning\"}}");
		string resource = "{\"GamesPlayed\":{\"currentCryptoKey\":0,\"hiddenValue\":" + gamesPlayed + "}}";
		string levelData = "{" + string.Join(",", levels.Select((l, i) => $"\"{i}\":{{\"top_score\":{l.top},\"stars\":{l.stars}}}")) + "}";
		var player = new
		{
			PlayFabId = "RETURNING0000001", CustomId = "returning",
			UserData = new Dictionary<string, string> { ["X__RESOURCE"] = resource, ["X__LEVELDATA"] = levelData },
			VirtualCurrency = new Dictionary<string, int> { ["GM"] = gems }
		};
		File.WriteAllText(Path.Combine(data, "playfab.json"), System.Text.Json.JsonSerializer.Serialize(new { Players = new[] { player } }));
		return data;
	}

	/// <summary>An obscured int of the player's saved resources, as the server holds it after a run.</summary>
	public static int SavedResource(string data, string field)
	{
		var state = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "playfab.json")));
		var resource = JsonNode.Parse(state["Players"][0]["UserData"]["X__RESOURCE"].GetValue<string>());
		return JsonSerializer.Deserialize<ObscuredInt>(resource[field].ToJsonString(), new JsonSerializerOptions { IncludeFields = true });
	}

	/// <summary>The last board printed: 7 rows of 7 cells, top row first.</summary>
	public static string[] Board(string output)
	{
		string[] lines = output.Substring(output.LastIndexOf("Board:")).Split('\n');
		return lines.Skip(1).Take(7).Select(l => l.Substring(0, 7)).ToArray();
	}

	/// <summary>Asserts that the parts were printed in this order.</summary>
	public static void InOrder(string output, params string[] parts)
	{
		int at = 0;
		foreach (string part in parts)
		{
			int found = output.IndexOf(part, at);
			Assert.True(found >= 0, "not printed after the earlier parts: " + part + "\n" + output.Substring(at));
			at = found + part.Length;
		}
	}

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
