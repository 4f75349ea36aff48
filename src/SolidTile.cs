/*
 * Special "@" tile that ignores pops; SetPosition records the current local position and removes
 * the Rigidbody2D so physics no longer moves it.
 */
using UnityEngine;

public class SolidTile : Tile
{
	Vector3 startPos;

	public override void SetTile()
	{
		base.SetTile ();
		LetterStr = "@";
		LetterValue = 0;

		startPos = transform.localPosition;

	}

	void Update ()
	{
	
	}

	public override bool IsSpecial()
	{
		return true;
	}

	public void SetPosition()
	{
		startPos = transform.localPosition;
		Destroy (GetComponent<Rigidbody2D> ());
	}

	public override void Pop(Vector2 popLoc, int blastCode)
	{

	}

}
