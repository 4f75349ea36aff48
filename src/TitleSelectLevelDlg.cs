/*
 * Dialog component exposing Init and CancelDlg entry points for level selection.
 */
using UnityEngine;

public class TitleSelectLevelDlg : MonoBehaviour
{
    public void Init()
    {

    }

    public void CancelDlg()
    {

    }
}
