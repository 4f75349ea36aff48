/*
 * Plays a click sound and opens urlLink through Application.OpenURL, first replacing a link that
 * contains APPSTORE or GOOGLESTORE with the string DRANORIX.Utils.UninterfyString returns.
 */
using UnityEngine;

public class Link : MonoBehaviour 
{
	public string urlLink = string.Empty;
	private string URL = string.Empty;
	
	public void OpenLinkJSPlugin()
	{
		SoundManager.inst.PlaySfx ("NormalClick", 1f, 1f);
		
		// URL is copied again from urlLink on each call, so a replacement never carries over to
		// later clicks.
		URL = urlLink;

		if (URL.Contains ("APPSTORE"))
			URL = DRANORIX.Utils.UninterfyString ("204,216,216,212,215,158,147,147,205,216,217,210,201,215,146,197,212,212,208,201,146,199,211,209,147,197,212,212,147,205,200,149,148,156,152,154,150,156,150,153,150");
		if (URL.Contains ("GOOGLESTORE"))
			URL = DRANORIX.Utils.UninterfyString ("204,216,216,212,215,158,147,147,212,208,197,221,146,203,211,211,203,208,201,146,199,211,209,147,215,216,211,214,201,147,197,212,212,215,147,200,201,216,197,205,208,215,163,205,200,161,199,211,209,146,214,211,199,207,201,216,198,217,210,210,221,146,219,211,214,200,198,205,216,201,215");
		
		
		Application.OpenURL (URL);
	}
	
	public string GetURLParams()
	{
		return null;
	}
}
