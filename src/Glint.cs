/*
 * Turns the object at 30 degrees per second and, every 2 to 5 seconds, plays a one-second scale
 * pulse along mScaler; between pulses the scale is zero, so nothing is visible.
 */
using UnityEngine;
using System.Collections.Generic;

public class Glint : MonoBehaviour
{
    private float angle = 0;
    public AnimationCurve mScaler = new AnimationCurve();
    private float countdown;

    private void Start()
    {
        countdown = RBG.Utils.RndRange(2f, 5f);
        transform.localScale = Vector3.zero;
    }

    void Update () 
    {
        angle += TimeKeeper.deltaTime * 30f;
        transform.eulerAngles = new Vector3( 0, 0, angle );
        countdown -= TimeKeeper.deltaTime;
        if(countdown<0)
        {
            countdown = RBG.Utils.RndRange(2f, 5f);
            StartCoroutine(GlintIt());
        }
    }

    System.Collections.IEnumerator GlintIt()
    {
        float t=0;
        while(t<1)
        {
            transform.localScale = Vector3.one * mScaler.Evaluate(t);
            yield return null;
            t += TimeKeeper.deltaTime;
        }
        // Scale goes back to zero even if the curve does not end there.
        transform.localScale = Vector3.zero;
    }
}
