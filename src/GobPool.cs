using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools of copies, one per type. A copy is free while inactive: users hand it back with
/// SetActive(false).
/// </summary>
public class GobPool
{
	public enum TYPES
	{
		TILE,
		ROCK_TILE,
		WILDCARD_TILE,
		POINTS,
		JELLY_TILE,
		FROZEN_TILE,
		GRAV_BLOB,
		JELLY_BOMB,
		TOY1_TILE,
		BLOCKER_TILE,
		SOLID_TILE,
		TESLA_TILE,
		BOMB1_TILE,
		ROCKET_TILE,
		BLUE_CHUNK,
		GOLD_CHUNK,
		GREEN_CHUNK,
		PURPLE_CHUNK,
		WIPE_CHEVRON,
	}

	Dictionary<TYPES, GameObject> mTemplates = new Dictionary<TYPES, GameObject>();
	Dictionary<TYPES, List<GameObject>> mPools = new Dictionary<TYPES, List<GameObject>>();

	/// <summary>
	/// Makes count inactive copies of template, beside it. bHideTemplate deactivates the template
	/// itself, so a scene object used as the model does not stay on show.
	/// </summary>
	public void InitPool(TYPES type, GameObject template, int count, bool bHideTemplate = false)
	{
		if (bHideTemplate)
		{
			template.SetActive(false);
		}
		mTemplates[type] = template;
		List<GameObject> pool = new List<GameObject>();
		for (int i = 0; i < count; i++)
		{
			pool.Add(MakeCopy(template));
		}
		mPools[type] = pool;
	}

	/// <summary>
	/// Activates and returns a free copy, making a new one when every copy is in use.
	/// </summary>
	public GameObject Spawn(TYPES type)
	{
		List<GameObject> pool = mPools[type];
		GameObject go = pool.Find(g => g != null && !g.activeSelf);
		if (go == null)
		{
			go = MakeCopy(mTemplates[type]);
			pool.Add(go);
		}
		else
		{
			// A used copy comes back as its template is: its children shown or hidden as there, a tile frozen as there.
			GameObject template = mTemplates[type];
			for (int i = 0; i < template.transform.childCount; i++)
			{
				Transform child = template.transform.GetChild(i);
				Transform copy = go.transform.Find(child.name);
				if (copy != null)
				{
					copy.gameObject.SetActive(child.gameObject.activeSelf);
				}
			}
			Tile tile = go.GetComponent<Tile>();
			if (tile != null)
			{
				tile.bFrozen = template.GetComponent<Tile>().bFrozen;
			}
		}
		go.SetActive(true);
		return go;
	}

	static GameObject MakeCopy(GameObject template)
	{
		GameObject go = DRANORIX.Utils.DuplicateGOB(template);
		go.SetActive(false);
		return go;
	}
}
