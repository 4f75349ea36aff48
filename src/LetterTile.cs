/*
 * A letter tile for the word grid. SetTile draws the next letter from LetterGenerator and picks a
 * background: gold for high-value letters in challenge mode, blue in timed levels, otherwise a
 * random one of four colours. Selection, dragging and hints swap or tint the tile image, and a
 * frozen tile breaks its ice and spawns shards when a pop lands close enough. NormalTileBkg holds
 * the current colour sprite, so SetToGold(false) returns to it.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using System;
using DRANORIX;

public class LetterTile : Tile
{
	public Sprite 				NormalTileBkg;
	public Sprite 				GoldTileBkg;
	public Sprite 				SelectedBkg;
	public Sprite 				DraggedBkg;
	public Image 				DarkenImage;
	public Image 				HintImage;
	public Image				Highlight;
	public Sprite				BlueTile;
	public Sprite				GoldTile;
	public Sprite				PurpleTile;
	public Sprite				GreenTile;
	public Sprite[]				IceShard;
	public NeedManager.NeedTypes mTileColor;
	public bool					bUseGold = true;
	public AnimationCurve 		ColRamp = new AnimationCurve();
	/// <summary>
	/// Shared by all tiles, so the ice-break sound plays at most once per 100 ms however many tiles
	/// break together.
	/// </summary>
	static DateTime				lastIce = DateTime.Now;
	
	public override void		SetTile()                                           // SET THE TILE UP
	{
		base.SetTile();
		_gold = false;										// a reused tile is not gold until set so

		LetterGenerator.Letter 		letter = LetterGenerator.inst.GetNextLetter();
		LetterStr 			= letter.Glyph;
		LetterValue			= letter.Value;
		Letter.text			= letter.Glyph;
		LetterScore.text	= letter.Value.ToString();

		Image 		img = GetComponent<Image>();
		img.sprite = NormalTileBkg;

		if (VIPChallenge.inst != null)
		{
			// Letters worth more than 5 turn gold, such as Q (10) or J (8), while K (5) stays
			// blue.
			if (letter.Value > 5)								// special tile in Challenge mode
			{
				mTileColor 	= NeedManager.NeedTypes.GOLD_TILE;
				NormalTileBkg = GoldTile;
				_gold = true;
			}
			else
			{
				mTileColor 	= NeedManager.NeedTypes.BLUE_TILE;
				NormalTileBkg = BlueTile;
				_gold = false;
			}
		}
		else
		{
			// Timed levels keep tiles blue.
			if (DBM.mLevelData.timed > 0)							// Always use blue in timed
			{
				mTileColor 	= NeedManager.NeedTypes.BLUE_TILE;
				NormalTileBkg = BlueTile;
			}
			else
			{

				// Each case sets the need type and its matching sprite together, so the colour
				// logic and the look agree.
				int type = Utils.RndRange(0, 4);
				switch (type)
				{
				case 0:
					mTileColor 	= NeedManager.NeedTypes.BLUE_TILE;
					NormalTileBkg = BlueTile;
					break;
				case 1:
					mTileColor 	= NeedManager.NeedTypes.GOLD_TILE;
					NormalTileBkg = GoldTile;
					break;
				case 2:
					mTileColor 	= NeedManager.NeedTypes.GREEN_TILE;
					NormalTileBkg = GreenTile;
					break;
				case 3:
					mTileColor 	= NeedManager.NeedTypes.PURPLE_TILE;
					NormalTileBkg = PurpleTile;
					break;
				}
			}
		}

		// Applied again after the colour choice, since NormalTileBkg may have changed above.
		img.sprite = NormalTileBkg;
		Highlight.gameObject.SetActive(false);
	}

	public void 	SetToGold(bool bGold)
	{
		_gold = bGold;
		Image 	img = GetComponent<Image>();
		if (_gold)
		{
			// Gold changes only the sprite and leaves mTileColor alone, so SetToGold(false)
			// restores the colour sprite.
			img.sprite = GoldTileBkg;
		}
		else
		{
			img.sprite = NormalTileBkg;
		}
	}
	
	public override void		SetNewColor(NeedManager.NeedTypes newColor)	// CHANGE MY COLOR
	{
		Image 	img = GetComponent<Image>();
		// Updates both the need type and NormalTileBkg so a later SetToGold(false) shows the new
		// colour; any other value changes nothing.
		switch (newColor)
		{
		case NeedManager.NeedTypes.BLUE_TILE:
			mTileColor 	= NeedManager.NeedTypes.BLUE_TILE;
			NormalTileBkg = BlueTile;
			img.sprite = NormalTileBkg;
			break;
		case NeedManager.NeedTypes.GOLD_TILE:
			mTileColor 	= NeedManager.NeedTypes.GOLD_TILE;
			NormalTileBkg = GoldTile;
			img.sprite = NormalTileBkg;
			break;
		case NeedManager.NeedTypes.PURPLE_TILE:
			mTileColor 	= NeedManager.NeedTypes.PURPLE_TILE;
			NormalTileBkg = PurpleTile;
			img.sprite = NormalTileBkg;
			break;
		case NeedManager.NeedTypes.GREEN_TILE:
			mTileColor 	= NeedManager.NeedTypes.GREEN_TILE;
			NormalTileBkg = GreenTile;
			img.sprite = NormalTileBkg;
			break;
		}
	}

	public override bool		IsSpecial()
	{
		// Only frozen tiles count as special.
		return (bFrozen);
	}

	public override void		Darken(bool bDarken)
	{
		DarkenImage.gameObject.SetActive(bDarken);
	}

	public override void		Select()
	{
		base.Select();
		Highlight.gameObject.SetActive(true);
	}
	public override void		DragHighlight(float springDelay = 0)
	{
		base.DragHighlight(springDelay);
		Image 	img = GetComponent<Image>();
		img.sprite = DraggedBkg;
	}
	public override void		UnSelect(bool bChangeColor = true)                   // UNSELECT THE TILE
	{
		base.UnSelect(bChangeColor);
		Highlight.gameObject.SetActive(false);
	}

	public override void		HideHint()										// HIDE ANY HINT
	{
		base.HideHint();
		GetComponent<Image>().color = Color.white;
	}

	public override IEnumerator	_ShowHint()                                     // SHOW LETTER AS HINT
	{
		base._ShowHint();
 
		Image 	spr = GetComponent<Image>();
		yield return TimeKeeper.Wait(0.3f);
 
		// After a 0.3 s delay the tile is held at half brightness for 2 seconds, then fades back.
		Color	tileCol = new Color(0.5f, 0.5f, 0.5f);
		spr.color = tileCol;
		yield return TimeKeeper.Wait(2);

		float	t = 0.5f;
		while (t < 1f)
		{
			tileCol.r = t;
			tileCol.b = tileCol.r;
			tileCol.g = tileCol.r;
			spr.color = tileCol;
			yield return null;
			// t rises by 0.5 per second starting from 0.5, so the fade to white lasts about one
			// second.
			t += TimeKeeper.deltaTime*0.5f;
		}

		spr.color = Color.white;
		_hintCR = null;
	}

	private void	PlayIceBreak()
	{
		if ((DateTime.Now-lastIce).TotalMilliseconds < 100)
		{
			return;
		}
		lastIce = DateTime.Now;
		SoundManager.inst.PlaySfx("IceBreak", 0.5f, 1);
	}

	public override void 		Pop(Vector2 popLoc, int blastCode)
	{
		if (!bFrozen) return;					// NOT FROZEN, NO POP

		// Negative blast codes never break ice.
		if (blastCode < 0) return;

		// Only pops within 90 units of this tile's local position count. The select zone is
		// re-enabled and five pooled shards are placed at jittered positions before the tile
		// unfreezes.
		if (Vector2.Distance(popLoc, this.transform.localPosition) < 90)
		{
			PlayIceBreak();
			transform.Find("SelectZone").gameObject.SetActive(true);
			
			for (int i=0; i<5; i++)
			{
				GameObject 		ice 	= CoreLoopBase.inst.pool.Spawn(GobPool.TYPES.GRAV_BLOB);
				Image			iceSpr	= ice.GetComponent<Image>();
				iceSpr.sprite = IceShard[Utils.RndRange(0,3)];
				ice.transform.localPosition = this.transform.localPosition;
				ice.transform.localPosition += Utils.JitterVec(5,5,0);
				
				ice.SetActive(true);
			}
			UnFreeze();
		}
	}
}
