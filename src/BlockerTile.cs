/*
 * A special tile that scores nothing and is hidden when a pop lands within 70 units of its local
 * position.
 */
using UnityEngine;

public class BlockerTile : Tile {
	private Vector3 startPos;
	public override void SetTile()
	{
		base.SetTile ();
		LetterStr = "B";
		LetterValue = 0;
		startPos = transform.localPosition;
	}

	// Update is called once per frame
	void Update () {
	
	}

	public override bool IsSpecial()
	{
		return true;
	}
	public void SetPosition()
	{
		startPos = transform.localPosition;
	}

	public override void Pop(Vector2 popLoc, int blastCode)
	{
		// Distance is measured in local space, and blastCode is ignored.
		if (Vector2.Distance (popLoc, transform.localPosition) < 70) {
			gameObject.SetActive (false);
		}
	}
}
