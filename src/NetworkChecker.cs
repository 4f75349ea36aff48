/*
 * Once at startup, asks checkURL to echo a random number, sets the static bOnline from the reply,
 * and clears bWaiting when done.
 */
using UnityEngine;
using System.Collections;

public class NetworkChecker : MonoBehaviour
{
	public static bool bOnline;
	
	public static bool bWaiting = true;

	public string checkURL = "https://www.gamestudio.example/netcheck.php?val=";
	
	IEnumerator Start()
	{
		int rndNr = DRANORIX.Utils.RndRange(0, 10000);
		
		var UWR = UnityEngine.Experimental.Networking.UnityWebRequest.Get(checkURL+rndNr.ToString());
		UWR.SetRequestHeader("Access-Control-Allow-Origin", "*");
		UWR.Send();
		
		float wait = 2f;
		// Polls each frame for at most about two seconds, then goes on even if the request is
		// unfinished.
		while(wait>0.0f && (!UWR.isError && !UWR.isDone))
		{
			wait-= Time.deltaTime;
			yield return null;
		}
		
		bOnline = !UWR.isError;
		if(bOnline)
		{
			bOnline = UWR.downloadHandler.text == rndNr.ToString();
			
		}
		
		bWaiting = false;
	}
}
