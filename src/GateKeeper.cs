using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the open gates (GateTrigger) and passes every game event to them. Gates are cleared
/// before each scene change.
/// </summary>
public class GateKeeper : MonoBehaviour
{
	public static GateKeeper inst = null;

	List<GateTrigger> mTriggers = new List<GateTrigger>();

	void Awake()
	{
		inst = this;
		DontDestroyOnLoad(gameObject);
	}

	public void Add(GateTrigger trigger)
	{
		mTriggers.Add(trigger);
	}

	/// <summary>
	/// Every gate whose CheckState is met by eventName fires and is removed.
	/// </summary>
	public void TriggerEvent(string eventName)
	{
		mTriggers.RemoveAll(t => t.CheckState(eventName));
	}

	public void Clear()
	{
		mTriggers.Clear();
	}
}
