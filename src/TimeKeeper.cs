using System.Collections;
using UnityEngine;

/// <summary>
/// Pausable game time. While paused, deltaTime is 0 and Wait does not advance; the pause dialog
/// pauses it and every way out of a paused game resumes it.
/// </summary>
public class TimeKeeper : MonoBehaviour
{
	public static TimeKeeper inst = null;

	static bool mPaused = false;
	static bool mStoppedEngine = false;

	/// <summary>
	/// Frame time of the game clock: 0 while paused.
	/// </summary>
	public static float deltaTime
	{
		get { return mPaused ? 0f : Time.deltaTime; }
	}

	void Awake()
	{
		inst = this;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Yields frames until seconds of game time have passed.
	/// </summary>
	public static IEnumerator Wait(float seconds)
	{
		float waited = 0f;
		while (waited < seconds)
		{
			yield return null;
			waited += deltaTime;
		}
	}

	/// <summary>
	/// Stops the game clock. bStopEngine also stops the engine's clock (Time.timeScale 0), which
	/// freezes tweens and WaitForSeconds as well; the pause dialog leaves it running for its own
	/// tweens.
	/// </summary>
	public void PauseTime(bool bStopEngine)
	{
		mPaused = true;
		if (bStopEngine)
		{
			mStoppedEngine = true;
			Time.timeScale = 0f;
		}
	}

	public void ResumeTime()
	{
		mPaused = false;
		if (mStoppedEngine)
		{
			mStoppedEngine = false;
			Time.timeScale = 1f;
		}
	}
}
