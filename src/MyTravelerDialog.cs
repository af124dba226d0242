/*
 * Hosts the traveler menu as five sub-panels and picks the active one by State through a table
 * indexed in enum order. It keeps staged head, body and color choices in the m_temp fields.
 * Initialize snapshots the current choices from TravelerController and opens the menu. The public
 * methods ChangeState, SaveAccessory, SaveColor, SetAccessory, SetColor and Departure are the
 * entry points for switching panels, staging edits and departing, and BackPage walks back one
 * level. Opened updates the active panel, checks touches and feeds drag and inertia scrolling into
 * it, while StartClose commits the staged choices and runs the completion callback.
 */
using UnityEngine;


// 自分の旅人メニュー
public class MyTravelerDialog : DialogBase
{
    // 表示状態
    public enum State
    {
        MENU = 0,       // メニュー
        SELECT_TIME,    // 時間選択
        CUSTOM,         // カスタマイズ
        SELECT_ACC,     // アクセサリー選択
        SELECT_COL,     // 色選択
        /// <summary>
        /// MAX has no panel; passing it to GetDialog indexes past the five-entry table and throws
        /// IndexOutOfRangeException.
        /// </summary>
        MAX,
    }

    // ボタン
    private enum ButtonType
    {
        /// <summary>
        /// Matched against ButtonManager.ButtonNo, not against the button name.
        /// </summary>
        ShowHintBtn = 10,
        HideHintBtn = 11,
    }


    [SerializeField]
    private GameObject m_HintUI;

    
    /// <summary>
    /// Defaults to MENU, which Initialize uses to tell whether an earlier session left another
    /// panel active.
    /// </summary>
    private State         m_state;
    private Vector3       m_prevMove = Vector3.zero;
    /// <summary>
    /// Seconds left in the inertia phase; reset to SCROLL_TIME whenever a drag moves the panel.
    /// </summary>
    private float         m_scrollTime = SCROLL_TIME;
    private Character     m_target;
    private System.Action m_onComplete;

    private bool          m_isTouchBegin;
    private bool          m_isTouch;
    private Vector3       m_beginPos;
    private Vector3       m_inputPos;
    [SerializeField]
    private Transform     m_scrollCollision;
    [SerializeField]
    private TravelerDialogMenu m_travelerMenu;
    [SerializeField]
    private TravelerDialogSetTime m_travelerSetTime;
    [SerializeField]
    private TravelerDialogCustomMenu m_travelerCustomMenu;
    [SerializeField]
    private TravelerDialogCustomAcc m_travelerCustomAccessory;
    [SerializeField]
    private TravelerDialogCustomCol m_travelerCustomColor;

    private int m_state2;
    /// <summary>
    /// The names last applied to the character by SetAccessory, compared on the next call to decide
    /// which slots to unset.
    /// </summary>
    private string m_headName;
    private string m_bodyName;
    private System.Action m_closeAction;

    /// <summary>
    /// Staged choices, written by Initialize, SaveAccessory and SaveColor and committed only in
    /// StartClose or sent by Departure; "NONE" marks an empty slot.
    /// </summary>
    private string m_tempHeadName;
    private string m_tempBodyName;
    private Color  m_tempColor = Color.white;


    /// <summary>
    /// Clamp on each scroll step in either direction: a drag of 350 units in y scrolls 200.
    /// </summary>
    private static readonly float SCROLL_MAX_SPEED = 200.0f;
    private static readonly float SCROLL_TIME = 1.0f;

    public string GetHeadName() { return m_tempHeadName; }
    public string GetBodyName() { return m_tempBodyName; }
    public Color GetColor()     { return m_tempColor; }


