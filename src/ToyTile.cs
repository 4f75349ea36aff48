/*
 * Special tile that, once it falls below local y -190, is passed to CoreLoopBase.BlowUpTile unless
 * already used, then is hidden, plays ChewToy and marks itself used.
 */
using UnityEngine;

public class ToyTile : Tile
{
	public bool bUsed;

	public override void SetTile()
	{
		base.SetTile ();
		LetterStr = "\"";
		LetterValue = 0;
		bUsed = false;
	}

	void Update ()
	{
		if (transform.localPosition.y < -190f)
		{
			if (!bUsed)
			{
				CoreLoopBase.inst.BlowUpTile (gameObject.GetComponent<Tile>(), -1);
			}
			gameObject.SetActive (false);
			SoundManager.inst.PlaySfx("ChewToy");
			bUsed = true;
		}
	}
	

	public override bool IsSpecial()
	{
		return true;
	}

	public override void Pop(Vector2 popLoc, int blastCode)
	{
	}
}
