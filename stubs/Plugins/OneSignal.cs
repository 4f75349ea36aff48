// Stand-in for the OneSignal push SDK: records the app id and whether push was registered.
public static class OneSignal
{
	public static string appId;
	public static bool registeredForPush;

	public static void Init(string appId) { OneSignal.appId = appId; }
	public static void RegisterForPushNotifications() { registeredForPush = true; }
}