    // 状態によって参照先のダイアログを変える
    private TravelerDialogBase[] s_travelerDialogTable;
    private TravelerDialogBase GetDialog(State _state)
    {
        // テーブル初期化
        if(s_travelerDialogTable == null)
        {
            // Built on first use from the serialized panels, so this order must match State values
            // 0 to 4. A panel left unassigned yields null, which ChangeState checks for.
            s_travelerDialogTable = new TravelerDialogBase[]
            {
                m_travelerMenu,
                m_travelerSetTime,
                m_travelerCustomMenu,
                m_travelerCustomAccessory,
                m_travelerCustomColor,
            };
        }

        return s_travelerDialogTable[(int)_state];
    }


    // 初期化
    public void Initialize(Character _chara,System.Action _onComplete)
    {
        m_target = _chara;
        m_onComplete = _onComplete;
        // Cleared so that an action from a prior session does not run at this session's close.
        m_closeAction = null;

        // 持ってない時は、次回のフレンド用に仮でプレゼントする
        if(PlayerController.GetItemCount(ItemList.CLHEADTRAVELERBLUE) <= 0)
        {
            // Each item is added only while its count is zero or below; players who already own it
            // get nothing.
            PlayerController.AddItemCount(ItemList.CLHEADTRAVELERBLUE,1);
        }
        if(PlayerController.GetItemCount(ItemList.CLBODYTRAVELERBLUE) <= 0)
        {
            PlayerController.AddItemCount(ItemList.CLBODYTRAVELERBLUE,1);
        }

        // 設定中のアクセサリーと色を仮で保存
        int head_id = EL_Singleton<TravelerController>.GetInstance().GetAccessoryHeadID();
        int body_id = EL_Singleton<TravelerController>.GetInstance().GetAccessoryBodyID();
        // IDs of zero or below become "NONE". StartClose writes -1 back for an empty slot, so an
        // empty slot round-trips to "NONE" on the next Initialize.
        m_tempHeadName = (head_id <= 0) ? "NONE" : ItemNameCache.ToStringCache((ItemList)head_id);
        m_tempBodyName = (body_id <= 0) ? "NONE" : ItemNameCache.ToStringCache((ItemList)body_id);
        m_tempColor = EL_Singleton<TravelerController>.GetInstance().GetCharaColor();

        // 画面生成時メニューの子を非表示しておく(実体が生成されていない時は実行しない)
        if(m_state != State.MENU)
        {
            // Only a non-MENU state left by a previous session is hidden. When m_state is already
            // MENU, the ChangeState call below returns at once, and the menu panel is neither
            // re-initialized nor reopened.
            GetDialog(m_state).gameObject.SetActive(false);
        }
        
        // メニュー表示
        ChangeState(State.MENU);

        // いいね数の設定
        m_travelerMenu.SetLikeCount(EL_Singleton<TravelerController>.GetInstance().GetLikeCount());
    }

    // ボタン押した時
    public override void ButtonReleased(ButtonManager iButton)
    {
        // Close is handled by name and returns, so the ButtonNo switch runs only for other
        // buttons; ButtonNo values other than 10 and 11 do nothing.
        switch(iButton.name)
        {
            // 閉じるボタン.
            case "CloseButton":
                UIController.CloseDialog(gameObject.name);
                return;
        }
        
        switch ((ButtonType)iButton.ButtonNo)
        {
            // ヘルプ用
            case ButtonType.ShowHintBtn:
                m_HintUI.SetActive(true);
                break;
            case ButtonType.HideHintBtn:
                m_HintUI.SetActive(false);
                break;
        }
    }


    // オープン演出.
    protected override void Open() { }

    // オープン演出終了.
    protected override void FinishOpen() { }

    // オープン演出完了後処理.
    protected override void Opened()
    {
        GetDialog(m_state).OnUpdate();
        
        // タッチチェック
        m_isTouch = false;
        // Both flags are cleared before CheckTouch, so UpdateScroll sees only what the touch
        // handlers set after this reset. On a call where OnTouchBegin fires, UpdateScroll applies
        // no movement.
        m_isTouchBegin = false;
        this.CheckTouch();


        // 画面外にHitObject置いてあるのでいるので最後に
        UpdateScroll();
    }

