/*
 * Moves its object upward with a speed that rises each frame. Passing local y 500 credits one
 * rocket goal to NeedManager, once only, and past 1500 the object is destroyed.
 */
using UnityEngine;

public class Rocket : MonoBehaviour
{
	float vel;
	float posY;
	bool bProcessed;
	void Start()
	{
		vel = 0;
		posY = transform.localPosition.y;
		bProcessed = false;
	}

	void Update ()
	{
		if (transform.localPosition.y > 1500)
		{
			Destroy (gameObject);
			return;
		}

		if (!bProcessed)
		{
			if (transform.localPosition.y > 500)
			{
				bProcessed = true;
				NeedManager.inst.ProcessSpecial (NeedManager.NeedTypes.ROCKET);
				return;
			}
		}

		vel += TimeKeeper.deltaTime * 30;
		posY += vel;
		DRANORIX.Utils.SetLY (gameObject, posY);
	}
}
