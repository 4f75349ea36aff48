/*
 * Shows the challenge dialog through the shared dialog helper.
 */
using UnityEngine;

public class ChallengeDlg : MonoBehaviour {

	public void Init() {
		DRANORIX.Utils.ShowDlg(gameObject, "Dlg");
	}

	public void OnClose() {
	}

	public void OnStartChallenge() {
	}
}
