using UnityEngine;
using DG.Tweening;

/// <summary>
/// Title screen settings panel: it slides in from the side over a blocker and holds the sound and
/// music toggles, saved in the player's data as the pause dialog's are.
/// </summary>
public class TitleSettingsDlg : MonoBehaviour
{
	public GameObject SoundOnBtn;
	public GameObject MusicOnBtn;

	GameObject _blocker;
	float _outX;

	/// <summary>
	/// The caller has started the slide in; this shows the panel and remembers where it came from
	/// and the blocker to take down on close.
	/// </summary>
	public void Init(GameObject blocker)
	{
		_blocker = blocker;
		_outX = transform.localPosition.x;
		gameObject.SetActive(true);
		ShowToggles();
	}

	public void ToggleSound()
	{
		SoundManager.inst.PlaySfx("NormalClick");
		if (DBM.res.SoundOn) SoundManager.inst.MuteAllSound();
		else if (DBM.res.MusicOn) SoundManager.inst.UnMuteSound();
		DBM.res.ToggleSound();
		ShowToggles();
	}

	public void ToggleMusic()
	{
		SoundManager.inst.PlaySfx("NormalClick");
		if (DBM.res.MusicOn) SoundManager.inst.MuteAllSound();
		else if (DBM.res.SoundOn) SoundManager.inst.UnMuteSound();
		DBM.res.ToggleMusic();
		ShowToggles();
	}

	/// <summary>
	/// Slides back out, then hides the panel and the blocker.
	/// </summary>
	public void CloseDlg()
	{
		SoundManager.inst.PlaySfx("NormalClick");
		transform.DOLocalMoveX(_outX, 0.3f).OnComplete(() => {
			gameObject.SetActive(false);
			_blocker.SetActive(false);
		});
	}

	void ShowToggles()
	{
		Color OnColor = DRANORIX.Utils.GetColorFromHex(0xAAF532);
		Color OffColor = DRANORIX.Utils.GetColorFromHex(0xF53232);
		SoundOnBtn.transform.Find("Btn/Top").GetComponent<UnityEngine.UI.Image>().color = DBM.res.SoundOn ? OnColor : OffColor;
		MusicOnBtn.transform.Find("Btn/Top").GetComponent<UnityEngine.UI.Image>().color = DBM.res.MusicOn ? OnColor : OffColor;
		SoundOnBtn.GetComponent<LabelBinder>().SetLabels(DBM.res.SoundOn ? "ON" : "OFF");
		MusicOnBtn.GetComponent<LabelBinder>().SetLabels(DBM.res.MusicOn ? "ON" : "OFF");
	}
}
