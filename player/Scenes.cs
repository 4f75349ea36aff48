// The scenes the scripts load, each built in code under its name, with the components and the
// fields a scene file would hold. Art is blank.
using UnityEngine;

public static class Scenes
{
	/// <summary>Where NetworkChecker asks; the player points it at this machine.</summary>
	public static string NetCheckURL;
	/// <summary>The version the analytics component is set up with, as in the inspector.</summary>
	public static string AppVersion = "1.0";

	const string SFX = "BadWord Bang BeatFriend Bomb1Charge Boom3 Brilliant ChewToy ClearedLevel Collect1 ComputerBlip EOL_Win "
		+ "EndScore EnergyRefill Excellent Firework FuseBurn GameOver GameOverPopup Good GoodWord IceBreak MadeWord NewHighScore "
		+ "NewHighScoreBling NormalClick OutOfWords Outstanding RockSmash Scramble2 SelectTile SmallBomb Splat StarBonus TileClink "
		+ "TimerAlert UFOBeam VIPCountUp VIPNewHS VIPRank VIPScoreEnd VIP_GO VO_TimeExtended Victory1 Whoosh WonRace1";

	public static void Register()
	{
		Engine.RegisterScene("Boot", Boot);
		Engine.RegisterScene("PostLoad", PostLoad);
		Engine.RegisterScene("TitleScene_mobile", TitleScene.Build);
		Engine.RegisterScene("LevelMode", LevelScene.Build);
		Engine.RegisterScene("ChallengeMode", ChallengeScene.Build);
	}

	static void Boot()
	{
		Build.Add<GoogleUniversalAnalytics>("Analytics").appVersion = AppVersion;
		Build.Add<NetworkChecker>("NetworkChecker").checkURL = NetCheckURL;
		var boot = Build.Fill(Build.Add<BootScene>("BootScene"));
		Build.Label("NewVersionText", boot.mNewVersionDlg.transform, "A NEW VERSION IS AVAILABLE");
		Build.Button("UpdateBtn", boot.mNewVersionDlg.transform, boot.GoToStoreWebsite);
		Build.Label("OfflineText", boot.mRunningOfflineDlg.transform, "NO INTERNET CONNECTION");
	}

	/// <summary>The managers that outlive scene loads.</summary>
	static void PostLoad()
	{
		var sound = Build.Obj("SoundManager");
		sound.AddComponent<AudioSource>();
		var sources = Build.Obj("SFXSources", sound.transform);
		for (int i = 0; i < 6; i++)
			Build.Add<AudioSource>("SFX" + i, sources.transform);
		var clips = new System.Collections.Generic.List<AudioClip>();
		foreach (string name in SFX.Split(' '))
			clips.Add(new AudioClip { name = name });
		sound.AddComponent<SoundManager>().sfx = clips.ToArray();

		Build.Fill(Build.Add<FaderController>("Fader"));
		Build.Add<AdManager>("AdManager");
		Build.Add<GateKeeper>("GateKeeper");
		Build.Add<TimeKeeper>("TimeKeeper");
		Build.Add<UnityStoreModule>("UnityStoreModule");
	}
}
