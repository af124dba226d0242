/*
 * Lets up to entryPoint.Length characters claim entry points through the used bitmask, then
 * coordinates a group jump through a shared route list of per-character RoutineParam. IsUsable
 * sets one bit per claim, and SetCurrentLastRoute appends a character's param. StateReady waits
 * until m_MaxEnteringCount params are in the route or the wait limit runs out. Finish resets
 * claims and the timer, but clears the route only once every param reaches END; KillPlay clears
 * everything. simultaneousUse decides whether one claim makes the part busy or all points must be
 * taken.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrampolineMulti : DecopartsManager
{
    #region メンバ
    [SerializeField]
    private Vector3 centerPosition;
    [SerializeField]
    public float param1 = 0.0f;
    [SerializeField]
    public float param2 = 0.0f;
    [SerializeField]
    public float param3 = 0.0f;
    [SerializeField]
    public float param4 = 0.0f;
    [SerializeField]
    public float param5 = 0.0f;
    [SerializeField]
    public float param6 = 0.0f;
    [SerializeField]
    private Vector3[] entryPoint = new Vector3[2]{
        new Vector3( 2.0f,  1.0f, -1.01f ),
        new Vector3(-2.0f,  1.0f, -1.01f ),
    };
    [UnityEngine.SerializeField]
    private Vector3[] jumpPosition = new Vector3[2]{
        new Vector3( 0.9f,  2.8f, -0.01f ),
        new Vector3( -0.9f,  2.8f, -0.01f ),
    };
    //タイミング合わせのためのフラグ
    [SerializeField]
    private bool simultaneousUse;
    //挙動管理
    [SerializeField]
    private List<RoutineParam> route;
    //カメラ内に映っているか
    private Renderer m_Renderer = null;

    [SerializeField]
    public List<SoundManager.SE> m_ActionSE = new List<SoundManager.SE>();

    //一度に入れるネコカウント
    [SerializeField]
    private int m_MaxEnteringCount = 2;
    //ジャンプ中かどうかの判定
    public bool Jumping;
    //ネコが揃うのを待つ制限時間
    [SerializeField]
    private float waitLimitTime = 10f;

    //利用情報
    private int used;
    /// <summary>
    /// Seconds waited for the route to fill; StateReady adds to it, and Finish and KillPlay reset
    /// it.
    /// </summary>
    private float limitTime;

    //ジャンプ演出をする確率
    [SerializeField]
    private float m_ActionPercent = 50f;

    //連続ジャンプ数関連
    [SerializeField]
    private int m_MaxPlayingCount = 10;
    #endregion

    #region メソッド
    /// <summary>
    /// エントリー可能座標を取得
    /// </summary>
    /// <returns>自分のEntryPointを返す</returns>
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn( entryPoint );
    }

    /// <summary>
    /// 誰か使用中か
    /// </summary>
    /// <returns>(used >0 returns true) (used=0 returns false) </returns>
    public override bool IsBusy()
    {
        return used != 0 ;
    }
    /// <summary>
    /// 使用中もしくは、使用途中で滞在中のネコがいればTrue
    /// </summary>
    /// <returns>JumpingがtrueならばかならずTrue</returns>
    public override bool IsAllBusy()
    {
        // Jumping forces true. Otherwise, example with two points and simultaneousUse on: the full
        // mask is (1 << 2) - 1 = 3, so used = 1 is not all busy but used = 3 is. With
        // simultaneousUse off, any set bit makes it busy.
        return Jumping || ( !simultaneousUse && used != 0 ) || ( simultaneousUse && used == ( 1 << entryPoint.Length ) - 1 ) ;
    }

    /// <summary>
    /// baseの動作をオーバーライドしてアニメーション中も例外的にIsJumpingによってtrueを返すように拡張
    /// </summary>
    /// <returns>JumpingがtrueならばかならずTrue</returns>
    public override bool IsPlayingAnimation()
    {
        return simultaneousUse ? IsAllBusy() : IsBusy();
    }

    /// <summary>
    /// エントリー済み、アニメーション中は使用不可
    /// </summary>
    public override bool IsBusyByEntryPoint( int entryPointIndex )
    {
        if ( simultaneousUse )
        {
            // In simultaneous mode each point is busy only if its own bit is set.
            return ( ( 1 << entryPointIndex ) & used ) != 0;
        }
        return used != 0 ;
    }

    /// <summary>
    /// 終了処理
    /// </summary>
    /// <param name="pIndex">当たり判定エリアのインデックス番号</param>
    public void Finish( int pIndex )
    {
        // The route is cleared only when it is non-empty and every entry has ended, but used and
        // the timer are reset on every call, so one Finish frees all entry points.
        if ( route.Count > 0 && _AllStateEnd() )
        {
            route.Clear();
            Jumping = false;
        }
        limitTime = 0f;
        used = 0;
    }
    /// <summary>
    /// 実行中の処理、ネコの動作を強制終了する
    /// </summary>
    public void KillPlay()
    {
        route.Clear();
        Jumping = false;
        limitTime = 0f;
        used = 0;
    }
    /// <summary>
    /// Awake
    /// </summary>
    protected override void Awake()
    {
        Jumping = false;
        limitTime = 0f;
        used = 0;
        base.Awake();
        // The route list is created after base.Awake and is not kept from earlier serialized data.
        route = new List<RoutineParam>();
    }

    //ジャンプ演出をするかしないか
    public bool CanJumpingAction()
    {
        // Range(0, 100) yields 0 to 99, so with 50 the values 0 to 49 pass, which is 50 in 100.
        return UnityEngine.Random.Range( 0, 100 ) < m_ActionPercent;
    }
    //有効判定、ネコをルートに突っ込んだあとの判定
    public bool StateReady()
    {
        // ネコが指定数満たしていなければ判定
        if ( route.Count != m_MaxEnteringCount )
        {
            // 選別者が埋まり切るまで
            return _GetLimitTimer();
        }

        // Once full, a null entry gives false at once; otherwise any READY entry gives true.
        for ( int index = 0; index < route.Count; index++ )
        {
            if ( route[index] == null )
            {
                return false;
            }
            if ( route[index].state == TrampolinState.READY )
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 制限時間管理メソッド
    /// </summary>
    /// <returns>Limit超えていたらTrue</returns>
    private bool _GetLimitTimer()
    {
        // The return inside the loop makes it act as an if: each call adds one frame's deltaTime
        // and returns false until the total reaches waitLimitTime, then true on every later call.
        while (limitTime < waitLimitTime)
        {
            limitTime += Time.deltaTime;
            return false;
        }
        return true;
    }
    /// <summary>
    /// すべてのネコがルートを終了した場合True
    /// </summary>
    private bool _AllStateEnd()
    {
        int count = 0;
        for(int index = 0; index < route.Count; index++ )
        {
            if ( route[index].state == TrampolinState.END )
            {
                count++;
            }
        }
        // An empty route counts as all ended, since 0 equals 0; Finish checks Count > 0 first.
        return count == route.Count;
    }
    /// <summary>
    /// ネコを指定数まで入れている場合True
    /// </summary>
    /// <returns>(指定数==入っている個数)</returns>
    public bool FullCatTrampolineCount()
    {
        return route.Count == m_MaxEnteringCount;
    }

    /// <summary>
    /// ネコ１匹のジャンプ回数
    /// </summary>
    public int TrampolineMultiPlayingCount( int pIndex )
    {
        // The integer maximum is excluded, so the default 10 gives 4 to 9 jumps.
        return UnityEngine.Random.Range( 4 , m_MaxPlayingCount );
    }

    /// <summary>
    /// 通ったネコをRouteに登録
    /// </summary>
    public void SetCurrentLastRoute( RoutineParam pRoute )
    {
        route.Add( pRoute );
    }

    public void PlayActionSound()
    {
		if( 0 < m_ActionSE.Count )
		{
			if( m_Renderer == null )
			{
				m_Renderer = this.transform.GetComponent<Renderer>();
			}
			if( m_Renderer != null && m_Renderer.isVisible == true )
			{
				// 画面内のときのみ音を出す
				var snd = EL_Singleton<SoundManager>.GetInstance();
				snd.Play( m_ActionSE [UnityEngine.Random.Range( 0, m_ActionSE.Count )] );
			}
		}
    }
    #endregion

    #region ネコを呼んで、DecopartParamの取得
    /// <summary>
    /// 現在のねこの状態を取得
    /// </summary>
    protected override DecopartsManager.Param IsUsable( Character chara )
    {
        if ( IsAllBusy() )
        {
            //既に利用中だった場合
            return null;
        }

        Vector3 pos = chara.transform.localPosition - transform.localPosition;

        //エントリーポイントを１つずつ見ていく
        for ( int index = 0; index < entryPoint.Length; index++ )
        {
            Vector3 eachEntryPoint = RevisionTurn( entryPoint[index] );
            int useFlag = ( 1 << index );
            if ( ( useFlag & used ) != 0 )
            {
                //いま使われているならば
                continue;
            }
            // Checks the turned point with a 3D distance.
            if ( ( eachEntryPoint - pos ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
            {
                //遠すぎるならば
                continue;
            }
            //使用状況を更新
            used |= useFlag;
            RoutineParam chaState = new RoutineParam();
            {
                // The route stores the un-turned entry and jump positions for the chosen index.
                chaState.entryPoint = entryPoint[index];
                chaState.jumpPosition = jumpPosition[index];
                chaState.centerPosition = centerPosition;
                chaState.index = index;
                chaState.useFlag = useFlag;
            }
            return CreateParam( CharacterState.Decoparts_TrampolineMulti, chaState );
        }
        //使えないので
        return null;
    }
    #endregion

    #region サブクラス
    public enum TrampolinState
    {
        NONE,
        READY,
        JUMP,
        END,

    }
    //DecopartsManagerよりもらったCharaStateParam参照 
    public class RoutineParam
    {
        public TrampolinState state;
        public Vector3 entryPoint;
        public Vector3 jumpPosition;
        public Vector3 centerPosition;
        public int index;
        public int useFlag;
    }
    #endregion
}
