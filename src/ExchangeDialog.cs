using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 交換：BtoBコラボ第二弾
/// </summary>
public class ExchangeDialog : DialogBase
{
    /// <summary> 閉じる時のステータス </summary>
    public enum CloseStatus
    {
        NONE,
        OPEN_SHOP,
    }

    /// <summary> 閉じる時のステータス </summary>
    private CloseStatus m_closeStatus = CloseStatus.NONE;

	/// <summary> 背景スクロール速度 </summary>
	private static readonly float BG_SCROLL_SPEED = 0.0068f;
	/// <summary> 棚の最大管理数 </summary>
	private static readonly int SHELF_MAX_COUNT = 5;
	/// <summary> 棚のオフセット座標 </summary>
	private static readonly float SHELF_OFFSET_Y = 300f;
	/// <summary> 最大スクロールスピード </summary>
	private static readonly float SCROLL_MAX_SPEED = 200f;
	/// <summary> 表示に掛かる時間 </summary>
	private static readonly float SCROLL_TIME = 1f;

	/// <summary> 棚プレハブ </summary>
	[SerializeField]
	private UnityEngine.Object m_shelfPrefab;
	/// <summary> 棚制御しているルート </summary>
	[SerializeField]
	private Transform m_shelfRoot;
	/// <summary> 詳細情報を制御しているもの </summary>
	[SerializeField]
	private ExchangeView m_detail;
	/// <summary> 詳細情報を格納しているもの </summary>
	[SerializeField]
	private Transform m_detailView;
	/// <summary> 詳細情報表示時背景を暗くする物 </summary>
	[SerializeField]
	private GameObject m_blackBG;
	/// <summary> 背景 </summary>
	[SerializeField]
	private ShopBackground m_bg;
	/// <summary> お金の画像 </summary>
	[SerializeField]
	private ItemIconSprite m_moneyIcon;
	/// <summary> お金の量 </summary>
	[SerializeField]
	private TextMeshHelper m_moneyCount;
    /// <summary> スクロール情報を制御しているもの </summary>
    [SerializeField]
	private ExchangeScroll m_scroll = null;
    /// <summary> 前面画像 </summary>
    [SerializeField]
	private ScreenPlacement m_catUI = null;

	/// <summary> トランスフォームキャッシュ </summary>
	private Transform m_cacheTrans;
	/// <summary> 設定された情報 </summary>
	private ExchangeDataModel m_exchangeData;

	/// <summary> 現在の棚の数 </summary>
	private int m_curShelfNo = 0;

	/// <summary> 使うBGM </summary>
	private BGMClips m_bgm = BGMClips.BGM_Exchange_DL;

	/// <summary> 空いてる棚 </summary>
	private List<CommonShelf> m_freeShelfList = new List<CommonShelf>();
	/// <summary> 現在の棚情報 </summary>
	private List<CommonShelf> m_shelfList = new List<CommonShelf>();
	/// <summary> 差分計算：グループごとのオフセット </summary>
	private List<float> m_groupOffsetList = new List<float>();

	/// <summary> 初期のステート(フリックにも使うのでここで保持) </summary>
	private ScrollState m_defaultState;
	/// <summary> 閉じる時のアクション </summary>
	private Action<CloseStatus> m_onClose;

	/// <summary> BGM呼出をこっち側でするかのフラグ </summary>
	private bool m_isPlayBgm = false;
	/// <summary> 背景をロックするフラグ </summary>
	private bool m_isLockBack = false;

	protected override void Awake()
	{
		m_cacheTrans = transform;
		base.Awake ();

		// Keeps the scroll mode set at Awake so SetActiveScroll can put it back after turning
		// scrolling off.
		m_defaultState = m_ScrollState;
	}

    /// <summary>
    /// 有効・無効の設定を行う
    /// </summary>
    /// <param name="isActive">スクロールを有効にするか</param>
	public void SetActiveScroll( bool isActive )
	{
		m_ScrollState = (isActive) ? m_defaultState : ScrollState.NONE;
	}

