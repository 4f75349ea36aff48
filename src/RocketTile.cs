/*
 * Special "R" tile that, when hit by a pop with blast code 0 within 10 units, hides itself and
 * spawns an active copy of Thrust at its own world position.
 */
using UnityEngine;

public class RocketTile : Tile
{
	public GameObject Thrust;

	public override void SetTile()
	{
		base.SetTile ();
		LetterStr = "R";
		LetterValue = 0;
	}

	void Update ()
	{
	}	

	public override bool IsSpecial()
	{
		return true;
	}
	
	public override void Pop(Vector2 popLoc, int blastCode)
	{
		if (blastCode != 0) return;

		// find out if we are actually near one
		if (Vector2.Distance (popLoc, transform.localPosition) > 10f)
			return;
		gameObject.SetActive (false);
		GameObject rocket = DRANORIX.Utils.DuplicateGOB(Thrust);
		rocket.SetActive (true);
		rocket.transform.position = gameObject.transform.position;
	}

}
