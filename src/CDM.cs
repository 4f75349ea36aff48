/*
 * Loads the game's configuration tables (config, banners, levels and ad frequency) and the
 * translation text, and keeps them in memory for lookup. CDM is a hidden, persistent singleton
 * created at startup. LoadDatabases starts a coroutine that reads the JSON strings cached in
 * ObscuredPrefs and, unless PlayFab is running offline, replaces them with the title data returned
 * by PlayFab. It writes the result back to the cache and parses it into the CD_* containers. Each
 * container clears a Hashtable of Data rows and refills it with RBG.Utils.GetSafe. The static
 * mDone flag turns true once parsing has finished.
 */
using UnityEngine;
using System.Collections;	
using System.Collections.Generic;
using System.Collections.Specialized;			// OrderedDictionary
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class CD_SpaceMarinesData
{
	/// <summary>
	/// Holds one Data row per top-level key of the decoded JSON; it is filled only by Load and read
	/// by GetData and HasData.
	/// </summary>
	private Hashtable items = new Hashtable();

	public class Data
	{
				
		public string string_id = string.Empty;
		
		public string	task = string.Empty;		
		public int		count = 0;
		public string	xlatID = string.Empty;
	}
	
	public CD_SpaceMarinesData() {}
	
	/// <summary>
	/// Replaces all previous rows. jsonData must decode to a JSON object whose values are objects;
	/// this Load has no early return for empty input.
	/// </summary>
	public void Load(string jsonData)
	{		
		items.Clear();
		
		Hashtable table = JSON.JsonDecode(jsonData) as Hashtable;			
		
		foreach(DictionaryEntry pair in table)
		{
			Data newData = new Data();
			
			Hashtable row = pair.Value as Hashtable;
			
			RBG.Utils.GetSafe(row, "stringid", ref newData.string_id);
			RBG.Utils.GetSafe(row, "task", ref newData.task);
			RBG.Utils.GetSafe(row, "count", ref newData.count);
			RBG.Utils.GetSafe(row, "xlat", ref newData.xlatID);
									
			// The Clear at the top empties the table before this loop, so the Add here fails only
			// if the decoder yields the same key twice.
			items.Add(pair.Key, newData);			
		}
	}

	/// <summary>
	/// Returns null for an unknown ID, so callers either check the result or call HasData first.
	/// </summary>
	public Data GetData(string ID)
	{		
		if (items.ContainsKey(ID))
		{
			return items[ID] as Data;
		}
		return null;
	}	

	public bool HasData(string ID)
	{
		return items.ContainsKey(ID);
	}	
}

public class CD_BuildingsData
{
	private Hashtable items = new Hashtable();

	/// <summary>
	/// Describes up to three required items plus a gold cost; only the first item count is an int,
	/// while the other counts and the gold cost stay strings.
	/// </summary>
	public class Data
	{				
		public string string_id = string.Empty;
		
		public string	req_item_1 = string.Empty;		
		public int		req_item_1_count = 0;

		public string	req_item_2 = string.Empty;		
		public string	req_item_2_count = string.Empty;
		
		public string	req_item_3 = string.Empty;		
		public string	req_item_3_count = string.Empty;

		public string	req_gold_count = string.Empty;
	}
	
	public CD_BuildingsData() {}
	
	/// <summary>
	/// Follows the same clear, decode and fill sequence as the other containers, mapping "reqitemN"
	/// and "itemNcount" onto the numbered fields.
	/// </summary>
	public void Load(string jsonData)
	{		
		items.Clear();
		
		Hashtable table = JSON.JsonDecode(jsonData) as Hashtable;			
		
		foreach(DictionaryEntry pair in table)
		{
			Data newData = new Data();
			
			Hashtable row = pair.Value as Hashtable;

			RBG.Utils.GetSafe(row, "stringid", ref newData.string_id);			
					
			RBG.Utils.GetSafe(row, "reqitem1", ref newData.req_item_1);
			RBG.Utils.GetSafe(row, "item1count", ref newData.req_item_1_count);
			
			RBG.Utils.GetSafe(row, "reqitem2", ref newData.req_item_2);
			RBG.Utils.GetSafe(row, "item2count", ref newData.req_item_2_count);

			RBG.Utils.GetSafe(row, "reqitem3", ref newData.req_item_3);
			RBG.Utils.GetSafe(row, "item3count", ref newData.req_item_3_count);

			RBG.Utils.GetSafe(row, "reqgold", ref newData.req_gold_count);

			items.Add(pair.Key, newData);			
		}
	}
	
