/*
 * Shows the player's own island in a menu. Each open instantiates an island icon under a locator,
 * and each finished close destroys it. Update mirrors the island name and like count from
 * PlayerController's island info on every call. It caches the count so the text and the bubble
 * layout change only when the number changes. Buttons are routed by GameObject name, either to
 * close this dialog or to open one of two other dialogs.
 */
using UnityEngine;

using ObjectDeco;

using Drarivan;


/// <summary>
/// 自分の島メニュー
/// </summary>
public class MyIslandMenuDialog : DialogBase
{
    /********************************************
     * static
     ********************************************/
    /******************************
     * const
     ******************************/


    /******************************
     * var
     ******************************/


    /********************************************
     * public
     ********************************************/
    /******************************
     * var
     ******************************/


    /********************************************
     * private
     ********************************************/
    /******************************
     * const
     ******************************/


    /******************************
     * var
     ******************************/
    // インスペクター設定.
    // 無人島アイコンプレハブ.
    [SerializeField]
    private FriendIslandIcon m_FriendIslandIcon_Prefab;
    [SerializeField]
    private Transform m_IslandIconLocater;
    [SerializeField]
    private TextMeshHelper m_LikeTextHelper;
    [SerializeField]
    private TextMeshHelper m_IslandNameTextHelper;
    [SerializeField]
    private exSpriteBorder m_FukidashiBg;
    [SerializeField]
    private Transform m_LikeObject;

    /// <summary>
    /// Both are optional: StartOpen swaps the like label only when the atlas and the sprite are
    /// both assigned.
    /// </summary>
    public exAtlas m_FriendAtlas;
    public exSprite m_LikeSprite;

    // 無人島アイコン, プレハブから生成してここで参照保持.
    private FriendIslandIcon m_FriendIslandIcon;

    /// <summary>
    /// Starts at -1 so the first Update that sees any other count writes the text and sizes the
    /// bubble.
    /// </summary>
    private int m_CachedLikeCount = -1;

    /******************************
     * public
     ******************************/
    protected virtual void Update()
    {
        base.Update();

        // With no island info or no friend detail, the name is blanked and the method returns
        // before the like block. The like text keeps its last value, and m_CachedLikeCount is left
        // as it was.
        if (PlayerController.sInstance.m_MyIslandInfo == null || PlayerController.sInstance.m_MyIslandInfo.friendDetail == null)
        {
            m_IslandNameTextHelper.text = string.Empty;
            return;
        }
        else if (m_IslandNameTextHelper.text != PlayerController.sInstance.m_MyIslandInfo.friendDetail.name)
        {
            m_IslandNameTextHelper.text = PlayerController.sInstance.m_MyIslandInfo.friendDetail.name;
        }

        int n = PlayerController.sInstance.m_MyIslandInfo.friendDetail.likeCount;
        if (m_CachedLikeCount != n)
        {
            m_CachedLikeCount = n;
            m_LikeTextHelper.text = n.ToString();
            
            // The bubble grows by 25 units per digit beyond four. For 3 digits the width is
            // max(275, 250) = 275 and x is max(120, 95) = 120; 4 digits give exactly 275 and 120.
            // For 123456 (6 digits) the width is 325 and x is 170.
            int length = n.ToString().Length;
            m_FukidashiBg.width = Mathf.Max(275, 25 * length + 175);
            m_LikeObject.transform.localPosition = new Vector3(Mathf.Max(120, 25 * length + 20), 0.0f, -0.2f);
        }
    }


    // オープン演出開始.
    protected override void StartOpen()
    {
        // A new icon instance is created on every open; FinishClose destroys the one held in
        // m_FriendIslandIcon.
        this.SetUpMyIslandIcon();

        // いいね文字のみローカライズ.
        if (Property.LanguageIndex != LanguageIndexList.JAPANESE
            && m_FriendAtlas != null && m_LikeSprite != null)
        {
            // Japanese keeps the label sprite set on the prefab; every other language takes the
            // sprite with this name from m_FriendAtlas.
            m_LikeSprite.SetSprite(m_FriendAtlas, m_FriendAtlas.GetIndexByName("like_text_yoko_en"), true);
        }
    }


    // オープン演出.
    protected override void Open() { }


    // オープン演出終了.
    protected override void FinishOpen() { }


    // オープン演出完了後処理.
    protected override void Opened()
    {
        // タッチチェック開始.
        this.CheckTouch();
    }


    // クローズ開始.
    protected override void StartClose() { }


    // クローズ.
    protected override void Close() { }


    // クローズ終了.
    protected override void FinishClose()
    {
        // The dialog is deactivated first, then the icon created at open is destroyed if one is
        // held.
        this.gameObject.SetActive(false);

        // 無人島アイコンはここで破棄.
        if (m_FriendIslandIcon != null)
        {
            Destroy(m_FriendIslandIcon.gameObject);
        }
    }


    /// <summary>
    /// ボタンクリック時
    /// </summary>
    public override void ButtonReleased(ButtonManager iButton)
    {
        // Dispatches on the pressed button's GameObject name; any other name is ignored.
        switch (iButton.name)
        {
            // 閉じるボタン.
            case "CloseButton":
                UIController.CloseDialog(gameObject.name);
                break;

            // 島設定ボタン.
            case "DecoButton":
                UIController.OpenDialog("DialogIslandDecoShop");
                break;

            // 島名変更ボタン
            case "ChangeNameButton":
                UIController.OpenDialog("DialogIslandName");
                break;
        }
    }


    /// <summary>
    /// 自分の無人島アイコン生成
    /// </summary>
    private void SetUpMyIslandIcon()
    {
        m_FriendIslandIcon = Instantiate(m_FriendIslandIcon_Prefab);
        // Assigning parent keeps the world position, so local position and scale are reset
        // afterwards to place the icon exactly at the locator whatever the prefab's own transform.
        m_FriendIslandIcon.transform.parent = m_IslandIconLocater;
        m_FriendIslandIcon.transform.localPosition = Vector3.zero;
        m_FriendIslandIcon.transform.localScale = Vector3.one;
        // Fills the icon from the same island info that Update reads.
        m_FriendIslandIcon.SetupIconOnly(PlayerController.sInstance.m_MyIslandInfo, true);
        m_FriendIslandIcon.gameObject.SetActive(true);
    }


    /// <summary>
    /// Constant false override of the base dialog hook.
    /// </summary>
    public override bool IsMoneyEnable()
    {
        return false;
    }
}
