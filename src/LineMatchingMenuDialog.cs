/*
 * Shows the result of looking up a partner's island from a stored partner token, then lets the
 * player visit it. StartOpen clears state and turns the token into a numeric user id, or uses -1
 * when forceSetUserId is set. GetFriendListInfoModel then either rejects the id or asks WebRequest
 * for that user's island. The success and failure handlers share m_SuccessFlag and the result
 * model, switch between the success and failure panels, and the OK button acts only once a result
 * has arrived. Closing clears the token and the force flag.
 */
using UnityEngine;

public class LineMatchingMenuDialog : DialogBase
{
    public enum ErrorType
    {
        MYSELF, //自分自身
        GETFAIL, //取得失敗
        ENCRYPTIONERROR //暗号誤り
    }
    [SerializeField]
    public TextMeshHelper m_IslandNameText;
    [SerializeField]
    public TextMeshHelper m_LikeCountText;
    [SerializeField]
    Transform m_IslandIconLocater;

    [SerializeField]
    private FriendIslandIcon m_FriendIslandIcon_Prefab;

    [SerializeField]
    GameObject SuccessObject;
    [SerializeField]
    GameObject FailureObject;

    [SerializeField]
    TextMeshHelper m_ErrorText;

    [SerializeField]
    private exAtlas m_FriendAtlas;
    [SerializeField]
    private exSprite m_LineSprite;

    FriendIslandIcon m_FriendIslandIcon;

    bool m_SuccessFlag = false;

    int m_UserId = 0;
    /// <summary>
    /// Static so a caller can set it before the dialog opens; FinishClose sets it back to false, so
    /// it applies to one opening only.
    /// </summary>
    public static bool forceSetUserId = false;
    
    FriendIslandFromUserIdModel m_FriendIslandFromUserIdModel;

    protected override void StartOpen()
    {
        // Must run before the id is obtained: ParamReset zeroes m_UserId only when forceSetUserId
        // is false, so an id from an earlier opening is not reused.
        ParamReset();
        if (forceSetUserId == false)
        {
            GetFriendInfo();
        }
        else
        {
            ForceSetUserId();
        }
        // Runs in both branches; with the forced id of -1 it reports GETFAIL, unless
        // PlayerController.GetUserId() also returns -1, in which case MYSELF is shown.
        GetFriendListInfoModel();

        if(Property.LanguageIndex != 0)
        {
            if (m_LineSprite != null && m_FriendAtlas != null)
            {
                m_LineSprite.SetSprite(m_FriendAtlas, m_FriendAtlas.GetIndexByName("like_text_yoko_en"), true);
            }
        }

    }

    protected override void Open()
    {
    }

    protected override void FinishOpen()
    {

    }

    protected override void Opened()
    {
        CheckTouch();
    }

    protected override void StartClose()
    {
        // The partner token is cleared as closing starts, so the next opening decrypts whatever
        // token is stored by then.
        LINEMatching.ClearPartnerLineToken();
    }

    protected override void Close()
    {
    }

    protected override void FinishClose()
    {
        gameObject.SetActive(false);
        forceSetUserId = false;
    }

    public override void ButtonReleased(ButtonManager iButton)
    {
        string name = iButton.name;

        switch(name)
        {
            case "CloseButton":
                {
                    UIController.CloseDialog(this.name);
                    break;
                }

            case "FriendOKButton":
                {
                    Debug.Log("FriendOK");
                    // Pressing OK before a successful lookup, or after a failure, does nothing;
                    // the lambdas read m_FriendIslandFromUserIdModel, which is set whenever the
                    // flag is true.
                    if(m_SuccessFlag == true)
                    {
                        // With a UIController instance the player is moved to the island after the
                        // dialog closes; otherwise the id and friend detail go to
                        // BootController.GameStartLineMatching.
                        if (UIController.sInstance != null)
                        {
                            UIController.CloseDialog(this.name , () => { FriendIslandController.MoveIsland(m_UserId.ToString() , m_FriendIslandFromUserIdModel.friendIsland.friendDetail,false); });
                        }
                        else
                        {
                            UIController.CloseDialog(this.name, () => { BootController.sInstance.GameStartLineMatching(m_UserId.ToString() , m_FriendIslandFromUserIdModel.friendIsland.friendDetail); });
                        }
                    }
                    break;
                }

            case "RetryButton":
                {
                    // Retries with the already stored m_UserId; the token is not decrypted again.
                    GetFriendListInfoModel();
                    break;
                }
        }
    }

