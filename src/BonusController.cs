/*
 * Holds a bonus meter that Boost fills from scores and Update drains over time. The fill level
 * maps to a score multiplier, read through the static instance.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;


public class BonusController : MonoBehaviour {
	public UnityEngine.UI.Image fgImage;
	private Vector2 sizeDelta;
	private ObscuredFloat _fillAmount = 0.0f;
	private ObscuredFloat _decayRate = 0.025f;
	private ObscuredFloat _multiplier = 1.0f;

	public static BonusController inst = null;

	void Start()
	{
		inst = this;
	}

	void UpdateFill()
	{
		// For example, a fill of 0.85 gives 5x, 0.5 gives 2x and 0.2 gives 1x.
		if (_fillAmount > 0.96f) {
			_multiplier = 10.0f;
		} else if (_fillAmount > 0.79f) {
			_multiplier = 5.0f;
		} else if (_fillAmount > 0.303f) {
			_multiplier = 2.0f;
		} else {
			_multiplier = 1.0f;
		}
	}

	void Update () {
		if (_fillAmount > 0) {
			_fillAmount -= (_decayRate * TimeKeeper.deltaTime);
			if (_fillAmount < 0) {
				_fillAmount = 0.0f;
			}
			fgImage.fillAmount = _fillAmount;
			UpdateFill ();
		}
	}

	public float Multiplier {
		get {
			return _multiplier;
		}
	}

	public void Boost(int score)
	{
		// A score of 100 adds 0.5 to the fill, but the multiplier is only recalculated on the next
		// Update.
		float bump = score / 200f;
		_fillAmount += bump;
		if (_fillAmount > 1.0f) {
			_fillAmount = 1.0f;
		}

	}

}
