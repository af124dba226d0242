/*
 * Runs an egg-house decoration that several characters can enter at once. A static list registers
 * every live house in Awake and drops it in OnDestroy, so GetRandomDecoHouse can pick a placed
 * house with room. IsUsable admits a character by setting a bit in used and raising
 * m_EnteringCount, then hands back the entry, threshold and stay points with timing; Finish undoes
 * both. Door state and the animation lock are counters that callers must keep balanced: each
 * OpenDoor needs a CloseDoor, and each lock request needs a release.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// EasterEggHouse
/// </summary>
public class EasterEggHouse : DecopartsManager
{
	// Kyubiの入場ポイント
	[SerializeField]
	Vector3 m_EntryPoint;

    [SerializeField]
    private Vector3 m_ThresholdPoint;

    [SerializeField]
    private Vector3 m_LandingPoint;

    [SerializeField]
    private Vector3 m_JumpPoint;

    [SerializeField]
    private float m_ThresholdPointReachTime = 0.8f;

    [SerializeField]
    private float m_StayPointReachTime = 0.8f;

	/// <summary>
	/// IsUsable reads m_StayPoints[i] for i up to m_MaxEnteringCount - 1, so it needs at least that
	/// many points.
	/// </summary>
	[SerializeField]
	Vector3[] m_StayPoints;

    [SerializeField]
    private float m_StayAnimTime = 0.8f;

    [SerializeField]
    private float m_JumpSpeed = 0.8f;

    [SerializeField]
    private float m_JumpHeight = 0.8f;

    [SerializeField]
    private Vector3[] m_Stairs;

    [SerializeField]
    private GameObject m_CloseDoorObject;

    [SerializeField]
    private GameObject m_OpenDoorObject;

    // 小屋の扉を開けるリクエストした数（2人同じタイミングで小屋を訪れたときに、開ける前に、片方が帰る時間ができたら扉が閉まってしまうので、リクエスト数で管理する）
    // 扉を開けるリクエスト
    private int m_OpenDoorRequestCount = 0;

    /// <summary>
    /// Capacity used by IsAllBusy, and also the number of slot bits IsUsable tries.
    /// </summary>
    [SerializeField]
	int m_MaxEnteringCount = 2;

    // 入っている数
    private int m_EnteringCount = 0;

    [SerializeField]
    private int m_MinStayCount = 3;

    [SerializeField]
    private int m_MaxStayCount = 4;

    // 停止しているアニメーションをロックする数.
    private int m_LockRequestCount = 0;

    // 最後に外に出ていった時間
    private float m_LastExitTime = 0.0f;

    // 一回Kyubiが外に出てから次に外に出るまでの時間
    [SerializeField]
    private float m_ExitRoomInterval = 1.0f;

	// KyubiのStateを定義.
	[SerializeField]
	CharacterState changeState = CharacterState.Decoparts_EasterEggHouse;

    // EasterEggHouse
	static List<EasterEggHouse> decoHouses = new List<EasterEggHouse>();

    /// <summary>
    /// Bit i set means stay point i is taken.
    /// </summary>
    int used; // 使っている場所

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(new Vector3[]{m_EntryPoint});
    }

    // 2014.09.02 追加
    // 使用中かどうか。
    public override bool IsBusy()
    {
        return m_EnteringCount > 0;
    }

    // 2014.09.02 追加
    //全部満室かどうか。
    public override bool IsAllBusy()
    {
        return m_EnteringCount >= m_MaxEnteringCount;
    }

    // 2014.09.02 追加
    // 入場口を使用しているかどうか。
    public override bool IsBusyByEntryPoint( int i )
    {
        // There is a single entry, so it reads as busy only when the house is full, whatever index
        // is passed.
        return IsAllBusy();
    }

    // 2014.09.02 追加
    // 演出中かどうか
    public override bool IsPlayingAnimation()
    {
        //全部使用中なら
        if( IsAllBusy() )
        {
            //演出中
            return true;
        }

        return false;
    }

    /// <summary>
    /// 終了。
    /// </summary>
    public void Finish(int useFlag)
    {
        // Releases both the count and the bit taken in IsUsable; call it once per admitted
        // character.
        m_EnteringCount--;

        used &= ~useFlag;
    }

    protected override void Awake()
    {
        base.Awake();

        // 使っていない
        used = 0;
        m_EnteringCount = 0;
        decoHouses.Add( this );
    }

    /// <summary>
    /// 階段の座標を取得する
    /// </summary>
    public Vector3[] getStairsPos()
    {
        var list = new Vector3[ m_Stairs.Length ];

        for( int i = 0 ; i < list.Length ; ++i )
        {
            list[i] = TransformPoint( m_Stairs[i] );
        }

        return list;
    }

    /// <summary>
    /// 着地する座標
    /// </summary>
    public Vector3 getLandingPosition()
    {
        return TransformPoint( m_LandingPoint );
    }

    /// <summary>
    /// ジャンプする座標
    /// </summary>
    public Vector3 getJumpPosition()
    {
        return TransformPoint( m_JumpPoint );
    }

    void OnDestroy()
    {
        decoHouses.Remove( this );
    }
    
    /// <summary>
    /// 使える小屋をランダムに取得する
    /// </summary>
    public static EasterEggHouse GetRandomDecoHouse()
    {
        // 一つも登録されていない
        if( decoHouses.Count == 0 )
        {
            //NULL
            return null;
        }
        // A house qualifies only if it still exists, has an objManager whose placement is fixed,
        // and is not full; one of these is then picked uniformly at random.
        var house_list = decoHouses.Where( ( house ) =>
            {
                // null or manager null
                if( house == null || house.objManager == null )
                {
                    // 使えない
                    return false;
                }
                // 設置が確定しているかどうか
                if( house.objManager.IsFixed() == false )
                {
                    // 使えない
                    return false;
                }

                // 空いている
                return house.IsAllBusy() == false;
            } ).ToArray();

        // 使える小屋がなかった
        if( house_list.Length <= 0 )
        {
            //NULL
            return null;
        }

        var index = Random.Range( 0 , house_list.Length );
        return house_list[index];
    }

    protected override DecopartsManager.Param IsUsable( Character chara )
    {
        // 満室なら
        if( IsAllBusy() )
        {
            return null;
        }

        // キャラクターからみた相対位置
        Vector3 local_pos = chara.transform.localPosition - this.transform.localPosition;
        Vector3 entry_point = this.RevisionTurn( this.m_EntryPoint );

        // Every slot shares m_EntryPoint, so the range check at the first free slot decides the
        // call: a character out of range gets null rather than a later slot.
        for( int i = 0 ; i < m_MaxEnteringCount ; ++i )
        {
            // With used = 1, slot 0 is skipped and slot 1 (check = 2) is taken.
            var check = 1 << i;

            // もう入っていたら
            if( ( check & used ) != 0 )
            {
                // 次へ
                continue;
            }

            // 入場可能範囲内にいない
            if( ( entry_point - local_pos ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
            {
                return null;
            }

            // 今回使用する場所としてマーキング
            used |= check;
            ++m_EnteringCount;

            // パラメータ
            EasterEggHouse.RoutineParam param = new EasterEggHouse.RoutineParam();
            param.entryPoint = entry_point;
            param.thresholdPoint = RevisionTurn( m_ThresholdPoint );
            param.stayPoint = RevisionTurn( m_StayPoints[i] );

            param.thresholdPointReachTime = m_ThresholdPointReachTime;
            param.stayPointReachTime = m_StayPointReachTime;
            param.stayAnimTime = m_StayAnimTime;
            param.jumpSpeed = m_JumpSpeed;
            param.jumpHeight = m_JumpHeight;
            param.useFlag = check;

            param.minStayCount = m_MinStayCount;
            param.maxStayCount = m_MaxStayCount;

            return CreateParam( changeState , param );

        }

        return null;
    }

    /// <summary>
    /// アニメーションのロックをリクエストする
    /// </summary>
    /// <param name="isLock">ロックするかどうか</param>
    public void RequestLockAnimation( bool isLock )
    {
        if (isLock) {
            m_LockRequestCount++;
        } else {
            m_LockRequestCount--;
        }
    }

    /// <summary>
    /// 小屋の扉を開ける
    /// </summary>
    public void OpenDoor()
    {
        m_CloseDoorObject.SetActive( false );
        m_OpenDoorObject.SetActive( true );

        // The counter lets two visitors share one open door.
        m_OpenDoorRequestCount++;
    }

    /// <summary>
    /// 小屋の扉を閉める
    /// </summary>
    public void CloseDoor()
    {
        // Two OpenDoor calls give 2; the first CloseDoor leaves 1 and the door open, and the
        // second reaches 0 and closes it.
        m_OpenDoorRequestCount--;

        //２リクエストある状態で、ドアを閉じるリクエストを１回だけ閉じていたら、もう１回閉じるリクエストを出されてしまったため、閉じてしまう。ので、同時刻ですれ違ったな場合はリクエストのカウントを調整する。
        if ( m_OpenDoorRequestCount == 0 ) {
            m_CloseDoorObject.SetActive( true );
            m_OpenDoorObject.SetActive( false );
        }

    }

    /// <summary>
    /// 小屋の扉の状態をリセットする
    /// </summary>
    public void ResetDoor()
    {
        // Forces the door shut and forgets every pending open request.
        m_OpenDoorRequestCount = 0;
        m_CloseDoorObject.SetActive( true );
        m_OpenDoorObject.SetActive( false );
    }

    /// <summary>
    /// 今外に出られるかどうか
    /// </summary>
    public bool CanExitRoom()
    {
        //最後に外に出た時間から指定した時間以上経っていたら
        if( Time.time - m_LastExitTime > m_ExitRoomInterval ) {
            //今でたので最後に外に出た時間を保存しておく
            m_LastExitTime = Time.time;
            // Only the caller that gets true restarts the interval; with an interval of 1.0,
            // another caller within that second gets false.
            return true;
        }
        return false;
    }

    /// <summary>
    /// タップアニメーションを再生する
    /// </summary>
    public void PlayTapAnimation()
    {
        // 再生中とロック中の二重の排他制御
        if( IsAnimating() == false && IsLockingAnimation() == false )
        {
            // Each tap clip is played only if the Animation component has it.
            if ( GetComponent<Animation>().GetClip( "DecopartsTap" ) != null )
            {
                GetComponent<Animation>().Play( "DecopartsTap" );
            }
            
           if ( GetComponent<Animation>().GetClip( "DecopartsTap2" ) != null )
            {
                GetComponent<Animation>().Play( "DecopartsTap2" );
            }
            
        }
    }
    
    public void PlayAnimation()
    {
        // 再生中とロック中の二重の排他制御
        if( IsAnimating() == false && IsLockingAnimation() == false )
        {

            // Random.Range with ints excludes the upper bound, so with 4 clips this picks 0, 1 or
            // 2 for the name suffix.
            int AnimClipNumber = Random.Range( 0, GetComponent<Animation>().GetClipCount()-1);

            GetComponent<Animation>().Play( "DecoTreeHouse" + AnimClipNumber );
  
        }
    }

    /// <summary>
    /// アニメーションを再生しているかどうか
    /// </summary>
    public bool IsAnimating()
    {
        return GetComponent<Animation>().isPlaying;
    }

    /// <summary>
    /// アニメーションをロックしているかどうか
    /// </summary>
    private bool IsLockingAnimation()
    {
        // Positive while more lock requests than releases have arrived.
        return m_LockRequestCount > 0;
    }

    /// <summary>
    /// ルーチンのパラメータ。
    /// </summary>
    public class RoutineParam
	{
		public Vector3 entryPoint; // 入る座標
		public Vector3 thresholdPoint; // 門の中
		public Vector3 stayPoint;  // 滞在する座標

        public float thresholdPointReachTime;
        public float stayPointReachTime; 
        public float stayAnimTime;
        public float jumpSpeed;
        public float jumpHeight;

        /// <summary>
        /// The bit to pass to Finish.
        /// </summary>
        public int useFlag; // 使用するビット

		public int minStayCount;	// 滞在する最小回数
		public int maxStayCount;	// 滞在する最大回数
    }
}
