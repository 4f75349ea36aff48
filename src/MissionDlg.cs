/*
 * Declares a dialog component that has no fields or methods.
 */
using DRANORIX;
using UnityEngine;
using DG.Tweening;

public class MissionDlg : MonoBehaviour 
{
}
