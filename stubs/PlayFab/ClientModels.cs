// Stand-in for the PlayFab SDK's client request/result models (PlayFab.ClientModels).
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    /// <summary>
    /// These models hold only a few of the PlayFab SDK's fields. For example, the SDK's LoginResult
    /// also carries SessionTicket and NewlyCreated, and its UserDataRecord carries LastUpdated and
    /// Permission.
    /// </summary>
    public class LoginWithCustomIDRequest { public string CustomId; public bool? CreateAccount; }
    public class LoginResult { public string PlayFabId; }

    public class GetTitleDataRequest { public List<string> Keys; }
    public class GetTitleDataResult { public Dictionary<string, string> Data; }

    public class GetUserDataRequest { public List<string> Keys; public string PlayFabId; }
    public class UserDataRecord { public string Value; }
    public class GetUserDataResult { public Dictionary<string, UserDataRecord> Data; }
    public class UpdateUserDataRequest { public Dictionary<string, string> Data; }
    public class UpdateUserDataResult { }

    public class GetUserStatisticsRequest { }
    public class GetUserStatisticsResult { public Dictionary<string, int> UserStatistics; }
    public class UpdateUserStatisticsRequest { public Dictionary<string, int> UserStatistics; }
    public class UpdateUserStatisticsResult { }

    public class PlayerLeaderboardEntry { public string PlayFabId; public string DisplayName; public int StatValue; public int Position; }
    public class GetLeaderboardAroundPlayerRequest { public string StatisticName; public int? MaxResultsCount; }
    public class GetLeaderboardAroundPlayerResult { public List<PlayerLeaderboardEntry> Leaderboard; }
    public class GetFriendLeaderboardRequest { public string StatisticName; public int? MaxResultsCount; public bool? IncludeFacebookFriends; }
    public class GetLeaderboardResult { public List<PlayerLeaderboardEntry> Leaderboard; }

    public class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
    public class UpdateUserTitleDisplayNameResult { }

    public class LinkFacebookAccountRequest { public string AccessToken; }
    public class LinkFacebookAccountResult { }

    public class GetUserInventoryRequest { }
    public class GetUserInventoryResult { public Dictionary<string, int> VirtualCurrency; }
    public class SubtractUserVirtualCurrencyRequest { public string VirtualCurrency; public int Amount; }
    public class ModifyUserVirtualCurrencyResult { }

    public class AddUserVirtualCurrencyRequest { public string VirtualCurrency; public int Amount; }
    public class GetPlayerProfileRequest { }
    public class GetPlayerProfileResult { public PlayerProfileModel PlayerProfile; }
    public class PlayerProfileModel { public List<LocationModel> Locations; }
    public class LocationModel { public string CountryCode; }
    public class GetCatalogItemsRequest { }
    public class GetCatalogItemsResult { public List<CatalogItem> Catalog; }
    public class CatalogItem { public string ItemId, DisplayName; }

    public class WriteClientPlayerEventRequest { public string EventName; public Dictionary<string, object> Body; }
    public class WriteEventResponse { }
}
