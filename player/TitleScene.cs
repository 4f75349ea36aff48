// The Title scene, built in code as its scene file would hold it: the title's labels and buttons,
// and its dialogs (level select, settings, energy, shop, quit, push reminder), hidden until opened.
using UnityEngine;
using UnityEngine.UI;
using Make = Build;

public static class TitleScene
{
	public static void Build()
	{
		var title = Make.Add<TitleLogic>("Title");
		Transform root = title.transform;
		var events = Make.Add<TitleEventLogic>("TitleEvents", root);

		// What the title shows about the player.
		Make.Label("Coins", root).gameObject.AddComponent<MonitorCredits>();
		title.mLevelsComplete = Make.Label("LevelsComplete", root);
		title.mLoadingCircle = Make.Obj("LoadingCircle", root);
		title.mTrophyIcon = Make.Obj("TrophyIcon", root, false);
		title.mRankName = Make.Label("RankName", root);
		title.mRankName.gameObject.SetActive(false);
		title.mPointyFinger = Make.Label("PointyFinger", root, "(finger pointing at PLAY)").gameObject;
		title.mPointyFinger.SetActive(false);

		// The buttons.
		title.mButtons = Make.Obj("Buttons", root);
		Transform buttons = title.mButtons.transform;
		Make.Button("PlayBtn", buttons, title.BigPlayPressed);
		title.mLevelsBtn = Make.Button("LevelsBtn", buttons, () => events.DirectSetEvent("BTN_ID_TITLE_SELECT_LEVEL_BTN")).gameObject;
		var energyBtn = Make.Button("EnergyBtn", buttons, title.ShowEnergyDlg);
		var energy = energyBtn.gameObject.AddComponent<EnergyMonitor>();
		energy.slots = new GameObject[5];
		for (int i = 0; i < 5; i++)
			energy.slots[i] = Make.Label("Energy" + (i + 1), energyBtn.transform, "*").gameObject;
		energy.mRefillEffect = Make.Obj("RefillEffect", energyBtn.transform, false);
		energy.mRefillEffect.AddComponent<ParticleSystem>();
		title.mVIPChallengeBtn = Make.Button("VIPChallengeBtn", buttons, title.VIPChallenge).gameObject;
		title.mVIPChallengeLocked = Make.Label("VIPChallengeLocked", title.mVIPChallengeBtn.transform, "LOCKED").gameObject;
		Make.Button("ConfigBtn", buttons, title.ConfigBtnPressed);
		title.mMobilePush = Make.Button("MobilePushBtn", buttons, title.OnMobilePushBtn).gameObject;

		// The Facebook panel waits below the screen until Start slides it up.
		title.mFBConnectRoot = Make.Obj("FBConnectRoot", root);
		var fbPanel = Make.Obj("FBConnectPanel", title.mFBConnectRoot.transform);
		fbPanel.transform.localPosition = new Vector3(0f, -120f, 0f);
		Make.Button("FBConnectBtn", fbPanel.transform, title.OnTitleFBConnect);

		// The friends' rank tray; its cards are templates it copies.
		var tray = Make.Add<FBRankTray>("FBRankTray", root);
		tray.mRankItem = Make.Obj("RankItem", tray.transform, false);
		tray.mRankItem.AddComponent<RectTransform>();
		tray.mInviteItem = Make.Obj("InviteItem", tray.transform, false);

		// Dialogs.
		title.mNoInternetDlg = Dialog("NoInternetDlg", root, "NoInternetText", "NO INTERNET CONNECTION");
		title.mVIPLockedDlg = Dialog("VIPLockedDlg", root, "VIPLockedText", "THE VIP CHALLENGE OPENS AT LEVEL 10");
		var levelSelect = LevelSelect(root);
		var refill = RefillEnergy(root);
		levelSelect.mGetEnergyDlg = title.mRefillEnergyDlg = refill.gameObject;
		refill.mShopDlg = title.mShopDlg = Shop(root);
		refill.mNoShopDlg = title.mNoShopDlg = Dialog("NoShopDlg", root, "NoShopText", "THE SHOP IS NOT AVAILABLE");
		title.mConfigBlocker = Make.Obj("ConfigBlocker", root, false);
		title.mConfigDlg = Settings(root);
		Quit(root);
		title.mMobilePushDlg = PushReminder(root);

		Make.Fill(title);
		Make.Fill(events);
		Make.Fill(refill);
	}

	/// <summary>A hidden dialog: a "Dlg" box with its text and an OK button that closes it.</summary>
	static GameObject Dialog(string name, Transform parent, string textName, string text)
	{
		var dlg = Make.Obj(name, parent, false);
		var box = Make.Obj("Dlg", dlg.transform);
		Make.Label(textName, box.transform, text);
		Make.Button(name.Replace("Dlg", "OkBtn"), box.transform, () => dlg.SetActive(false));
		return dlg;
	}

	static GameObject Shop(Transform parent)
	{
		var shop = Make.Add<ShopDlg>("ShopDlg", parent);
		shop.gameObject.SetActive(false);
		shop.mItems = new GameObject[3];
		for (int i = 0; i < shop.mItems.Length; i++)
		{
			int index = i;
			shop.mItems[i] = Make.Label("Item" + (i + 1), shop.transform).gameObject;
			Make.Button("BuyBtn" + (i + 1), shop.mItems[i].transform, () => shop.OnBuyBtn(index));
		}
		Make.Button("ShopCloseBtn", shop.transform, shop.OnCloseBtn);
		shop.mWaitScreen = Make.Label("ShopWaitScreen", shop.transform, "PLEASE WAIT...").gameObject;
		shop.mFailedDlg = Dialog("PurchaseFailedDlg", shop.transform, "PurchaseFailedText", "THE PURCHASE DID NOT GO THROUGH");
		return shop.gameObject;
	}

