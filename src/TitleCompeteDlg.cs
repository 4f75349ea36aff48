/*
 * Dialog component exposing Init and CancelDlg entry points for its panel.
 */
using UnityEngine;

public class TitleCompeteDlg : MonoBehaviour
{

    public void Init()
    {

    }

    public void CancelDlg()
    {

    }

}
