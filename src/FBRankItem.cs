/*
 * Fills one leaderboard row with position, name and a thousands-formatted score. Only when logged
 * in to Facebook does it load the picture and name. The local player's row gets a profile picture
 * and the label "Me". A friend's row loads a picture and fetches a first name from the Graph API
 * through WWW coroutines. GetFBName writes the fetched first name into the friend data, and
 * ScanForName keeps copying that data's name into the label.
 */
using DRANORIX;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using Facebook.MiniJSON;

public class FBRankItem : MonoBehaviour {
    public void Init(int position, string FBID, string name, int score, PlayfabManager.FriendData friendData) {
        _friendData = friendData;
        mPosition.text = position.ToString();
        // A name whose uppercase form starts with "FB" is shown as an empty label.
        mName.text = name.ToUpper().IndexOf("FB") == 0 ? string.Empty : name;
        mScore.text = Utils.FormatThousands(score);

        // When logged out, the row keeps only position, name and score, and no download starts.
        if(FB.IsLoggedIn == false) {
            // placeholder for logos when we're not logged in
            return;
        }

        // self
        if(FBID == PlayfabManager.mMyFBID) {
            StartCoroutine(GetFBPic(PlayfabManager.mMyFBID));
            mName.text = "Me";
        } else {
            StartCoroutine(ScanForName());
            StartCoroutine(GetFBPic(FBID));
            StartCoroutine(GetFBName(FBID, _friendData));
        }
    }

    IEnumerator GetFBName(string FBID, PlayfabManager.FriendData friendData) {
        if(FB.IsLoggedIn == true) {
            // Asks only for first_name, authenticated by the current access token; on an error or
            // a reply without that key the name stays as it was.
            WWW www = new WWW("https://graph.facebook.com/v2.6/"+FBID+"?fields=first_name&access_token="+AccessToken.CurrentAccessToken.TokenString);
            yield return www;


            if(string.IsNullOrEmpty(www.error)) {
                Hashtable HT = JSON.JsonDecode(www.text) as Hashtable;

                if(HT != null && HT.ContainsKey("first_name")) {
                    friendData.name = HT["first_name"].ToString();
                }
            }                   
        }
    }


    IEnumerator GetFBPic(string FBID) {
        WWW www = new WWW("https://graph.facebook.com/"+FBID+"/picture?type=square");
        yield return www;

        // The row may be destroyed while the download runs, so the texture is set only if the
        // picture object still exists.
        if(www.texture != null && mProfilePic.gameObject.IsDestroyed() == false)
            mProfilePic.texture = www.texture;
    }

    void GetPicture(IGraphResult result) {
        if(result.Error == null) {
            StartCoroutine(LoadPic(result.RawResult));
        }
    }

    /// <summary>
    /// Expects JSON with a data object holding a url, and loads the image found there into a new
    /// ARGB32 texture.
    /// </summary>
    IEnumerator LoadPic(string inputStr) {
        Dictionary<string, object> dict = Json.Deserialize(inputStr) as Dictionary<string, object>;
        Dictionary<string, object> dataDict = dict["data"] as Dictionary<string, object>;

        WWW url = new WWW((string)dataDict["url"]);
        Texture2D picTexture = new Texture2D(128, 128, TextureFormat.ARGB32, false);
        yield return url;
        url.LoadImageIntoTexture(picTexture);

        mProfilePic.texture = picTexture;
    }

    /// <summary>
    /// Re-reads the name every second until the coroutine stops, so a name that arrives late still
    /// reaches the label.
    /// </summary>
    IEnumerator ScanForName() {
        while(true) {
            mName.text = _friendData.name.ToUpper().IndexOf("FB") == 0 ? string.Empty : _friendData.name;
            yield return new WaitForSeconds(1f);
        }
    }

    public TextMeshProUGUI mPosition;
    public RawImage mProfilePic;
    public Text mName;
    public TextMeshProUGUI mScore;
    PlayfabManager.FriendData _friendData;
}