	public Data GetData(string ID)
	{		
		if (items.ContainsKey(ID))
		{
			return items[ID] as Data;
		}
		return null;
	}

	public bool HasData(string ID)
	{
		return items.ContainsKey(ID);
	}
}

public class CD_BannerData
{
	private Hashtable items = new Hashtable();

	public class Data
	{				
		public string string_id = string.Empty;	
		public string	picURL		= string.Empty;
		public string	AndroidURL	= string.Empty;
		public string	IOSURL		= string.Empty;
	}
	
	public CD_BannerData() {}
	
	public void Load(string jsonData)
	{		
		items.Clear();
		// An empty or null string leaves the container empty instead of being decoded.
		if (string.IsNullOrEmpty(jsonData))
		{
			return;
		}
		
		Hashtable table = JSON.JsonDecode(jsonData) as Hashtable;			
		
		foreach(DictionaryEntry pair in table)
		{
			Data newData = new Data();
			
			Hashtable row = pair.Value as Hashtable;
			
			RBG.Utils.GetSafe(row, "stringid", ref newData.string_id);
			RBG.Utils.GetSafe(row, "pic", ref newData.picURL);
			RBG.Utils.GetSafe(row, "android", ref newData.AndroidURL);
			RBG.Utils.GetSafe(row, "ios", ref newData.IOSURL);			
			
			items.Add(pair.Key, newData);			
		}
	}
	
	public Data GetData(string ID)
	{		
		if (items.ContainsKey(ID))
		{
			return items[ID] as Data;
		}
		return null;
	}

	/// <summary>
	/// Walks the Hashtable in its enumeration order, which follows neither insertion order nor key
	/// order. An index from 0 to GetCount() - 1 returns some row, and any other index returns null.
	/// With three banners, index 2 returns the third entry enumerated and index 3 returns null.
	/// </summary>
	public Data GetData(int index)
	{
		int count = 0;

		foreach(DictionaryEntry pair in items)
		{
			if (count == index)
			{
				return pair.Value as Data;
			}

			count++;
		}
		return null;
	}

	public bool HasData(string ID)
	{
		return items.ContainsKey(ID);
	}
	
	public int GetCount()
	{
		return items.Count;
	}
}

public class CD_ConfigData
{
	private Hashtable items = new Hashtable();

	/// <summary>
	/// Each row is a single string setting; callers convert the value themselves.
	/// </summary>
	public class Data
	{				
		public string string_id = string.Empty;
		
		public string	value = string.Empty;		
		
		public Data(string id, string val)
		{
			string_id = id;
			value = val;
		}
	}
	
	public CD_ConfigData() {}
	
	public void Load(string jsonData)
	{		
		items.Clear();
		if (string.IsNullOrEmpty(jsonData))
		{
			return;
		}
		
		Hashtable table = JSON.JsonDecode(jsonData) as Hashtable;			
		
		foreach(DictionaryEntry pair in table)
		{
			Data newData = new Data(string.Empty, string.Empty);
			
			Hashtable row = pair.Value as Hashtable;
			
			RBG.Utils.GetSafe(row, "stringid", ref newData.string_id);
			RBG.Utils.GetSafe(row, "value", ref newData.value);	
									
			items.Add(pair.Key, newData);			
		}
	}
	
	/// <summary>
	/// Never returns null. A missing ID gives a new Data built from the ID and defaultValue, and
	/// that Data is not stored. For example, GetData("x", "5") on an absent key returns value "5",
	/// and HasData("x") stays false.
	/// </summary>
	public Data GetData(string ID,string defaultValue = "")
	{		
		if (items.ContainsKey(ID))
		{
			return items[ID] as Data;
		}
		return new Data(ID, defaultValue);
	}
	
	public bool HasData(string ID)
	{
		return items.ContainsKey(ID);
	}
}

public class CD_MonsterData
{
	private Hashtable items = new Hashtable();

	/// <summary>
	/// Holds three item drops, each with its own "per" value, plus a gold range read from "mingold"
	/// and "maxgold".
	/// </summary>
	public class Data
	{				
		public string string_id = string.Empty;
		
		public string	drop_1 = string.Empty;		
		public int		drop_1_per = 0;

