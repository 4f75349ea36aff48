// The Title scene, built in code as its scene file would hold it: the title's labels and buttons,
// and its dialogs (level select, settings, energy, shop, quit, push reminder), hidden until opened.
using UnityEngine;
using UnityEngine.UI;
using B = Build;

public static class TitleScene
{
	public static void Build()
	{
		var title = B.Add<TitleLogic>("Title");
		Transform root = title.transform;
		var events = B.Add<TitleEventLogic>("TitleEvents", root);

		// What the title shows about the player.
		B.Label("Coins", root).gameObject.AddComponent<MonitorCredits>();
		title.mLevelsComplete = B.Label("LevelsComplete", root);
		title.mLoadingCircle = B.Obj("LoadingCircle", root);
		title.mTrophyIcon = B.Obj("TrophyIcon", root, false);
		title.mRankName = B.Label("RankName", root);
		title.mRankName.gameObject.SetActive(false);
		title.mPointyFinger = B.Label("PointyFinger", root, "(finger pointing at PLAY)").gameObject;
		title.mPointyFinger.SetActive(false);

		// The buttons.
		title.mButtons = B.Obj("Buttons", root);
		Transform buttons = title.mButtons.transform;
		B.Button("PlayBtn", buttons, title.BigPlayPressed);
		title.mLevelsBtn = B.Button("LevelsBtn", buttons, () => events.DirectSetEvent("BTN_ID_TITLE_SELECT_LEVEL_BTN")).gameObject;
		var energyBtn = B.Button("EnergyBtn", buttons, title.ShowEnergyDlg);
		var energy = energyBtn.gameObject.AddComponent<EnergyMonitor>();
		energy.slots = new GameObject[5];
		for (int i = 0; i < 5; i++)
			energy.slots[i] = B.Label("Energy" + (i + 1), energyBtn.transform, "*").gameObject;
		energy.mRefillEffect = B.Obj("RefillEffect", energyBtn.transform, false);
		energy.mRefillEffect.AddComponent<ParticleSystem>();
		title.mVIPChallengeBtn = B.Button("VIPChallengeBtn", buttons, title.VIPChallenge).gameObject;
		title.mVIPChallengeLocked = B.Label("VIPChallengeLocked", title.mVIPChallengeBtn.transform, "LOCKED").gameObject;
		B.Button("ConfigBtn", buttons, title.ConfigBtnPressed);
		title.mMobilePush = B.Button("MobilePushBtn", buttons, title.OnMobilePushBtn).gameObject;

		// The Facebook panel waits below the screen until Start slides it up.
		title.mFBConnectRoot = B.Obj("FBConnectRoot", root);
		var fbPanel = B.Obj("FBConnectPanel", title.mFBConnectRoot.transform);
		fbPanel.transform.localPosition = new Vector3(0f, -120f, 0f);
		var slide = fbPanel.AddComponent<SlidingPanel>();
		slide.hiddenY = -120f;
		slide.content = B.Button("FBConnectBtn", fbPanel.transform, title.OnTitleFBConnect).gameObject;
		title.mConnectingScreen = B.Label("ConnectingScreen", root, "CONNECTING TO FACEBOOK...").gameObject;
		title.mConnectingScreen.SetActive(false);

		// The friends' rank tray, five cards wide, with its arrows; its cards are templates it copies.
		var tray = B.Add<FBRankTray>("FBRankTray", root);
		tray.mRankItem = RankCard(tray.transform);
		tray.mInviteItem = B.Obj("InviteItem", tray.transform, false);
		B.Label("InviteText", tray.mInviteItem.transform, "INVITE");
		B.Button("InviteCardBtn", tray.mInviteItem.transform, title.InviteFriends);
		B.Button("TrayLeftBtn", tray.transform, tray.OnLeftBtnPressed);
		B.Button("TrayRightBtn", tray.transform, tray.OnRightBtnPressed);
		B.Label("TrayView", tray.transform).gameObject.AddComponent<TrayView>().tray = tray;
		title.mFriendInviteDlg = InviteFriends(root, title.OnCloseInviteSent);

		// Dialogs.
		title.mNoInternetDlg = Dialog("NoInternetDlg", root, "NoInternetText", "NO INTERNET CONNECTION");
		title.mVIPLockedDlg = Dialog("VIPLockedDlg", root, "VIPLockedText", "THE VIP CHALLENGE OPENS AT LEVEL 10");
		title.mVIPYouWonDlg = Dialog("VIPYouWonDlg", root, "VIPYouWonText", "YOU WON THE VIP CHALLENGE!");
		var levelSelect = LevelSelect(root);
		var refill = RefillEnergy(root);
		levelSelect.mGetEnergyDlg = title.mRefillEnergyDlg = refill.gameObject;
		refill.mShopDlg = title.mShopDlg = Shop(root);
		refill.mNoShopDlg = title.mNoShopDlg = Dialog("NoShopDlg", root, "NoShopText", "THE SHOP IS NOT AVAILABLE");
		title.mConfigBlocker = B.Obj("ConfigBlocker", root, false);
		title.mConfigDlg = Settings(root);
		Quit(root);
		title.mMobilePushDlg = PushReminder(root);

		B.Fill(title);
		B.Fill(events);
		B.Fill(refill);
	}

