/*
 * Builds the list of invitable friends each time the dialog is enabled and sends invites for the
 * ticked rows. The friend whose name matches the clicked row in mCurrentInvite goes first and is
 * ticked; everyone else starts unticked. Rows are 70 units apart, and the scroll area is 70 tall
 * plus 70 per row. With no invitable friends a no-friends popup appears after 0.75 seconds, and
 * closing it closes this dialog too. InviteFriendsItem holds each row's name, invite id and tick
 * toggle.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Advertisements;
using System.Collections.Generic;

public class InviteFriendsDlg : MonoBehaviour
{
    public GameObject mInviteItem;
    public GameObject mInviteSentMsg;
    public GameObject mNoFriendsDlg;
    public RectTransform mScrollArea;

    public GameObject mCurrentInvite;
    private BetterList<GameObject> items = new BetterList<GameObject>();

    private void OnEnable()
    {
        foreach (GameObject item in items)
        {
            GameObject.Destroy(item);
        }
        items.Clear();
        float tempY = mInviteItem.transform.localPosition.y;
        int size = 70;


        bool foundOne = false;
        string currentName = string.Empty;
        if (mCurrentInvite != null)
        {
            // Label 1 of the clicked row is compared with the friend names; only the first friend
            // that matches is placed at the top.
            currentName = mCurrentInvite.GetComponent<LabelBinder>().GetLabel(1);
            foreach (PlayfabManager.FriendData data in PlayfabManager.inst.invitableFriends)
            {
                if (data.name != currentName)
                {
                    continue;
                }
                GameObject item = RBG.Utils.DuplicateGOB(mInviteItem);
                item.SetActive(true);
                item.SetLY(tempY);
                tempY -= 70;
                size += 70;
                item.GetComponent<InviteFriendsItem>().Init(data.name, data.FBID, true);
                items.Add(item);
                foundOne = true;
                break;
            }
        }
        foreach (PlayfabManager.FriendData data in PlayfabManager.inst.invitableFriends)
        {
            // Once a match was found, every friend with that name is skipped here, not only the
            // first, so friends who share that name are left out of the list.
            if (foundOne && data.name == currentName)
            {
                continue;
            }
            GameObject item = RBG.Utils.DuplicateGOB(mInviteItem);
            item.SetActive(true);
            item.SetLY(tempY);
            tempY -= 70;
            size += 70;
            item.GetComponent<InviteFriendsItem>().Init(data.name, data.FBID, false);
            items.Add(item);
        }

        // For example, three friends give a height of 70 + 3 × 70 = 280.
        mScrollArea.sizeDelta = new Vector2(mScrollArea.sizeDelta.x, size);
        this.gameObject.transform.localScale = Vector3.one * 0.9f;
        this.gameObject.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutElastic);

        if (PlayfabManager.inst.invitableFriends.Count == 0)
        {
            RBG.Utils.WaitFor(0.75f, (object f) =>
            {
                SoundManager.inst.PlaySfx("GameOverPopup");
                mNoFriendsDlg.SetActive(true);
                mNoFriendsDlg.transform.localScale = Vector3.one * 0.9f;
                mNoFriendsDlg.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutElastic);
                StartCoroutine(WaitForNoFriends());
            });
        }
    }

    private IEnumerator WaitForNoFriends()
    {
        while(mNoFriendsDlg.activeSelf)
        {
            yield return null;
        }
        SoundManager.inst.PlaySfx("NormalClick");
        this.gameObject.SetActive(false);
    }

    public void OnInviteBtnPressed()
    {
        SoundManager.inst.PlaySfx("NormalClick");
        List<string> inviteList = new List<string>();
        foreach (GameObject obj in items)
        {
            InviteFriendsItem item = obj.GetComponent<InviteFriendsItem>();
            // A row counts as ticked when its tick-on object is active.
            if (item.mTickOn.activeSelf)
            {
                inviteList.Add(item.mFBInviteID);
            }
        }

        if (inviteList.Count > 0)
        {
            PlayfabManager.inst.SendFriendInvites(inviteList).Done((object bSent) =>
            {
                // The invite counter and log are updated only when the result is true.
                if ((bool)bSent)
                {
                    DBM.res.friendInvites += inviteList.Count;
                    PlayfabManager.inst.LogEventParams("share", "pos", "EOL_Invite", "count", DBM.res.friendInvites); 
                    mInviteSentMsg.SetActive(true);
                }
            });
        }
    }

    public void CancelDlgPressed()
    {
        SoundManager.inst.PlaySfx("NormalClick");
        this.gameObject.SetActive(false);
        // Clearing this means the next open, if nothing sets it first, has no friend placed first
        // or ticked.
        mCurrentInvite = null;
    }
}

public class InviteFriendsItem : MonoBehaviour
{
    public TextMeshProUGUI mName;
    public GameObject mTickOn;
    public GameObject mTickOff;

    public string mFBInviteID=string.Empty;
    public void Init(string name, string inviteID, bool tickOn)
    {
        mName.text = name;
        mFBInviteID = inviteID;
        mTickOn.SetActive(tickOn);
        mTickOff.SetActive(!tickOn);
    }

    public void OnBtnToggle()
    {
        SoundManager.inst.PlaySfx("NormalClick");
        // Both objects flip together, so they stay opposite, as Init set them.
        mTickOn.SetActive(!mTickOn.activeSelf);
        mTickOff.SetActive(!mTickOff.activeSelf);
    }
}
