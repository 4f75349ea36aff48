// Stand-in for Unity Ads: every placement is ready, and a shown ad reports Finished on the next frame.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static bool IsReady(string placementId) { return true; }

		public static void Show(string placementId, ShowOptions showOptions)
		{
			Action<ShowResult> cb = showOptions?.resultCallback;
			if (cb != null) Engine.NextFrame(() => cb(ShowResult.Finished));
		}
	}
}
