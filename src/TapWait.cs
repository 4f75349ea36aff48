/*
 * Fills a circle over about one second of game time after the object is enabled, then swaps the
 * circle for a message.
 */
using UnityEngine;
using UnityEngine.UI;

public class TapWait : MonoBehaviour
{
    #region Variables
    public Image mCircle;
    public GameObject mMessage;
    /// <summary>
    /// Static, so the count is shared by every instance; OnEnable and OnDisable both reset it to
    /// zero.
    /// </summary>
    public static float mWaitCounter = 0f;

    bool                _enabled = false;
    #endregion


    #region Methods
    void OnEnable() {
        _enabled = true;
        mMessage.SetActive(false);
        mCircle.gameObject.SetActive(true);
        mWaitCounter = 0f;
        mCircle.fillAmount = 0f;
    }

    void OnDisable() {
        _enabled = false;
        mWaitCounter = 0f;
    }

    // Update is called once per frame
    void Update()
    {
        if ( !_enabled )
            return;
        
        // Counting stops once the value reaches 1, so the swap to the message happens once per
        // enable.
        if ( mWaitCounter < 1f ) {
            mWaitCounter += Time.deltaTime;
        
            mCircle.fillAmount = mWaitCounter;
            if ( mWaitCounter >= 1f ) {
                mCircle.gameObject.SetActive(false);
                mMessage.SetActive(true);
            }
        }
    }
    #endregion
}
