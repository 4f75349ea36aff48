/*
 * On enable, shrinks the child named by DlgName to 0.9 scale, springs it back elastically, and
 * plays a popup sound.
 */
using UnityEngine;
using DG.Tweening;
public class PopInDlg : MonoBehaviour {
	
	public string DlgName = "Dlg";

    void OnEnable () {
		transform.Find(DlgName).transform.localScale = Vector3.one * 0.9f;	
		transform.Find(DlgName).transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutElastic);	


        SoundManager.inst.PlaySfx("GameOverPopup");
	}

}
