using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using Facebook.Unity;
using uPromise;

/// <summary>
/// The game's link to its server (PlayFab) and to Facebook: login, events, statistics, friends.
/// Makes its own hidden object that survives scene loads, as CDM and DBM do.
/// </summary>
public class PlayfabManager : MonoBehaviour
{
	public class FriendData
	{
		public string name = string.Empty;
		public int lastScore = 0;
		public string FBID = string.Empty;
	}

	public static PlayfabManager inst = null;
	public static bool mRunningOffline = false;

	public static string mMyPFID = string.Empty;
	public static string mMyFBID = string.Empty;
	public static string mProfileName = string.Empty;
	public static Texture mProfilePic = null;

	private const string GEMS = "GM";
	private const string HIGH_SCORE = "HighScore";
	private const string CUSTOM_ID_KEY = "PFCustomID";
	private const string ONESIGNAL_APP_ID = "wordgame";

	public Hashtable mRankings = new Hashtable();
	public List<FriendData> invitableFriends = new List<FriendData>();
	public bool mRegisteredForPN = false;
	public List<CatalogItem> mShopItems = new List<CatalogItem>();

	bool mLoggedIn = false;
	// Events logged before the login is done wait here and are sent once it is.
	List<WriteClientPlayerEventRequest> mPendingEvents = new List<WriteClientPlayerEventRequest>();

	[RuntimeInitializeOnLoadMethod]
	static void OnGameInit()
	{
		if (inst == null)
		{
			GameObject go = new GameObject("PlayfabManager");
			inst = go.AddComponent<PlayfabManager>();
			go.hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector;
			DontDestroyOnLoad(go);
		}
	}

	public void MobileInitFB()
	{
		if (!FB.IsInitialized)
		{
			FB.Init(() => { FB.ActivateApp(); });
		}
	}

	public Promise InitLogin()
	{
		Deferred def = new Deferred();

		// The custom id names this device's player, so the same player logs in on every run.
		string customID = PlayerPrefs.GetString(CUSTOM_ID_KEY);
		if (string.IsNullOrEmpty(customID))
		{
			customID = Guid.NewGuid().ToString("N");
			PlayerPrefs.SetString(CUSTOM_ID_KEY, customID);
		}

		PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest() { CustomId = customID, CreateAccount = true },
		result => {
			mMyPFID = result.PlayFabId;
			mLoggedIn = true;
			foreach (WriteClientPlayerEventRequest request in mPendingEvents)
			{
				PlayFabClientAPI.WritePlayerEvent(request, null, null);
			}
			mPendingEvents.Clear();

			CDM.inst.LoadDatabases();
			DBM.inst.LoadDatabases();
			ReadGems();
			def.Resolve();
		}, error => {
			def.Reject();
		});

