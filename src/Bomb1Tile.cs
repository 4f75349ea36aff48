/*
 * A bomb tile that blinks green while idle. Once triggered, it blinks red quickly and shakes, then
 * hides itself and blasts nearby blocks. The state field is 0 when idle, 1 when armed and 10 when
 * spent.
 */
using UnityEngine;
using UnityEngine.UI;

public class Bomb1Tile : Tile {

	public Image mRedLights;
	public Image mGreenLights;

	private float blinkTimer = 0.0f;
	private float blinkRate = 0.25f;
	private int state = 0;

	private int blinkCounter = 0;
	private float shakeTimer = 0;

	private Vector3 restPos = Vector2.zero;
	public bool bTriggered = false;
	
	public override void SetTile()
	{
		base.SetTile ();
		LetterStr = "[";
		LetterValue = 0;
		bTriggered = false;
		blinkCounter = 0;
		blinkRate = 0.25f;
		blinkTimer = 0.0f;
		state = 0;
	}

	// Update is called once per frame
	void Update () {

		shakeTimer += TimeKeeper.deltaTime;
		// The tile shakes only while armed, and restPos is captured during idle blinks, so the
		// jitter stays around the last idle position.
		if (state == 1 && shakeTimer > 0.005f) {
			shakeTimer -= 0.005f;
			DRANORIX.Utils.SetLX (gameObject, restPos.x + DRANORIX.Utils.RndRange(-4, 4));
		}

		blinkTimer += TimeKeeper.deltaTime;
		if (blinkTimer < blinkRate) {
			return;
		}
		blinkTimer = 0.0f;
		if (state == 0) {
			mGreenLights.gameObject.SetActive (!mGreenLights.gameObject.activeSelf);
			restPos = transform.localPosition;
		} else if(state == 1) {
			mRedLights.gameObject.SetActive (!mRedLights.gameObject.activeSelf);
			blinkCounter++;
			// At 0.05s per blink, eleven red blinks take about 0.55s before the blast.
			if (blinkCounter > 10) {
				gameObject.SetActive (false);
					                     
				CoreLoopBase.inst.BlowUpBlocks (transform.localPosition, 1);
				// State 10 matches no branch, so later Updates only advance the timers.
				state = 10;
				mRedLights.gameObject.SetActive (false);
				mGreenLights.gameObject.SetActive (false);
			}

		}

	}

	public override bool IsSpecial()
	{
		return true;
	}

	public void TriggerBomb(bool doSFX = false)
	{
		if (doSFX) {
			SoundManager.inst.PlaySfx ("Bomb1Charge");
		}
		bTriggered = true;
		state = 1;
		blinkRate = 0.05f;
		mGreenLights.gameObject.SetActive (false);
	}

}
