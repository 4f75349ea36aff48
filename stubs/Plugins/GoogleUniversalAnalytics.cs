// Stand-in for the Google Universal Analytics plug-in: a scene component that only carries the app version.
using UnityEngine;

public class GoogleUniversalAnalytics : MonoBehaviour
{
	public static GoogleUniversalAnalytics Instance;
	public string appVersion;

	void Awake() { Instance = this; }
}