    /// <summary>
    /// スクロールコントローラーの取得
    /// </summary>
	public ExchangeScroll GetScrollController()
	{
		return m_scroll;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="_data">交換情報</param>
	/// <param name="_onClose">閉じたときのコールバック</param>
	/// <param name="_isPlayBgm">音楽を再生するか？</param>
	/// <param name="_offsetZ">Z位置からのオフセット</param>
	public void Initialize(ExchangeDataModel _data, Action<CloseStatus> _onClose, bool _isPlayBgm = true, float _offsetZ = 0f)
	{
		m_isPlayBgm = _isPlayBgm;

		m_exchangeData = _data;
		m_onClose = _onClose;

        // Z位置をオフセットから設定する
        m_cacheTrans.localPosition = new Vector3(m_cacheTrans.localPosition.x, m_cacheTrans.localPosition.y, -140f + _offsetZ);


		m_closeStatus = CloseStatus.NONE;

		// お金表示系
		m_moneyCount.SetColor (_data.layout.fontColor);
		UpdateMoney ();

		// グループごとのオフセット取得
		m_groupOffsetList.Clear ();
		if( _data.groupList != null )
		{
			// Group 0 starts at 0; each later group is offset by the line count of the group
			// before it, times -300. A group with null lines adds no entry, which shifts the later
			// indices.
			m_groupOffsetList.Add (0f);
			for (int i = 1; i < _data.groupList.Count; i++) {
				if( _data.groupList [i - 1].lineList == null )
				{
					continue;
				}
				m_groupOffsetList.Add (_data.groupList [i - 1].lineList.Count * -SHELF_OFFSET_Y);
			}
		}

		m_curShelfNo = 0;

		m_scroll.SetData(_data, OnTappedIcon);
		m_scroll.Initialize();

		// 前面UIの再配置
		m_catUI.Reposition();
	}

    /// <summary>
    /// お金の表示をアップデートする
    /// </summary>
    public void UpdateMoney()
    {
		m_moneyIcon.SetSprite((ItemList)m_exchangeData.layout.srcItemID);
		m_moneyCount.text = Util.Number2StringComma(PlayerController.GetItemCount((ItemList)m_exchangeData.layout.srcItemID));
    }

    public override void ButtonReleased(ButtonManager iButton)
    {
		// 閉じる
		if (iButton.ButtonNo == 0) {
			// Closing is blocked while the detail view is open, so the list is not torn down under
			// it.
			if( m_isLockBack ) return;
            UIController.CloseDialogNonAnimation(name);

		// ショップ
		}else if(iButton.ButtonNo == 255)
        {
            // Records why the dialog closed so FinishClose can pass OPEN_SHOP to the close
            // callback.
            m_closeStatus = CloseStatus.OPEN_SHOP;
            UIController.sInstance.OpenShopDialogAfterClose( name , false, string.Empty);
		}
    }

    /// <summary>
    /// 詳細情報表示
    /// </summary>
    /// <param name="timer">アニメーション時間</param>
    /// <param name="_isOpen">開くか閉じるか</param>
	private IEnumerator OnViewDetail( float timer , bool _isOpen )
	{
		// Opening starts at scale 0 and closing at 1, so the animation always begins from the
		// fully closed or fully open size.
		m_detailView.localScale = Vector3.one * ((_isOpen) ? 0f : 1f);
		m_detailView.gameObject.SetActive (true);
		// The dark backdrop turns on at once when opening and off at once when closing, without
		// fading.
		m_blackBG.SetActive (_isOpen);

		float t = 0f;
		while (t < timer) {
			float progress = t / timer;
			m_detailView.localScale = Vector3.one * ((_isOpen)? progress : 1f - progress);

			t += Time.deltaTime;
			yield return null;
		}
		// Sets the exact end scale, since the loop stops before t reaches timer.
		m_detailView.localScale = Vector3.one * ((_isOpen) ? 1f : 0f);

		// Deactivates only after closing, so the view stays visible for the whole shrink.
		m_detailView.gameObject.SetActive (_isOpen);
	}

	protected override void StartOpen()
	{
		m_detailView.gameObject.SetActive (false);
		//スクロール座標の設定
		int totalSize = 0;
		foreach (ExchangeGroup g in m_exchangeData.groupList) {
			// The scroll limit is (shelf lines - 1) * 300, counting only the lines with objects that
			// the scroll makes shelves of; with 4 such lines that is 900, and with none it is 0.
			foreach (ExchangeLine l in g.lineList) {
				if (l.objList != null && l.objList.Count > 0) totalSize++;
			}
		}
		SetLimit ( Mathf.Max( 0f , (totalSize - 1) * SHELF_OFFSET_Y) );

		if (m_isPlayBgm) {
            // BGM設定
            SoundManager.Instance.FadeoutBGM(1f, () =>
            {
                SoundManager.Instance.StopAllSE();
                SoundManager.Instance.FadeinBGM(1f, m_bgm);
            });
		}
	}

	protected override void Open()
	{
	}

	protected override void FinishOpen()
	{
		GameController.CameraFarOff ();
	}

	protected override void Opened()
	{
		// Stores the position before touch handling, so the frame's scroll change can be applied
		// to the background.
		float lastPos = m_ScrollObj.transform.localPosition.y;
        CheckTouch ();

		// SE音量調整
		UpdateReverb ();

		// 引き伸ばし処理
		OverLimitCheck ();

        // スクロール位置を伝える
        m_scroll.UpdatePosY(m_ScrollObj.transform.localPosition.y);
        
        //背景更新
		float sa = m_ScrollObj.transform.localPosition.y - lastPos;
		// The background moves opposite to the scroll: 100 units of scroll moves the texture by
		// -0.68.
		m_bg.AddTextureOffset (new Vector2 (0f, sa * -BG_SCROLL_SPEED));
	}
	
	protected override void StartClose()
	{
		GameController.CameraFarOn();

		// BGM戻す
		if (m_isPlayBgm) {
            SoundManager.Instance.FadeoutBGM(1f, () =>
            {
                SoundManager.Instance.StopAllSE();
                SoundManager.Instance.FadeinBGM(1f, SoundManager.GetMainBGM());
            });
		}
	}
	
	protected override void Close()
	{
	}
	
	protected override void FinishClose()
	{
		// シェルフを削除
		for (int i = 0; i < m_shelfList.Count; i++) {
			// Only shelves in m_shelfList are destroyed; the free list is just cleared.
			GameObject.Destroy (m_shelfList[i].gameObject);
		}
		m_shelfList.Clear ();
		m_freeShelfList.Clear ();

		// アクション実行
		if (m_onClose != null) {
			m_onClose (m_closeStatus);
		}

		gameObject.SetActive (false);
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}

	private void OnTappedIcon(CommonIcon _icon)
	{
		int exchangeID = _icon.GetID ();
		// 交換情報取得
		ExchangeObject data = GetExchangeData(exchangeID);
		// Unknown or limited exchanges do not open the detail view or lock the back button.
		if (data == null || data.isLimit) {
			return;
		}

		m_isLockBack = true;

		OpenDetailView (exchangeID);
	}

	private void OpenDetailView( int exchangeID )
	{
		// 詳細情報表示
		m_detail.Initialize (this, exchangeID, () =>
		                     {
			m_moneyIcon.SetSprite((ItemList)m_exchangeData.layout.srcItemID);
			m_moneyCount.text = Util.Number2StringComma(PlayerController.GetItemCount((ItemList)m_exchangeData.layout.srcItemID));

			StartCoroutine(OnViewDetail( 0.1f , false ));

			// リスト復帰
			m_isLockBack = false;
		} );

		// 表示アニメーション
		StartCoroutine (OnViewDetail (0.1f, true));
	}

	/// <summary>
	/// 交換ラインIDより交換情報取得
	/// </summary>
	/// <param name="exchangeID">交換ID</param>
	public ExchangeObject GetExchangeData( int exchangeID )
	{
		// マッチング取得
		foreach (ExchangeGroup g in m_exchangeData.groupList) {
			foreach( ExchangeLine l in g.lineList )
			{
				foreach( ExchangeObject o in l.objList )
				{
					// The first match by id wins, so duplicate ids further on are never returned.
					if( o.id == exchangeID )
					{
						// マッチ情報発見
						return o;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// 現在の通貨を取得
	/// </summary>
	/// <returns>The main currency.</returns>
	public ItemList GetMainCurrency()
	{
		return (ItemList)m_exchangeData.layout.srcItemID;
	}
}
