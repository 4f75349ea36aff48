/*
 * Special ":" tile that shatters when a pop with blast code 1 lands within 140 units. It hides
 * itself and throws ten pooled shard blobs, and pops within 100 ms of the last accepted one are
 * ignored.
 */
using UnityEngine;

public class RockTile : Tile
{
	public Sprite[] RockShard;

	System.DateTime lastSplat = System.DateTime.Now;

	float smallest = float.MaxValue;

	public override void SetTile()
	{
		base.SetTile ();
		LetterStr = ":";
		LetterValue = 0;
		smallest = float.MaxValue;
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
		if (blastCode != 1) return;

		// find out if we are actually near one
		// make sure we dont spawn a batch of these
		if ((System.DateTime.Now - lastSplat).TotalMilliseconds < 100) return;
		// The timestamp is refreshed before the distance test, so even a distant pop starts a new
		// 100 ms quiet window for this rock.
		lastSplat = System.DateTime.Now;
		// popLoc is compared with the local position, so callers must pass it in the same parent
		// space.
		float dist = Vector2.Distance (popLoc, transform.localPosition);
		if (dist < 140f)
		{
			gameObject.SetActive (false);
			SoundManager.inst.PlaySfx("RockSmash");

			// Half the shards get scaleMult 1.5, and the other half keep whatever scaleMult the
			// spawned object already has.
			for (int i = 0; i < 5; ++i)
			{
				GameObject blob = CoreLoopBase.inst.pool.Spawn (GobPool.TYPES.GRAV_BLOB);
				blob.GetComponent<UnityEngine.UI.Image>().sprite = RockShard[DRANORIX.Utils.RndRange (0, RockShard.Length)];
				blob.GetComponent<FakeGravity> ().scaleMult = 1.5f;
				blob.transform.localPosition = transform.localPosition + DRANORIX.Utils.JitterVec(15f, 15f, 0);
				blob.SetActive (true);
			}
			for (int i = 0; i < 5; ++i)
			{
				GameObject blob = CoreLoopBase.inst.pool.Spawn (GobPool.TYPES.GRAV_BLOB);
				blob.GetComponent<UnityEngine.UI.Image>().sprite = RockShard[DRANORIX.Utils.RndRange (0, RockShard.Length)];
				blob.transform.localPosition = transform.localPosition + DRANORIX.Utils.JitterVec(15f, 15f, 0);
				blob.SetActive (true);
			}
		}
	}

}
