/*
 * Runs a UFO raid on the tile grid. The ship flies in from a random side to a chosen low tile's
 * column, flickers the beam for that row and turns the tile into a frozen special. It then leaves
 * by the other side, with GateKeeper told UFO_ENTER and UFO_EXIT. ShootUFO cuts a raid short and
 * reports the kill.
 */
using DRANORIX;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UFOController : MonoBehaviour {
	public GameObject mUFO;

	public GameObject mBeamRow1;
	public GameObject mBeamRow2;
	public GameObject mBeamRow3;

    float rot = 0f;
	float t = 0f;
	float startX = 0f;

	Vector3 ufoPos = Vector3.zero;
	public AnimationCurve xCurve = new AnimationCurve();
	public AnimationCurve yCurve = new AnimationCurve();

	/// <summary>
	/// Ship x for each of the seven columns, indexed by the column found in BlastATile.
	/// </summary>
	float[] colPos = {-2.13f, -1.44f, -0.69f, 0f, 0.69f, 1.44f, 2.13f};

	bool _UFO_OnScreen = false;

	AudioSource mEngineNoise = null;

	/// <summary>
	/// Held so ShootUFO can stop the flight and still finish the raid through __onDone.
	/// </summary>
	IEnumerator FlyInCR;
	Action __onDone = null;

    public void BlastATile(GameObject[] cols, Action onDone) {
		__onDone = onDone;

		GateKeeper.inst.TriggerEvent("UFO_ENTER");

		Tile[] arr = FindObjectsOfType(typeof(Tile)) as Tile[];
		List<Tile> candidates = new List<Tile>();

		foreach(Tile t in arr) {
			if(t.IsFalling() == true) continue;
			Vector3 tpos = t.transform.localPosition;
			if(tpos.y > -150f) continue;
			if(t.IsSpecial()) continue;
			candidates.Add(t);
		}

		// With no tile to freeze, the UFO stays away and the event ends at once.
		if(candidates.Count == 0) {
			GateKeeper.inst.TriggerEvent("UFO_EXIT");
			onDone();
			return;
		}
		Tile targetTile = candidates[Utils.RndRange(0, candidates.Count)];
		int ci=0;
		// Finds the column whose local x lies within 20 units of the tile.
		for(; ci<7; ci++) {
			Vector3 pos = targetTile.transform.localPosition;
			if(Mathf.Abs(pos.x - cols[ci].transform.localPosition.x) < 20f) break;
		}

		//determine beam row
		GameObject beam = null;
		// Lower tiles get lower beams: a tile at y -260 falls between -310 and -230 and uses row
		// 2.
		if(targetTile.transform.localPosition.y < -310f) {
			beam = mBeamRow1;
		} else if(targetTile.transform.localPosition.y < -230f) {
			beam = mBeamRow2;
		} else if(targetTile.transform.localPosition.y < -150f) {
			beam = mBeamRow3;
		}

		ufoPos = new Vector3(Utils.Chance(50) ? -6 : 6, 6.73f, 10f);

		startX = ufoPos.x;

		transform.localPosition = ufoPos;
		StartCoroutine(FlyInCR = FlyShip(colPos[ci], beam, targetTile, onDone));
	}
	
	/// <summary>
	/// Each leg lasts two TimeKeeper units, as t grows by half of deltaTime per frame; engine
	/// volume follows t up and back down.
	/// </summary>
	IEnumerator FlyShip(float endX, GameObject beam, Tile freezeTile, Action onDone) {
		mEngineNoise = GetComponent<AudioSource>();
		t = 0f;
		while(t < 1f) {
			t += TimeKeeper.deltaTime/2f;
			
			ufoPos.x = Mathf.SmoothStep(startX, endX, t);
			ufoPos.y = Mathf.SmoothStep(6.73f , 2.67f, t);
			transform.localPosition = ufoPos;
			
			mEngineNoise.volume = t;

			if(t > 0.5f) _UFO_OnScreen = true;

			yield return null;
		}
		
		beam.SetActive(true);

		SoundManager.inst.PlaySfx("UFOBeam");
		
		float startW = beam.transform.localScale.x;
		Vector3 beamScale = beam.transform.localScale;
		// Twenty narrow-and-widen cycles around the start width; the tile freezes on the
		// sixteenth, before the beam turns off.
		for(int i=0; i<20; i++) {

			beamScale.x = startW - DRANORIX.Utils.RndRange(0.1f, 1f);
			beam.transform.localScale = beamScale;

			yield return TimeKeeper.Wait(0.01f);

			beamScale.x = startW + DRANORIX.Utils.RndRange(0.1f, 1f);
			beam.transform.localScale = beamScale;

			yield return TimeKeeper.Wait(0.01f);

			if(i == 15) freezeTile.SetToSpecial("FrozenTile", "-");
		}
		
		beam.SetActive(false);
		
		
		t = 0f;
		// Mirrors the entry x so the ship leaves on the side opposite its entry.
		startX = -startX;
		while(t < 1f) {
			t += TimeKeeper.deltaTime/2f;
			ufoPos.x = Mathf.SmoothStep(endX, startX, t);
			ufoPos.y = Mathf.SmoothStep(2.67f , 6.73f, t);

			transform.localPosition = ufoPos;

			mEngineNoise.volume = Mathf.Lerp(1f, 0f, t);
			if(t > 0.5f) _UFO_OnScreen = false;

			yield return null;
		}
		mEngineNoise.volume = 0f;

		GateKeeper.inst.TriggerEvent("UFO_EXIT");

		onDone(); 
	}
	
	void Update() {
        // Spins the ship model about its y axis at 500 degrees per unit.
        rot += TimeKeeper.deltaTime * 500f;
		mUFO.transform.eulerAngles = new Vector3(0f, rot, 0f);
	}

    /// <summary>
    /// Sends UFO_EXIT itself, since the stopped coroutine never reaches its own, and parks the ship
    /// at world (0, 7, 0).
    /// </summary>
    public void ShootUFO() {
        GateKeeper.inst.TriggerEvent("UFO_DESTROYED");
        GateKeeper.inst.TriggerEvent("UFO_EXIT");
        Utils.FindClass<SpaceObjectives>(false).UFODestroyed();
        Utils.FindClass<LUALogicBase>(false).SendGAEvent("SCREEN", "FUE", "space_destroy_ufo");

        mBeamRow1.SetActive(false);
        mBeamRow2.SetActive(false);
        mBeamRow3.SetActive(false);
        mEngineNoise.volume = 0f;

        StopCoroutine(FlyInCR);
        transform.position = new Vector3(0f, 7f, 0f);

        if(__onDone != null) __onDone();
    }
}
