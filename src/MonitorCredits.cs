/*
 * Refreshes its TextMeshPro label with DBM.res.Coins every half second instead of every frame.
 */
using UnityEngine;
using DRANORIX;
using TMPro;

public class MonitorCredits : MonoBehaviour
{
	TextMeshProUGUI mLabel;
	float t;

	void Start ()
	{
		mLabel = GetComponent<TextMeshProUGUI>();
		
	}
	
	void Update ()
	{
		if (mLabel == null) return;
		t += TimeKeeper.deltaTime;
		if (t > 0.5f)
		{
			t = 0;
			mLabel.text = DBM.res.Coins.ToString();
		}
	}
}
