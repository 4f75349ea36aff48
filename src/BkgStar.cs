/*
 * Moves a background star horizontally at a random fixed height and jumps it back to local x 500
 * once it passes left of its exit x.
 */
using UnityEngine;
using DRANORIX;
using UnityEngine.UI;

public class BkgStar : MonoBehaviour {

	private float ypos = 0f;
	private float _startX;
	private float _endX;

	Vector3 _speed = Vector3.zero;
	bool _first = true;

	public void SetSpeed(float startX, float newSpeed, float exitX) {
		_speed.x = newSpeed;
		// A zero speed is replaced by a random one between -0.01 and -0.03, so the star never
		// stands still.
		while(Mathf.Abs(_speed.x) <= Mathf.Epsilon)
			_speed.x = Utils.RndRange(-0.01f, -0.03f);
		ypos = Utils.RndRange(-500, 500);
		_startX = startX;
		_endX = exitX;
	}

	void Update () {
		if(_first) {
			Utils.SetLX(gameObject, _startX);
			_first = false;
		}

		transform.Translate(_speed * TimeKeeper.deltaTime);
		Utils.SetLY(gameObject, ypos);

		if(transform.localPosition.x < _endX) {
			Utils.SetLX(gameObject, 500f);
		}
	}
}