		public string	drop_2 = string.Empty;		
		public int		drop_2_per = 0;
		
		public string	drop_3 = string.Empty;		
		public int		drop_3_per = 0;

		public int		min_gold = 0;
		public int		max_gold = 0;
	}
	
	public CD_MonsterData() {}
	
	/// <summary>
	/// Same load pattern as the other containers; a field whose key is missing keeps its
	/// initializer value.
	/// </summary>
	public void Load(string jsonData)
	{		
		items.Clear();
		
		Hashtable table = JSON.JsonDecode(jsonData) as Hashtable;			
		
		foreach(DictionaryEntry pair in table)
		{
			Data newData = new Data();
			
			Hashtable row = pair.Value as Hashtable;

			RBG.Utils.GetSafe(row, "stringid", ref newData.string_id);			
					
			RBG.Utils.GetSafe(row, "drop1", ref newData.drop_1);
			RBG.Utils.GetSafe(row, "drop1per", ref newData.drop_1_per);
			
			RBG.Utils.GetSafe(row, "drop2", ref newData.drop_2);
			RBG.Utils.GetSafe(row, "drop2per", ref newData.drop_2_per);

			RBG.Utils.GetSafe(row, "drop3", ref newData.drop_3);
			RBG.Utils.GetSafe(row, "drop3per", ref newData.drop_3_per);

			RBG.Utils.GetSafe(row, "mingold", ref newData.min_gold);
			RBG.Utils.GetSafe(row, "maxgold", ref newData.max_gold);

			items.Add(pair.Key, newData);			
		}
	}
	
	public Data GetData(string ID)
	{		
		if (items.ContainsKey(ID))
		{
			return items[ID] as Data;
		}
		return null;
	}

	public bool HasData(string ID)
	{
		return items.ContainsKey(ID);
	}
}

public class CD_TileData
{
	private Hashtable items = new Hashtable();

	/// <summary>
	/// Maps a tile row to the string held under its "monster" key.
	/// </summary>
	public class Data
	{				
		public string string_id = string.Empty;
		
		public string	monster = string.Empty;		
	}
	
	public CD_TileData() {}
	
	public void Load(string jsonData)
	{		
		items.Clear();
		
		Hashtable table = JSON.JsonDecode(jsonData) as Hashtable;			
		
		foreach(DictionaryEntry pair in table)
		{
			Data newData = new Data();
			
			Hashtable row = pair.Value as Hashtable;			
			
			RBG.Utils.GetSafe(row, "stringid", ref newData.string_id);
			RBG.Utils.GetSafe(row, "monster", ref newData.monster);
			
			items.Add(pair.Key, newData);			
		}
	}
	
	public Data GetData(string ID)
	{		
		if (items.ContainsKey(ID))
		{
			return items[ID] as Data;
		}
		return null;
	}

	public bool HasData(string ID)
	{
		return items.ContainsKey(ID);
	}
}

public class CD_LevelData
{
	/// <summary>
	/// Rows are keyed "0", "1", "2" and so on by their position, not by the JSON keys.
	/// </summary>
	private Hashtable items = new Hashtable();

	public class Data
	{		
		public string					string_id = string.Empty;
		
		/// <summary>
		/// The values are kept as ObscuredInt and ObscuredString, so each value is read into a
		/// plain scratch variable and then converted on assignment.
		/// </summary>
		public ObscuredInt				moves = 0;
		public ObscuredInt				star1 = 0;
		public ObscuredInt				star2 = 0;
		public ObscuredInt				star3 = 0;
		public ObscuredInt				mode = 0;
		public ObscuredInt				timed = 0;
		public ObscuredInt				chance = 0;

		public ObscuredString			collect = string.Empty;	
		public ObscuredString			level = string.Empty;	

		public ObscuredInt				help = 0;
		public ObscuredString			helpLevel = string.Empty;				
	}
	
	public CD_LevelData() {}
	