    void SetUpFriendIslandIcon()
    {
        // A new icon is instantiated on each successful result, and the previous one is not
        // destroyed here.
        m_FriendIslandIcon = Instantiate(m_FriendIslandIcon_Prefab) as FriendIslandIcon;
        m_FriendIslandIcon.transform.parent = m_IslandIconLocater;
        m_FriendIslandIcon.transform.localPosition = Vector3.zero;
        m_FriendIslandIcon.transform.localScale = Vector3.one;
        
        m_FriendIslandIcon.SetupIconOnly(m_FriendIslandFromUserIdModel.friendIsland, true);
        m_FriendIslandIcon.gameObject.SetActive(true);

		m_IslandNameText.SetText (m_FriendIslandFromUserIdModel.friendIsland.friendDetail.name);
		m_LikeCountText.SetText (m_FriendIslandFromUserIdModel.friendIsland.friendDetail.likeCount.ToString());
    }

    public void GetFriendInfo()
    {
        string l_Value_in_Game = LINEMatching.GetPartnerLineToken();

        Debug.Log("value_in_game:" + l_Value_in_Game);
        string l_UserId = "0";
        try
        {
            // If decryption throws, the failure panel is shown at once and l_UserId stays "0", so
            // the request that StartOpen makes next sees id 0.
            l_UserId = Encryption.DecryptRJ256(l_Value_in_Game);
        }
        catch (System.Exception)
        {
            GetFriendListInfoModelFailed(ErrorType.ENCRYPTIONERROR);
        }
        Debug.Log("userId_in_game:" + l_UserId);

        // If the decrypted text is not a plain integer, the id becomes 0 and the later request
        // reports GETFAIL.
        int l_temp_userid;
        int.TryParse(l_UserId, out l_temp_userid);
        m_UserId = l_temp_userid;
    }

    public void GetFriendListInfoModelSuccessd(FriendIslandFromUserIdModel result)
    {
        Debug.Log("Success");

        m_FriendIslandFromUserIdModel = result;
        m_SuccessFlag = true;

        SuccessObject.SetActive(true);
        FailureObject.SetActive(false);
        SetUpFriendIslandIcon();
    }

    public void GetFriendListInfoModelFailed(ErrorType error)
    {
        Debug.Log("Failed");

        m_SuccessFlag = false;

        SuccessObject.SetActive(false);
        FailureObject.SetActive(true);

        // ENCRYPTIONERROR and GETFAIL show the same string; only MYSELF has its own text.
        switch(error)
        {
            case ErrorType.ENCRYPTIONERROR:
                m_ErrorText.SetText(GameString.GetString("INVITE_MYISLAND_ERROR_TEXT3", false, true));
                break;

            case ErrorType.GETFAIL:
                m_ErrorText.SetText(GameString.GetString("INVITE_MYISLAND_ERROR_TEXT3", false, true));
                break;

            case ErrorType.MYSELF:
                m_ErrorText.SetText(GameString.GetString("INVITE_MYISLAND_ERROR_TEXT2", false, true));
                break;
        }
    }

    public void GetFriendListInfoModel()
    {
        Debug.Log("Request");

        // The self check comes first, so an id equal to the player's own is rejected before the
        // positive-id check and no request is sent.
        if (m_UserId == PlayerController.GetUserId())
        {
            GetFriendListInfoModelFailed(ErrorType.MYSELF);
            return;
        }

        // Zero and negative ids, such as 0 from a failed parse or -1 from ForceSetUserId, skip the
        // request and report GETFAIL.
        if (m_UserId > 0)
        {
            Debug.Log("Send Request");
            // Any request failure is reported as ENCRYPTIONERROR, which displays the same text as
            // GETFAIL.
            WebRequest.sInstance.GetFriendIslandData(
                m_UserId,
                (result) => { GetFriendListInfoModelSuccessd(result); },
                () => { GetFriendListInfoModelFailed(ErrorType.ENCRYPTIONERROR); }
            );
        }
        else
        {
            Debug.Log("UserIdError");
            GetFriendListInfoModelFailed(ErrorType.GETFAIL);
        }
    }

    void ParamReset()
    {
        Debug.Log("Reset Params");
        m_FriendIslandFromUserIdModel = null;
        m_SuccessFlag = false;

        if (forceSetUserId == false)
        {
            m_UserId = 0;
        }
    }

    void UIReset()
    {
        SuccessObject.SetActive(false);
        FailureObject.SetActive(false);
    }

    public override bool IsMoneyEnable()
    {
        return false;
    }

    void ForceSetUserId()
    {
        // Because GetFriendListInfoModel sends only ids above zero, this value never reaches
        // WebRequest.
        m_UserId = -1;

		Debug.Log ("UserId@LineMatchingMenu:" + m_UserId);
    }

}
