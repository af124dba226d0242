/*
 * Builds Graph API profile-picture URLs and unpacks responses parsed by MiniJSON, which are nested
 * Dictionary<string, object> and List<object> values, into string dictionaries or FriendInfo
 * objects. DeserializeJSONFriends fills the friend lists. RandomFriend, GetInvitableFriendInfo and
 * GetFriendInfo then read single entries from those lists. Invitable entries carry their own
 * picture.data.url, while in-game entries get a URL built by GetPictureURL. Every lookup uses
 * direct casts and indexers, so a missing key or an unexpected shape throws instead of returning a
 * default.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity; 

public static class FaceBookUtil
{
    
    //取得頭像網址
    public static string GetPictureURL(string facebookID, int? width = null, int? height=null, string type = null)
    {
        // An empty or null id returns an empty string rather than a URL.
        if (string.IsNullOrEmpty(facebookID)) return string.Empty;
        string url = String.Format("https://graph.facebook.com/{0}/picture", facebookID);
        // Each parameter is added with a leading '&'. For example, width 128, height 128 and type
        // null give "&width=128&height=128&redirect=false".
        string query = width != null ? "&width=" + width.ToString() : string.Empty;
        query += height != null ? "&height=" + height.ToString() : string.Empty;
        query += type != null ? "&type=" + type : string.Empty;
        // redirect=false makes the Graph API return JSON describing the picture instead of the
        // image itself. That JSON has the data.url shape that DeserializePictureURLString reads.
        query += "&redirect=false";
        // use logged in user's access token
        if (AccessToken.CurrentAccessToken.TokenString.Length>0)
            query += "&access_token=" + AccessToken.CurrentAccessToken.TokenString;
        // if there are any parameters, add them
        if (query != string.Empty)
            url += ("?g" + query);
        return url;
    }




    //隨機選好友資訊
    public static Dictionary<string,string> RandomFriend(List<object> friends)
    {
        //亂數取得陣列內的資料
        var dictionary = (Dictionary<string, object>)friends[UnityEngine.Random.Range(0, friends.Count)];
        //暫時存放傳回資訊
        Dictionary<string, string> anyInfoDic = new Dictionary<string, string>();
        // The int overload of Random.Range excludes its upper bound, so any index from 0 to
        // Count-1 can be picked. An empty list makes the lookup above throw.
        anyInfoDic["id"] = (string)dictionary["id"];
        anyInfoDic["name"] = (string)dictionary["name"];
        //取得朋友頭像網址
        var pictureObj = (Dictionary<string, object>)dictionary["picture"];
        //圖片網址
        var pictureData = (Dictionary<string, object>)pictureObj["data"];
        // The URL is read from the nested picture.data.url path inside the friend entry.
        anyInfoDic["image_url"] = (string)pictureData["url"];

        return anyInfoDic;

    }


    /// <summary>
    /// 取得可邀請的朋友
    /// </summary>
    /// <param name="friends"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    public static FriendInfo GetInvitableFriendInfo(List<object> friends, int index)
    {
        // The index must be within the list, and the entry must contain a picture object with a
        // data dictionary.
        var dictionary = (Dictionary<string, object>)friends[index];
        var pictureObj = (Dictionary<string, object>)dictionary["picture"];

        //圖片網址
        var pictureData = (Dictionary<string, object>)pictureObj["data"];
        FriendInfo friendInfo = new FriendInfo
        {
            name = (string)dictionary["name"],
            id = (string)dictionary["id"],
            image_url = (string)pictureData["url"]
        };




        return friendInfo;
    }




    public static FriendInfo GetFriendInfo(List<object> friends, int index)
    {
        var dictionary = (Dictionary<string, object>)friends[index];


        Debug.Log("GetFriendInfo id = " + (string)dictionary["id"]);

        // The image URL is built from the id at 128x128 instead of being read from the entry, so
        // these entries only need id and name.
        FriendInfo friendInfo = new FriendInfo
        {
            name = (string)dictionary["name"],
            id = (string)dictionary["id"],
            image_url = GetPictureURL((string)dictionary["id"], 128, 128)
        };




        return friendInfo;
    }



    /// <summary>
    /// 解析 JSON in app profile
    /// </summary>
    /// <param name="response"></param>
    /// <returns></returns>
    public static Dictionary<string,string> DeserializeJSONProfile(string response)
    {
        //Parse JSON
        var jObject = Facebook.MiniJSON.Json.Deserialize(response) as Dictionary<string, object>;

        // This variable is reused by each TryGetValue below.
        object outObj;
                       
        // A key is added only when the response has that field, so callers should check for a key
        // before reading it. A response that is not a JSON object makes jObject null.
        Dictionary<string ,string> profile = new Dictionary<string, string>();
        //名稱
        if(jObject.TryGetValue("name",out outObj)){
            profile["name"] = (string)outObj;
        }
        
        //用來跟公司的Facebook Business Account綁定
        if (jObject.TryGetValue("token_for_business", out outObj))
        {
            profile["token_for_business"] = (string)outObj;
        }
        //Email
        if (jObject.TryGetValue("email", out outObj))
        {
            profile["email"] = (string)outObj;
        }
        return profile;
    }
    /// <summary>
    /// 解析朋友 JSON
    /// </summary>
    /// <param name="response"></param>
    /// <param name="invitable_firends">可邀請的朋友</param>
    /// <param name="in_game_friends">在遊戲中的朋友</param>
    public static void DeserializeJSONFriends(string response,ref List<object> invitable_firends, ref List<object> in_game_friends)
    {
        //Parse JSON
        //我的朋友
        var frienfsJO = Facebook.MiniJSON.Json.Deserialize(response) as Dictionary<string, object>;

        object outObj;


        //可邀請的朋友
        if(frienfsJO.TryGetValue("invitable_friends",out outObj))
        {

            // The caller's invitable list is replaced by the data array.
            invitable_firends = (List<object>)((Dictionary<string, object>)outObj)["data"];

        }

        //遊戲內的好友在遊戲交友清單中     
        if(frienfsJO.TryGetValue("friends", out outObj))
        {
            // In-game friends are appended rather than replaced, so the caller's list must be
            // non-null and grows with repeated calls.
            in_game_friends.AddRange((List<object>)((Dictionary<string, object>)outObj)["data"]);

        }


    }

    // 解碼下傳的頭像網址
    public static string DeserializePictureURLString(string response)
    {
        return DeserializePictureURLObject(Facebook.MiniJSON.Json.Deserialize(response));
    }

    // 解碼下傳的頭像網址
    public static string DeserializePictureURLObject(object pictureObj)
    {
        //取得頭像網址
        Dictionary<string, object> dictionary = (Dictionary<string, object>)((Dictionary<string, object>)pictureObj)["data"];
        // A missing data key throws above. A data object without url returns null instead.
        object outUrlOjb = null;
        //頭像網址
        if (dictionary.TryGetValue("url", out outUrlOjb))
        {
            string url = (string)outUrlOjb;

            return url;
        }
        return null;
    }

}
