/*
 * Shows a paged shop of island decorations, six per page, from a parameter resource loaded once
 * and kept for later openings. Each opening hides the item buttons and requests the player's
 * island from the server. It copies the fireworks and friend data into PlayerController, then
 * fills page 0; a failed request closes the dialog. The decoration currently in use is shown as in
 * use, with its remaining time refreshed every frame. It is found by the fireworks type ID, used
 * as a global list index. Pressing another item opens a preview, and a successful purchase there
 * blocks input and closes this dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class IslandDecoShopDialog : DialogBase
{
    /// <summary>
    /// 1ページのボタン数
    /// </summary>
    private const int MAX_BUTTON_COUNT = 6;

    /// <summary>
    /// Each button must have the children Name, MoneySpace/Price, MoneySpace/CoinIcon,
    /// SoldOutSpace/SoldOut, SoldOutSpace/Remain and Decoparts/Icon, which LoadItemObjects looks
    /// up.
    /// </summary>
    public GameObject[] m_ButtonObjects = new GameObject[MAX_BUTTON_COUNT];
    /// <summary>
    /// This and the following arrays are per-slot caches, indexed 0 to 5 and filled once by
    /// LoadItemObjects.
    /// </summary>
    private BoxCollider[] m_ButtonCollider = new BoxCollider[MAX_BUTTON_COUNT];
    
    private TextMeshHelper[] m_NameTexts = new TextMeshHelper[MAX_BUTTON_COUNT];

    private GameObject[] m_PriceLabel = new GameObject[MAX_BUTTON_COUNT];
    private exSpriteBorder[] m_PriceLabelSprite = new exSpriteBorder[MAX_BUTTON_COUNT];
    private TextMeshHelper[] m_PriceTexts = new TextMeshHelper[MAX_BUTTON_COUNT];

    private GameObject[] m_SoldOutLabel = new GameObject[MAX_BUTTON_COUNT];
    private TextMeshHelper[] m_SoldOutTexts = new TextMeshHelper[MAX_BUTTON_COUNT];
    private TextMeshHelper[] m_SoldOutRemainTimeTexts = new TextMeshHelper[MAX_BUTTON_COUNT];

    private GameObject[] m_CoinIcon = new GameObject[MAX_BUTTON_COUNT];

    private exSprite[] m_Icon = new exSprite[MAX_BUTTON_COUNT];

    // 文章長さによってコインの表示位置を調整
    private Vector3[] m_CoinIconPosition =
    {
        new Vector3(-16.5f, 0.0f, -1),
        new Vector3(-26.5f, 0.0f, -1),
        new Vector3(-46.5f, 0.0f, -1),
        new Vector3(-55.0f, 0.0f, -1),
		//ここからコインが価格ボップの外にまで出てしまってカッコ悪いので値段のボックスを拡張、座標も調整
		new Vector3(-65.0f, 0.0f, -1),
		new Vector3(-75.0f, 0.0f, -1),
		new Vector3(-85.0f, 0.0f, -1),
    };

    // 文章長さによって価格ラベルのサイズを調整
    private int[] m_PriceLabelWidth = { 110, 110, 110, 110, 125 , 140 ,155};

    public TextMeshHelper m_TitleText;

    public TextMeshHelper m_PageText;
    public GameObject m_PageNextButton;
    public GameObject m_PagePrevButton;

    /// <summary>
    /// Makes the child lookup happen only on the first opening.
    /// </summary>
    private bool m_HasLoadedObjects = false;

    private IslandDecoShopList m_IslandDecoShopListMaster = null;
    /// <summary>
    /// Refers to the same loaded list as the master; item lookups and page sizes use this
    /// reference.
    /// </summary>
    private IslandDecoShopList m_IslandDecoShopList = null;

    private int m_PageIndex = 0;
    /// <summary>
    /// Zero-based index of the last page, computed once when the list is loaded.
    /// </summary>
    private int m_MaxPageIndex = 0;

    // 購入時はボタンを無効にし、二重で処理を行わないようにする
    private bool m_IsButtonEnable = true;

    /// <summary>
    /// Grey tint applied to the icon of the decoration in use; other icons are reset to white.
    /// </summary>
    private Color32 BLANK_COLOR = new Color32(76, 76, 76, 255);

    protected override void StartOpen()
	{
		if (m_IslandDecoShopListMaster == null)
		{
            m_IslandDecoShopListMaster = ((IslandDecoShopList)ResUtils.LoadResource("IslandDecoShopList.param"));
            // A ceiling division minus one. For example, 14 items give 14 / 6 = 2, plus 1 for the
            // remainder of 2, so 3 pages and a last index of 2.
            m_MaxPageIndex = m_IslandDecoShopListMaster.Param.Length / MAX_BUTTON_COUNT;
            if (m_IslandDecoShopListMaster.Param.Length % MAX_BUTTON_COUNT > 0)
            {
                m_MaxPageIndex++;
            }
            m_MaxPageIndex --;	// “0”スタートなので、最大-1

            m_IslandDecoShopList = m_IslandDecoShopListMaster;
        }

		// ボタン内のオブジェクトを取得
        if (!m_HasLoadedObjects)
       {
            LoadItemObjects();
            this.m_HasLoadedObjects = true;
        }

        // Re-enables input that a purchase in a previous opening disabled.
        m_IsButtonEnable = true;
        m_PageIndex = 0;
        m_PageText.text = GameString.GetString("PAGE") + " " + (m_PageIndex + 1);
        // Buttons stay hidden until the island request returns and SetUpItems(0) fills them.
        AllButtonDisable();
        FetchLatestIslandInfo();
        // Page 0 always hides the previous-page button, and it also hides the next-page button
        // when the list fits on one page.
        SetUpPageButton(0);

        m_TitleText.SetTextByKeyString("FRIEND_ISLAND_DECOSHOP");
    }

    protected override void Open()
	{}

    protected override void FinishOpen()
	{}

	protected override void Opened()
	{
		CheckTouch();
    }

    protected override void StartClose()
	{}

    protected override void Close()
	{}

    protected override void FinishClose()
	{
        gameObject.SetActive(false);
    }

    protected override void Update()
    {
        base.Update();

        // Called every frame, so the remaining time of the in-use decoration keeps updating.
        UpdateFireworksTimeText();
    }

    /// <summary>
    /// 花火時間は更新し続ける
    /// </summary>
    private void UpdateFireworksTimeText()
    {
        // Converts the global ID to a slot on this page; for example, ID 8 on page 1 gives slot 2.
        // With no decoration in use the ID is -1, the result is negative and nothing is updated.
        int localIslandIndex = GetMyDecoratingId() - m_PageIndex * MAX_BUTTON_COUNT;
        if (0 <= localIslandIndex && localIslandIndex < this.m_SoldOutRemainTimeTexts.Length)
        {
            m_SoldOutRemainTimeTexts[localIslandIndex].SetText(GameController.sInstance.ConvertTimer(GetMyDecoratingRemainTime()));
        }
    }

    /// <summary>
    /// ボタンを押したとき
    /// </summary>
    /// <param name="iButton"></param>
    public void ButtonPressed(ButtonManager iButton)
    {
    }

    /// <summary>
    /// ButtonReleased
    /// </summary>
    /// <param name="iButton"></param>
    public override void ButtonReleased(ButtonManager iButton)
    {
        // Once a purchase succeeds, every button, including close and paging, is ignored until the
        // next opening.
        if (!m_IsButtonEnable)
        {
            return;
        }

        if (iButton.name == "CloseButton")
        {
            UIController.CloseDialog(name);
        }
        else
        if (iButton.name == "PagePrev")
        {
            // Paging stops at the first and last pages, so the index stays within 0 to
            // m_MaxPageIndex.
            if (m_PageIndex != 0)
            {
                m_PageIndex--;

                m_PageText.text = GameString.GetString("PAGE") + " " + (m_PageIndex + 1);
                SetUpItems(m_PageIndex);
                SetUpPageButton(m_PageIndex);
            }
        }
        else
        if (iButton.name == "PageNext")
        {
            if (m_PageIndex != m_MaxPageIndex)
            {
                m_PageIndex++;

                m_PageText.text = GameString.GetString("PAGE") + " " + (m_PageIndex + 1);
                SetUpItems(m_PageIndex);
                SetUpPageButton(m_PageIndex);
            }
        }
        else
        {
            // The number in the button name plus the page offset is used as the Param index and
            // compared with the global decorating ID.
            int localSelectedIslandIndex = int.Parse(iButton.name.Replace("Button", string.Empty)) + m_PageIndex * MAX_BUTTON_COUNT;
            // For example, "Button2" on page 1 gives index 8. Pressing the item already in use
            // does nothing.
            if (GetMyDecoratingId() != localSelectedIslandIndex)
            {
                // The preview dialog receives the global index and list entry, and reports the
                // outcome through these two callbacks.
                UIController.OpenPreviewIslandDecoDialog(localSelectedIslandIndex, m_IslandDecoShopList.Param[localSelectedIslandIndex], OnSuccessPurchaseDeco, OnFailedPurchaseDeco);
            }
        }
    }

    private IEnumerator _CloseDialog()
    {
        // Closes the dialog from a coroutine after a short wait instead of within the current
        // call.
        yield return new WaitForSeconds(0.01f);
        UIController.CloseDialog(name);
    }

    private void OnSuccessPurchaseDeco()
    {
        // 購入時はボタンを無効にし、二重で処理を行わないようにする
        m_IsButtonEnable = false;

        // Input is blocked before the delayed close, so nothing can be pressed in the meantime.
        StartCoroutine(_CloseDialog());
    }

    /// <summary>
    /// A failed purchase leaves the dialog open with its state unchanged.
    /// </summary>
    private void OnFailedPurchaseDeco()
    {
    }

    private void LoadItemObjects()
    {
        for (int i = 0; i < MAX_BUTTON_COUNT; i++)
        {
            // Each lookup assumes the child exists under every button.
            m_ButtonCollider[i] = ((BoxCollider)m_ButtonObjects[i].transform.GetComponent(typeof(BoxCollider)));

            Transform objName = m_ButtonObjects[i].transform.FindChild("Name");
            m_NameTexts[i] = ((TextMeshHelper)objName.transform.GetComponent(typeof(TextMeshHelper)));

            Transform objPriceLabel = m_ButtonObjects[i].transform.FindChild("MoneySpace");
            m_PriceLabel[i] = objPriceLabel.gameObject;
            m_PriceLabelSprite[i] = ((exSpriteBorder)objPriceLabel.gameObject.GetComponent(typeof(exSpriteBorder)));

            Transform objPrice = m_ButtonObjects[i].transform.FindChild("MoneySpace/Price");
            m_PriceTexts[i] = ((TextMeshHelper)objPrice.transform.GetComponent(typeof(TextMeshHelper)));

            Transform objSoldOut = m_ButtonObjects[i].transform.FindChild("SoldOutSpace");
            m_SoldOutLabel[i] = objSoldOut.gameObject;

            Transform objSoldOutStr = m_ButtonObjects[i].transform.FindChild("SoldOutSpace/SoldOut");
            m_SoldOutTexts[i] = ((TextMeshHelper)objSoldOutStr.transform.GetComponent(typeof(TextMeshHelper)));
            
            Transform objSoldOutRemainTime = m_ButtonObjects[i].transform.FindChild("SoldOutSpace/Remain");
            m_SoldOutRemainTimeTexts[i] = ((TextMeshHelper)objSoldOutRemainTime.transform.GetComponent(typeof(TextMeshHelper)));
            
            Transform objIconObject = m_ButtonObjects[i].transform.FindChild("Decoparts/Icon");
            m_Icon[i] = ((exSprite)objIconObject.transform.GetComponent(typeof(exSprite)));
            
            Transform objCoinIcon = m_ButtonObjects[i].transform.FindChild("MoneySpace/CoinIcon");
            m_CoinIcon[i] = objCoinIcon.gameObject;
        }
    }

    /// <summary>
    /// 初期状態、ボタン非表示状態に設定
    /// </summary>
    private void AllButtonDisable()
    {
        foreach (GameObject localObjectButton in m_ButtonObjects)
        {
            localObjectButton.SetActive(false);
        }
    }

    /// <summary>
    /// ページのアイテム情報を反映させる
    /// </summary>
    /// <param name="pageIndex"></param>
    private void SetUpItems(int pageIndex)
    {
        // Hides every slot first, so slots past the end of the list stay hidden on the last page.
        foreach (GameObject localObjectButton in m_ButtonObjects)
        {
            localObjectButton.SetActive(false);
        }

        int indexStart = pageIndex * MAX_BUTTON_COUNT;
        // For example, 14 items on page 2 start at 12 and give 14 - 12 = 2 slots; a full page
        // gives 6.
        int indexEnd = Mathf.Clamp(m_IslandDecoShopList.Param.Length - indexStart, 1, MAX_BUTTON_COUNT);
        for (int i = 0; i < indexEnd; i++)
        {
			// Item names are shown only when the language index is 0; otherwise the name object is
			// hidden.
			if (Property.LanguageIndex != 0){
                m_NameTexts[i].gameObject.SetActive(false);
				
			}else{
					m_NameTexts[i].SetText(GameString.GetString(m_IslandDecoShopList.Param[i + indexStart].NameKey));
			}

            // The sprite is looked up by name in the atlas the icon already uses.
            m_Icon[i].SetSprite(
                m_Icon[i].atlas,
                m_Icon[i].atlas.GetIndexByName(m_IslandDecoShopList.Param[i + indexStart].DecoSpriteName));

            m_PriceTexts[i].SetText(Util.Number2StringComma(m_IslandDecoShopList.Param[i + indexStart].Price));
            // Must follow SetText, because the label size depends on the length of the text just
            // set.
            AdjustPriceLabelSize(i);

            // 現在装飾中かどうか
            if (GetMyDecoratingId() == i + indexStart)
            {
                // The in-use item swaps its price for the in-use label and remaining time.
                m_PriceLabel[i].SetActive(false);
                
                m_SoldOutLabel[i].SetActive(true);
                m_SoldOutTexts[i].SetText(GameString.GetString("USING"));
                m_SoldOutRemainTimeTexts[i].SetText(GameController.sInstance.ConvertTimer(GetMyDecoratingRemainTime()));

                m_Icon[i].color = BLANK_COLOR;

                // Disabling the collider keeps the in-use item from being pressed.
                m_ButtonCollider[i].enabled = false;
            }
            else 
            {
                m_PriceLabel[i].SetActive(true);
                
                m_SoldOutLabel[i].SetActive(false);
                m_SoldOutTexts[i].SetText(string.Empty);

                m_Icon[i].color = Color.white;

                // Other items get their collider back, since the slot may have held the in-use
                // item on another page.
                m_ButtonCollider[i].enabled = true;
            }
            
            // A slot is shown only after all of its contents are set.
            m_ButtonObjects[i].SetActive(true);
        }
    }

    /// <summary>
    /// 価格の文字列の長さ応じて価格のサイズを調整
    /// </summary>
    /// <param name="index"></param>
    private void AdjustPriceLabelSize(int index)
    {
        // Uses the character count of the displayed price text, so a 5-character text selects
        // entry 4: width 125 and coin offset -65.
        int len = m_PriceTexts[index].text.Length;

        // Both tables have seven entries, covering text lengths 1 to 7.
        m_PriceLabelSprite[index].width = m_PriceLabelWidth[len - 1];
        m_CoinIcon[index].transform.localPosition = m_CoinIconPosition[len - 1];
    }

    /// <summary>
    /// ページボタンの表示設定
    /// </summary>
    /// <param name="pageIndex"></param>
    private void SetUpPageButton(int pageIndex)
    {
        // Both buttons are shown first, then hidden at the ends; with a single page both end up
        // hidden.
        m_PagePrevButton.SetActive(true);
        m_PageNextButton.SetActive(true);

        if (pageIndex == 0)
        {
            m_PagePrevButton.SetActive(false);
        }
        if (pageIndex == m_MaxPageIndex)
        {
            m_PageNextButton.SetActive(false);
        }
    }

    /// <summary>
    /// 最新の島情報拾ってくる
    /// </summary>
    private void FetchLatestIslandInfo()
    {
        WebRequest.sInstance.GetMyIsland((FriendMyIslandModel friendMyIslandModel) => 
        {
            // Only the fireworks and friend details are copied into the player's island info,
            // which GetMyDecoratingId and the remaining time read.
            PlayerController.sInstance.m_MyIslandInfo.fireworks = friendMyIslandModel.myIsland.fireworks;
            PlayerController.sInstance.m_MyIslandInfo.friendDetail = friendMyIslandModel.myIsland.friendDetail;
            // Items are filled only after the island data arrives, so the in-use marking reflects
            // the server state.
            SetUpItems(0);
        },
        () =>
        {
            // A failed request closes the dialog, with the same delay as after a purchase.
            StartCoroutine(_CloseDialog());
        }, false);
    }

    /// <summary>
    /// 現在の装飾物のID取得（ページ跨ぎ関係ないようID）
    /// </summary>
    /// <returns></returns>
    private int GetMyDecoratingId()
    {
        // -1 means no decoration is in use and matches no list index.
        int localIndex = -1;

        if (PlayerController.sInstance.m_MyIslandInfo.fireworks.on)
        {
            localIndex = PlayerController.sInstance.m_MyIslandInfo.fireworks.typeId;
        }

        return localIndex;
    }

    /// <summary>
    /// 現在の装飾物の表示時間を取得
    /// </summary>
    /// <returns></returns>
    private int GetMyDecoratingRemainTime()
    {
        // Falls back to 0 when the player, the island info or the fireworks data is missing.
        if (PlayerController.sInstance == null)
        {
            return 0;
        }

        FriendListInfoModel friendInfo = PlayerController.sInstance.m_MyIslandInfo;
        if (friendInfo != null && friendInfo.fireworks != null)
        {
            return friendInfo.fireworks.limit;
        }

        return 0;
    }

    /// <summary>
    /// 外部から金額処理を呼ぶか呼ばないかの判定
    /// </summary>
    public override bool IsMoneyEnable()
    {
        // Returns false unconditionally.
        return false;
    }
}