	public void Load(string jsonData)
	{		
		items.Clear();
		
		if (string.IsNullOrEmpty(jsonData))
		{
			return;
		}

		Hashtable table = JSON.JsonDecode(jsonData) as Hashtable;		

		int count = 0;
		// Reads consecutive string keys from "0" and stops at the first gap. With keys "0", "1"
		// and "3", only two levels load and "3" is ignored, so GetLevelCount returns 2.
		while (table.ContainsKey(count.ToString()))
		{			
			Hashtable row = table[count.ToString()] as Hashtable;		
							
			Data	newData = new Data();
				
			int			iValue	= 0;
			float		fValue	= 0.0f;
			string		sValue	= string.Empty;

			// The scratch values are cleared before each read, so a missing key gives 0 or an empty
			// string rather than the previous key's value.
			RBG.Utils.GetSafe(row, "stringid", ref newData.string_id);
			RBG.Utils.GetSafe(row, "moves", ref iValue); 				newData.moves = iValue;
			iValue = 0;	RBG.Utils.GetSafe(row, "star1", ref iValue); 		newData.star1 = iValue;
			iValue = 0;	RBG.Utils.GetSafe(row, "star2", ref iValue); 		newData.star2 = iValue;
			iValue = 0;	RBG.Utils.GetSafe(row, "star3", ref iValue); 		newData.star3 = iValue;
			iValue = 0;	RBG.Utils.GetSafe(row, "mode", ref iValue); 		newData.mode = iValue;
			iValue = 0;	RBG.Utils.GetSafe(row, "timed", ref iValue); 		newData.timed = iValue;
			iValue = 0;	RBG.Utils.GetSafe(row, "chance", ref iValue); 		newData.chance = iValue;

			RBG.Utils.GetSafe(row, "collect", ref sValue);			newData.collect = sValue;
			sValue = string.Empty;	RBG.Utils.GetSafe(row, "level", ref sValue);	newData.level = sValue;

			sValue = string.Empty;	RBG.Utils.GetSafe(row, "helplevel", ref sValue);	newData.helpLevel = sValue;
			iValue = 0;	RBG.Utils.GetSafe(row, "help", ref iValue); 		newData.help = iValue;

			// Stores the row under its index string, so GetData(n.ToString()) returns level n.
			items.Add(count.ToString(), newData);						
			
			count++;
		}	
	}

	/// <summary>
	/// Equals the number of consecutive levels found by Load, not the number of keys in the JSON.
	/// </summary>
	public int GetLevelCount()
	{
		return items.Count;
	}

	public Data GetData(string ID)
	{		
		if (items.ContainsKey(ID))
		{
			return items[ID] as Data;
		}
		return null;
	}

	/// <summary>
	/// Looks up the level numbered by DBM.res.currentLevel. A currentLevel of 4 reads key "4", and
	/// a level past the last loaded one gives null.
	/// </summary>
	public Data GetCurrent()
	{		
		int level = DBM.res.currentLevel;

		return GetData(level.ToString());
	}

	public bool HasData(string ID)
	{
		return items.ContainsKey(ID);
	}
}

public class CD_AdFreqData
{
	private Hashtable items = new Hashtable();

	/// <summary>
	/// All four settings are ObscuredInt values read through one scratch int.
	/// </summary>
	public class Data
	{				
		public string 					string_id = string.Empty;

		public ObscuredInt 				waitCount = 0;
		public ObscuredInt 				modulo = 0;
		public ObscuredInt				friendChance = 0;
		public ObscuredInt				introAdmob = 0;
	}

	public CD_AdFreqData() {}
	
	public void Load(string jsonData)
	{		
		items.Clear();
		
		if (string.IsNullOrEmpty(jsonData))
		{
			return;
		}
		
		Hashtable table = JSON.JsonDecode(jsonData) as Hashtable;		

		foreach (DictionaryEntry pair in table)
		{		
			Data newData = new Data();

			Hashtable row = pair.Value as Hashtable;
							
			// One scratch int receives each value before it is converted to ObscuredInt. It is
			// cleared before each read, so a missing key gives 0.
			int			iValue	= 0;
			RBG.Utils.GetSafe(row, "stringid", ref newData.string_id);
			RBG.Utils.GetSafe(row, "waitcount", ref iValue); 					newData.waitCount = iValue;
			iValue = 0;	RBG.Utils.GetSafe(row, "modulo", ref iValue); 			newData.modulo = iValue;
			iValue = 0;	RBG.Utils.GetSafe(row, "friendchance", ref iValue); 		newData.friendChance = iValue;
			// The "introbanners" key fills the introAdmob field.
			iValue = 0;	RBG.Utils.GetSafe(row, "introbanners", ref iValue);		newData.introAdmob = iValue;

			items.Add(pair.Key, newData);			
		}	
	}
	