    public void CloseDialog()
    {
        UIController.CloseDialog(base.name);
    }
    public void BackPage(ButtonManager _btn)
    {
        // From a first-level panel, going back closes that panel and returns to MENU. From
        // accessory or color selection, the staged names and color are reapplied first, replacing
        // any preview not saved through SaveAccessory or SaveColor, and the state returns to
        // CUSTOM. From MENU the whole dialog closes.
        if(m_state == State.CUSTOM || m_state == State.SELECT_TIME)
        {
            // 逆遷移
            TravelerDialogBase backDialog = this.GetDialog(m_state);
            backDialog.Close(()=>{
                ChangeState(State.MENU);
            });
        }
        // アクセサリー変更も元に戻す
        else if(m_state == State.SELECT_ACC || m_state == State.SELECT_COL)
        {
            // 変更されている状態で保存
            SetAccessory(m_tempHeadName, m_tempBodyName);
            SetColor(m_tempColor);

            TravelerDialogBase backDialog = this.GetDialog(m_state);
            backDialog.Close(()=>{
                ChangeState(State.CUSTOM);
            });
        }
        else
        {
            UIController.CloseDialog(base.name);
        }
    }


    public void ChangeState(State _next)
    {
        // Returns early on the same state or a missing panel; m_state is set only after the null
        // check. The outgoing panel is not deactivated here, and BackPage closes it before
        // calling.
        if(m_state == _next)
        {
            return;
        }

        // 変更かダイアログを取得
        TravelerDialogBase nextDialog = GetDialog(_next);
        if(nextDialog == null)
        {
            return;
        }

        m_state = _next;
        
        // ダイアログON, 初期化
        nextDialog.gameObject.SetActive(true);
        nextDialog.Initialize();
        nextDialog.Open();
    }


    public void SaveAccessory(string _headName, string _bodyName)
    {
        // Counts one mission step per save that changes either name: a head going from "NONE" to a
        // new name counts 1, and saving the same pair again counts 0. With MissionController.I
        // null, counting is skipped but the names are still stored.
        if(m_tempHeadName != _headName || m_tempBodyName != _bodyName)
        {
            if(MissionController.I != null)
            {
                MissionController.I.AddCount( MissionType.TRAVELER_ACC_CHANGE, 1 );
            }
        }
        
        m_tempHeadName = _headName;
        m_tempBodyName = _bodyName;
    }
    public void SaveColor(Color _col)
    {
        // Same rule for color: one count per save that changes the staged color.
        if(m_tempColor != _col)
        {
            if(MissionController.I != null)
            {
                MissionController.I.AddCount( MissionType.TRAVELER_COLOR_CHANGE, 1 );
            }
        }
        
        m_tempColor = _col;
    }


