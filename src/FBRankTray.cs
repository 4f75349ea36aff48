/*
 * Builds a sideways-scrolling tray of friend rank cards followed by invite cards from
 * PlayfabManager's rankings, but only once Facebook is logged in. Init lays the cards out left to
 * right, one slot width apart, and slides the tray up. WaitForFriends polls until at least two
 * rankings exist, then clears the tray and calls Init again. Show and Hide start and stop that
 * wait through the shared _CR handle, and the arrow buttons move every card by one slot inside a
 * five-slot window.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FBRankTray : MonoBehaviour
{
    public GameObject mRankItem;
	public GameObject mInviteItem;
    /// <summary>
    /// Number of slots scrolled past on the left; it runs from 0 up to TotalSlots - 5.
    /// </summary>
    private int SlotIndex;
    private int TotalSlots;
    private float startX;
    private float leftMostX;
    private float slotWidth;

    public float adjustY;
    public bool bDoIT;

    IEnumerator _CR;
    List<GameObject> items = new List<GameObject>();

    void Update() {

        // A one-shot toggle: setting bDoIT applies adjustY to the tray's local y once, then clears
        // itself.
        if (bDoIT) {
            bDoIT = false;
            DRANORIX.Utils.SetLY(gameObject, adjustY);
            return;
        }
    }

    public void Init()
    {
        // leftMostX keeps the template's x as the scroll origin, while startX moves one slotWidth
        // further for each card placed.
        leftMostX = startX = mRankItem.transform.localPosition.x;
        // The slot pitch is the template's rect width plus a 5-unit gap, so a card 100 wide gives
        // 105.
        slotWidth = mRankItem.GetComponent<RectTransform>().rect.width + 5f;
        TotalSlots = 0;

        int RCount = PlayfabManager.inst.mRankings.Count;

        if (!Facebook.Unity.FB.IsLoggedIn) {
            return;
        }

        // With fewer than two rankings, building waits for WaitForFriends, which calls Init again
        // once enough rankings have arrived.
        if (RCount < 2) {
            StartCoroutine(_CR = WaitForFriends());
            return;
        }

        // Reads keys 0, 1, 2 and so on, and stops at the first missing key, so there are at most
        // 32 rank cards.
        for (int n = 0; n < 32; n++) {

            if (!PlayfabManager.inst.mRankings.ContainsKey(n)) {
                break;
            }

            var fd = PlayfabManager.inst.mRankings[n] as PlayfabManager.FriendData;

            GameObject go = DRANORIX.Utils.DuplicateGOB(mRankItem);
            go.SetActive(true);
            // The pre-increment numbers the first card 1.
            go.GetComponent<FBRankItem>().Init(++TotalSlots, fd.FBID, fd.name, fd.lastScore, fd);

            DRANORIX.Utils.SetLX(go, startX);
            startX += slotWidth;
            items.Add(go);
		}

        // Pads with invite cards up to five slots; for example, 3 rankings give 2 invite cards
        // here.
        while (TotalSlots < 5) {
            TotalSlots++;
			GameObject go = DRANORIX.Utils.DuplicateGOB(mInviteItem);
			go.SetActive(true);

			DRANORIX.Utils.SetLX(go, startX);
			startX += slotWidth;
			items.Add(go);
		}

        // One more invite card always follows, so 3 rankings give 3 + 2 + 1 = 6 slots.
        TotalSlots++;
        GameObject go2 = DRANORIX.Utils.DuplicateGOB(mInviteItem);
        go2.SetActive(true);
        DRANORIX.Utils.SetLX(go2, startX);
        startX += slotWidth;
        items.Add(go2);


        transform.DOLocalMoveY(28.8f, 0.5f);

    }

    /// <summary>
    /// Moves the tray off screen and stops a refresh still waiting, whose Init would slide the tray
    /// back up; Show starts the refresh again.
    /// </summary>
    public void Hide() {
        DRANORIX.Utils.SetLY(gameObject, -140f);
        if (_CR != null) StopCoroutine( _CR );
        _CR = null;
    }

    public void Show() {
        if (_CR == null) {
            StartCoroutine(_CR = WaitForFriends());
        }
    }

    private void ClearList() {
        foreach (GameObject go in items) {
            Destroy(go);
        }
        items.Clear();
    }

    IEnumerator WaitForFriends() {

        float waitTimer = 0f;

        while (PlayfabManager.inst.mRankings.Count < 2 && waitTimer < 1f) {
            waitTimer += Time.deltaTime;
            yield return null;
        }

        // If rankings are still short, this requests friends and then their rankings, and restarts
        // the wait in a new coroutine kept in _CR so Hide can stop it.
        if (PlayfabManager.inst.mRankings.Count < 2) {

			PlayfabManager.inst.GetMyFriends(() => {
				PlayfabManager.inst.GetMyFriendRankings();
			});

            StartCoroutine(_CR = WaitForFriends());
            yield break;
        }

        // Old cards are destroyed before Init builds new ones; _CR is cleared last so Show can
        // start a new wait.
        ClearList();
        Init();
        _CR = null;


    }

    public void OnInvitePressed() {

	}

    public void OnLeftBtnPressed() {
        if (SlotIndex > 0) {
			SlotIndex--;
			SoundManager.inst.PlaySfx("NormalClick");
			int n = 0;
			foreach (GameObject go in items) {
				// Card n moves to leftMostX + (n - SlotIndex) * slotWidth; with a pitch of 105 and
				// SlotIndex 1, card 0 goes to leftMostX - 105.
				go.transform.DOLocalMoveX(leftMostX - (SlotIndex * slotWidth) + (n * slotWidth), 0.5f);
				n++;
			}
        }
    }

    public void OnRightBtnPressed() {
        if (SlotIndex < (TotalSlots - 5)) {
            SlotIndex++;
            SoundManager.inst.PlaySfx("NormalClick");
            int n = 0;
            foreach (GameObject go in items) {
                go.transform.DOLocalMoveX(leftMostX - (SlotIndex * slotWidth) + (n * slotWidth), 0.5f);
                n++;
            }
        }
    }


}
