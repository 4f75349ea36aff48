/*
 * A name-entry dialog. On open it fills the field from the stored display name, or from the
 * Facebook profile when no name is stored, and then filters bad words out of the field every 20
 * frames. On OK it sends the name to PlayFab and keeps it locally only if that call succeeds.
 */
using UnityEngine;
using UnityEngine.UI;
using DRANORIX;
using DG.Tweening;
using System.Collections.Generic;
using Crosstales.BadWord;
using Crosstales.BadWord.Util;
using Crosstales.BadWord.Filter;
using Crosstales.BadWord.WebPurify;

public class EnterYourNameDlg : MonoBehaviour {

	public InputField	mInputField;
	public GameObject	MessageBox;
	public List<string> Sources = new List<string>();

	void OnEnable()
	{
		if (DBM.res.displayName.Length==0)
		{
			if (Facebook.Unity.FB.IsLoggedIn)
			{
				Facebook.Unity.FB.API("/me?fields=first_name,last_name", Facebook.Unity.HttpMethod.GET, (Facebook.Unity.IGraphResult details) => {
					// Builds the first name, a space, the first letter of the last name and a
					// period.
					mInputField.text = details.ResultDictionary["first_name"].ToString()+" "+details.ResultDictionary["last_name"].ToString().Substring(0,1)+".";
				});
			}
		}
		else
		{
			mInputField.text = DBM.res.displayName;
		}

		this.transform.localScale = Vector3.one * 0.9f;
		this.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutElastic);
	}
	void Update()
	{
		if (Time.frameCount % 20 == 0)
		{
			// Replaces bad words found by the Sources filters in place, so text confirmed on OK is
			// filtered up to the latest check.
			mInputField.text = BadWordManager.ReplaceAll(mInputField.text, Sources.ToArray());
		}
	}

    public void OnOKBtnPressed()
    {
		SoundManager.inst.PlaySfx("NormalClick",1,1);
		PlayfabManager.inst.UpdateDisplayName(mInputField.text).Fail(()=>{
			MessageBox.SetActive(true);
			MessageBox.GetComponent<LabelBinder>().SetLabels("Error with name. Try something else.");
		}).Done(()=>{
			// The local name changes only after the server accepts it.
			DBM.res.displayName = mInputField.text;
			gameObject.SetActive(false);
		});
    }
    public void OnCancelPressed()
    {

    }

}