		return def.Promise;
	}

	void ReadGems()
	{
		PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), result => {
			int gems = 0;
			result.VirtualCurrency.TryGetValue(GEMS, out gems);
			DBM.res.Coins = gems;
		}, null);
	}

	public void InitOneSignal()
	{
		OneSignal.Init(ONESIGNAL_APP_ID);
	}

	/// <summary>
	/// Reads the shop's items from the server's catalog into mShopItems.
	/// </summary>
	public void GetShopItems()
	{
		PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest(), result => {
			mShopItems = result.Catalog;
		}, null);
	}

	/// <summary>
	/// Free tokens waiting in DBM._freeTokens are added to the player's gems, here and on the server.
	/// </summary>
	public void ProcessFreeTokens()
	{
		int tokens = DBM._freeTokens;
		if (tokens <= 0)
		{
			return;
		}
		DBM._freeTokens = 0;
		DBM.res.Coins += tokens;
		if (!mRunningOffline)
		{
			PlayFabClientAPI.AddUserVirtualCurrency(new AddUserVirtualCurrencyRequest() { VirtualCurrency = GEMS, Amount = tokens }, null, null);
		}
	}

	public void UpdateCountryCode()
	{
		if (mRunningOffline)
		{
			return;
		}
		PlayFabClientAPI.GetPlayerProfile(new GetPlayerProfileRequest(), result => {
			foreach (LocationModel location in result.PlayerProfile.Locations)
			{
				DBM.res.ccode = location.CountryCode;
			}
		}, null);
	}

	public void LogFUE(string step)
	{
		LogEventParams("fue_" + step);
	}

	public void LogEventParams(string eventName, params object[] kv)
	{
		WritePlayerEvent(eventName, DRANORIX.Utils.Hash(kv));
	}

	public void WritePlayerEvent(string eventName, Hashtable body)
	{
		if (mRunningOffline)
		{
			return;
		}
		WriteClientPlayerEventRequest request = new WriteClientPlayerEventRequest() { EventName = eventName, Body = new Dictionary<string, object>() };
		if (body != null)
		{
			foreach (DictionaryEntry entry in body)
			{
				request.Body[entry.Key.ToString()] = entry.Value;
			}
		}
		if (!mLoggedIn)
		{
			mPendingEvents.Add(request);
			return;
		}
		PlayFabClientAPI.WritePlayerEvent(request, null, null);
	}

	/// <summary>
	/// Spends gems on the server; the caller has already taken them off the local count. If the
	/// server refuses (it holds fewer), the local count is read back from it.
	/// </summary>
	public void UseGems(int count)
	{
		if (mRunningOffline)
		{
			return;
		}
		PlayFabClientAPI.SubtractUserVirtualCurrency(new SubtractUserVirtualCurrencyRequest() { VirtualCurrency = GEMS, Amount = count }, null, error => {
			ReadGems();
		});
	}

	public Promise FacebookConnect(bool flag)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Reads the player's and their Facebook friends' high scores into mRankings, keyed by rank from
	/// 0 (a FriendData each). Rejected offline or when the server refuses.
	/// </summary>
	public Promise GetMyFriendRankings()
	{
		Deferred def = new Deferred();
		if (mRunningOffline)
		{
			def.Reject();
			return def.Promise;
		}
		PlayFabClientAPI.GetFriendLeaderboard(new GetFriendLeaderboardRequest() { StatisticName = HIGH_SCORE, MaxResultsCount = 100, IncludeFacebookFriends = true }, result => {
			mRankings.Clear();
			foreach (PlayerLeaderboardEntry entry in result.Leaderboard)
			{
				mRankings[entry.Position] = new FriendData() { name = entry.DisplayName ?? string.Empty, lastScore = entry.StatValue };
			}
			def.Resolve();
		}, error => def.Reject());
		return def.Promise;
	}

	public void GetMyFriends(Action onDone)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Posts the player's high score (the sum of their levels' best scores) to the server; offline
	/// there is nothing to post, and it resolves at once.
	/// </summary>
	public Promise UpdateHighScore(int score)
	{
		Deferred def = new Deferred();
		if (mRunningOffline)
		{
			def.Resolve();
			return def.Promise;
		}
		PlayFabClientAPI.UpdateUserStatistics(new UpdateUserStatisticsRequest() { UserStatistics = new Dictionary<string, int>() { { HIGH_SCORE, score } } },
			result => def.Resolve(), error => def.Reject());
		return def.Promise;
	}

	/// <summary>
	/// Sets the player's display name on the server; rejected when the server refuses the name.
	/// </summary>
	public Promise UpdateDisplayName(string name)
	{
		Deferred def = new Deferred();
		PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest() { DisplayName = name },
			result => def.Resolve(), error => def.Reject());
		return def.Promise;
	}

	public Promise SendFriendInvites(List<string> ids)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Posts a challenge score to the "VIP" statistic, which keeps the player's best: a lower score
	/// leaves it as it is. Resolves once the statistic is settled, so a rank read after it counts
	/// this run.
	/// </summary>
	public Promise UpdateVIPScore(int score)
	{
		Deferred def = new Deferred();
		PlayFabClientAPI.GetUserStatistics(new GetUserStatisticsRequest(), result => {
			int best;
			if (result.UserStatistics.TryGetValue("VIP", out best) && best >= score)
			{
				def.Resolve();
				return;
			}
			PlayFabClientAPI.UpdateUserStatistics(new UpdateUserStatisticsRequest() { UserStatistics = new Dictionary<string, int>() { { "VIP", score } } },
				done => def.Resolve(), error => def.Reject());
		}, error => def.Reject());
		return def.Promise;
	}
}
