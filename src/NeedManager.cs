/*
 * Holds the level's goals and routes collection events to them. Parse reads a goal string, and Add
 * clones the matching template NeedController into one of four slots. ProcessTile and
 * ProcessSpecial lower matching counters using a shared delay that grows by 0.2 s per hit and
 * drains in Update, which staggers the fly-in animations. IsFinished is true when every counter is
 * done or ForceFinish was called.
 */
using UnityEngine;

public class NeedManager : MonoBehaviour
{
	public enum NeedTypes
	{
		BLUE_TILE,
		GREEN_TILE,
		GOLD_TILE,
		PURPLE_TILE,
		JELLY,
		TOY,
		ROCKET
	}
	
	public static NeedManager inst = null;

	public NeedController mBlueTile;
	public NeedController mGreenTile;
	public NeedController mGoldTile;
	public NeedController mPurpleTile;

	public NeedController mJelly;
	public NeedController mToy;
	public NeedController mRocket;

	public AnimationCurve[] mCurves = new AnimationCurve[3];
	public AnimationCurve yCurve = new AnimationCurve();
	/// <summary>
	/// The delay is shared by all counters: each hit adds 0.2 s and Update drains it by frame time,
	/// so hits in one burst animate 0.2 s apart.
	/// </summary>
	float delay;

	BetterList<NeedController> items = new BetterList<NeedController>();
	CodeStage.AntiCheat.ObscuredTypes.ObscuredBool _forceFinish = false;

	void Awake()
	{
		inst = this;
	}

	public void Init(int count)
	{
	}

	public void Add(NeedManager.NeedTypes theType, int needCount)
	{
		Vector2[] xys = {
			new Vector2 (-55.5f,  23.3f),
			new Vector2 (-55.5f, -20.8f),
			new Vector2 (27.7f, 23.3f),
			new Vector2 (27.7f, -20.8f)
		};

		NeedController need = null;

		switch (theType)
		{
		case NeedManager.NeedTypes.BLUE_TILE:
			need = DRANORIX.Utils.DuplicateGOB(mBlueTile.gameObject).GetComponent<NeedController>();
			need.Init(NeedTypes.BLUE_TILE, needCount);
			break;
		case NeedManager.NeedTypes.GOLD_TILE:
			need = DRANORIX.Utils.DuplicateGOB(mGoldTile.gameObject).GetComponent<NeedController>();
			need.Init(NeedTypes.GOLD_TILE, needCount);
			break;
		case NeedManager.NeedTypes.GREEN_TILE:
			need = DRANORIX.Utils.DuplicateGOB(mGreenTile.gameObject).GetComponent<NeedController>();
			need.Init(NeedTypes.GREEN_TILE, needCount);
			break;
		case NeedManager.NeedTypes.PURPLE_TILE:
			need = DRANORIX.Utils.DuplicateGOB(mPurpleTile.gameObject).GetComponent<NeedController>();
			need.Init(NeedTypes.PURPLE_TILE, needCount);
			break;
		case NeedManager.NeedTypes.JELLY:
			need = DRANORIX.Utils.DuplicateGOB(mJelly.gameObject).GetComponent<NeedController>();
			need.Init(NeedTypes.JELLY, needCount);
			break;
		case NeedManager.NeedTypes.TOY:
			need = DRANORIX.Utils.DuplicateGOB(mToy.gameObject).GetComponent<NeedController>();
			need.Init(NeedTypes.TOY, needCount);
			break;
		case NeedManager.NeedTypes.ROCKET:
			need = DRANORIX.Utils.DuplicateGOB(mRocket.gameObject).GetComponent<NeedController>();
			need.Init(NeedTypes.ROCKET, needCount);
			break;
		}

		// The four preset slots fill in order of addition, so the third need added sits at (27.7,
		// 23.3).
		need.transform.localPosition = xys[items.size];
		items.Add(need);

		need.gameObject.SetActive(true);
	}

	public void Parse(string levelData)
	{
		// Each entry is one letter and a count, so "B12,J5" adds 12 blue tiles and 5 jelly.
		// Entries shorter than two characters and unknown letters are skipped, and a non-numeric
		// count makes int.Parse throw.
		string[] bits = levelData.Split(',');

		foreach (string bit in bits)
		{
			if (bit.Length < 2) continue;
			string b = bit.Substring(0, 1);
			int n = int.Parse(bit.Substring(1));
			switch (b)
			{
			case "B":
				Add(NeedTypes.BLUE_TILE, n);
				break;
			case "G":
				Add(NeedTypes.GREEN_TILE, n);
				break;
			case "O":
				Add(NeedTypes.GOLD_TILE, n);
				break;
			case "P":
				Add(NeedTypes.PURPLE_TILE, n);
				break;
			case "J":
				Add(NeedTypes.JELLY, n);
				break;
			case "T":
				Add(NeedTypes.TOY, n);
				break;
			case "R":
				Add(NeedTypes.ROCKET, n);
				break;
			}
		}
	}

	public void ProcessSpecial(NeedManager.NeedTypes nType)
	{
		foreach (NeedController need in items)
		{
			if (need.needType == nType)
			{
				need.UpdateCount(1, null, delay);
				delay += 0.2f;
			}
		}
	}

	public void ProcessTile(Tile theTile)
	{
		if (theTile.IsSpecial())
		{
			// Among special tiles only exact ToyTile instances count, because the check compares
			// types directly.
			if (theTile.GetType() == typeof(ToyTile))
			{
				foreach (NeedController need in items)
				{
					if (need.needType == NeedTypes.TOY)
					{
						need.UpdateCount(1, theTile.transform.position, delay);
						delay += 0.2f;
					}
				}
			}
		}
		else
		{
			// Non-special tiles are taken as LetterTile, and one tile can advance both its color
			// counter and the jelly counter, each with its own delay step.
			LetterTile lTile = theTile as LetterTile;

			foreach (NeedController need in items)
			{
				if (need.needType == lTile.mTileColor)
				{
					need.UpdateCount(1, theTile.transform.position, delay);
					delay += 0.2f;
				}
				if (lTile.bJelly && need.needType == NeedTypes.JELLY)
				{
					need.UpdateCount(1, theTile.transform.position, delay);
					delay += 0.2f;
				}
			}
		}
	}

	public bool IsFinished()
	{
		if (_forceFinish) return true;

		// With no goals added the loop never clears bDidIt, so a level without needs counts as
		// finished.
		bool bDidIt = true;
		foreach (NeedController need in items)
		{
			if (!need.IsFinished()) bDidIt = false;
		}
		return bDidIt;
	}
	
	void Update() 
	{ 
		if (delay > 0)
		{
			delay -= TimeKeeper.deltaTime;
			if (delay < 0) delay = 0;
		}
	}

	public void ForceFinish()
	{
		_forceFinish = true;
	}
}
