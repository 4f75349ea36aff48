/*
 * A base component for scripted event logic. Subclasses override _EventLogic, which SetEvent runs
 * as a coroutine. The int-returning helpers show or query dialogs by name, forward messages, store
 * variables and set a wait timer that Update counts down.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine.UI;

public class LUALogicBase : MonoBehaviour {
	
	public TextAsset 					luaCode; 
	public Hashtable 					mVars = new Hashtable();

	private float 						_waitTimer;
	private GameObject[]  				allGOBS;
	private bool						_doneOnce;
	
	public static LUALogicBase			inst = null;
	void Start()
	{
		inst = this;
	}
	
	#region Unity Console readouts
	private int			DebugLog(string logMsg)
	{
		return 0;
	}
	#endregion
	
	#region Helper functions
	private void	InitGOBRefs()
	{
		if (!_doneOnce)
		{
			// Cached on first use only; FindObjectsOfTypeAll includes inactive objects, but
			// anything created later is never in the list.
			allGOBS = Resources.FindObjectsOfTypeAll(typeof(GameObject)) as GameObject[];
			_doneOnce = true;
		}
	}
	public int		ShowDlg(string dlgName)
	{   // OK SHOW A DLG
		GameObject		showDlg = null;
		
		InitGOBRefs();
		// Takes the first object whose name matches; any later duplicates are ignored.
		foreach (GameObject spawn in allGOBS)
		{
			if (spawn.name == dlgName)
			{
				showDlg = spawn;
				break;
			}
		}
		
        showDlg.SetActive(true);
        // With default options, SendMessage logs an error if no component on the dialog has an
        // Init method.
        showDlg.SendMessage("Init");
		
		return 0;
	}
	
	public int		SendLogicMessage(string newMessage)
	{   // SEND LOGIC MESSAGE  
		
		// Calls the named method on the components of this same GameObject.
		SendMessage(newMessage);
		return 0;
	}

	public int 		SendGAEvent(string gaClass, string category, string eventName)
	{
		CAM.inst.SendCustomEvent(category+"_"+eventName, null);

		switch (gaClass)
		{ 
			case "EVENT":
				break;

			case "SCREEN":
				break;

			default:
				break;
		}
		return 0;
	}
	
	private int		SetWaitTimer(float seconds)
	{   // SET A WAIT TIMER
		// The value is counted down in seconds by Update.
		_waitTimer = seconds;
		return 0;
	}
	
	private float	Waiting()
	{   // WILL RETURN TIMER timer
		// Update stops counting once the timer reaches zero or below, so the remainder can end
		// slightly negative: 0.01 minus a 0.016 s frame gives -0.006.
		return _waitTimer;
	}
	
	public bool		DlgWaiting(string dlgName)
	{
		InitGOBRefs();
		GameObject		showDlg = null;
		
		foreach (GameObject spawn in allGOBS)
		{
			if (spawn.name == dlgName)
			{
				showDlg = spawn;
				break;
			}
		}
		
		if (showDlg != null)
		{
			// True only when a dialog with that name exists and is itself active; an unknown name
			// gives false.
			if (showDlg.activeSelf) return true;
		}
		return false;
	}
	
	public virtual IEnumerator	_EventLogic(string ID)
	{
		yield return null;
	}
	
	public void			DirectSetEvent(string eventID)
	{
		SetEvent(eventID);
	}
	
	public int			SetEvent(string eventID)
	{
		StartCoroutine(_EventLogic(eventID));
		return 0;
	}
	
	private IEnumerator	_SetEvent(string eventID)
	{
		yield return null;
	}
	
	public void			SetVar(string varName, int varValue)
	{
		// Inserts or overwrites; the value is stored in the Hashtable as a boxed int.
		if (mVars.ContainsKey(varName))
		{
			mVars[varName] = varValue;
		}
		else
		{
			mVars.Add(varName, varValue);
		}
	}

	public virtual int		IncrementMission()
	{
		return 0;
	}
	#endregion
	
	// Update is called once per frame
	void Update () 
	{   // COUNTDOWN THE WAIT TIME
		if (_waitTimer > 0) _waitTimer -= Time.deltaTime;
	}
	
}
