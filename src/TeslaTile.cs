/*
 * Special "{" tile that keeps flickering. SetTile starts two endless coroutines that randomly
 * re-light and fade the outer and core glows. Every 0.05 s, Update may flash a random arc and a
 * random emote, each by a separate Chance(50) roll. DisableSelect and EnableSelect toggle
 * bTriggered and the SelectZone child's collider.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class TeslaTile : Tile
{
	public Image CoreGlow;
	public Image OuterGlow;
	public Image[] Arcs;
	public Image[] Emotes;
	public AnimationCurve GlowCurve;

	public bool bTriggered;
	float flashTimer;

	public override void SetTile()
	{
		base.SetTile ();
		LetterStr = "{";
		LetterValue = 0;
		StartCoroutine (GlowEdge (OuterGlow, 10, 0.1f));
		StartCoroutine (GlowEdge (CoreGlow, 30, 1f));
		bTriggered = false;
	}

	void Update ()
	{
		flashTimer += TimeKeeper.deltaTime;
		if (flashTimer < 0.05f) return;
		flashTimer = 0;

		if (DRANORIX.Utils.Chance (50))
		{
			StartCoroutine (GlowImage (Arcs[DRANORIX.Utils.RndRange (0, Arcs.Length)]));
		}

		if (DRANORIX.Utils.Chance (50))
		{
			StartCoroutine (GlowImage (Emotes[DRANORIX.Utils.RndRange (0, Emotes.Length)]));
		}
	}

	/// <summary>
	/// This loop never ends on its own: each frame, with chance randomness, alpha jumps to a random
	/// value, then fades by decay per second.
	/// </summary>
	IEnumerator GlowEdge(Image img, int randomness, float decay)
	{
		Color col = Color.white;
		col.a = 0;
		img.color = col;
		while (true)
		{
			if (DRANORIX.Utils.Chance (randomness))
				col.a = DRANORIX.Utils.RndRange (0.1f, 1.0f);
			col.a -= TimeKeeper.deltaTime * decay;
			img.color = col;

			yield return null;
		}
	}

	IEnumerator GlowImage(Image img)
	{
		Color col = Color.white;
		col.a = 0;
		img.color = col;

		img.gameObject.SetActive (true);

		float t = 0;
		while (t < 1)
		{
			col.a = GlowCurve.Evaluate (t);
			img.color = col;
			yield return null;
			t += TimeKeeper.deltaTime;
		}
		img.gameObject.SetActive (false);
	}

	public override bool IsSpecial()
	{
		return true;
	}

	public override void DisableSelect()
	{
		bTriggered = true;
		transform.Find("SelectZone").GetComponent<BoxCollider2D>().enabled = false;
	}

	public override void EnableSelect()
	{
		bTriggered = false;
		transform.Find("SelectZone").GetComponent<BoxCollider2D>().enabled = true;
	}
}
