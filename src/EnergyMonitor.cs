/*
 * Every 20 frames, lights one slot per energy point (up to five) and plays the refill effect and
 * sound when energy has risen since the previous check.
 */
using UnityEngine;

public class EnergyMonitor : MonoBehaviour {

	public GameObject[]	slots;
	public GameObject	mRefillEffect;

	int					_lastEnergy = 5;

	void Update()
	{
		if (Time.frameCount % 20 == 0)
		{
			if (DBM.res.energy > _lastEnergy && mRefillEffect != null)
			{
				mRefillEffect.SetActive(true);
				mRefillEffect.GetComponent<ParticleSystem>().Play();
				SoundManager.inst.PlaySfx("EnergyRefill",1,1);
			}

			// Energy 3 lights slots 0 to 2 and hides slots 3 and 4.
			slots[0].SetActive(DBM.res.energy>0);
			slots[1].SetActive(DBM.res.energy>1);
			slots[2].SetActive(DBM.res.energy>2);
			slots[3].SetActive(DBM.res.energy>3);
			slots[4].SetActive(DBM.res.energy>4);
			_lastEnergy = DBM.res.energy;
		}
	}
}
