/*
 * Popup that plays a sound and elastically scales its "Dlg" child from 0.7 to full size in Init;
 * the cancel button just hides it.
 */
using UnityEngine;
using DG.Tweening;

public class NotEnoughGemsDlg : MonoBehaviour
{
	public void Init()
	{
		SoundManager.inst.PlaySfx("GameOverPopup");
		GameObject dlg = transform.Find ("Dlg").gameObject;

		dlg.transform.localScale = Vector3.one * 0.7f;
		dlg.transform.DOScale (Vector3.one, 0.5f)
			.SetEase (Ease.OutElastic);


	}
	
	#region ======================================== Handlers

	public void OnCancelBtn()
	{
		SoundManager.inst.PlaySfx("NormalClick");
		gameObject.SetActive(false);
	}
	#endregion
}
