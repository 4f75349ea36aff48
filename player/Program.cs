// The start program: plays Unity's part. It builds each scene in code, runs the frames, takes typed
// commands as the touch screen and prints the screen as text.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
	static string shownScene;

	public static int Main(string[] args)
	{
		bool offline = args.Contains("--offline");
		int dataAt = Array.IndexOf(args, "--data");
		string data = dataAt >= 0 && dataAt + 1 < args.Length ? args[dataAt + 1]
			: Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".wordgame");
		Directory.CreateDirectory(data);
		Engine.DataFolder = data;
		PlayFab.PlayFabSettings.TitleDataFile = Path.Combine(AppContext.BaseDirectory, "data", "titledata.json");
		PlayFab.PlayFabSettings.CatalogFile = Path.Combine(AppContext.BaseDirectory, "data", "catalog.json");
		// Offline, nothing answers on this machine's port 1, so the net check fails at once.
		Scenes.NetCheckURL = (offline ? "http://127.0.0.1:1/" : NetCheck.NetCheckServer.Start()) + "netcheck.php?val=";
		Scenes.Register();
		Engine.Boot("Boot");
		Frame();

		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#"))
				continue;
			if (!Run(words))
				break;
		}
		Engine.Quit();
		return 0;
	}

	static bool Run(string[] w)
	{
		switch (w[0])
		{
			case "wait":
				int frames = (int)Math.Round(float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture) * 60);
				for (int i = 0; i < frames && !Engine.QuitRequested; i++)
					Frame();
				break;
			case "show":
				Show();
				break;
			case "click":
				// "click NAME N" presses the N-th of several active buttons of that name, in screen order.
				var button = Active<UnityEngine.UI.Button>(w[1], w.Length > 2 ? int.Parse(w[2]) : 1);
				if (button == null)
					Console.WriteLine("no button " + w[1]);
				else if (!button.interactable || !button.enabled)
					Console.WriteLine("button " + w[1] + " is not interactable");
				else
				{
					// A press selects the button, as Unity's event system does, which logs a listener's exception and goes on.
					UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject = button.gameObject;
					try { button.onClick.Invoke(); } catch (Exception e) { Debug.LogException(e); }
					Frame();
				}
				break;
			case "key":
				KeyCode key = w[1].ToLower() == "escape" ? KeyCode.Escape : (KeyCode)Enum.Parse(typeof(KeyCode), w[1], true);
				Engine.SetKey(key, true);
				Frame();
				Engine.SetKey(key, false);
				break;
			case "type":
				var field = Active<UnityEngine.UI.InputField>(w[1]);
				if (field == null)
					Console.WriteLine("no input field " + w[1]);
				else
				{
					field.text = w.Length > 2 ? w[2] : string.Empty;
					Frame();
				}
				break;
			case "drag":
			case "tap":
				Touch(string.Join(" ", w.Skip(1)).Split(' ', StringSplitOptions.RemoveEmptyEntries), w[0] == "tap");
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("unknown command: " + w[0]);
				break;
		}
		return true;
	}

	/// <summary>Runs one frame and prints the screen when a new scene has come up.</summary>
	static void Frame()
	{
		Engine.RunFrame();
		if (Engine.ActiveScene != shownScene)
			Show();
	}

	static T Active<T>(string name, int nth = 1) where T : Component
	{
		return Engine.Objects.Where(go => go.name == name && go.activeInHierarchy)
			.Select(go => go.GetComponent<T>()).Where(c => c != null).Skip(nth - 1).FirstOrDefault();
	}

	static void Show()
	{
		shownScene = Engine.ActiveScene;
		Console.WriteLine("== " + shownScene + " ==");
		foreach (GameObject go in Engine.Objects.Where(o => o.activeInHierarchy).ToList())
		{
			string text = go.GetComponent<TMPro.TMP_Text>()?.text ?? go.GetComponent<UnityEngine.UI.Text>()?.text
				?? go.GetComponent<UnityEngine.UI.InputField>()?.text;
			if (!string.IsNullOrEmpty(text) && go.transform.parent?.GetComponent<Tile>() == null)   // a tile's letters show on the board
				Console.WriteLine(go.name + ": " + text.Replace("\n", " / "));
			if (go.GetComponent<UnityEngine.UI.Button>() != null)
				Console.WriteLine("[" + go.name + "]");
		}
		var board = BoardSource();
		if (board.tops != null && board.tiles != null && board.tiles.Any())
		{
			Console.WriteLine("Board:");
			foreach (string row in Board.Text(board.tops, board.tiles))
				Console.WriteLine(row);
		}
	}

	/// <summary>
	/// The board of the round in play, which show prints and drag/tap touch: its columns' top cells and
	/// its tiles (the challenge scene points it at VIPChallenge).
	/// </summary>
	public static Func<(GameObject[] tops, System.Collections.Generic.IEnumerable<Tile> tiles)> BoardSource =
		() => CoreLoopBase.inst != null ? (CoreLoopBase.inst.mTopSpots, CoreLoopBase.inst._tileList) : (null, null);

	/// <summary>
	/// Touches the first board cell ("C,R": column from the left, row from the bottom), moves through
	/// the others a quarter of a cell a frame, then lifts the finger; a tap touches and lifts.
	/// </summary>
	static void Touch(string[] cells, bool tap)
	{
		GameObject[] tops = BoardSource().tops;
		if (tops == null || cells.Length == 0)
		{
			Console.WriteLine("no board");
			return;
		}
		var parsed = cells.Select(c => c.Split(',')).Select(c => c.Length == 2 && int.TryParse(c[0], out int col) && int.TryParse(c[1], out int row)
			&& col >= 0 && col < 7 && row >= 0 && row < 7 ? (col, row) : (-1, -1)).ToList();
		if (parsed.Any(c => c.Item1 < 0))
		{
			Console.WriteLine("cells are C,R with C and R from 0 to 6");
			return;
		}
		var points = parsed.Select(c => (Vector2)Camera.main.WorldToScreenPoint(Board.Cell(tops, c.Item1, c.Item2))).ToList();
		Engine.SetTouch(points[0], TouchPhase.Began);
		Frame();
		for (int i = 1; i < points.Count && !tap; i++)
			for (int step = 1; step <= 4; step++)
			{
				Engine.SetTouch(points[i - 1] + (points[i] - points[i - 1]) * (step / 4f), TouchPhase.Moved);
				Frame();
			}
		Engine.SetTouch(points[points.Count - 1], TouchPhase.Ended);
		Frame();
		Engine.ClearTouch();
		Frame();
	}
}