	/// <summary>A hidden dialog: a "Dlg" box with its text and an OK button that closes it.</summary>
	public static GameObject Dialog(string name, Transform parent, string textName, string text)
	{
		var dlg = B.Obj(name, parent, false);
		var box = B.Obj("Dlg", dlg.transform);
		B.Label(textName, box.transform, text);
		B.Button(name.Replace("Dlg", "OkBtn"), box.transform, () => dlg.SetActive(false));
		return dlg;
	}

	/// <summary>A friend's card in the rank tray: rank, name (Text, as FBRankItem reads it), score and picture.</summary>
	static GameObject RankCard(Transform parent)
	{
		var card = B.Add<FBRankItem>("RankItem", parent);
		card.gameObject.AddComponent<RectTransform>();
		card.mPosition = B.Label("FriendRank", card.transform);
		card.mName = B.Add<Text>("FriendName", card.transform);
		card.mScore = B.Label("FriendScore", card.transform);
		card.mProfilePic = B.Add<RawImage>("ProfilePic", card.transform);
		card.gameObject.SetActive(false);
		return card.gameObject;
	}

	/// <summary>
	/// The invite picker (shared with the end-of-level dialog): a row per invitable friend, copied
	/// from a hidden template and ticked by a press, the "sent" notice and the "no friends" notice.
	/// </summary>
	public static GameObject InviteFriends(Transform parent, UnityEngine.Events.UnityAction onCloseSent)
	{
		var dlg = B.Add<InviteFriendsDlg>("InviteFriendsDlg", parent);
		dlg.gameObject.SetActive(false);
		B.Label("InviteFriendsTitle", dlg.transform, "INVITE YOUR FRIENDS");
		dlg.mScrollArea = B.Add<RectTransform>("ScrollArea", dlg.transform);
		var item = B.Add<InviteFriendsItem>("InviteRow", dlg.mScrollArea.transform);
		item.gameObject.AddComponent<Button>().onClick.AddListener(item.OnBtnToggle);
		item.mName = B.Label("InviteName", item.transform);
		item.mTickOn = B.Label("TickOn", item.transform, "[x]").gameObject;
		item.mTickOff = B.Label("TickOff", item.transform, "[ ]").gameObject;
		item.gameObject.SetActive(false);
		dlg.mInviteItem = item.gameObject;
		B.Button("SendInvitesBtn", dlg.transform, dlg.OnInviteBtnPressed);
		B.Button("InviteCancelBtn", dlg.transform, dlg.CancelDlgPressed);
		dlg.mInviteSentMsg = B.Obj("InviteSentDlg", dlg.transform, false);
		B.Label("InviteSentText", dlg.mInviteSentMsg.transform, "YOUR INVITES ARE ON THEIR WAY!");
		B.Button("InviteSentOkBtn", dlg.mInviteSentMsg.transform, onCloseSent);
		dlg.mNoFriendsDlg = Dialog("NoFriendsDlg", dlg.transform, "NoFriendsText", "NO FRIENDS TO INVITE YET");
		return dlg.gameObject;
	}

