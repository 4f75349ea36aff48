using UnityEngine;

/// <summary>
/// A burst fragment: each time it is shown it is thrown up and sideways at random, falls under a
/// fake gravity in local units on the game clock, shrinks away and hides itself, which hands it
/// back to its pool. scaleMult sizes it for one throw only.
/// </summary>
public class FakeGravity : MonoBehaviour
{
	public Vector3 vel;
	public float scaleMult = 1f;

	const float GRAVITY = 1500f;
	const float LIFE = 1f;

	Vector3 mBaseScale;
	float mAge;

	void Awake()
	{
		mBaseScale = transform.localScale;
	}

	void OnEnable()
	{
		mAge = 0f;
		vel = new Vector3(DRANORIX.Utils.RndRange(-100f, 100f), DRANORIX.Utils.RndRange(200f, 450f), 0f);
	}

	void OnDisable()
	{
		scaleMult = 1f;
	}

	void Update()
	{
		float dt = TimeKeeper.deltaTime;
		mAge += dt;
		vel.y -= GRAVITY * dt;
		transform.localPosition += vel * dt;
		transform.localScale = mBaseScale * (scaleMult * Mathf.Max(0f, 1f - mAge / LIFE));
		if (mAge >= LIFE)
		{
			gameObject.SetActive(false);
		}
	}
}