    // 出発 ★
    public void Departure(int time)
    {
        // 名前入力未完済
        Tutorial_InputIslandName in_name = TutorialController.GetTutorial<Tutorial_InputIslandName>();
        // While island registration is unfinished and the name-input tutorial exists, the tutorial
        // resumes and no request is sent.
        if(!FriendIslandController.HasRegisterFinished && in_name != null)
        {
            in_name.ResumeInputIslandName();
            return;
        }
        
        // アクセサリーを付ける
        // 1.200.0 旧アクセサリー対応
        ItemList head_id = ItemList.NONE;
        ItemList body_id = ItemList.NONE;
        // A parse failure jumps straight to the catch. If the head fails, the body is never parsed
        // and both go out as NONE; if only the body fails, the head keeps its parsed value.
        try
        {
            if(!string.IsNullOrEmpty(m_tempHeadName) && m_tempHeadName != "NONE")
            {
                head_id = (ItemList)System.Enum.Parse(typeof(ItemList),m_tempHeadName);
            }

            if(!string.IsNullOrEmpty(m_tempBodyName) && m_tempBodyName != "NONE")
            {
                body_id = (ItemList)System.Enum.Parse(typeof(ItemList),m_tempBodyName);
            }
        }
        catch(System.Exception ex)
        {
            Debug.LogError("Parse Error!! Head - " + head_id + ", Body - " + body_id + System.Environment.NewLine + ex.Message);
        }

        // On success TravelerController.Depart(time) runs and the dialog closes. On error only the
        // network error dialog opens, and this dialog stays open with its staged choices.
        WebRequest.sInstance.ReqTravelerDeparture(
            time,
            head_id,
            body_id,
            this.GetColor(),
            new APISuccess<Drarivan.Models.Null>(
            (Drarivan.Models.Null data) =>
            {
                EL_Singleton<TravelerController>.GetInstance().Depart(time);

                // success作成後にclose
                UIController.CloseDialog(
                    base.name
                );
            }
            ),
            new System.Action<Drarivan.Error>(
            (Drarivan.Error error) =>
            {
                UIController.OpenErrorDialogByNetwork(error);
            }
            )
        );
    }

    
    // スクロール ★
    private void UpdateScroll()
    {
        // A call in which the touch began applies nothing; the first delta is measured from the
        // begin position on a later call.
        if(!m_isTouchBegin)
        {
            // スクロール
            if(m_isTouch)
            {
                // The begin position moves to the input on each call, so each delta is the step
                // since the previous call. m_prevMove keeps the unclamped delta, and the inertia
                // below eases from that value.
                m_prevMove = m_inputPos - m_beginPos;
                m_beginPos = m_inputPos;
                this.GetDialog(m_state).AddScroll(Vector3.up * Mathf.Min(SCROLL_MAX_SPEED,Mathf.Max(-SCROLL_MAX_SPEED,m_prevMove.y)));
                
                m_scrollTime = SCROLL_TIME;
            }
            // スクロールの慣性
            else if(Mathf.Abs(m_prevMove.y) > Util.Epsilon)
            {
                // 現在の時間分移動している分を破棄
                m_scrollTime -= Time.deltaTime;

                // Once the timer runs out the stored delta is zeroed, which stops inertia on later
                // calls through the epsilon check.
                if(m_scrollTime <= 0)
                {
                    m_prevMove = Vector3.zero;
                }
                else
                {
                    // With SCROLL_TIME at 1, the first argument is the elapsed fraction: 0.25
                    // seconds after release, m_scrollTime is 0.75 and the argument is 0.25. It is
                    // passed with the last delta y and 0.
                    float move_normalize = Util.EasingCubicIn(SCROLL_TIME - (m_scrollTime / SCROLL_TIME),m_prevMove.y,0.0f);
                    this.GetDialog(m_state).AddScroll(Vector3.up * move_normalize);
                }
            }
        }
    }

    // クローズ開始.
    protected override void StartClose()
    {
        // -1 marks an empty slot for TravelerController, unlike the ItemList.NONE used by
        // Departure. A parse failure leaves the failing slot, and any slot after it, at -1.
        int head_id = -1;
        int body_id = -1;
        try
        {
            if(!string.IsNullOrEmpty(m_tempHeadName) && m_tempHeadName != "NONE")
            {
                head_id = (int)System.Enum.Parse(typeof(ItemList),m_tempHeadName);
            }

            if(!string.IsNullOrEmpty(m_tempBodyName) && m_tempBodyName != "NONE")
            {
                body_id = (int)System.Enum.Parse(typeof(ItemList),m_tempBodyName);
            }
        }
        catch(System.Exception ex)
        {
            Debug.LogError("Parse Error!! Head - " + head_id + ", Body - " + body_id + System.Environment.NewLine + ex.Message);
        }
        
        // Whenever StartClose runs, the staged choices are committed and applied to the character
        // before the completion callback.
        EL_Singleton<TravelerController>.GetInstance().SetAccessoryHeadID(head_id);
        EL_Singleton<TravelerController>.GetInstance().SetAccessoryBodyID(body_id);
        EL_Singleton<TravelerController>.GetInstance().SetCharaColor(m_tempColor);
        SetAccessory(m_tempHeadName, m_tempBodyName);
        SetColor(m_tempColor);
        
        // 完了コールバック
        if(m_onComplete != null)
        {
            m_onComplete();
        }
    }


