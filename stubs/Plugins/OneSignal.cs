// Stand-in for the OneSignal push SDK: nothing is sent.
public static class OneSignal
{
	public static void Init(string appId) { }
	public static void RegisterForPushNotifications() { }
}
