/*
 * Gives a UI star image a random scale, flicker speed and alpha range at start, then each frame
 * ping-pongs its alpha so the star twinkles.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlinkyStar : MonoBehaviour {

	private float flickerSpeed;
	private float topAlpha;
	private float lowAlpha;
	private float phase;

	private Image starImg;
	private Color col = Color.white;
	// Use this for initialization
	void Start () {
		transform.localScale = Vector3.one * DRANORIX.Utils.RndRange (0.1f, 1.0f);
		flickerSpeed = DRANORIX.Utils.RndRange (0.1f, 1.0f);
		starImg = GetComponent<Image> ();
		topAlpha = DRANORIX.Utils.RndRange (0.3f, 1.0f);
		lowAlpha = DRANORIX.Utils.RndRange (0.1f, 0.4f);

	}
	
	// Update is called once per frame
	void Update () {
		phase += TimeKeeper.deltaTime * flickerSpeed;
		// PingPong moves between 0 and topAlpha, so alpha swings from lowAlpha up to lowAlpha plus
		// topAlpha.
		col.a = lowAlpha + Mathf.PingPong (phase, topAlpha);
		starImg.color = col;
	}
}
