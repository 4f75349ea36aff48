// Stand-in for the PlayFab client SDK (the game's server): an in-process server whose state is Engine.DataFolder/playfab.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab.Json { internal static class Marker { } }
namespace PlayFab.Internal { internal static class Marker { } }

namespace PlayFab
{
    public static class PlayFabSettings
    {
        /// <summary>JSON object file of title data (key -> value); state overrides in playfab.json win over it.</summary>
        public static string TitleDataFile;
        /// <summary>JSON array file of the catalog's items (CatalogItem fields).</summary>
        public static string CatalogFile;
    }

    /// <summary>
    /// This error has no members, while the SDK's PlayFabError carries an error code, an HTTP
    /// status and an ErrorMessage, so callers here can tell that a call failed but not why.
    /// </summary>
    public class PlayFabError { }

    public delegate void ErrorCallback(PlayFabError error);

    // The stored state (playfab.json).
    internal class PlayerState
    {
        public string PlayFabId, CustomId, DisplayName, FacebookId, CountryCode;
        public Dictionary<string, string> UserData = new Dictionary<string, string>();
        public Dictionary<string, string> ReadOnlyData = new Dictionary<string, string>();
        public Dictionary<string, int> Statistics = new Dictionary<string, int>();
        public Dictionary<string, int> VirtualCurrency = new Dictionary<string, int>();
        public List<PlayerEvent> Events = new List<PlayerEvent>();
    }
    internal class PlayerEvent { public string EventName; public Dictionary<string, string> Body; }
    internal class ServerState
    {
        public Dictionary<string, string> TitleData = new Dictionary<string, string>();
        public List<PlayerState> Players = new List<PlayerState>();
    }

    public static class PlayFabClientAPI
    {
        static readonly JsonSerializerOptions Opts = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true, PropertyNameCaseInsensitive = true };
        static ServerState state;
        static string statePath;
        static PlayerState me;   // the logged-in player

        class Fail : Exception
        {
            public Fail(string msg) : base(msg) { }
        }

        static void Load()
        {
            string path = Path.Combine(Engine.DataFolder ?? ".", "playfab.json");
            if (path == statePath) return;
            statePath = path;
            me = null;
            state = File.Exists(path) ? JsonSerializer.Deserialize<ServerState>(File.ReadAllText(path), Opts) : new ServerState();
        }

