/*
 * A high-score dialog. Init shows the score, plays sounds, pops the box in and starts a fireworks
 * coroutine; its handle _CR lets the close and share buttons stop it. Facebook sharing is offered
 * only when online and logged in, with OK shown in its place otherwise, while the Twitter buttons
 * need only an online session. The tweet path counts and logs the share, then renders the
 * high-score camera into a texture after half a second.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using Facebook.Unity;
using DRANORIX;
using Prime31;

public class NewHighScoreDlg : MonoBehaviour {

	public TextMeshProUGUI 		mScoreLabel;
	public GameObject			DlgBox;
	public GameObject			mShareBtn;
	public GameObject			mShareTwtBtn;
	public GameObject			mShareTwtBtn2;
	public GameObject			mOKBtn;
	public GameObject			mFirework;
	public TextMeshProUGUI		mHighScoreShareLabel;
	public GameObject			mHighScoreCamera;
	public GameObject			SharingWaitDlg;
	public GameObject			TwitterFailScreen;

	int							_newScore;
	IEnumerator					_CR;

	public void 			Init(int newScore)
	{
		_newScore = newScore;
		mHighScoreShareLabel.text = Utils.FormatThousands(newScore);
		mHighScoreCamera.SetActive(true);
		Utils.WaitFor(0.05f, (obj)=>{
			SoundManager.inst.PlaySfx("NewHighScore",1,1);
			});
		SoundManager.inst.PlaySfx("NewHighScoreBling",1,1);
		StartCoroutine(_CR = DoFireworks());
		DlgBox.transform.localScale = Vector3.one * 0.3f;
		DlgBox.transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack);
		mScoreLabel.text = Utils.FormatThousands(newScore);
		// Exactly one of the Facebook share button and the OK button is shown.
		bool 	bFBConnect = PlayfabManager.mRunningOffline ? false : FB.IsLoggedIn;
		mShareBtn.SetActive(bFBConnect);
		mShareTwtBtn.SetActive(!PlayfabManager.mRunningOffline);
		mShareTwtBtn2.SetActive(!PlayfabManager.mRunningOffline);
		mOKBtn.SetActive(!bFBConnect);
	}
	
	IEnumerator		DoFireworks()
	{
		int 			i = 0;
		// Three rounds, each after a wait of 1 to 3 s, at a random point with y between 254 and
		// 500. The burst count is rolled again each time the inner condition is checked, so the
		// number of booms varies per round.
		while (i < 3)
		{
			yield return TimeKeeper.Wait(Utils.RndRange(1,3));
			Vector3		rndPos = new Vector3(Utils.RndRange(-250, 250), Utils.RndRange(254, 500));
			int 		j = 0;
			while (j < Utils.RndRange(0,3)+1)
			{
				StartCoroutine(RndBoom(rndPos));
				yield return TimeKeeper.Wait(Utils.RndRange(0.2f, 0.6f));
				j++;
			}
			i++;
		}
		// Cleared so the buttons do not try to stop a coroutine that has already ended.
		_CR = null;
	}

	IEnumerator		RndBoom(Vector3	origin)
	{
		SoundManager.inst.PlaySfx("Firework",Utils.RndRange(0.3f, 1.0f),1);
		GameObject	newBoom	= Utils.DuplicateGOB(mFirework);
		newBoom.transform.localPosition = origin + new Vector3(Utils.RndRange(-130, 130), Utils.RndRange(-130, 130), 0);
		newBoom.SetActive(true);
		
		// Each firework copy is destroyed after 3 seconds on the utility runner, even if the
		// fireworks coroutine is stopped or the dialog closes and ends this one.
		Utils.WaitFor(3, (obj) => Destroy(newBoom));
		yield break;
	}

	public void 	OnCloseBtn()
	{
		if (_CR != null)
		{
			StopCoroutine(_CR);
		}
		SoundManager.inst.PlaySfx("NormalClick",1,1);
		// The box shrinks to half size over 0.1 s before the object is hidden.
		DlgBox.transform.DOScale(Vector3.one*0.5f, 0.1f).SetEase(Ease.Linear).OnComplete(()=>{
			gameObject.SetActive(false);
		});
	}

	public void 	OnShareBtn()
	{
		if (_CR != null)
		{
			StopCoroutine(_CR);
		}
		SoundManager.inst.PlaySfx("NormalClick",1,1);
		SharingWaitDlg.SetActive(true);
	}


	public void    	OnShareTwtBtn()
	{
		if (_CR != null)
		{
			StopCoroutine(_CR);
			_CR = null;
		}
		SoundManager.inst.PlaySfx("NormalClick",1,1);
		DBM.res.friendShares++;
		PlayfabManager.inst.LogEventParams("share", "pos", "tweet", "count", DBM.res.friendShares);
		SharingWaitDlg.SetActive(true);

		Utils.WaitFor(0.5f, (obj) => {
			RenderTexture rt = mHighScoreCamera.GetComponent<Camera>().targetTexture;

			int width 	= rt.width;
			int height 	= rt.height;

			Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);

			// Renders once into the camera's target texture. ReadPixels reads from
			// RenderTexture.active, so it is set to that texture first and reset afterwards.
			mHighScoreCamera.GetComponent<Camera>().Render();

			// Read pixels
			RenderTexture.active = rt;
			tex.ReadPixels(new Rect(0f, 0f, width, height), 0, 0);

			RenderTexture.active = null;

			mHighScoreCamera.SetActive(false);
			Destroy(tex);
		});
	}


	void OnEnable()
	{
	}
	void OnDisable()
	{
	}

	void 	ShareDone(string obj)
	{
		// Closing after a share goes through the same path as the close button.
		OnCloseBtn();
	}
}
