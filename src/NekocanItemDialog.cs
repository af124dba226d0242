/*
 * Shows the item that came out of an opened can. SetItemInfo copies the can sprites, the item and
 * the count from the result, chooses between the coin child and the item icon, and plays
 * "NekocanAnimation" on the NekocanBase child. The close button's collider is disabled in
 * StartOpen and enabled again only by FinishEffects, so close presses are ignored until then.
 * Closing may refresh user data, queues an OK dialog with the result text and runs the completion
 * callback; FinishClose destroys the star effect.
 */
using UnityEngine;
using System;


/// <summary>
/// ネコ缶が開いてアイテムをゲットするダイアログ
/// </summary>
public class NekocanItemDialog : DialogBase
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
    [SerializeField]
    private exSprite  m_baseSprite;
    [SerializeField]
    private exSprite  m_lidSprite;
    public ItemIconSprite m_ItemSprite;
    public Transform  m_Crackers;               // クラッカー.
    public BoxCollider  m_CloseButton;          // 閉じるボタン
    public TextMeshHelper m_ItemCountFont;       // アイテムの個数カウントフォント.
    public exSpriteBorder m_ItemCountBg;         // アイテムの個数カウント背景.
    public GameObject m_StarParticleBase;       // キラキラエフェクト（親）プレハブ.

    /// <summary>
    /// Created by ShowStarParticle and destroyed in FinishClose; only the latest instance is held.
    /// </summary>
    private GameObject m_StarParticle;          // キラキラエフェクト.
    private ItemList  m_Item;                   // アイテムタイプ.
    private int  m_ItemCount;                   // アイテムの数
    private System.Action m_onComplete;
    /// <summary>
    /// Text from the result model; when it is empty, the close shows the CATFOOD_GET_TEXT string
    /// instead.
    /// </summary>
    private string m_closeText;

    /******************************
     * public
     ******************************/


    // オープン演出開始.
    protected override void StartOpen()
    {
        // Reset on every open, so a reused dialog blocks closing again until the next
        // FinishEffects call.
        m_CloseButton.enabled = false;
    }


    // オープン演出.
    protected override void Open()
    {

    }


    // オープン演出終了.
    protected override void FinishOpen()
    {


    }


    // オープン演出完了後処理.
    protected override void Opened()
    {
        // タッチチェック開始.
        CheckTouch();
        
    }


    // クローズ開始.
    protected override void StartClose()
    {
        // クラッカー非表示.
        HideClackerParticle();               
    }


    // クローズ.
    protected override void Close()
    {
               
    }


    // クローズ終了.
    protected override void FinishClose()
    {
        // 星パーティクル削除.
        if (m_StarParticle != null)
        {
            // Destroy.
            Destroy(m_StarParticle);
        }
        
        gameObject.SetActive(false);
    }


    /// <summary>
    /// ボタンクリック時
    /// </summary>
    public override void ButtonReleased(ButtonManager iButton)
    {
        switch (iButton.name)
        {
            case "CloseButton":
            {
                {
                    // A press before FinishEffects falls through with no effect.
                    if (m_CloseButton.enabled)
                    {
                        switch (m_Item)
                        {
                            case ItemList.COIN:
                                break;
                            case ItemList.RUBY:
                                // Only a ruby result requests user data, with no callbacks; coins
                                // and other items skip it.
                                WebRequest.sInstance.GetUserData(null, null);
                                break;
                            default:
                                break;
                        }
                        // The OK dialog opens from the close callback, with the result text or the
                        // fallback string.
                        UIController.CloseDialog(gameObject.name, "CloseNekocanItemDialog", () => {
                            string text = m_closeText;
                            if(string.IsNullOrEmpty(text))
                            {
                                text = GameString.GetString("CATFOOD_GET_TEXT", false, true);
                            }
                            UIController.OpenOkDialogStartCoroutine(string.Empty, text, null, null, false, false);
                        });                        
                        // m_onComplete runs right after the close request, not inside the close
                        // callback.
                        if(m_onComplete != null){
                            m_onComplete();
                        }
                    }
                }
            }
            break;
        }
        
    }
    
    /// <summary>
    /// 画面イベント等から渡されたネコ缶情報をダイアログに表示
    /// ネコ缶アニメーション再生
    /// </summary>
    public void SetItemInfo(CatfoodGetItemModel result, exSprite _base, exSprite _lid, Action _onComplete)
    {
        m_closeText = result.text;
        // Only the atlas and texture GUID of the passed sprites are copied; the passed objects
        // themselves are not kept.
        m_baseSprite.SetSprite(_base.atlas, _base.textureGUID);
        m_lidSprite.SetSprite(_lid.atlas, _lid.textureGUID);

        m_onComplete = _onComplete;
        
        // 取得したアイテムの種類と数.
        m_Item = result.GetItemType();
        m_ItemCount = result.count;
        m_ItemCountFont.SetText(Util.Number2StringComma(m_ItemCount));

        // アイテム個数の表示部分のサイズ調整.
        m_ItemCountBg.width = 90f + (Util.Number2StringComma(m_ItemCount).Length-1) * 31f;

        // アイテム画像をアイテムの種類に応じて反映させる.
        if (m_Item == ItemList.COIN)
        {
            // ネコ缶アイテム部分のスプライトにcoin_barを反映させる.
            m_ItemSprite.enabled = false;
            // Coin results hide the icon in three ways (the component, its exSprite and
            // SetEnabled) and show the coin child. The else branch undoes each one, so a reused
            // dialog shows the right one.
            m_ItemSprite.GetComponent<exSprite>().enabled = false;
            m_ItemSprite.SetEnabled(false);
            transform.Find("NekocanBase/Item/Coin").gameObject.SetActive(true);
        }
        else
        {
            m_ItemSprite.GetComponent<exSprite>().enabled = true;
            ItemListParam.InnerClass _item = GameController.GetItemParam(m_Item);
            // A puzzle piece may be swapped for the exchange piece before the sprite is set;
            // m_Item keeps the swapped value.
            if (_item != null && _item.ShopType == ShopType.PUZZLE_PIECE)
            {
                m_Item = CheckPuzzlePiece(m_Item);
            }

            m_ItemSprite.SetSprite(m_Item);

            m_ItemSprite.SetEnabled(true);
            m_ItemSprite.enabled = true;
            transform.Find("NekocanBase/Item/Coin").gameObject.SetActive(false);
        }

        // ネコ缶のアニメーションを再生
        transform.Find("NekocanBase").GetComponent<Animation>().Play("NekocanAnimation");
    }       

    /// <summary>
    /// ピースが足りているなら交換用ピースに変える
    /// </summary>
    private ItemList CheckPuzzlePiece(ItemList _item)
    {
        // Returns PUZZLE_EXCHANGE_PIECE when any puzzle entry with this piece ID has a divCnt that
        // the island count already reaches. With divCnt 4, a count of 4 or more swaps the item and
        // 3 keeps it; otherwise the item comes back unchanged.
        PuzzleParam puzzle = GameController.sInstance.GetPuzzleParam();
        
        // 合体予定のカケラを検索
        foreach (PuzzleParam.Param p in puzzle.Params)
        {
            // 合体可能？
            if ( p.pieceID == _item && FriendIslandController.GetMyIslandItemCount(_item) >= p.divCnt )
            {
                return ItemList.PUZZLE_EXCHANGE_PIECE;
            }
        }
        return _item;
    }


    /// <summary>
    /// ネコ缶開閉アニメーション終了
    /// タッチ有効化
    /// </summary>
    public void FinishEffects()
    {        
        // The only place here that re-enables the close collider after StartOpen disabled it.
        m_CloseButton.enabled = true;
    }


    /// <summary>
    /// クラッカー用パーティクル
    /// </summary>
    private void ShowClackerParticle()
    {
        UIController.sInstance.ShowClackerParticle();
    }
    private void HideClackerParticle()
    {
        UIController.sInstance.HideClackerParticle();
    }


    /// <summary>
    /// 星パーティクル
    /// </summary>
    private void ShowStarParticle()
    {
        m_StarParticle = Instantiate(m_StarParticleBase);
		// Parented under the dialog at local zero, so the effect follows the dialog.
		m_StarParticle.transform.parent = this.transform;
		m_StarParticle.transform.localPosition = Vector3.zero;
    }


    /// <summary>
    /// ドラムロール
    /// </summary>
    private void PlayDrumroll()
    {
        // Plays the short drumroll through the SoundManager singleton.
        EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.DRUMROLLSHORT, -1 );
    }


    /// <summary>
    /// Constant false override of the base dialog hook.
    /// </summary>
    public override bool IsMoneyEnable()
    {
        return false;
    }
}
