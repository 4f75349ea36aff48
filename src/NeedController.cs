/*
 * One goal counter on the level's need panel. Init sets the remaining count, and UpdateCount
 * lowers the real count at once while the shown count follows an animation: either a bounce in
 * place, or a copied icon that flies in from a world position and decrements the label when it
 * lands. IsFinished reads the real count, so it can be true before the last flight ends.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]

public class NeedController : MonoBehaviour
{
	public Image mTick;
	public TMPro.TextMeshProUGUI mCount;
	public Image mIcon;
	/// <summary>
	/// _soFar is the real remaining count used by IsFinished; _soFarLocal is the displayed count,
	/// which lags while icons are in flight.
	/// </summary>
	CodeStage.AntiCheat.ObscuredTypes.ObscuredInt _soFar=0;
	int _soFarLocal;
	float _delay;
	public NeedManager.NeedTypes needType;
	
	public void Init(NeedManager.NeedTypes nType, int count)
	{
		needType = nType;
		mTick.gameObject.SetActive (false);
		mCount.text = count.ToString();
		_soFar = count;
		_soFarLocal = count;
	}

	public void UpdateCount(int delta, Vector2? startPos, float delay)
	{
		// Once the real count is zero or less, further collections are ignored and nothing
		// animates.
		if (_soFar <= 0) return;
		_soFar -= delta;

		_delay = delay;
		if (startPos == null)
		{
			SoundManager.inst.PlaySfx("Collect1", 0.5f, 1.0f + delay*0.5f);
			_soFarLocal -= 1;
			mCount.text = _soFarLocal.ToString();
			if (_soFarLocal <= 0) 
			{
				mTick.gameObject.SetActive (true);
				mCount.gameObject.SetActive (false);
			}
			mIcon.transform.localScale = Vector3.one * 0.5f;
			mIcon.transform.DOScale (Vector3.one, 0.5f)
				.SetEase (Ease.OutBounce);
		}
		else
		{
			Vector2 sp = startPos.Value;

			// A randomly chosen x curve, scaled by xMult, adds a sideways swerve on top of the
			// straight x lerp, while yCurve shapes the vertical approach.
			AnimationCurve xCurve = NeedManager.inst.mCurves [DRANORIX.Utils.RndRange (0, 2)];
			AnimationCurve yCurve = NeedManager.inst.yCurve;

			GameObject newIcon = DRANORIX.Utils.DuplicateGOB (mIcon.gameObject);
			newIcon.transform.position = sp;
			newIcon.SetActive (false);
			float duration =0.75f;
			newIcon.transform.DOMoveY (mIcon.transform.position.y, duration)
				.SetDelay (delay)
				.SetEase (Ease.Linear)
				;
			newIcon.transform.localScale = Vector3.one * 1.5f;

			float fromX = sp.x;
			float toX = mIcon.transform.position.x;
			float xMult = DRANORIX.Utils.RndRange(0.1f, 1f) * 3;

			DOVirtual.Float(0, 1, duration, (float value) =>
				{
					// The copy stays hidden until the delayed tween first updates, so staggered
					// icons appear one after another.
					newIcon.SetActive(true);
					float y = Mathf.Lerp(sp.y, mIcon.transform.position.y, yCurve.Evaluate(value));
					float x = Mathf.Lerp(fromX, toX, value) + xCurve.Evaluate(value) * xMult;
					Vector3 pos = newIcon.transform.position;
					pos.x = x;
					pos.y = y;
					newIcon.transform.position = pos;
					float s = Mathf.Lerp(1.5f, 1f, value);
					newIcon.transform.localScale = Vector3.one * s;
				})
				.SetDelay (delay)
				.SetEase (Ease.Linear)
				.OnComplete (() =>
					{
						SoundManager.inst.PlaySfx("Collect1", 0.5f, 1.0f + delay*0.5f);
						Destroy (newIcon);
						_soFarLocal -= 1;
						mCount.text = _soFarLocal.ToString ();
						if (_soFarLocal <= 0)
						{
							mTick.gameObject.SetActive (true);
							mCount.gameObject.SetActive (false);
						}
						mIcon.transform.localScale = Vector3.one * 0.5f;
						mIcon.transform.DOScale (Vector3.one, 0.5f)
							.SetEase (Ease.OutBounce);
					});
		}
	}

	public bool IsFinished()
	{
		return _soFar <= 0;
	}
}
