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

	public void UseGems(int count)
	{
		throw new NotImplementedException();
	}

	public Promise FacebookConnect(bool flag)
	{
		throw new NotImplementedException();
	}

	public Promise GetMyFriendRankings()
	{
		throw new NotImplementedException();
	}

	public void GetMyFriends(Action onDone)
	{
		throw new NotImplementedException();
	}

	public Promise UpdateHighScore(int score)
	{
		throw new NotImplementedException();
	}

	public Promise UpdateDisplayName(string name)
	{
		throw new NotImplementedException();
	}

	public Promise SendFriendInvites(List<string> ids)
	{
		throw new NotImplementedException();
	}

	public Promise UpdateVIPScore(int score)
	{
		throw new NotImplementedException();
	}
}