        static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(statePath)));
            File.WriteAllText(statePath, JsonSerializer.Serialize(state, Opts));
        }

        static (T, PlayFabError) Exec<T>(Func<T> work, bool needLogin)
        {
            try
            {
                Load();
                if (needLogin && me == null) throw new Fail("not logged in");
                return (work(), null);
            }
            catch (Fail) { return (default(T), new PlayFabError()); }
        }

        static void Deliver<T>(T r, PlayFabError e, Action<T> ok, Action<PlayFabError> err)
        {
            if (e != null) err?.Invoke(e); else ok?.Invoke(r);
        }

        // The work runs now; its result (or error) is delivered on the next frame.
        static void Run<T>(Action<T> ok, Action<PlayFabError> err, Func<T> work)
        {
            var (r, e) = Exec(work, true);
            Engine.NextFrame(() => Deliver(r, e, ok, err));
        }

        static T Changed<T>(T result) { Save(); return result; }

        static PlayerState Find(string playFabId) =>
            playFabId == null ? me : state.Players.Find(p => p.PlayFabId == playFabId) ?? throw new Fail("unknown player " + playFabId);

        static Dictionary<string, V> Pick<V>(Dictionary<string, string> src, List<string> keys, Func<string, V> f) =>
            src.Where(kv => keys == null || keys.Contains(kv.Key)).ToDictionary(kv => kv.Key, kv => f(kv.Value));

        static Dictionary<string, string> TitleData()
        {
            var d = new Dictionary<string, string>();
            if (PlayFabSettings.TitleDataFile != null && File.Exists(PlayFabSettings.TitleDataFile))
                using (var doc = JsonDocument.Parse(File.ReadAllText(PlayFabSettings.TitleDataFile)))
                    foreach (var p in doc.RootElement.EnumerateObject())
                        d[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
            foreach (var kv in state.TitleData) d[kv.Key] = kv.Value;
            return d;
        }

        // Players having the statistic, best first (ties by PlayFabId), positions 0-based.
        static List<PlayerLeaderboardEntry> Rank(IEnumerable<PlayerState> players, string stat) =>
            players.Where(p => stat != null && p.Statistics.ContainsKey(stat))
                .OrderByDescending(p => p.Statistics[stat]).ThenBy(p => p.PlayFabId, StringComparer.Ordinal)
                .Select((p, i) => new PlayerLeaderboardEntry { PlayFabId = p.PlayFabId, DisplayName = p.DisplayName, StatValue = p.Statistics[stat], Position = i })
                .ToList();

        /// <summary>
        /// In every call of this stub, customData and extraHeaders are accepted and then ignored.
        /// In the SDK, customData is returned to the caller on the result as CustomData.
        /// </summary>
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            // The whole login happens on the next frame, so requests sent before its result arrives are refused.
            Engine.NextFrame(() =>
            {
                var (r, e) = Exec(() =>
                {
                    var p = state.Players.Find(x => x.CustomId == request.CustomId && request.CustomId != null);
                    if (p == null)
                    {
                        if (string.IsNullOrEmpty(request.CustomId) || request.CreateAccount != true)
                            throw new Fail("User not found");
                        p = new PlayerState { PlayFabId = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant(), CustomId = request.CustomId };
                        state.Players.Add(p);
                        Save();
                    }
                    me = p;
                    return new LoginResult { PlayFabId = p.PlayFabId };
                }, false);
                Deliver(r, e, resultCallback, errorCallback);
            });
        }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Run(resultCallback, errorCallback, () => new GetTitleDataResult { Data = Pick(TitleData(), request.Keys, v => v) });

        /// <summary>
        /// Another player's data is returned in full here, because no permissions are stored. The
        /// SDK returns only the keys that player marked Public.
        /// </summary>
        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Run(resultCallback, errorCallback, () => new GetUserDataResult { Data = Pick(Find(request.PlayFabId).UserData, request.Keys, v => new UserDataRecord { Value = v }) });

        public static void GetUserReadOnlyData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Run(resultCallback, errorCallback, () => new GetUserDataResult { Data = Pick(Find(request.PlayFabId).ReadOnlyData, request.Keys, v => new UserDataRecord { Value = v }) });

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Run(resultCallback, errorCallback, () =>
            {
                foreach (var kv in request.Data ?? new Dictionary<string, string>())
                    if (kv.Value == null) me.UserData.Remove(kv.Key); else me.UserData[kv.Key] = kv.Value;
                return Changed(new UpdateUserDataResult());
            });

        public static void GetUserStatistics(GetUserStatisticsRequest request, Action<GetUserStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Run(resultCallback, errorCallback, () => new GetUserStatisticsResult { UserStatistics = new Dictionary<string, int>(me.Statistics) });

        public static void UpdateUserStatistics(UpdateUserStatisticsRequest request, Action<UpdateUserStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Run(resultCallback, errorCallback, () =>
            {
                foreach (var kv in request.UserStatistics ?? new Dictionary<string, int>()) me.Statistics[kv.Key] = kv.Value;
                return Changed(new UpdateUserStatisticsResult());
            });

        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Run(resultCallback, errorCallback, () =>
            {
                var all = Rank(state.Players, request.StatisticName);
                int n = request.MaxResultsCount ?? 10, i = all.FindIndex(x => x.PlayFabId == me.PlayFabId);
                int start = i < 0 ? 0 : Math.Clamp(i - n / 2, 0, Math.Max(0, all.Count - n));
                return new GetLeaderboardAroundPlayerResult { Leaderboard = all.Skip(start).Take(n).ToList() };
            });

        public static void GetFriendLeaderboard(GetFriendLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Run(resultCallback, errorCallback, () =>
            {
                var ids = request.IncludeFacebookFriends == false ? new HashSet<string>() : Facebook.Unity.LocalFacebook.Friends.Select(f => f.id).ToHashSet();
                var players = state.Players.Where(p => p == me || (p.FacebookId != null && ids.Contains(p.FacebookId)));
                return new GetLeaderboardResult { Leaderboard = Rank(players, request.StatisticName).Take(request.MaxResultsCount ?? 10).ToList() };
            });

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Run(resultCallback, errorCallback, () =>
            {
                // The SDK demands 3 to 25 characters and a name no other player of the title
                // holds. This stub accepts 1 to 25 characters and allows duplicates.
                if (string.IsNullOrEmpty(request.DisplayName) || request.DisplayName.Length > 25)
                    throw new Fail("DisplayName must be 1 to 25 characters");
                me.DisplayName = request.DisplayName;
                return Changed(new UpdateUserTitleDisplayNameResult());
            });

        public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Run(resultCallback, errorCallback, () =>
            {
                var token = Facebook.Unity.AccessToken.CurrentAccessToken;
                if (token == null || request.AccessToken != token.TokenString)
                    throw new Fail("invalid Facebook access token");
                me.FacebookId = token.UserId;
                return Changed(new LinkFacebookAccountResult());
            });

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Run(resultCallback, errorCallback, () => new GetUserInventoryResult { VirtualCurrency = new Dictionary<string, int>(me.VirtualCurrency) });

        public static void SubtractUserVirtualCurrency(SubtractUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Run(resultCallback, errorCallback, () =>
            {
                me.VirtualCurrency.TryGetValue(request.VirtualCurrency ?? "", out int balance);
                if (balance < request.Amount) throw new Fail("insufficient funds");
                me.VirtualCurrency[request.VirtualCurrency] = balance - request.Amount;
                return Changed(new ModifyUserVirtualCurrencyResult());
            });

        public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Run(resultCallback, errorCallback, () =>
            {
                me.VirtualCurrency.TryGetValue(request.VirtualCurrency ?? "", out int balance);
                me.VirtualCurrency[request.VirtualCurrency] = balance + request.Amount;
                return Changed(new ModifyUserVirtualCurrencyResult());
            });

        // The player's country is known only where the state names one.
        public static void GetPlayerProfile(GetPlayerProfileRequest request, Action<GetPlayerProfileResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Run(resultCallback, errorCallback, () => new GetPlayerProfileResult { PlayerProfile = new PlayerProfileModel
            {
                Locations = me.CountryCode == null ? new List<LocationModel>() : new List<LocationModel> { new LocationModel { CountryCode = me.CountryCode } }
            } });

        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Run(resultCallback, errorCallback, () => new GetCatalogItemsResult
            {
                Catalog = PlayFabSettings.CatalogFile != null && File.Exists(PlayFabSettings.CatalogFile)
                    ? JsonSerializer.Deserialize<List<CatalogItem>>(File.ReadAllText(PlayFabSettings.CatalogFile), Opts) : new List<CatalogItem>()
            });

        public static void WritePlayerEvent(WriteClientPlayerEventRequest request, Action<WriteEventResponse> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Run(resultCallback, errorCallback, () =>
            {
                var body = (request.Body ?? new Dictionary<string, object>()).ToDictionary(kv => kv.Key, kv => kv.Value as string ?? JsonSerializer.Serialize(kv.Value));
                me.Events.Add(new PlayerEvent { EventName = request.EventName, Body = body });
                return Changed(new WriteEventResponse());
            });
    }
}
