/// <summary>
/// Scene download cache of the web build. Scenes are built into the program here, so every scene
/// is already cached.
/// </summary>
public class WebAssetBundleManager
{
	public class WebAssetBundle
	{
		public bool _inProgress;
		public float _progress;
	}

	static WebAssetBundleManager _inst = null;

	public static WebAssetBundleManager inst
	{
		get { return _inst ?? (_inst = new WebAssetBundleManager()); }
	}

	/// <summary>
	/// The scene's bundle, already complete.
	/// </summary>
	public WebAssetBundle CacheLevel(string sceneName)
	{
		return new WebAssetBundle() { _inProgress = false, _progress = 1f };
	}
}
