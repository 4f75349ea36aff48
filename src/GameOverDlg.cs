/*
 * Declares a dialog component that has no fields or methods.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using DRANORIX;
using Facebook.Unity;
using Prime31;
using UnityEngine.Purchasing.Security;

public class GameOverDlg : MonoBehaviour {


}