	public Data GetData(string ID)
	{		
		if (items.ContainsKey(ID))
		{
			return items[ID] as Data;
		}
		return null;
	}	

	public bool HasData(string ID)
	{
		return items.ContainsKey(ID);
	}	
}
public class CD_BankData
{
	private Hashtable items = new Hashtable();

	public class Data
	{				
		public string 					string_id = string.Empty;
		/// <summary>
		/// The numeric fields have no initializer, so a missing key leaves them at 0.
		/// </summary>
		public int 						cash;
		public int 						discount;
		public float 					usdPrice;
		public int 						energy;
		public string 					desc = string.Empty;
	}

	public CD_BankData() {}
	
	/// <summary>
	/// Same clear, decode and fill sequence as the other containers, with no early return for empty
	/// input.
	/// </summary>
	public void Load(string jsonData)
	{		
		items.Clear();
		
		Hashtable table = JSON.JsonDecode(jsonData) as Hashtable;			
		
		foreach (DictionaryEntry pair in table)
		{		
			Data newData = new Data();
			
			Hashtable row = pair.Value as Hashtable;

			RBG.Utils.GetSafe(row, "stringid", ref newData.string_id);			
					
			RBG.Utils.GetSafe(row, "cash", ref newData.cash);
			RBG.Utils.GetSafe(row, "discount", ref newData.discount);
			RBG.Utils.GetSafe(row, "energy", ref newData.energy);
			RBG.Utils.GetSafe(row, "desc", ref newData.desc);
			// usdPrice is a float, so this read uses the float-typed GetSafe call.
			RBG.Utils.GetSafe(row, "usdprice", ref newData.usdPrice);
			items.Add(pair.Key, newData);			
		}
	}
	
	public Data GetData(string ID)
	{		
		if (items.ContainsKey(ID))
		{
			return items[ID] as Data;
		}
		return null;
	}	
	
	public bool HasData(string ID)
	{
		return items.ContainsKey(ID);
	}	
}

public class CDM : MonoBehaviour
{
	/// <summary>
	/// The single instance, set by OnGameInit; other code reaches the loaded tables through it.
	/// </summary>
	public static CDM	inst = null;

	/// <summary>
	/// Compared with the value PlayFab returns for "DROID_VERSION"; any other value sets
	/// mIncorrectVersion.
	/// </summary>
	private const string CDM_VERSION = "1";
	/// <summary>
	/// The prefix on every remote key. Its length is stripped off to get the local table name, so
	/// "DROID_Levels".Substring(6) gives "Levels".
	/// </summary>
	public  const string ConfigVersion = "DROID_"; 

	/// <summary>
	/// Unity calls this automatically at startup. The null check keeps it to one hidden GameObject,
	/// and DontDestroyOnLoad keeps that object across scene loads.
	/// </summary>
	[RuntimeInitializeOnLoadMethod]
	static void OnGameInit()
	{	
		if (inst == null)
		{
			GameObject go = new GameObject("CDM");
			inst = go.AddComponent<CDM>();
			go.hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector;
			DontDestroyOnLoad(go);	
		}
	}

	/// <summary>
	/// Static, and set to true at the end of both the offline and the online path. LoadDatabases
	/// returns at once when it is already true.
	/// </summary>
	public static bool	mDone = false;
	/// <summary>
	/// Set when PlayFab returns a version value other than CDM_VERSION; nothing in this class
	/// resets it.
	/// </summary>
	public static bool	mIncorrectVersion = false;

	public CD_ConfigData		mConfigData = new CD_ConfigData();
	public CD_SpaceMarinesData	mSpaceMarines = new CD_SpaceMarinesData();
	public CD_BannerData		mBanners = new CD_BannerData();	
	public CD_LevelData			mLevels = new CD_LevelData();		
	public CD_AdFreqData		mAdFreq = new CD_AdFreqData();		
	
	/// <summary>
	/// Turns literal backslash-n pairs into real newlines and caches the result under "OldXLAT". It
	/// then passes the UTF-8 bytes to Localization.LoadCSV.
	/// </summary>
	public void ProcessXLATString(string rawStr)
	{
		string newStr = rawStr;

		// replace with line endings
		newStr = newStr.Replace("\\n", "\n");

		ObscuredPrefs.SetString("OldXLAT", newStr);

		byte[] rawData = System.Text.Encoding.UTF8.GetBytes(newStr);	
		Localization.LoadCSV(rawData, false);
	}
	
