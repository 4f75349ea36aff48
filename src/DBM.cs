/*
 * Keeps the player's key/value data in memory and mirrors it to PlayFab, alongside local resources
 * held in dbResources. A single hidden instance is created at game load and survives scene
 * changes. LoadDatabases fills userData and lastData from the server, or skips that step when
 * offline, then loads resources and sets mDone. Until mDone is true, the periodic, quit and
 * focus-loss saves do nothing. PurgeDBM saves resources, compares userData with lastData and
 * uploads only the changed keys; MergeData waits for loading to finish, merges backed-up values
 * and forces a full upload.
 */
using System.Collections;
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab;
using PlayFab.Json;
using PlayFab.Internal;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using UnityEngine;

public class DBM : MonoBehaviour
{
    /// <summary>
    /// Seconds between automatic saves. _saveTimer starts at this value, so the first save from
    /// Update comes about a minute after loading ends.
    /// </summary>
    private const float UPDATE_CHECK_INTERVAL = 60;
    public const string WORD_KEY = "A";
    public const string SCORE_KEY = "B";

    public DB_Resources dbResources = new DB_Resources();
    private bool bSaved = false;

    private float _saveTimer = UPDATE_CHECK_INTERVAL;
    private string _userDataBackup = string.Empty;

    //dialogs
	public bool mAskedRate1 = false;
	public bool mAskedRate2 = false;

    public static DBM inst = null;
    /// <summary>
    /// Reads through inst, so it depends on OnGameInit having already created the instance.
    /// </summary>
    public static DB_Resources res { get { return inst.dbResources; } }

    public static Hashtable userData = new Hashtable();
    /// <summary>
    /// Values as last loaded from or queued to the server; PurgeDBM diffs userData against this
    /// table to find what to upload.
    /// </summary>
    private static Hashtable lastData = new Hashtable();
    public static bool bChallengeMode = false;
    public static bool bQuitConfirmed = false;
    public static ObscuredInt RetryCount = 0;
    public static ObscuredInt SessionAdCount = 0;

    public static CD_LevelData.Data mLevelData = null;
    public static ObscuredInt _freeTokens = 0;

    public static bool WonVIP = false;
    public static bool ShowChamps = true;
    public static int mRankReminder = 0;
    public static ObscuredBool mPlayLevel = false;

    public static uint VIPSeed = 0;

    #region Game Init
    [RuntimeInitializeOnLoadMethod]
    static void OnGameInit()
    {
        // The null check keeps a single instance. The hide flags keep it out of the hierarchy and
        // inspector, and DontDestroyOnLoad keeps it alive across scene loads.
        if (inst == null)
        {
            GameObject go = new GameObject("DBM");
            inst = go.AddComponent<DBM>();
            go.hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector;
            DontDestroyOnLoad(go);
        }
    }
    #endregion Game Init

    #region Startup
    public static bool mDone = false;
    public void LoadDatabases()
    {
        if (PlayfabManager.mRunningOffline)
        {
            LoadUnits();
            mDone = true;
            return;
        }

		PlayFabClientAPI.GetUserData(new GetUserDataRequest(),
		delegate(GetUserDataResult dataResult){
			// Each record goes into both tables, so right after a load no key differs, and a save
			// sends only what changes afterwards.
			foreach(KeyValuePair<string,UserDataRecord> entry in dataResult.Data) {
				string k = entry.Key.ToString();
				string v = entry.Value.Value.ToString();
				userData [k] = v;
				lastData [k] = v;
			}
            LoadUnits();
            mDone = true;
		}, delegate(PlayFabError error){
            // If the load fails, what the server holds is unknown, so the game runs offline: the
            // local values are kept here and not sent over the player's saved data.
            PlayfabManager.mRunningOffline = true;
            LoadUnits();
            // With mRunningOffline now set, this call saves resources and copies userData into
            // lastData but sends no request.
            PurgeDBM(false);
            mDone = true;
		});

    }

    void LoadUnits()
    {
        dbResources.Load();
    }

    #endregion Startup

    #region Save Methods

	/// <summary>
	/// Example: userData {A:"5", B:"7"} and lastData {A:"5", B:"6"} give dbChanges {B:"7"}; with
	/// bForceAll, both keys are sent. A key missing from lastData is always sent.
	/// </summary>
	public void PurgeDBM(bool bSave=true, bool bForceAll = false)
	{
		
		dbResources.Save();
		
		
		Dictionary<string, string> dbChanges = new Dictionary<string, string>();

        IDictionaryEnumerator enumerator = userData.GetEnumerator();

        while (enumerator.MoveNext())
		{
			string k = enumerator.Key.ToString();
			string v = enumerator.Value.ToString();
			
			// lastData is updated before the request. A failed request takes its keys out of
			// lastData again, so they are sent on the next save.
			if (!lastData.ContainsKey(k))
			{
				dbChanges.Add(k,v);
                lastData.Add(k, v);
			}
			else if (lastData[k].ToString() != v || bForceAll)
			{
				dbChanges.Add(k,v);
				lastData[k] = v;
			}
		}		
			
		// Nothing is uploaded when no key changed or the game is running offline.
		if (dbChanges.Count > 0 && !PlayfabManager.mRunningOffline)
		{
			UpdateUserDataRequest request = new UpdateUserDataRequest();
			request.Data = dbChanges;
						
			// No success callback is given; only the error path acts.
			PlayFabClientAPI.UpdateUserData(request,
			null,
			delegate (PlayFabError error)
			{
				foreach (string k in dbChanges.Keys)
				{
					lastData.Remove(k);
				}
			});
		}
	}

    #endregion Save Methods

    private void Update()
    {
        if (!mDone) return;


        // Auto update Database
        _saveTimer -= Time.deltaTime;
        // The timer counts down by frame time. Once it drops below zero it resets to the interval
        // and the method falls through to save; otherwise the method returns.
        if (_saveTimer < 0)
            _saveTimer = UPDATE_CHECK_INTERVAL;
        else
            return;

       PurgeDBM();
    }

    private void OnApplicationQuit()
    {
        #region WritePlayerEvent
		
		// The quit event is written before the mDone check, so it is sent even when loading has
		// not finished.
		PlayfabManager.inst.WritePlayerEvent("Quitting", null);
		
		#endregion

        if (!mDone) return;

        PurgeDBM();
    }

    void OnApplicationFocus(bool hasFocus)
    {
        if (!mDone) return;

        // Unity passes false when focus is lost, so a save happens on losing focus. Gaining focus
        // only clears bSaved.
        if (!hasFocus)
        {
            PurgeDBM();

            bSaved = true;
        }
        else
        {
            bSaved = false;
        }

    }

    private static PlayFab.ErrorCallback _successCallback;

    public void BackupData()
    {
        res.BackupVitals();
    }

    public void MergeData()
    {
        StartCoroutine(_MergeData());
    }

    IEnumerator _MergeData()
    {
        // Waits one frame at a time until loading ends, so the merge works on loaded data.
        while (!mDone)
        {
            yield return null;
        }

        res.MergeVitals();

        // bForceAll uploads every key, not only those that differ from lastData.
        PurgeDBM(true, true);

    }

}
