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
	bool mProfilePicAsked = false;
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
			FB.Init(() => { FB.ActivateApp(); ReadMyFBID(); });
		}
	}

	// A session kept from an earlier run is logged in again at init; its user is the player.
	static void ReadMyFBID()
	{
		if (FB.IsLoggedIn)
		{
			mMyFBID = AccessToken.CurrentAccessToken.UserId;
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

	/// <summary>
	/// Logs in to Facebook (initialising it first if need be), links the PlayFab account to it when
	/// linkAccount is set, then reads the player's details, friends and rankings before resolving.
	/// A cancelled or failed login, or a refused link, rejects and leaves the player logged out.
	/// </summary>
	public Promise FacebookConnect(bool linkAccount)
	{
		Deferred def = new Deferred();
		if (mRunningOffline)
		{
			def.Reject();
			return def.Promise;
		}
		Action login = () => FB.LogInWithReadPermissions(new List<string>() { "public_profile", "user_friends" }, result => {
			if (result.Cancelled || !string.IsNullOrEmpty(result.Error) || result.AccessToken == null)
			{
				def.Reject();
				return;
			}
			Action readFriends = () => GetMyFriends(() => GetMyFriendRankings().Done(() => def.Resolve()).Fail(() => def.Resolve()));
			if (!linkAccount)
			{
				readFriends();
				return;
			}
			PlayFabClientAPI.LinkFacebookAccount(new LinkFacebookAccountRequest() { AccessToken = result.AccessToken.TokenString }, linked => readFriends(), error => {
				FB.LogOut();
				def.Reject();
			});
		});
		if (FB.IsInitialized)
		{
			login();
		}
		else
		{
			FB.Init(() => { FB.ActivateApp(); login(); });
		}
		return def.Promise;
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
				// Only the player's own entry is known by Facebook id; FBRankItem shows it as "Me".
				mRankings[entry.Position] = new FriendData() { name = entry.DisplayName ?? string.Empty, lastScore = entry.StatValue, FBID = entry.PlayFabId == mMyPFID ? mMyFBID : string.Empty };
			}
			def.Resolve();
		}, error => def.Reject());
		return def.Promise;
	}

	/// <summary>
	/// Reads the player's Facebook id, name and picture, and the friends who can be invited into
	/// invitableFriends, then calls onDone (at once when not logged in to Facebook).
	/// </summary>
	public void GetMyFriends(Action onDone)
	{
		if (mRunningOffline || !FB.IsLoggedIn)
		{
			onDone?.Invoke();
			return;
		}
		FB.API("/me?fields=id,name", HttpMethod.GET, me => {
			if (string.IsNullOrEmpty(me.Error))
			{
				mMyFBID = me.ResultDictionary["id"].ToString();
				mProfileName = me.ResultDictionary["name"].ToString();
				if (!mProfilePicAsked)
				{
					mProfilePicAsked = true;
					StartCoroutine(ReadProfilePic());
				}
			}
			FB.API("/me/invitable_friends?fields=id,name", HttpMethod.GET, friends => {
				if (string.IsNullOrEmpty(friends.Error))
				{
					invitableFriends.Clear();
					foreach (object item in (List<object>)friends.ResultDictionary["data"])
					{
						Dictionary<string, object> friend = (Dictionary<string, object>)item;
						invitableFriends.Add(new FriendData() { FBID = friend["id"].ToString(), name = friend["name"].ToString() });
					}
				}
				onDone?.Invoke();
			});
		});
	}

	IEnumerator ReadProfilePic()
	{
		WWW www = new WWW("https://graph.facebook.com/" + mMyFBID + "/picture?type=square");
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			mProfilePic = www.texture;
		}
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

	/// <summary>
	/// Sends a Facebook app request to the friends' ids; resolves true when it went out, false when
	/// it was cancelled or failed.
	/// </summary>
	public Promise SendFriendInvites(List<string> ids)
	{
		Deferred def = new Deferred();
		FB.AppRequest("Come and play with me!", ids, null, null, null, string.Empty, "Invite friends", result => {
			def.Resolve(!result.Cancelled && string.IsNullOrEmpty(result.Error));
		});
		return def.Promise;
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
