/*
 * A booster button that spends energy on each click and greys itself out while energy is below the
 * price. Start sets the price and hides or freezes the button depending on the level. Update polls
 * energy every 20 frames to re-enable it.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class BoosterBtn : MonoBehaviour {
	public string ConfigCode = string.Empty;
	public Image mBtnTop;
	public Button mBtn;
	public Image[] EnergyIcons;
	private ObscuredInt _boostPrice = 3;
	private bool _freeze = false;
	private Color topColor = Color.white;
	private bool _enabled = true;
	public System.Action onBtnClicked;

	void Start()
	{
		topColor = mBtnTop.color;
		// The price is 1 online and 2 offline, and the field's initial 3 is always replaced here.
		_boostPrice = 1;
		if (PlayfabManager.mRunningOffline) {
			_boostPrice = 2;
		}
		if (DBM.res.currentLevel < 5) {
			gameObject.SetActive (false);
		}
		if (DBM.res.currentLevel == 5) {
			if (DBM.res.LevelHasTutorial ()) {
				Freeze ();
			}
		}

		if (DBM.res.energy < _boostPrice) {
			Disable ();
		}
	}

	public void BtnClicked()
	{
		if (_freeze) {
			return;
		}
		// Energy is deducted even when no onBtnClicked handler is set, and the click sound plays
		// only when a handler exists.
		if (DBM.res.energy >= _boostPrice) {
			DBM.res.energy -= _boostPrice;
			if (onBtnClicked != null) {
				SoundManager.inst.PlaySfx ("NormalClick");
				onBtnClicked ();
			}
			if (DBM.res.energy < _boostPrice) {
				Disable ();
			}
		}

	}

	void Update()
	{
		// While the button is frozen, it is neither disabled nor re-enabled here.
		if (!_freeze && Time.frameCount % 20 == 0) {
			if (DBM.res.energy < _boostPrice) {
				if (_enabled) {
					Disable ();
				}
			} else {
				if (!_enabled) {
					_enabled = true;
					mBtn.interactable = true;
					mBtn.enabled = true;
					mBtnTop.color = topColor;
					foreach (Image currImg in EnergyIcons) {
						currImg.color = Color.white;
					}
				}
			}
		}
	}

	public void Disable()
	{
		_enabled = false;
		mBtn.interactable = false;
		mBtn.enabled = false;
		mBtnTop.color = Color.gray;
		foreach (Image currImg in EnergyIcons) {
			currImg.color = Color.gray;
		}
	}

	public void Enable()
	{
		if (DBM.res.energy < _boostPrice) {
			Disable ();
		}
	}

	public void Freeze()
	{
		_freeze = true;
	}

	public void UnFreeze()
	{
		_freeze = false;
	}
}