	static FillEnergyDlg RefillEnergy(Transform parent)
	{
		var fill = Make.Add<FillEnergyDlg>("RefillEnergyDlg", parent);
		fill.gameObject.SetActive(false);
		Make.Label("RefillText", fill.transform, "OUT OF ENERGY? FILL IT UP!");
		Make.Button("WatchMovieBtn", fill.transform, fill.OnWatchMovie);
		Make.Button("PayGemsBtn", fill.transform, fill.OnUseGems);
		Make.Button("RefillCloseBtn", fill.transform, () => fill.gameObject.SetActive(false));
		fill.GemRoot = Make.Obj("GemRoot", fill.transform);
		var credits = Make.Button("CreditsBtn", fill.GemRoot.transform, fill.OnOpenShopDlg);
		Make.Label("Gems", credits.transform).gameObject.AddComponent<MonitorCredits>();
		fill.mWaitScreen = Make.Label("WaitScreen", fill.transform, "PLEASE WAIT...").gameObject;
		fill.mWaitScreen.SetActive(false);
		return fill;
	}

	/// <summary>
	/// The level select panel: TitleEventLogic shows it and sends it Init, which both of its dialog
	/// components take. Its level buttons are copies of a hidden template.
	/// </summary>
	static LevelSelectDlg LevelSelect(Transform parent)
	{
		var panel = Make.Obj("SelectLevelPanel", parent, false);
		panel.AddComponent<TitleSelectLevelDlg>();
		var dlg = panel.AddComponent<LevelSelectDlg>();
		dlg.mPageName = Make.Label("PageName", panel.transform);
		dlg.mLevelBtnPrefab = LevelButtonTemplate(panel.transform);
		dlg.mLeftBtn = Make.Button("LeftBtn", panel.transform, dlg.OnPagePrev).gameObject;
		dlg.mRightBtn = Make.Button("RightBtn", panel.transform, dlg.OnPageNext).gameObject;
		Make.Button("CancelBtn", panel.transform, dlg.OnCancelBtn);
		dlg.mPages = new GameObject[0];
		return dlg;
	}

	static GameObject LevelButtonTemplate(Transform parent)
	{
		var btn = Make.Obj("LevelBtn", parent, false);
		var level = btn.AddComponent<LevelButton>();
		level.mButton = level.mButtonColor = btn.AddComponent<Image>();
		btn.AddComponent<Button>().onClick.AddListener(level.OnButtonClicked);
		level.mLevelNr = Make.Label("LevelNr", btn.transform);
		level.mStars = new Image[3];
		for (int i = 0; i < 3; i++)
			level.mStars[i] = Make.Label("Star" + (i + 1), btn.transform, "*").gameObject.AddComponent<Image>();
		level.mLockedImage = Make.Label("Locked", btn.transform, "LOCKED").gameObject;
		level.mLockedImage.SetActive(false);
		level.mUnderContructionImage = Make.Label("UnderConstruction", btn.transform, "COMING SOON").gameObject;
		level.mUnderContructionImage.SetActive(false);
		level.mRays = new[] { Make.Obj("Rays1", btn.transform, false), Make.Obj("Rays2", btn.transform, false) };
		return btn;
	}

	/// <summary>The settings panel waits off the side of the screen; ConfigBtnPressed slides it in.</summary>
	static GameObject Settings(Transform parent)
	{
		var settings = Make.Add<TitleSettingsDlg>("ConfigDlg", parent);
		settings.gameObject.SetActive(false);
		settings.transform.localPosition = new Vector3(600f, 0f, 0f);
		settings.SoundOnBtn = Toggle("SoundOnBtn", "Sound", settings.transform, settings.ToggleSound);
		settings.MusicOnBtn = Toggle("MusicOnBtn", "Music", settings.transform, settings.ToggleMusic);
		Make.Button("ConfigCloseBtn", settings.transform, settings.CloseDlg);
		return settings.gameObject;
	}

	static GameObject Toggle(string name, string label, Transform parent, UnityEngine.Events.UnityAction onClick)
	{
		var toggle = Make.Button(name, parent, onClick).gameObject;
		toggle.AddComponent<LabelBinder>();
		var top = Make.Obj("Btn", toggle.transform);
		Make.Add<Image>("Top", top.transform);
		Make.Label(label, toggle.transform);
		return toggle;
	}

	static void Quit(Transform parent)
	{
		var quit = Make.Add<TitleQuitConfirmDlg>("QuitDlg", parent);
		quit.gameObject.SetActive(false);
		var box = Make.Obj("Dlg", quit.transform);
		Make.Label("QuitText", box.transform, "QUIT THE GAME?");
		Make.Button("QuitYesBtn", box.transform, quit.ConfirmQuit);
		Make.Button("QuitNoBtn", box.transform, quit.CancelDlg);
	}

	static GameObject PushReminder(Transform parent)
	{
		var push = Make.Add<PNReminder>("MobilePushDlg", parent);
		push.gameObject.SetActive(false);
		var box = Make.Obj("Dlg", push.transform);
		Make.Label("PushText", box.transform, "TURN ON NOTIFICATIONS?");
		Make.Button("PNYesBtn", box.transform, push.OnYesBtn);
		Make.Button("PNNoBtn", box.transform, push.OnNoBtn);
		return push.gameObject;
	}
}
