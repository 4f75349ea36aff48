/*
 * Holds a string ID and an onBtnPressed event whose listeners receive a string.
 */
using UnityEngine;
using UnityEngine.UI;

public class BtnHelper : MonoBehaviour
{
    public string ID = "ID_";

    public event System.Action<string> onBtnPressed;

    // Use this for initialization
    void Start()
    {

    }

    public void OnClicked(GameObject btn)
    {
    }
}
