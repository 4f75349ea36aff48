/*
 * Quit confirmation dialog: cancelling hides it, and confirming marks quit confirmed, mutes all
 * sound and has TitleLogic quit after a delay.
 */
using UnityEngine;

public class TitleQuitConfirmDlg : MonoBehaviour {

    public void Init() {
        DRANORIX.Utils.ShowDlg(gameObject);
    }

    public void CancelDlg() {
        gameObject.SetActive(false);
    }

    public void ConfirmQuit() {
		DBM.bQuitConfirmed = true;
		SoundManager.inst.MuteAllSound();
        DRANORIX.Utils.FindClass<TitleLogic>().WaitThenQuit();
	}

}
