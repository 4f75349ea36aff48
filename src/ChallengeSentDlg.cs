/*
 * Plays the normal click sound when OK is pressed; nothing else happens.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Advertisements;

public class ChallengeSentDlg : MonoBehaviour
{

    public ChallengeSentDlg()
    {
    }

    public void OnOkBtnPressed()
    {
        SoundManager.inst.PlaySfx("NormalClick");
    }
}
