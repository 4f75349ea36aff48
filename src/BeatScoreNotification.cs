/*
 * Fills a popup with a player's name and challenge score, read by key from two hashtables, then
 * shows it through the shared dialog helper; closing it plays a click.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class BeatScoreNotification : MonoBehaviour {
	public Text mPlayerNameLabel;
	public TMPro.TextMeshProUGUI mScoreLabel;


	public void Init(Hashtable playerInfo, Hashtable scoreInfo) {
		mPlayerNameLabel.text = playerInfo["name"].ToString();
		mScoreLabel.text = scoreInfo["challenge_score"].ToString();

		DRANORIX.Utils.ShowDlg(gameObject, "Dlg");
	}

	public void OnClose() {
		SoundManager.inst.PlaySfx("NormalClick");
	}
}
