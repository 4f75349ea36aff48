/*
 * A push notification prompt that pops in with a sound. Yes registers with OneSignal, closes and
 * sets the registered flag on PlayfabManager; No just closes.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Advertisements;
using DRANORIX;

public class PNReminder : MonoBehaviour {

    void OnEnable()
    {
        transform.Find("Dlg").transform.localScale = Vector3.one * 0.9f;
        transform.Find("Dlg").transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutElastic);

        SoundManager.inst.PlaySfx("GameOverPopup",1,1);
    }

    public void     OnYesBtn()
    {
        OneSignal.RegisterForPushNotifications();
        gameObject.SetActive(false);
        PlayfabManager.inst.mRegisteredForPN = true;
    }
    
    public void     OnNoBtn()
    {
        gameObject.SetActive(false);
    }
}
