/*
 * Flies a space point marker from a start position to a jittered end along a curved path, then
 * hides it and calls the completion callback. Each move fills three-key x and y curves through the
 * start, a random waypoint near the start, and the end. It then evaluates them as t runs from 0 to
 * 1.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System;

public class SpacePointController : MonoBehaviour {
	public GameObject TheMesh;

	public GameObject mSpacePointEndGlow;
	public Camera m3DCam;
	public Camera mNGUICam;
	public Color SPColor;

	float _startZ = 0f;


	Vector3 rot = Vector3.zero;

	AnimationCurve xCurve = new AnimationCurve();
	AnimationCurve yCurve = new AnimationCurve();

	Keyframe[] xKeys = new Keyframe[3];
	Keyframe[] yKeys = new Keyframe[3];

	/// <summary>
	/// Shared by all instances and bumped on each move, so successive points bow out in different
	/// directions from their start.
	/// </summary>
	static float radial = 0;

	public void DeSpawn() {
		gameObject.SetActive(false);
	}

	public void Init() {
		if(xCurve.keys.Length == 0) {
			xKeys[0] = new Keyframe(0f, 0f);
			xKeys[1] = new Keyframe(0.5f, 0f);
			xKeys[2] = new Keyframe(1f, 0f);

			yKeys[0] = new Keyframe(0f, 0f);
			yKeys[1] = new Keyframe(0.5f, 0f);
			yKeys[2] = new Keyframe(1f, 0f);
		}

		_startZ = transform.position.z;
	}

	void Update() {

	}

	public void DoMoveXY(Vector3 startPos, Vector3 endPos, AnimationCurve credCurve, Action onDone) {
		StartCoroutine(_DoMoveXY(startPos, endPos, credCurve, onDone));
	}

	IEnumerator _DoMoveXY(Vector3 startPos, Vector3 endPos, AnimationCurve credCurve, Action onDone) {

		float t = 0f;

		// Speed factor from 0.6 to 1.0, so a flight lasts from 1 to about 1.67 TimeKeeper units.
		float globalScaler = DRANORIX.Utils.RndRange(0.75f, 1.25f) * 0.8f;

		endPos += DRANORIX.Utils.JitterVec(1.75f, 0.2f, 0f) * 0.25f;

		float rndDist = DRANORIX.Utils.RndRange(0.5f, 2.5f);
		Vector3 jitterPos = startPos + new Vector3(Mathf.Sin(radial)*rndDist, Mathf.Cos(radial)*rndDist, 0f);
		radial++;

		xKeys[0].value = startPos.x;
		xKeys[1].value = jitterPos.x;
		xKeys[2].value = endPos.x;

		yKeys[0].value = startPos.y;
		yKeys[1].value = jitterPos.y;
		yKeys[2].value = endPos.y;

		xCurve.keys = xKeys;
		yCurve.keys = yKeys;

		// A NaN start skips the flight but still hides the marker and calls onDone.
		if(float.IsNaN(startPos.x) || float.IsNaN(startPos.y) || float.IsNaN(startPos.z)) {
			DeSpawn();
			onDone();
			yield break;
		}

		transform.position = startPos;
		Vector3 dPos = startPos;
		while(t < 1f) {
			t += TimeKeeper.deltaTime * globalScaler;

			dPos.x = xCurve.Evaluate(t);
			dPos.y = yCurve.Evaluate(t);

			transform.position = dPos;

			yield return null;
		}

		DeSpawn();
		onDone();
	}
}
