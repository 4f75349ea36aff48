/*
 * Shows a cross-promotion banner picked at random from CDM.inst.mBanners. The banner stays
 * transparent and ignores clicks until its picture has downloaded. A banner whose link was clicked
 * before is never loaded, and clicks are recorded through DBM.res.AddClickedBanner.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class BannerLink : MonoBehaviour
{
	public RawImage mBannerPic = null;

    private string linkStr = string.Empty;
    private string _urlStr = string.Empty;
    IEnumerator _picCR;

    IEnumerator GetPic (string urlStr)
    {
        _urlStr = urlStr;
        WWW url = new WWW("https://www.banners.example/word_bites/banners/" + urlStr + ".jpg");

        Texture2D picTexture = new Texture2D(800, 165, TextureFormat.ARGB32, false);

        yield return url;

        // A failed download leaves the banner hidden.
        if (!string.IsNullOrEmpty(url.error)) yield break;

        url.LoadImageIntoTexture(picTexture);

        // The banner becomes visible and clickable only after a successful download.
        mBannerPic.texture = picTexture;
        mBannerPic.color = Color.white;
		mBannerPic.raycastTarget = true;
    }

    public void OnBannerClicked()
    {
        DBM.res.AddClickedBanner(linkStr);
    }

    /// <summary>
    /// Always uses the Android link.
    /// </summary>
    string GetLinkURL (CD_BannerData.Data bannerData)
    {
        return bannerData.AndroidURL;
    }

    public void ShowFriendBanner()
    {
		mBannerPic.raycastTarget = false;
        mBannerPic.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        int index = DRANORIX.Utils.RndRange(0, CDM.inst.mBanners.GetCount());

        CD_BannerData.Data bannerData = CDM.inst.mBanners.GetData(index);

        linkStr = GetLinkURL(bannerData);

        // An already clicked link leaves the banner transparent.
        if (!DBM.res.IsBannerClicked(linkStr))
            StartCoroutine(_picCR = GetPic(bannerData.picURL));
    }

    public void HideFriendBanner()
    {
		// A picture still downloading is stopped, so it cannot show the hidden banner again.
		if (_picCR != null) StopCoroutine(_picCR);
		mBannerPic.raycastTarget = false;
        mBannerPic.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
    }
}
