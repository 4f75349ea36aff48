using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen black cover for scene changes. GoToBlack fades it in and then runs the scene change;
/// the next scene fades it out with GoToClear once it is set up. The fade is a coroutine, so
/// DOTween.KillAll and Clear cannot stop it halfway.
/// </summary>
public class FaderController : MonoBehaviour
{
	public static FaderController inst = null;
	public static bool mIsBlack = false;

	public Image mFader;

	const float FADE_TIME = 0.5f;

	IEnumerator _fadeCR = null;

	void Awake()
	{
		inst = this;
		DontDestroyOnLoad(gameObject);
		mFader.color = new Color(0f, 0f, 0f, 0f);
		mFader.raycastTarget = false;
	}

	/// <summary>
	/// Fades to black, then calls onBlack. A newer fade replaces this one and its callback.
	/// </summary>
	public void GoToBlack(Action onBlack)
	{
		StartFade(1f, onBlack);
	}

	public void GoToClear()
	{
		mIsBlack = false;
		StartFade(0f, null);
	}

	/// <summary>
	/// Waits for a running fade to finish, so a scene sets itself up behind a fully black screen.
	/// </summary>
	public IEnumerator WaitForFade()
	{
		while (_fadeCR != null)
		{
			yield return null;
		}
	}

	void StartFade(float target, Action onDone)
	{
		if (_fadeCR != null)
		{
			StopCoroutine(_fadeCR);
		}
		StartCoroutine(_fadeCR = Fade(target, onDone));
	}

	IEnumerator Fade(float target, Action onDone)
	{
		// The cover takes touches for the whole fade, and while black.
		mFader.raycastTarget = true;
		Color c = mFader.color;
		float start = c.a;
		float t = 0f;
		while (t < FADE_TIME && c.a != target)
		{
			yield return null;
			t += Time.deltaTime;
			c.a = Mathf.Lerp(start, target, t / FADE_TIME);
			mFader.color = c;
		}
		c.a = target;
		mFader.color = c;
		_fadeCR = null;
		if (target > 0f)
		{
			mIsBlack = true;
		}
		else
		{
			mFader.raycastTarget = false;
		}
		if (onDone != null)
		{
			onDone();
		}
	}
}
