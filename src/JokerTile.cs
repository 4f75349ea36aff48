/*
 * Tile whose letter is "*" with value 0; it reports itself special, ignores every pop, and swaps
 * its background sprite as it is selected or unselected.
 */
using UnityEngine;

public class JokerTile : Tile
{

	public Sprite SelectedBkg;
	public Sprite NormalBkg;

	public override void SetTile()
	{
		base.SetTile ();
		LetterStr = "*";
		LetterValue = 0;
	}
	
	void Update ()
	{
	
	}

	public override bool IsSpecial()
	{
		return true;
	}
	
	public override void Pop(Vector2 popLoc, int blastCode)
	{	}

	public override void Select() 
	{
		base.Select ();
		UnityEngine.UI.Image img = GetComponent<UnityEngine.UI.Image>();
		img.sprite = SelectedBkg;
	}

	public override void UnSelect(bool bChangeColor=true) 
	{
		base.UnSelect (bChangeColor);
		// The normal sprite comes back only when the caller asks for a color change; with false
		// the selected background stays.
		if (bChangeColor)
		{
			UnityEngine.UI.Image img = GetComponent<UnityEngine.UI.Image>();
			img.sprite = NormalBkg;
		}
	}
}