    protected override void Close()
    {
        // One-shot: the action from CloseAndAction runs once here and is cleared.
        if(m_closeAction != null)
        {
            m_closeAction();
            m_closeAction = null;
        }
    }


    // クローズ終了.
    protected override void FinishClose()
    {
        this.gameObject.SetActive(false);
    }

    public override bool IsMoneyEnable()
    {
        return false;
    }

    protected override void OnTouchBegin(Vector3 pos,RaycastHit obj)
    {
        // Only the scroll collider or objects named "NormalCharacterLocater" or "BlackBg" start a
        // drag; touches elsewhere leave the flags unchanged.
        string hitName = obj.transform.name;
        
        // スクロール対象以外なら無効
        if(!(obj.transform == m_scrollCollision || hitName == "NormalCharacterLocater" || hitName == "BlackBg"))
        {
            return;
        }
        

        m_isTouch = true;
        m_isTouchBegin = true;

        m_beginPos = pos;
        m_inputPos = pos;
    }
    protected override void OnTouchMove(Vector3 pos,RaycastHit obj)
    {
        // Same hit filter; a move over another object does not update the input position.
        string hitName = obj.transform.name;
        
        // スクロール対象以外なら無効
        if(!(obj.transform == m_scrollCollision || hitName == "NormalCharacterLocater" || hitName == "BlackBg"))
        {
            return;
        }

        m_isTouch = true;

        m_inputPos = pos;
    }
    protected override void OnTouchEnd(Vector3 pos,RaycastHit obj)
    {
        // Ending over another object leaves m_isTouch as it was; Opened clears it on its next
        // call.
        string hitName = obj.transform.name;
        
        // スクロール対象以外なら無効
        if(!(obj.transform == m_scrollCollision || hitName == "NormalCharacterLocater" || hitName == "BlackBg"))
        {
            return;
        }
        
        m_isTouch = false;
    }

    public void CloseAndAction(System.Action _act)
    {
        m_closeAction = _act;
        this.CloseDialog();
    }





    public void SetAccessory(string _head,string _body)
    {

        // Only slots whose name differs from the last applied one are unset; a repeated call with
        // the same names skips the unset but wears them again.
        if(m_headName != _head)
        {
            m_target.m_AccessoryManager.UnsetHead();
        }
        if(m_bodyName != _body)
        {
            m_target.m_AccessoryManager.UnsetBody();
        }

        m_headName = _head;
        m_bodyName = _body;

        // An empty or "NONE" name leaves that slot unworn.
        if(!string.IsNullOrEmpty(_head) && _head != "NONE")
        {
            m_target.m_AccessoryManager.SetWearAccessory(_head, true);
        }

        if(!string.IsNullOrEmpty(_body) && _body != "NONE")
        {
            m_target.m_AccessoryManager.SetWearAccessory(_body, true);
        }
        

        // Every call moves the character and all its children, inactive ones included, onto the
        // layer with this name.
        int ui_layer = LayerMask.NameToLayer("Drarivan UI");
        m_target.gameObject.layer = ui_layer;
        foreach (Transform chira in m_target.GetComponentsInChildren<Transform>(true))
        {
            chira.gameObject.layer = ui_layer;
        }
    }

    /// <summary>
    /// The cast throws InvalidCastException if the character's SubParam is not a TravelerParam.
    /// </summary>
    public void SetColor(Color _col)
    {
        ((TravelerParam)m_target.SubParam).SetColor(_col);
    }
    
}
