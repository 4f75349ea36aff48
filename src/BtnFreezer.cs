/*
 * Disables this object's Button for one second after OnFreezeBtn is called, and turns it back on
 * in Update when the cooldown runs out. The button is also made interactable whenever the
 * component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class BtnFreezer : MonoBehaviour
{
    float coolDown = 0;

    void Update()
    {
        if (coolDown > 0)
        {
            coolDown -= Time.deltaTime;

            if (coolDown <= 0)
            {
                if (GetComponent<Button>() != null)
                {
                    GetComponent<Button>().interactable = true;
                }
            }
        }
    }

    void OnEnable()
    {
        if (gameObject.activeSelf)
        {
            if (GetComponent<Button>() != null)
            {
                GetComponent<Button>().interactable = true;
            }
        }
    }

    public void OnFreezeBtn()
    {
        if (GetComponent<Button>() != null)
        {
            GetComponent<Button>().interactable = false;
        }

        coolDown = 1.0f;
    }
}
