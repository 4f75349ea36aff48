/*
 * Slides a level intro banner in from x -750, shows either a timed goal or up to four tiles to
 * collect, and after 3 seconds slides it out to 750 and deactivates it. The level number shown is
 * currentLevel plus one.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

public class IntroBanner : MonoBehaviour
{
    public TextMeshProUGUI mLevel;
    public TextMeshProUGUI mBonusDesc;
    public GameObject mBonusRoot;
    public GameObject mCollectRoot;
    public GameObject mBlueTile;
    public GameObject mGoldTile;
    public GameObject mGreenTile;
    public GameObject mPurpleTile;
    public GameObject mJellyTile;
    public GameObject mToyTile;
    public GameObject mRocketTile;

    public void Init()
    {
        this.gameObject.SetLX(-750);
        transform.DOLocalMoveX(0, 0.4f).SetEase(Ease.OutCubic);

        int levelIndex = DBM.res.currentLevel;
        mLevel.text = "Level " + (levelIndex + 1);
        // Timed levels show the moves value as the number of seconds.
        if ((int)DBM.mLevelData.timed > 0)
        {
            mBonusRoot.SetActive(true);
            mBonusDesc.text = string.Format("CLEAR ALL LETTERS IN {0} SECONDS", DBM.mLevelData.moves);
        }
        else
        {
            mCollectRoot.SetActive(true);
            // The collect value is split on commas; in each part the first letter picks the tile
            // and the rest is its count label, so "B10,J5" shows the blue tile with 10 and the
            // jelly tile with 5.
            string[] needParts = DBM.mLevelData.collect.ToString().Split(',');
            // The row is the number of parts minus one and the column is the part's index, which
            // centres the tiles: with two parts the first goes to -55 and the second to 55.
            float[,] xPlacements = new float[,] 
            { 
                { 0, 0, 0, 0 }, 
                { -55, 55, 0, 0 }, 
                { -100, 0, 100, 0 }, 
                { -152, -52, 52, 152 } 
            };

            for (int i = 0; i < needParts.Length; i++)
            {
                // A letter that matches no case leaves its slot empty, and a letter that appears
                // twice moves the same tile to the later part's label and position.
                switch (needParts[i].Substring(0, 1))
                {
                    case "B":
                        mBlueTile.SetActive(true);
                        mBlueTile.GetComponent<LabelBinder>().SetLabels(needParts[i].Substring(1));
                        mBlueTile.SetLX(xPlacements[needParts.Length - 1, i]);
                        break;

                    case "G":
                        mGreenTile.SetActive(true);
                        mGreenTile.GetComponent<LabelBinder>().SetLabels(needParts[i].Substring(1));
                        mGreenTile.SetLX(xPlacements[needParts.Length - 1, i]);
                        break;

                    case "O":
                        mGoldTile.SetActive(true);
                        mGoldTile.GetComponent<LabelBinder>().SetLabels(needParts[i].Substring(1));
                        mGoldTile.SetLX(xPlacements[needParts.Length - 1, i]);
                        break;

                    case "P":
                        mPurpleTile.SetActive(true);
                        mPurpleTile.GetComponent<LabelBinder>().SetLabels(needParts[i].Substring(1));
                        mPurpleTile.SetLX(xPlacements[needParts.Length - 1, i]);
                        break;

                    case "J":
                        mJellyTile.SetActive(true);
                        mJellyTile.GetComponent<LabelBinder>().SetLabels(needParts[i].Substring(1));
                        mJellyTile.SetLX(xPlacements[needParts.Length - 1, i]);
                        break;

                    case "T":
                        mToyTile.SetActive(true);
                        mToyTile.GetComponent<LabelBinder>().SetLabels(needParts[i].Substring(1));
                        mToyTile.SetLX(xPlacements[needParts.Length - 1, i]);
                        break;

                    case "R":
                        mRocketTile.SetActive(true);
                        mRocketTile.GetComponent<LabelBinder>().SetLabels(needParts[i].Substring(1));
                        mRocketTile.SetLX(xPlacements[needParts.Length - 1, i]);
                        break;
                }
            }
        }

        RBG.Utils.WaitFor(3.000f, (object a) =>
        {
            transform.DOLocalMoveX(750, 0.4f).SetEase(Ease.OutCubic).OnComplete(()=>
            {
                this.gameObject.SetActive(false);
            });
        });
    }
}
