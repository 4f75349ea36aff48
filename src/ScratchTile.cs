/*
 * Reveals a scratch-card tile. A click squeezes it horizontally to nothing, then swaps in the
 * flipped sprite and shows the hidden amount. It then widens the tile back to full size.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;

public class ScratchTile : MonoBehaviour {
    public TextMeshProUGUI mAmount;
    public Sprite mFlippedImage;
	ObscuredInt _amount = (ObscuredInt)0;

    public void Init(int amount) {
        _amount = (ObscuredInt)amount;
    }

    public void OnClicked() {
        StartCoroutine(FlipOver());
    }
	
    /// <summary>
    /// Each half lasts about a tenth of a TimeKeeper unit, since scale changes by ten times
    /// deltaTime per frame.
    /// </summary>
    IEnumerator FlipOver() {
        for(float s = 1f; s > 0; s -= TimeKeeper.deltaTime*10f) {
            transform.localScale = new Vector3(s, 1f, 1f);
            yield return null;
        }
        transform.localScale = Vector3.zero;
        GetComponent<Image>().sprite = mFlippedImage;
        mAmount.text = _amount.ToString();

        for(float s = 0f; s < 1f; s += TimeKeeper.deltaTime*10f) {
            transform.localScale = new Vector3(s, 1f, 1f);
            yield return null;
        }
        transform.localScale = Vector3.one;
    }
}
