/*
 * Shows the player's money as comma-formatted text, sized and placed by digit count. Start draws
 * the real money. SetMoney either snaps the display to the dummy money or makes it a target.
 * Update then counts toward that target over about one second.
 */
using UnityEngine;

/// <summary>
/// マネーカウンター管理 構造や長さチェックに関してのロジック
/// </summary>
public class MoneyCounterManager : MonoBehaviour
{
    public static MoneyCounterManager sInstance;

    #region 変数

	private Transform m_Transform;				//対象モデルのメモリ
	
	private TextMeshHelper	m_MoneyFont;		//対象フォントオフジェクトの情報.
	private TextMesh		m_MoneyMesh;		//対象メッシュオフジェクトの情報.

    private bool	m_AnimationFlag;	//アニメーションフラグ
	private long	m_LastMoneyCount;	//カウンタ停止時の表示金額
	private long	m_TargetMoneyCount;	//目標の表示金額
	private float	m_Timer;			//カウンタ用タイマー
    #endregion

    #region 初期化

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake()
	{
		sInstance = this;
	}

    /// <summary>
    /// 描画準備
    /// </summary>
    void Start () 
	{
        // 対象モデルのメモリを最初に貰う
        m_Transform = transform;
		
		// オブジェクトのコンポーネントを取得
		m_MoneyFont = GetComponent<TextMeshHelper>();
		m_MoneyMesh = GetComponent<TextMesh>();
		
		m_LastMoneyCount = PlayerController.GetMoney();
		SetMoneyText(m_LastMoneyCount);
		
	}
	#endregion

    #region Update

    /// <summary>
    /// 毎フレーム
    /// </summary>
    void Update ()
	{
		//演出モードON
		if(m_AnimationFlag)
		{
			Animate();
		}
	}
	
	#endregion

	#region マネー演出テキスト

	/// <summary>
	/// 表示するマネーの演出を切り替えるタイミング
	/// </summary>
	/// <param name="isAnimate">始動する演出の判定　true:始動(通常モード)</param>
	public void SetMoney(bool isAnimate = false)
	{
		// With false the text jumps to the dummy money at once; with true, Animate moves from
		// m_LastMoneyCount toward the new target each frame.
		m_AnimationFlag = isAnimate;
		if(m_AnimationFlag){
			m_TargetMoneyCount = PlayerController.GetDummyMoney();
		}else{
			m_LastMoneyCount = PlayerController.GetDummyMoney();
			SetMoneyText(m_LastMoneyCount);
		}
	}

	/// <summary>
	/// マネーカウントアニメーション
	/// </summary>
	private void Animate()
	{
		//タイマー計測
		m_Timer += Time.deltaTime;
		
		//カレント値にFloat間変化
		string newCount = Util.Number2StringComma( m_LastMoneyCount + (long)( (m_TargetMoneyCount-m_LastMoneyCount)*m_Timer ) );
		m_MoneyFont.SetText( newCount );
		
		//タイマー値を超えたら終了
		if(m_Timer > 1.0f)
		{
			//初期化
			SetMoneyText(m_TargetMoneyCount);
			m_LastMoneyCount = m_TargetMoneyCount;
			m_Timer = 0f;
			m_AnimationFlag = false;
		}
	}

	private void SetMoneyText(long _money){
		//文字数により文字サイズ変更
		var len = _money.ToString().Length;
		
		//文字数の長さにより位置を調整
		if(len > 9)
		{
			m_MoneyMesh.characterSize = 6f;
			m_Transform.localPosition = new Vector3( m_Transform.localPosition.x, -10, m_Transform.localPosition.z );
		}
		else if(len > 8)
		{ //文字数が9で変更
			m_MoneyMesh.characterSize = 6.5f;
			m_Transform.localPosition = new Vector3( m_Transform.localPosition.x, -11, m_Transform.localPosition.z );
		}
		else if(len > 6)
		{
			m_MoneyMesh.characterSize = 7.5f;
			m_Transform.localPosition = new Vector3( m_Transform.localPosition.x, -13, m_Transform.localPosition.z );
		}
		else
		{
			m_MoneyMesh.characterSize = 10f;
			m_Transform.localPosition = new Vector3( m_Transform.localPosition.x, -15, m_Transform.localPosition.z );
		}
		
		//Texture表示メッソト呼び出し
		string txt = Util.Number2StringComma( _money );
		m_MoneyFont.SetText(txt);
	}
	
	#endregion
}
