/*
 * Wraps the Facebook Unity SDK in a persistent MonoBehaviour that logs the player in, loads their
 * profile and friends, answers and deletes app requests, shares to the feed, and downloads profile
 * pictures with a small disk cache. Awake registers the instance, builds empty friend groups and
 * calls FB.Init. Init then starts a two-step login (publish permissions, then read permissions)
 * whose success runs OnLoggedIn. OnLoggedIn queries the profile, and QueryMeCallBack then clears
 * friend data and starts paged in-game-friend and app-request queries, each callback following the
 * response's paging.next link until none is left. Results land in the shared FriendGroupList and
 * FriendGroupDict, and callers learn of progress through the public Action properties, some of
 * which fire once and are then cleared.
 */
using System;
using System.IO;
using Facebook.MiniJSON;
using Facebook.Unity;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FacebookManagerBase : MonoBehaviour, IFacebookManager
{
    #region Variables

    /// <summary>
    /// Invoked only by OnResponse_GetAccountFriend.
    /// </summary>
    protected Action _SyncFriend_OnFinish;
    /// <summary>
    /// Receives the SDK error text and raw result of a failed read-permission login; LoginCallback
    /// clears it after one call.
    /// </summary>
    protected Action<string, string> _OnLoginFail;
    /// <summary>
    /// Receives short codes such as "login_failed", "cancelled", "app_request_failed" and
    /// "query_invitable_friend_failed" through CallOnError.
    /// </summary>
    protected Action<string> _OnError;
    /// <summary>
    /// Receives the recipient ids and the request id after a successful app request.
    /// </summary>
    protected Action<string[], string> _AppRequestCallback;
    #endregion

    #region Getter / Setter
    public Action SyncFriend_OnFinish
    {
        get { return _SyncFriend_OnFinish; }
        set { _SyncFriend_OnFinish = value; }
    }
    public Action<string, string> OnLoginFail
    {
        get { return _OnLoginFail; }
        set { _OnLoginFail = value; }
    }
    public Action<string> OnError
    {
        get { return _OnError; }
        set { _OnError = value; }
    }
    public Action<string[], string> OnAppRequestCallback
    {
        get { return _AppRequestCallback; }
        set { _AppRequestCallback = value; }
    }
    #endregion
    /// <summary>
    /// Set to true by CallOnInvitableFriendIsReady once the last invitable-friend page has been
    /// read; nothing shown here sets it back to false.
    /// </summary>
    public bool InvitableFriendIsReady
    {
        get { return _InvitableFriendIsReady; }
        set
        {
            _InvitableFriendIsReady = value;
        }
    }
    protected bool _InvitableFriendIsReady;
    /// <summary>
    /// Set to true when InGameFriendCallBack reaches a page with no next link.
    /// </summary>
    public bool InGameFriendIsReady
    {
        get { return _InGameFriendIsReady; }
        set
        {
            _InGameFriendIsReady = value;
        }
    }
    protected bool _InGameFriendIsReady;
    /// <summary>
    /// Run once after login by OnLoggedIn, or directly by Init when already logged in.
    /// </summary>
    protected Action _CallOnLoggdIn;
    public Action<Texture> OnMyPictureLoad
    {
        get { return _MyPictureCallback; }
        set { _MyPictureCallback = value; }
    }
    /// <summary>
    /// One list per FriendGroup. It keeps arrival order and can hold duplicates if an id appears on
    /// more than one page.
    /// </summary>
    public Dictionary<FriendGroup, List<FriendInfo>> FriendGroupList
    {
        get { return _FriendGroupList; }
        set { _FriendGroupList = value; }
    }
    /// <summary>
    /// The same friends keyed by id, with a later entry for an id replacing an earlier one;
    /// GetFriendInfo reads from this.
    /// </summary>
    public Dictionary<FriendGroup, Dictionary<string, FriendInfo>> FriendGroupDict
    {
        get { return _FriendGroupDict; }
        set { _FriendGroupDict = value; }
    }
    protected Dictionary<FriendGroup, List<FriendInfo>> _FriendGroupList;
    protected Dictionary<FriendGroup, Dictionary<string, FriendInfo>> _FriendGroupDict;
    public static Dictionary<string, string> profile
    {
        get { return _profile; }
        set { _profile = value; }
    }
    #region Variables
    /// <summary>
    /// Static, so the last parsed profile is shared by every instance and survives this object's
    /// destruction.
    /// </summary>
    protected static Dictionary<string, string> _profile = null;
    public Action<Texture> _MyPictureCallback;
    /// <summary>
    /// Holds only the raw "data" list of the most recently parsed page, not the whole result.
    /// </summary>
    protected List<object> invitable_firends;
    protected List<object> in_game_friends;
    #endregion


    public Action CallOnLoggdIn
    {
        get { return _CallOnLoggdIn; }
        set { _CallOnLoggdIn = value; }
    }

    public Action OnInvitableFriendIsReady
    {
        get { return _OnInvitableFriendIsReady; }
        set { _OnInvitableFriendIsReady = value; }
    }
    public Action OnInGameFriendIsReady
    {
        get { return _OnInGameFriendIsReady; }
        set { _OnInGameFriendIsReady = value; }
    }

    protected Action _OnInvitableFriendIsReady;
    protected Action _OnInGameFriendIsReady;
    /// <summary>
    /// These query strings are assigned in Awake, so they are empty until Awake has run.
    /// </summary>
    protected string meQueryString;
    protected string inGameFriendQuery;
    protected string invitableFriendQuery;
    protected string meRequestQuery;
    /// <summary>
    /// Defaults to false, and then InvitableFriendCallBack treats the first page as the whole
    /// result.
    /// </summary>
    protected bool invitableFriendPageEnable;
    #region ICommon
    /// <summary>
    /// Replaces the group containers with new ones rather than emptying them, so a caller still
    /// holding the old lists or dictionaries keeps the stale data.
    /// </summary>
    public void Clear()
    {
        ResetFriend();
    }

    /// <summary>
    /// The login result travels LoginCallbackWithPublishPermissions, then
    /// FB.LogInWithReadPermissions, then LoginCallback, then OnLoggedIn; login is asynchronous, so
    /// this method returns before any of them run.
    /// </summary>
    public void Init()
    {
        if (!FB.IsLoggedIn)
        {
            var perms = new List<string>
            {
                "publish_actions"
            };
            FB.LogInWithPublishPermissions(perms, LoginCallbackWithPublishPermissions);
            Debug.Log("Init(), facebook Do login");
        }
        // Unlike OnLoggedIn, this path does not clear CallOnLoggdIn, so it can fire again after a
        // later login.
        if (FB.IsLoggedIn && CallOnLoggdIn != null)
        {
            Debug.Log("FB.IsLoggedIn = true , CallOnLoggdIn");
            CallOnLoggdIn();
        }
    }

    /// <summary>
    /// Marks each entry as downloading and starts a load keyed by its id; each texture arrives
    /// through that entry's own CallBackTextureLoad.
    /// </summary>
    public virtual void LoadTextureFromList(List<FriendInfo> list)
    {
        foreach (var info in list)
        {
            info.downloading = true;
            LoadPictureURL(info.id, info.image_url, info.CallBackTextureLoad);
        }
    }
    public virtual void LoadTextureFromInfo(FriendInfo info)
    {
        info.downloading = true;
        LoadPictureURL(info.id, info.image_url, info.CallBackTextureLoad);
    }

    /// <summary>
    /// FB.AppRequest shows the SDK request dialog; its result, including a cancel, is handled by
    /// AppRequestCallback.
    /// </summary>
    public virtual void InviteFriend(string title, string message, string[] to, string[] excludeIds = null)
    {

        Debug.Log("onChallengeClicked");

        FB.AppRequest(message, to, null, excludeIds, null, string.Empty, title, AppRequestCallback);
    }

    public virtual void Feed(string linkCaption, string linkName, string pictureUrl, string linkUrl,
        string linkDescription, FacebookDelegate<IShareResult> callback = null)
    {
        Debug.Log("onFeed");

        // new Uri throws for a null or malformed string, so a bad linkUrl or pictureUrl stops the
        // call before anything is shared.
        Uri linkUri = new Uri(linkUrl);
        Uri pictureUri = new Uri(pictureUrl);
        Uri link = linkUri;
        FB.FeedShare(
            string.Empty,
            link,
            linkName,
            linkCaption,
            linkDescription,
            pictureUri,
            string.Empty,
            callback);
    }

    public virtual void SharePicture(string message, byte[] picture, FacebookDelegate<IGraphResult> callback = null)
    {
        Debug.Log("onSharePicture");
        // The message and image bytes go as multipart form fields in a Graph API POST; the result
        // goes only to the optional callback.
        WWWForm form = new WWWForm();
        form.AddField("message", message);
        form.AddBinaryData("picture", picture);
        FB.API("me/photos/feed", HttpMethod.POST, callback, form);
    }
    #endregion

    #region unity function
    protected virtual void Awake()
    {
        Debug.Log("FacebookManagerBase Awake");
        // Registers this object as the singleton and keeps it across scene loads; OnDestroy clears
        // the registration.
        FacebookManager.Instance = this;
        DontDestroyOnLoad(gameObject);
        meQueryString = "/me?fields=id,name,email";
        // Field initializers run before Awake, so inGameFriendsField and invitableFriendField
        // already hold their values here.
        inGameFriendQuery = inGameFriendsField;
        invitableFriendQuery = invitableFriendField;
        meRequestQuery = "/me/apprequests";
        // Must run before any friend callback, because AddInGameFriendList and
        // AddInvitableFriendList index the group dictionaries directly.
        ResetFriend();
        FB.Init(this.OnInitComplete, this.OnHideUnity);
    }
    void OnDestroy()
    {
        FacebookManager.Instance = null;
    }
    #endregion

    #region Helper :: Private

    private void ResetFriend()
    {
        // Exactly two groups are created, so any other FriendGroup value used as a key throws
        // KeyNotFoundException in the methods that index these dictionaries.
        FriendGroupList = new Dictionary<FriendGroup, List<FriendInfo>>()
        {
            { FriendGroup.可邀請的朋友, new List<FriendInfo>() },
            { FriendGroup.遊戲中好友, new List<FriendInfo>() }
        };
        FriendGroupDict = new Dictionary<FriendGroup, Dictionary<string, FriendInfo>>()
        {
            { FriendGroup.可邀請的朋友, new Dictionary<string, FriendInfo>() },
            { FriendGroup.遊戲中好友, new Dictionary<string, FriendInfo>() }
        };
        in_game_friends = new List<object>();
        invitable_firends = new List<object>();
    }

    /// <summary>
    /// Empties the existing containers in place, so references callers hold stay valid and become
    /// empty.
    /// </summary>
    private void ClearFriendData()
    {
        foreach (var pair in FriendGroupList)
        {
            if (pair.Value != null)
            {
                pair.Value.Clear();
            }
        }
        foreach (var pair in FriendGroupDict)
        {
            if (pair.Value != null)
            {
                pair.Value.Clear();
            }
        }
        if (in_game_friends != null)
        {
            in_game_friends.Clear();
        }
        if (invitable_firends != null)
        {
            invitable_firends.Clear();
        }
    }

    protected virtual void OnInitComplete()
    {
        Debug.Log("OnInitComplete");
        // Deferred app link data is only logged, then the session is logged out, so a new login is
        // needed through Init.
        FB.Mobile.FetchDeferredAppLinkData(OnFetchDeferredAppLinkDataCallback);
        FB.LogOut();
    }

    private void OnFetchDeferredAppLinkDataCallback(IAppLinkResult result)
    {
        Debug.Log("OnFetchDeferredAppLinkDataCallback: " + result.RawResult);
    }

    protected virtual void OnHideUnity(bool isGameShown)
    {
        Debug.Log("OnHideUnity");
    }

    protected virtual void LoginCallback(IResult result)
    {
        Debug.Log("LoginCallback");
        if (FB.IsLoggedIn)
        {
            OnLoggedIn();
        }
        else
        {
            // On failure OnLoginFail fires at most once and is then cleared, while OnError gets
            // "login_failed" on every failure.
            Debug.LogWarning("Login Error : " + result.Error);
            Debug.LogWarning("Login Error : " + result.RawResult);
            if (OnLoginFail != null)
            {
                Debug.Log("call OnLoginFail , OnLoginFail set to null");
                OnLoginFail(result.Error, result.RawResult);
                OnLoginFail = null;
            }
            CallOnError("login_failed");
        }
    }
    protected void LoginCallbackWithPublishPermissions(IResult result)
    {
        // A null result or an error ends the chain here: the read-permission login is never
        // requested and neither OnLoginFail nor OnError is called.
        if (result == null) return;
        if (result.Error != null)
        {
            Debug.LogError("LoginCallbackWithPublishPermissions: " + result.Error);
            return;
        }
        var perms = new List<string>
        {
            "public_profile" , "user_friends", "email",  "user_photos"
        };
        FB.LogInWithReadPermissions(perms, LoginCallback);
    }

    #endregion


    protected virtual void OnLoggedIn()
    {
        Debug.Log("Logged in. ID: " + AccessToken.CurrentAccessToken.UserId);
        // Resets the retry counter used by QueryMeCallBack so every login gets a fresh set of
        // retries.
        QueryMeError = 0;
        FB.API(meQueryString, HttpMethod.GET, QueryMeCallBack);
        // Loads the player's own 128x128 picture keyed by user id and hands it to OnMyPictureLoad.
        LoadPictureAPI(AccessToken.CurrentAccessToken.UserId, FaceBookUtil.GetPictureURL(AccessToken.CurrentAccessToken.UserId, 128, 128), OnMyPictureLoad);
        if (CallOnLoggdIn != null)
        {
            CallOnLoggdIn();
            CallOnLoggdIn = null;
        }
    }
    /// <summary>
    /// On success it fills the static profile and FacebookModel, then starts the friend and request
    /// queries. Invitable friends are not requested here; QueryInvitableFriend must be called for
    /// them.
    /// </summary>
    protected virtual void QueryMeCallBack(IResult result)
    {
        Debug.Log("APICallback");
        if (result.Error != null)
        {
            Debug.LogWarning(result.Error);
            // The same query is sent again after an error, at most 3 times per login.
            if (QueryMeError++ < 3)
            {
                FB.API(meQueryString, HttpMethod.GET, QueryMeCallBack);
            }
            return;
        }
        profile = FaceBookUtil.DeserializeJSONProfile(result.RawResult);
        // TryGetValue sets its out field to null when the key is missing, so a profile without
        // "email" leaves FacebookModel.email null.
        profile.TryGetValue("name", out FacebookModel.Username);
        profile.TryGetValue("email", out FacebookModel.email);
        if (!profile.TryGetValue("token_for_business", out FacebookModel.token_for_business))
        {
            Debug.LogWarning("FacebookModel.token_for_business is null , this may cause login fail.");
        }
        // Friend data is emptied before the new queries, so pages from this login are not mixed
        // with pages from an earlier one.
        ClearFriendData();
        // An empty page query marks that no paging has started yet for invitable friends.
        invitableriendPageQuery = string.Empty;
        FB.API(inGameFriendQuery, HttpMethod.GET, InGameFriendCallBack);
        FB.API(meRequestQuery, HttpMethod.GET, meRquestQueryCallBack);
        // Unlike the login callbacks, OnQueryMeCallBack is not cleared and fires after every
        // successful profile query.
        if (OnQueryMeCallBack != null)
        {
            OnQueryMeCallBack();
        }

    }

    /// <summary>
    /// An error reports "query_invitable_friend_failed" without retrying and without setting
    /// InvitableFriendIsReady. A success appends the page's friends and then either follows
    /// paging.next or signals readiness.
    /// </summary>
    private void InvitableFriendCallBack(IResult result)
    {
        Debug.Log("InvitableFriendCallBack");
        if (result.Error != null)
        {
            CallOnError("query_invitable_friend_failed");
            return;
        }
        InvitableFriendError = 0;
        Dictionary<string, object> invitable = BuildInvitableFriend(result);

        print(result.RawResult);
        object pagingObj = null;
        object next_page = null;
        if (invitableFriendPageEnable)
        {
            if (invitable != null && invitable.TryGetValue("paging", out pagingObj))
            {
                (pagingObj as Dictionary<string, object>).TryGetValue("next", out next_page);
            }
        }

        if (next_page == null)
        {
            CallOnInvitableFriendIsReady();
        }
        else
        {
            QueryNextInvitableFriendPage(next_page);
        }
    }

    private void QueryNextInvitableFriendPage(object next_page)
    {
        invitableriendPageQuery = next_page.ToString();
        invitableriendPageQuery = invitableriendPageQuery.Replace(facebookApiUrl, string.Empty);
        Debug.Log("InvitableFriend Call next " + invitableriendPageQuery);
        FB.API(invitableriendPageQuery, HttpMethod.GET, InvitableFriendCallBack);
    }

    private void InvitableFriendCallBackException(IResult result)
    {
        int retry = 3;
        Debug.LogWarning(result.Error);
        if (invitableriendPageQuery == string.Empty)
        {
            invitableriendPageQuery = invitableFriendQuery;
        }
        if (InvitableFriendError < retry)
        {
            FB.API(invitableriendPageQuery, HttpMethod.GET, InvitableFriendCallBack);
            Debug.LogWarning(invitableriendPageQuery);
        }
        InvitableFriendError++;
        if (InvitableFriendError >= retry)
        {
            CallOnInvitableFriendIsReady();
        }
    }

    /// <summary>
    /// Sets the ready flag, then fires the listener once and clears it, so a listener added later
    /// must check InvitableFriendIsReady itself.
    /// </summary>
    private void CallOnInvitableFriendIsReady()
    {
        Debug.Log("OnInvitableFriendIsReady");
        InvitableFriendIsReady = true;
        if (OnInvitableFriendIsReady != null)
        {
            OnInvitableFriendIsReady();
            OnInvitableFriendIsReady = null;
        }
    }

    /// <summary>
    /// The response can hold the friends under "invitable_friends" or at the top level; either way
    /// its "data" list replaces invitable_firends and is appended to the group. The dictionary
    /// returned is the one holding "paging".
    /// </summary>
    private Dictionary<string, object> BuildInvitableFriend(IResult result)
    {
        var dict = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
        object friend_obj = null;
        Dictionary<string, object> friend_dict = null;

        if (!dict.TryGetValue("invitable_friends", out friend_obj))
        {
            friend_obj = dict;
        }
        if (friend_obj != null)
        {
            friend_dict = (Dictionary<string, object>)friend_obj;
        }

        object data_obj = null;
        if (friend_dict != null)
        {
            friend_dict.TryGetValue("data", out data_obj);
        }
        invitable_firends = null;
        if (data_obj != null)
        {
            invitable_firends = (List<object>)data_obj;
        }
        AddInvitableFriendList();
        return friend_dict;
    }

    /// <summary>
    /// Follows paging.next with this same callback. The "data" of the response that has no next
    /// link is passed to QueryRquestEnd.
    /// </summary>
    private void meRquestQueryCallBack(IResult result)
    {
        Debug.Log("meRequestQueryCallBack");
        if (result.Error != null)
        {
            Debug.LogWarning(result.Error);
            return;
        }
        object request_data = null;
        Dictionary<string, object> requestDict = BuildRequest(result, ref request_data);

        // A response without a "data" key ends the walk here, and nothing is deleted.
        if (request_data == null)
        {
            Debug.Log("no request");
            return;
        }
        object pagingObj = null;
        object next_page = null;
        if (requestDict != null && requestDict.TryGetValue("paging", out pagingObj))
        {
            (pagingObj as Dictionary<string, object>).TryGetValue("next", out next_page);
        }
        if (next_page == null)
        {
            QueryRquestEnd(request_data);
        }
        else
        {
            requestQueryPage = next_page.ToString();
            requestQueryPage = requestQueryPage.Replace(facebookApiUrl, string.Empty);
            Debug.Log("requestQueryPage Call next " + requestQueryPage);
            FB.API(requestQueryPage, HttpMethod.GET, meRquestQueryCallBack);
        }
    }

    /// <summary>
    /// Sends a Graph API DELETE with no callback for each request whose id is non-empty, skipping
    /// null items and items without an id.
    /// </summary>
    private static void QueryRquestEnd(object request_data)
    {
        Debug.Log("meRquestQuery End");

        List<object> request_list = (List<object>)request_data;
        Debug.Log("request_list length : " + request_list.Count);

        foreach (object item in request_list)
        {
            if (item == null)
            {
                Debug.Log("QueryRquestEnd item is null");
                continue;
            }

            var item_dict = (Dictionary<string, object>)item;
            if (item_dict == null)
            {
                Debug.Log("QueryRquestEnd item_dict is null");
                continue;
            }

            object request_id = null;
            item_dict.TryGetValue("id", out request_id);
            if (request_id == null)
            {
                Debug.Log("QueryRquestEnd request_id is null");
                continue;
            }
            if (request_id.ToString() != string.Empty)
            {
                string id = request_id.ToString();
                Debug.Log("Delete request id " + id);
                FB.API(id, HttpMethod.DELETE);
                continue;
            }
        }
    }

    /// <summary>
    /// Returns the parsed root object and puts its "data" value in request_data, or null if the key
    /// is missing.
    /// </summary>
    private Dictionary<string, object> BuildRequest(IResult result, ref object request_data)
    {
        Debug.Log("BuildRequest: " + result.RawResult);
        var dict = Json.Deserialize(result.RawResult) as Dictionary<string, object>;

        object data_obj = null;
        Dictionary<string, object> data_dict = null;
        data_obj = dict;
        if (data_obj != null)
        {
            data_dict = (Dictionary<string, object>)data_obj;
        }

        if (data_dict != null)
        {
            data_dict.TryGetValue("data", out request_data);
        }
        return data_dict;
    }

    /// <summary>
    /// Errors retry the current page, or the first query if paging has not started, while
    /// InGameFriendError is below 3. The counter is reset to 0 on each successful page.
    /// </summary>
    private void InGameFriendCallBack(IResult result)
    {
        Debug.Log("InGameFriendCallBack");
        if (result.Error != null)
        {
            Debug.LogWarning(result.Error);
            if (InGameFriendPageQuery == string.Empty)
            {
                InGameFriendPageQuery = inGameFriendQuery;
            }
            if (InGameFriendError < 3)
            {
                FB.API(InGameFriendPageQuery, HttpMethod.GET, InGameFriendCallBack);
            }
            // The counter grows even when no retry is sent; once it reaches 3, later errors send
            // nothing.
            InGameFriendError++;
            return;
        }
        InGameFriendError = 0;
        Dictionary<string, object> in_game = BuildInGameFriend(result);

        object pagingObj = null;
        object next_page = null;
        if (in_game != null && in_game.TryGetValue("paging", out pagingObj))
        {
            (pagingObj as Dictionary<string, object>).TryGetValue("next", out next_page);
        }

        if (next_page == null)
        {
            Debug.Log("OnInGameFriendIsReady");
            // OnInGameFriendIsReady is not cleared after it fires, so it runs again whenever a
            // later query finishes.
            if (OnInGameFriendIsReady != null)
            {
                OnInGameFriendIsReady();
            }
            InGameFriendIsReady = true;
        }
        else
        {
            Debug.Log("InGameFriend Call next " + InGameFriendPageQuery);
            InGameFriendPageQuery = next_page.ToString();
            InGameFriendPageQuery = InGameFriendPageQuery.Replace(facebookApiUrl, string.Empty);
            FB.API(InGameFriendPageQuery, HttpMethod.GET, InGameFriendCallBack);
        }
    }

    /// <summary>
    /// Mirrors BuildInvitableFriend, looking for the "friends" wrapper produced by the
    /// fields-expanded /me query before falling back to the top level.
    /// </summary>
    private Dictionary<string, object> BuildInGameFriend(IResult result)
    {
        var dict = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
        object friend_obj = null;
        Dictionary<string, object> friend_dict = null;
        if (!dict.TryGetValue("friends", out friend_obj))
        {
            friend_obj = dict;
        }
        if (friend_obj != null)
        {
            friend_dict = (Dictionary<string, object>)friend_obj;
        }
        object data_obj = null;
        if (friend_dict != null)
        {
            friend_dict.TryGetValue("data", out data_obj);
        }
        in_game_friends = null;
        if (data_obj != null)
        {
            in_game_friends = (List<object>)data_obj;
        }

        AddInGameFriendList();
        return friend_dict;
    }

    /// <summary>
    /// Besides filling both group containers, it caches each friend's name on disk under
    /// GetFacebookIdKey, which LoadUsernameFromCache reads back.
    /// </summary>
    protected virtual void AddInGameFriendList()
    {
        if (in_game_friends == null) return;

        List<FriendInfo> group_list = FriendGroupList[FriendGroup.遊戲中好友];
        Dictionary<string, FriendInfo> group_dict = FriendGroupDict[FriendGroup.遊戲中好友];
        for (int i = 0; i < in_game_friends.Count; i++)
        {
            FriendInfo friend_item = FaceBookUtil.GetFriendInfo(in_game_friends, i);
            if (friend_item == null) continue;
            WriteStringToCache(GetFacebookIdKey(friend_item.id), friend_item.name);
            group_list.Add(friend_item);
            group_dict[friend_item.id] = friend_item;
        }
    }
    /// <summary>
    /// The suffix keeps username cache files apart from picture files, which are keyed by the bare
    /// id.
    /// </summary>
    protected string GetFacebookIdKey(string id)
    {
        return id + "_username";
    }

    protected virtual void AddInvitableFriendList()
    {
        if (invitable_firends == null) return;

        List<FriendInfo> group_list = FriendGroupList[FriendGroup.可邀請的朋友];
        Dictionary<string, FriendInfo> group_dict = FriendGroupDict[FriendGroup.可邀請的朋友];

        for (int i = 0; i < invitable_firends.Count; i++)
        {
            FriendInfo item = FaceBookUtil.GetInvitableFriendInfo(invitable_firends, i);
            if (item == null) continue;
            group_list.Add(item);
            group_dict[item.id] = item;
        }
    }
    /// <summary>
    /// A missing result or an error reports "app_request_failed". Otherwise the JSON is checked for
    /// "cancelled" first, then "request".
    /// </summary>
    protected virtual void AppRequestCallback(IResult result)
    {
        Debug.Log("AppRequestCallback");
        if (result == null || result.Error != null)
        {
            CallOnError("app_request_failed");
            return;
        }

        Debug.Log(result.RawResult);

        var dict = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
        object request_id;

        if (dict.TryGetValue("cancelled", out request_id))
        {
            Debug.Log("Request cancelled");
            CallOnError("cancelled");
        }
        else if (dict.TryGetValue("request", out request_id))
        {
            string id = request_id.ToString();
            if (dict.TryGetValue("to", out request_id))
            {
                string[] uIds = null;
                // The "to" value is one comma-separated string, so "111,222" gives the array
                // ["111", "222"].
                uIds = request_id.ToString().Split(',');
                Debug.Log("request id:" + id);
                Debug.Log("to id:");
                foreach (var to in uIds)
                {
                    Debug.Log(to);
                }
                if (OnAppRequestCallback != null) OnAppRequestCallback(uIds, id);
            }
            Debug.Log("Request sent");
        }
    }

    private void CallOnError(string message = "")
    {
        if (OnError != null)
        {
            OnError(message);
        }
    }

    #region Picture Load
    public virtual void LoadMyPictureAPI()
    {
        LoadPictureAPI(AccessToken.CurrentAccessToken.UserId, FaceBookUtil.GetPictureURL(AccessToken.CurrentAccessToken.UserId, 128, 128), OnMyPictureLoad);
    }
    public virtual void LoadPictureAPI(string cache_key, string fbQueryImageCmd, Action<Texture> callback)
    {
        LoadPictureURL(cache_key, fbQueryImageCmd, callback);
    }

    /// <summary>
    /// Returns false with an empty string when the file is missing or was last written more than 7
    /// days ago; an expired file is left on disk.
    /// </summary>
    protected bool CheckLocalCache(string key, out string result_string)
    {
        result_string = string.Empty;
        string path = GetCachePath(key);
        if (File.Exists(path))
        {
            DateTime lastWrite = File.GetLastWriteTime(path);
            if ((DateTime.Now - lastWrite).TotalDays > 7)
            {
                return false;
            }

            return LoadStringFromPath(path, out result_string);
        }
        return false;
    }
    /// <summary>
    /// Returns an empty string when no fresh cache entry exists.
    /// </summary>
    public string LoadUsernameFromCache(string facebookid)
    {
        string username = string.Empty;
        CheckLocalCache(GetFacebookIdKey(facebookid), out username);
        return username;
    }

    bool CheckLocalCache(string url, Action<Texture> callback)
    {
        string path = GetCachePath(url);
        if (File.Exists(path))
        {
            DateTime lastWrite = File.GetLastWriteTime(path);
            if ((DateTime.Now - lastWrite).TotalDays > 7)
            {
                return false;
            }
            Debug.Log("Load Texture From local cache " + path);
            return LoadTextureFromPath(path, callback);
        }
        return false;
    }
    protected static bool LoadStringFromPath(string path, out string result_string)
    {
        result_string = string.Empty;
        if (!File.Exists(path))
        {
            Debug.Log("Load String From local cache " + path + " , " + result_string);
            return false;
        }
        result_string = File.ReadAllText(path);
        Debug.Log("Load String From local cache " + path + " , " + result_string);
        return true;
    }
    /// <summary>
    /// The callback gets the texture even when LoadImage fails, and the return value reports
    /// whether decoding succeeded.
    /// </summary>
    protected static bool LoadTextureFromPath(string path, Action<Texture> callback)
    {
        if (!File.Exists(path))
        {
            return false;
        }
        byte[] data = File.ReadAllBytes(path);
        Texture2D tex = new Texture2D(2, 2);
        bool result = tex.LoadImage(data);
        Debug.Log("LoadTextureFromPath result is " + result + " ,path= " + path);
        callback(tex);
        return result;
    }

    /// <summary>
    /// Unity's temporary cache path can be cleared by the operating system, so entries may
    /// disappear before their 7-day limit.
    /// </summary>
    static string GetCacheDir()
    {
        return Application.temporaryCachePath + "/facebook_cache/";
    }

    /// <summary>
    /// Escapes the key so it is a valid file name. If the escaped key is longer than 128
    /// characters, only its last 128 are kept; a 200-character key keeps characters 72 to 199. Two
    /// keys that end alike can therefore share a file.
    /// </summary>
    static string GetCachePath(string url)
    {
        string escapeUrl = WWW.EscapeURL(url);
        string key = escapeUrl;

        int limitLength = 128;
        if (escapeUrl != null && escapeUrl.Length > limitLength)//避免超過檔名長度 
        {
            key = escapeUrl.Substring(escapeUrl.Length - limitLength, limitLength);
        }
        return GetCacheDir() + key;
    }

    /// <summary>
    /// An empty cache key returns without loading anything and without calling the callback.
    /// </summary>
    public virtual void LoadPictureURL(string cache_key, string url, Action<Texture> callback)
    {
        if (string.IsNullOrEmpty(cache_key)) return;
        // LoadPictureYield is started with its default of false, so pictures loaded through this
        // method are not written to the disk cache.
        StartCoroutine(LoadPictureYield(cache_key, url, callback));
    }

    protected virtual IEnumerator LoadPictureYield(string key, string url, Action<Texture> callback, bool p_WriteToCache = false)
    {
        if (string.IsNullOrEmpty(url))
        {
            yield break;
        }
        WWW www = new WWW(url);
        yield return www;
        // On a download error the coroutine ends and the callback is never called.
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogWarning("LoadPictureAPI error " + www.isDone + " , url=" + url);
            yield break;
        }
        Debug.Log("original picture key:" + key + " , url:" + url);
        if (!string.IsNullOrEmpty(www.text))
        {
            Debug.Log("www.text:" + www.text);
        }
        // An 8x8 texture is taken to mean the body was text rather than an image. That text is
        // parsed for the real picture URL, which is downloaded in a second request.
        if (www.texture.width == 8 && www.texture.height == 8)
        {
            string imageUrl = FaceBookUtil.DeserializePictureURLString(www.text);
            Debug.Log("real url is " + imageUrl);
            WWW imageWww = new WWW(imageUrl);
            yield return imageWww;
            LoadPictureYield_PrepareCallBack(key, callback, p_WriteToCache, imageWww);
        }
        else
        {
            Debug.Log("Load directly");
            LoadPictureYield_PrepareCallBack(key, callback, p_WriteToCache, www);
        }
    }

    /// <summary>
    /// Writes the cache file before invoking the callback, and a null callback is allowed.
    /// </summary>
    private static void LoadPictureYield_PrepareCallBack(string key, Action<Texture> callback, bool p_WriteToCache, WWW imageWww)
    {
        if (p_WriteToCache)
        {
            WriteTextureToCache(key, imageWww);
        }
        if (callback != null)
        {
            callback(imageWww.texture);
        }
    }

    protected string CheckImageURL(WWW www)
    {
        if (!string.IsNullOrEmpty(www.text))
        {
            return FaceBookUtil.DeserializePictureURLString(www.text);
        }
        else
        {
            return www.url;
        }
    }

    #endregion Picture Load

    #region Region WriteCache
    /// <summary>
    /// Creates the cache directory on demand, and any I/O exception is logged as a warning instead
    /// of being thrown.
    /// </summary>
    static void WriteStringToCache(string key, string value)
    {
        try
        {
            if (!Directory.Exists(GetCacheDir()))
            {
                Directory.CreateDirectory(GetCacheDir());
            }
            File.WriteAllText(GetCachePath(key), value);
        }
        catch (Exception e)
        {
            Debug.LogWarning("Write texture to cache fail : " + GetCachePath(key) + e.Message + e.Source + e.StackTrace);
        }
    }
    static void WriteTextureToCache(string key, WWW www)
    {
        try
        {
            if (!Directory.Exists(GetCacheDir()))
            {
                Directory.CreateDirectory(GetCacheDir());
            }
            Debug.Log("Write Texture Key:" + GetCachePath(key) + " , " + key);
            // The texture is re-encoded as PNG, so the file stored does not hold the downloaded
            // bytes.
            File.WriteAllBytes(GetCachePath(key), www.texture.EncodeToPNG());
        }
        catch (Exception e)
        {
            Debug.LogWarning("Write texture to cache fail : " + GetCachePath(key) + e.Message + e.Source + e.StackTrace);
        }
    }
    #endregion Region WriteCache

    public void QueryUser(string facebook_id)
    {
        if (!FB.IsLoggedIn)
        {
            Debug.LogWarning("Facebook not login");
            return;
        }
        // Requests id, name and picture for the given id; the query is kept in userQueryString so
        // that QueryUserCallback can resend it.
        string queryFID = facebook_id + "/?fields=id,name,picture";
        userQueryString = queryFID;
        QueryUserError = 0;
        FB.API(queryFID, HttpMethod.GET, QueryUserCallback);
        LoadPictureAPI(AccessToken.CurrentAccessToken.UserId, FaceBookUtil.GetPictureURL(AccessToken.CurrentAccessToken.UserId, 128, 128), OnMyPictureLoad);
    }

    protected virtual void QueryUserCallback(IResult result)
    {
        Debug.Log("APICallback");
        if (result.Error != null)
        {
            Debug.LogWarning(result.Error);
            // The counter is post-incremented, so errors seen at counts 0, 1 and 2 each resend the
            // query, and the fourth error in a row stops.
            if (QueryUserError++ < 3)
            {
                FB.API(userQueryString, HttpMethod.GET, QueryUserCallback);
            }
            return;
        }

        // Overwrites the static profile with this user's fields and hands the result to
        // FaceBookUtil.DeserializeJSONFriends along with both raw friend lists.
        profile = FaceBookUtil.DeserializeJSONProfile(result.RawResult);
        FaceBookUtil.DeserializeJSONFriends(result.RawResult, ref invitable_firends, ref in_game_friends);
    }

    /// <summary>
    /// Returns null when the id is not in the group.
    /// </summary>
    public virtual FriendInfo GetFriendInfo(FriendGroup group, string facebook_id)
    {
        FriendInfo friendInfo;
        FriendGroupDict[group].TryGetValue(facebook_id, out friendInfo);
        return friendInfo;
    }

    /// <summary>
    /// A friend's picture has loaded. Each friend's picture reaches its FriendInfo through the info's
    /// own callback (LoadTextureFromList), so nothing more is done with it here.
    /// </summary>
    public virtual void FriendPictureCallback(Texture obj)
    {
    }

    void OnResponse_GetAccountFriend(object obj)
    {
        if (SyncFriend_OnFinish != null)
        {
            SyncFriend_OnFinish();
        }
    }

    #region OnQueryMeCallBack
    public Action OnQueryMeCallBack
    {
        get { return _OnQueryMeCallBack; }
        set { _OnQueryMeCallBack = value; }
    }
    protected Action _OnQueryMeCallBack;
    #endregion
    /// <summary>
    /// Replaces invitableFriendQuery with the base field plus the exclusion list. Results are
    /// appended to the invitable group, which only QueryMeCallBack and Clear empty.
    /// </summary>
    public virtual void QueryInvitableFriend(string[] excludeID)
    {
        string excludeString = string.Empty;
        if (excludeID != null)
        {
            excludeString = BuildExcludedCmd(excludeID);
            Debug.Log("excluded:" + excludeString);
        }
        invitableFriendQuery = invitableFriendField + excludeString;
        Debug.Log(invitableFriendQuery);
        FB.API(invitableFriendQuery, HttpMethod.GET, InvitableFriendCallBack);
    }

    /// <summary>
    /// Keeps only non-blank ids longer than 55 characters, each quoted and comma-separated. Two
    /// qualifying ids give "&amp;excluded_ids=['a','b']", and none gives "&amp;excluded_ids=[]".
    /// </summary>
    private static string BuildExcludedCmd(string[] excludeID)
    {
        string result = "&excluded_ids=[";
        foreach (var item in excludeID)
        {
            if (item.Trim() != string.Empty && item.Length > 55)
            {
                result += "'" + item + "',";
            }
        }
        result = result.TrimEnd(new char[] { ',' });
        result += "]";
        return result;
    }

    /// <summary>
    /// Removed from paging links so they can be passed to FB.API as relative paths.
    /// </summary>
    protected string facebookApiUrl = "https://graph.facebook.com/v2.5/";
    protected string invitableFriendField = "/me/invitable_friends?fields=name,id,picture.width(64).height(64)";
    protected string inGameFriendsField =
        "/me?fields=friends.fields(name,id,picture.width(64).height(64))";
    /// <summary>
    /// The invitable-friend page last requested; empty means paging has not started since the last
    /// profile query.
    /// </summary>
    private string invitableriendPageQuery = string.Empty;
    private int InvitableFriendError;
    private int InGameFriendError;
    private int QueryMeError;
    private int QueryUserError;
    private string userQueryString = string.Empty;
    /// <summary>
    /// Unlike invitableriendPageQuery, this is not reset by QueryMeCallBack.
    /// </summary>
    protected string InGameFriendPageQuery = string.Empty;
    protected string requestQueryPage = string.Empty;
}
