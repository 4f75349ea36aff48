/*
 * A special tile that lights its fuse once when a pop lands within 100 units. Two seconds later it
 * removes itself and turns each nearby tile within 100 units into a jelly tile with the same
 * letter and colour, skipping special tiles and tiles that are already jelly.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class JellyBombTile : Tile
{
    /// <summary>
    /// Keeps a second pop from starting another fuse while one is burning.
    /// </summary>
    private bool _fuseLit;

    public override void SetTile()
    {
        base.SetTile();
        // The "$" letter has a value of 0.
        LetterStr = "$";
        LetterValue = 0;
        _fuseLit = false;
    }

    void Update()
    {
    }
    public override bool IsSpecial()
    {
        return true;
    }
    public override void Pop(Vector2 popLoc, int blastCode)
    {
        if(Vector2.Distance(popLoc, transform.localPosition)<100 && !_fuseLit)
        {
            _fuseLit = true;
            transform.Find("Img/Fuse").gameObject.SetActive(true);
            StartCoroutine(BurnFuse());
            SoundManager.inst.PlaySfx("FuseBurn");
        }
    }

    private System.Collections.IEnumerator BurnFuse()
    {
        yield return TimeKeeper.Wait(2);
        gameObject.SetActive(false);
        CoreLoopBase.inst.PopBalloonEffect(transform.localPosition);
        SoundManager.inst.PlaySfx("SmallBomb");

        ChallengeGameCode.gameCodeInst.ResetHintCheck();

        // Pop tiles around us
        for (int i = CoreLoopBase.inst._tileList.Count - 1; i >= 0; i--)
        {
            Tile neighbor = CoreLoopBase.inst._tileList[i];
            if (neighbor == null)
            {
                continue;
            }
            if (neighbor.IsSpecial()) // Don't pop blockers!
            {
                continue;
            }
            if (neighbor.bJelly)
            {
                continue;
            }
            if (Vector2.Distance(neighbor.transform.localPosition, transform.localPosition) > 100)
            {
                continue;
            }
            neighbor.gameObject.SetActive(false);
            // Tiles that are not special are treated as LetterTile; the colour and letter are read
            // from the hidden tile and copied onto the new jelly tile.
            NeedManager.NeedTypes needColor = (neighbor as LetterTile).mTileColor;
            GameObject newTile = CoreLoopBase.inst.SpawnTileAt(GobPool.TYPES.JELLY_TILE, neighbor.transform.localPosition);
            newTile.GetComponent<LetterTile>().OverrideInfo(neighbor.GetComponent<LetterTile>().GetLetter(), needColor);
        }
    }
}