	public static GameObject Shop(Transform parent)
	{
		var shop = B.Add<ShopDlg>("ShopDlg", parent);
		shop.gameObject.SetActive(false);
		shop.mItems = new GameObject[3];
		for (int i = 0; i < shop.mItems.Length; i++)
		{
			int index = i;
			shop.mItems[i] = B.Label("Item" + (i + 1), shop.transform).gameObject;
			B.Button("BuyBtn" + (i + 1), shop.mItems[i].transform, () => shop.OnBuyBtn(index));
		}
		B.Button("ShopCloseBtn", shop.transform, shop.OnCloseBtn);
		shop.mWaitScreen = B.Label("ShopWaitScreen", shop.transform, "PLEASE WAIT...").gameObject;
		shop.mFailedDlg = Dialog("PurchaseFailedDlg", shop.transform, "PurchaseFailedText", "THE PURCHASE DID NOT GO THROUGH");
		return shop.gameObject;
	}

	static FillEnergyDlg RefillEnergy(Transform parent)
	{
		var fill = B.Add<FillEnergyDlg>("RefillEnergyDlg", parent);
		fill.gameObject.SetActive(false);
		B.Label("RefillText", fill.transform, "OUT OF ENERGY? FILL IT UP!");
		B.Button("WatchMovieBtn", fill.transform, fill.OnWatchMovie);
		B.Button("PayGemsBtn", fill.transform, fill.OnUseGems);
		B.Button("RefillCloseBtn", fill.transform, () => fill.gameObject.SetActive(false));
		fill.GemRoot = B.Obj("GemRoot", fill.transform);
		var credits = B.Button("CreditsBtn", fill.GemRoot.transform, fill.OnOpenShopDlg);
		B.Label("Gems", credits.transform).gameObject.AddComponent<MonitorCredits>();
		fill.mWaitScreen = B.Label("WaitScreen", fill.transform, "PLEASE WAIT...").gameObject;
		fill.mWaitScreen.SetActive(false);
		fill.mNeedFBConnectForShop = B.Obj("NeedFBConnectForShop", fill.transform);
		B.Label("NeedFBConnectText", fill.mNeedFBConnectForShop.transform, "CONNECT TO FACEBOOK FOR THE SHOP");
		B.Button("ShopFBConnectBtn", fill.mNeedFBConnectForShop.transform, fill.ShopFBConnect);
		return fill;
	}

	/// <summary>
	/// The level select panel: TitleEventLogic shows it and sends it Init, which both of its dialog
	/// components take. Its level buttons are copies of a hidden template.
	/// </summary>
	static LevelSelectDlg LevelSelect(Transform parent)
	{
		var panel = B.Obj("SelectLevelPanel", parent, false);
		panel.AddComponent<TitleSelectLevelDlg>();
		var dlg = panel.AddComponent<LevelSelectDlg>();
		dlg.mPageName = B.Label("PageName", panel.transform);
		dlg.mLevelBtnPrefab = LevelButtonTemplate(panel.transform);
		dlg.mLeftBtn = B.Button("LeftBtn", panel.transform, dlg.OnPagePrev).gameObject;
		dlg.mRightBtn = B.Button("RightBtn", panel.transform, dlg.OnPageNext).gameObject;
		B.Button("CancelBtn", panel.transform, dlg.OnCancelBtn);
		dlg.mPages = new GameObject[0];
		return dlg;
	}

