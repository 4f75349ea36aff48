/*
 * If no DBM object exists, loads the "Boot" scene, so a scene opened directly first goes through
 * boot.
 */
using System.Security;

using UnityEngine;
using UnityEngine.SceneManagement;

public class BootLoaderCheck : MonoBehaviour
{
    void Awake()
    {
        if (DRANORIX.Utils.FindClass<DBM>() == null)
        {
            SceneManager.LoadScene("Boot");
        }
    }
}