	IEnumerator	_LoadDatabases()
	{
		// Starts with the cached strings, so a failed request or a key PlayFab does not return
		// keeps the last cached value.
		Hashtable tables = new Hashtable();
		
		tables.Add("Config",	ObscuredPrefs.GetString("Config", string.Empty));
		tables.Add("Banners",	ObscuredPrefs.GetString("Banners", string.Empty));	
		tables.Add("Levels",	ObscuredPrefs.GetString("Levels", string.Empty));	
		tables.Add("AdFreq",	ObscuredPrefs.GetString("AdFreq", string.Empty));
		tables.Add("XLAT",		ObscuredPrefs.GetString("XLAT", string.Empty));
		
		bool bDone = false;					
					
		// Offline, the cached strings are parsed directly and the coroutine ends without
		// contacting PlayFab.
		if (PlayfabManager.mRunningOffline)
		{
			mConfigData.Load(ObscuredPrefs.GetString("Config", string.Empty));		
			mBanners.Load(ObscuredPrefs.GetString("Banners", string.Empty));		
			mLevels.Load(ObscuredPrefs.GetString("Levels", string.Empty));	
			mAdFreq.Load(ObscuredPrefs.GetString("AdFreq", string.Empty));
			
			ProcessXLATString(ObscuredPrefs.GetString("XLAT", string.Empty));
			
			mDone = true;
			yield break;
		}
		
		bDone = false;		
		
		// The version key has to stay first, because the callback compares each returned key with
		// ConfigKeys[0].
		List<string> ConfigKeys = new List<string> {
			"DROID_VERSION",
			"DROID_Config",
			"DROID_Banners",
			"DROID_Levels",
			"DROID_AdFreq",	
			"DROID_XLAT"		
		};		
		
		PlayFab.PlayFabClientAPI.GetTitleData(new PlayFab.ClientModels.GetTitleDataRequest()
		{
			Keys = ConfigKeys
		}, titleResult => 
		{						
			// Only keys that PlayFab actually returns are visited, so tables not returned keep
			// their cached value.
			foreach (KeyValuePair<string, string> KVP in titleResult.Data)
			{
				string ID = KVP.Key.ToString();
				string value = KVP.Value.ToString();
				
				if (ID == ConfigKeys[0])
				{
					if (value != CDM_VERSION)
					{
						mIncorrectVersion = true;
					}
				}
				else
				{
					// Strips the "DROID_" prefix, so the remote value overwrites the matching
					// cached entry in tables.
					tables[ID.Substring(ConfigVersion.Length)] = value;
				}
			}
			
			bDone = true;
			
		}, error => {
			// On error the handler only ends the wait, so the steps that follow write back and
			// parse the cached strings unchanged.
			bDone = true;
		});
		
		// Yields one frame at a time until one of the two callbacks sets bDone.
		while (!bDone) 
		{ 
			yield return null; 
		}

		// Writes the merged strings back to the cache, so the next offline start uses the newest
		// data received.
		ObscuredPrefs.SetString("Config", tables["Config"].ToString());
		ObscuredPrefs.SetString("Banners", tables["Banners"].ToString());				
		ObscuredPrefs.SetString("Levels", tables["Levels"].ToString());				
		ObscuredPrefs.SetString("AdFreq", tables["AdFreq"].ToString());
		ObscuredPrefs.SetString("XLAT", tables["XLAT"].ToString());				

		// Parses the strings just stored. Each Load clears its container first, so this replaces
		// any earlier contents.
		mConfigData.Load(ObscuredPrefs.GetString("Config", string.Empty));		
		mBanners.Load(ObscuredPrefs.GetString("Banners", string.Empty));		
		mLevels.Load(ObscuredPrefs.GetString("Levels", string.Empty));				
		mAdFreq.Load(ObscuredPrefs.GetString("AdFreq", string.Empty));

		// Loads the translation text last, after the four tables have been parsed.
		ProcessXLATString(ObscuredPrefs.GetString("XLAT", string.Empty));
		
		mDone = true;
	}

	public void LoadDatabases(bool readyOveride = false)
	{
		// A load that has finished is not repeated; the coroutine itself sets mDone.
		if (mDone == true)
		{
			return;
		}
		
		StartCoroutine(_LoadDatabases());
	}
}