	static GameObject LevelButtonTemplate(Transform parent)
	{
		var btn = B.Obj("LevelBtn", parent, false);
		var level = btn.AddComponent<LevelButton>();
		level.mButton = level.mButtonColor = btn.AddComponent<Image>();
		btn.AddComponent<Button>().onClick.AddListener(level.OnButtonClicked);
		level.mLevelNr = B.Label("LevelNr", btn.transform);
		level.mStars = new Image[3];
		for (int i = 0; i < 3; i++)
			level.mStars[i] = B.Label("Star" + (i + 1), btn.transform, "*").gameObject.AddComponent<Image>();
		level.mLockedImage = B.Label("Locked", btn.transform, "LOCKED").gameObject;
		level.mLockedImage.SetActive(false);
		level.mUnderContructionImage = B.Label("UnderConstruction", btn.transform, "COMING SOON").gameObject;
		level.mUnderContructionImage.SetActive(false);
		level.mRays = new[] { B.Obj("Rays1", btn.transform, false), B.Obj("Rays2", btn.transform, false) };
		return btn;
	}

	/// <summary>The settings panel waits off the side of the screen; ConfigBtnPressed slides it in.</summary>
	static GameObject Settings(Transform parent)
	{
		var settings = B.Add<TitleSettingsDlg>("ConfigDlg", parent);
		settings.gameObject.SetActive(false);
		settings.transform.localPosition = new Vector3(600f, 0f, 0f);
		settings.SoundOnBtn = LevelScene.Toggle("SoundOnBtn", settings.transform, settings.ToggleSound);
		settings.MusicOnBtn = LevelScene.Toggle("MusicOnBtn", settings.transform, settings.ToggleMusic);
		B.Button("ConfigCloseBtn", settings.transform, settings.CloseDlg);
		return settings.gameObject;
	}

	static void Quit(Transform parent)
	{
		var quit = B.Add<TitleQuitConfirmDlg>("QuitDlg", parent);
		quit.gameObject.SetActive(false);
		var box = B.Obj("Dlg", quit.transform);
		B.Label("QuitText", box.transform, "QUIT THE GAME?");
		B.Button("QuitYesBtn", box.transform, quit.ConfirmQuit);
		B.Button("QuitNoBtn", box.transform, quit.CancelDlg);
	}

	static GameObject PushReminder(Transform parent)
	{
		var push = B.Add<PNReminder>("MobilePushDlg", parent);
		push.gameObject.SetActive(false);
		var box = B.Obj("Dlg", push.transform);
		B.Label("PushText", box.transform, "TURN ON NOTIFICATIONS?");
		B.Button("PNYesBtn", box.transform, push.OnYesBtn);
		B.Button("PNNoBtn", box.transform, push.OnNoBtn);
		return push.gameObject;
	}
}

/// <summary>
/// Says which of the rank tray's cards are in its five-card window, as the screen would show them:
/// the cards sit one card width apart from the template's x, and the arrows slide them.
/// </summary>
public class TrayView : MonoBehaviour
{
	public FBRankTray tray;

	void LateUpdate()
	{
		var cards = new System.Collections.Generic.List<Transform>();
		for (int i = 0; i < tray.transform.childCount; i++)
		{
			Transform child = tray.transform.GetChild(i);
			if (child.gameObject.activeSelf && (child.name == "RankItem" || child.name == "InviteItem"))
				cards.Add(child);
		}
		var text = GetComponent<TMPro.TMP_Text>();
		if (cards.Count == 0)
		{
			text.text = string.Empty;
			return;
		}
		float w = tray.mRankItem.GetComponent<RectTransform>().rect.width + 5f;
		int first = (int)System.Math.Round((tray.mRankItem.transform.localPosition.x - cards[0].localPosition.x) / w);
		text.text = string.Format("cards {0}-{1} of {2}", first + 1, Mathf.Min(first + 5, cards.Count), cards.Count);
	}
}

/// <summary>Shows its content only while the panel has slid up from below the screen (y above hiddenY).</summary>
public class SlidingPanel : MonoBehaviour
{
	public GameObject content;
	public float hiddenY;

	void LateUpdate() => content.SetActive(transform.localPosition.y > hiddenY);
}
