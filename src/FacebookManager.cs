/*
 * Drives the Facebook flow in a scene. On Start it subscribes to the own-picture event and turns
 * on invitable-friend paging. It requests the user's picture only when a session is already logged
 * in. Login forwards to Instance.Init and does nothing while Instance is unset.
 */
using UnityEngine;
using Facebook.Unity;

/// <summary>
/// Facebook API使用流程控制
/// </summary>
public class FacebookManager : FacebookManagerBase
{
    private const string TEST_USER_ID = "YOUR_TEST_USER_ID";
    private const string TEST_TOKEN = "YOUR_TEST_ACCESS_TOKEN";

    //主動呼叫此類別
    public static IFacebookManager Instance;

    public static int TodayInviteAmount;//今天已邀請數
    public static int LimitInviteAmount;//最大邀請數
    private static byte[] picture;


    public FacebookManager()
    {
    }



    // Use this for initialization
    void Start()
    {

        // The handler is attached before LoadMyPictureAPI runs, so the loaded texture reaches it.
        OnMyPictureLoad += OnMyPictureLoadEvent;

        invitableFriendPageEnable = true;
        Debug.Log("FacebookManager register!");

        if (!FB.IsLoggedIn)
        {
            // Without a session, Start ends here and no picture is requested.
            return;

        }
        LoadMyPictureAPI();



    }

    private static void OnLoggdInEvent()
    {
        Debug.Log("FbInviteFriendUIManager: OnLoggdInEvent");

        // Clearing the callback stops later logins from invoking this handler again.
        Instance.CallOnLoggdIn = null;//拿掉callback
    }

    void OnGUI()
    {

    }



    void OnMyPictureLoadEvent(UnityEngine.Texture obj)
    {
        if (obj != null)
        {
            Debug.Log("HasPic");

        }

    }


    private void OnInvitableFriendIsReadyEvent()
    {
        if (FriendGroupList == null) return;
        // Only the invitable group's list has its textures loaded.
        var list = FriendGroupList[FriendGroup.可邀請的朋友];

        if (list == null) return;
        LoadTextureFromList(list);
    }


    void OnAppRequestCallbackEvent(string[] to, string request_id)
    {
    }



    public static void Login()
    {
        if (Instance == null) return;
        Instance.Init();
    }

    public static void Logout()
    {
    }


    protected override void LoginCallback(IResult result)
    {
        
        // All login handling is left to the base class.
        base.LoginCallback(result);

    }
}
