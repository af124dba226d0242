/*
 * Runs a single-entry decoration whose occupancy is a counter capped by m_MaxEnteringCount. When
 * summoned, up to seven visitor cats each get an offset, sit point and exit point from the same
 * slot. IsUsable admits a nearby character, increments the counter and returns a RoutineParam with
 * the turned drum and exit points and the drum timing range. Finish removes this object's
 * sound-effect sources, stops its SE, restores the main BGM if none plays, clears Playing and
 * decrements the counter. Awake also passes SEClips.SE138 to SoundDelayLoad. Each successful
 * IsUsable should be followed by exactly one Finish.
 */
using UnityEngine;

// メトロンが２つある版.
public class Turret2 : DecopartsManager
{
	[SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_Turret2;

    [SerializeField]
    private Vector3 m_EntryPoint;               ///< エントリーポイント
    [SerializeField]
    private Vector3 m_DrumPoint;                ///< 待機ポイント
    [SerializeField]
    private Vector3 m_ExitPoint;                ///< 退室ポイント
	[SerializeField]
	private Vector3[] m_VisitorPoints;			///< 来場者到着ポイント
	[SerializeField]
	private Vector3[] m_VisitorExitPoints;		///< 来場者退出ポイント
    [SerializeField]
    private float m_ThresholdPointReachTime = 0.05f;    ///< 回転中の角度変更レート
    [SerializeField]
    private float m_DrumTimeMax = 10f;          ///< 待機モーションに入るまでの最大時間
    [SerializeField]
    private float m_DrumTimeMin = 5f;           ///< 待機モーションに入るまでの最小時間
    [SerializeField]
    private int m_MaxEnteringCount = 1;         ///< 同時入場可能な数

    private int m_EnteringCount = 0;            ///< 入プレイヤーの数
    public bool Playing
    {
        get;
        private set;
    }

    /// <summary>
    /// エントリーポイント一覧
    /// </summary>
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(new Vector3[] { m_EntryPoint });
    }

    /// <summary>
    /// デコの使用状況
    /// </summary>
    public override bool IsBusy()
    {
        return m_EnteringCount > 0;
    }

    /// <summary>
    /// デコが全部の入り口が使用中か？
    /// </summary>
    public override bool IsAllBusy()
    {
        // With the default cap of 1, a single admitted character makes it full.
        return m_EnteringCount >= m_MaxEnteringCount;
    }

    /// <summary>
    /// エントリーポイント単位で入室可能か？
    /// </summary>
    public override bool IsBusyByEntryPoint( int i )
    {
        // There is only one entry point, so the index is ignored.
        return IsAllBusy();
    }

    /// <summary>
    /// デコが使用中
    /// </summary>
    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }
    int m_LockRequestCount = 0;
    float m_LastExitTime = 0.0f;

    public void Finish()
    {
        // 強制オフ
        foreach( AudioSource i in EL_Singleton<SoundManager>.GetInstance().GetComponentsInChildren<AudioSource>() )
        {
            // The name compared here is built from the ObjectManager's m_Coord, while StopSE below
            // is given the sub-index.
            if( i.name == "SE(Clone)_" + GetComponent<ObjectManager>().m_Coord )
            {
                Destroy( i.gameObject );
            }
        }
        EL_Singleton<SoundManager>.GetInstance().StopSE( SoundManager.ObjectManagerToSubIndex( GetComponent<ObjectManager>() ) );
        if(EL_Singleton<SoundManager>.GetInstance().getCurrentBGM() == null)
        {
            EL_Singleton<SoundManager>.GetInstance().FadeinBGM(1.0f, SoundManager.GetMainBGM(), null);
        }
        LeaveVisitor();
        // The decrement has no floor, so an unmatched call drives the count negative.
        m_EnteringCount--;
    }

    protected override void Awake()
    {
        base.Awake();
		m_EnteringCount = 0;
        SoundDelayLoad( SEClips.SE138 );
    }

	public void SummonVisitor( Character player )
	{
		Playing = true;
		Vector3[] list = new Vector3[]
		{
			new Vector3( 0f, 0f ),
			new Vector3( 2f,1f),
			new Vector3( 4f,2f),
			new Vector3( 6f,3f),
			new Vector3( -2f,1f),
			new Vector3( -4f,2f),
			new Vector3( -6f,3f),
		};


		// 座る位置
		Vector3[] listSitPoints = new Vector3[]
		{
			m_VisitorPoints[0],
			m_VisitorPoints[1],
			m_VisitorPoints[2],
			m_VisitorPoints[3],
			m_VisitorPoints[4],
			m_VisitorPoints[5],
			m_VisitorPoints[6],
		};


		// 退出位置
		Vector3[] listExitPoints = new Vector3[]
		{
			m_VisitorExitPoints[0],
			m_VisitorExitPoints[1],
			m_VisitorExitPoints[2],
			m_VisitorExitPoints[3],
			m_VisitorExitPoints[4],
			m_VisitorExitPoints[5],
			m_VisitorExitPoints[6],
		};

		// The offsets, sit points and exit points share one slot index. A shuffled 0..6
		// permutation therefore keeps each visitor's three values from the same slot while giving
		// each cat a different slot.
		int[] index = new int[list.Length];
		// Requests as many cats as there are slots, seven, and passes the player in its own array.
		Character[] cat = CatController.GetNearFreeCat( transform.localPosition, index.Length, new[]{player} );
		for(int i = 0; index.Length > i; ++i)
		{
			index[i] = i;
		}
		ArrayUtility_.Shuffle( index );
		for(int i = 0; cat.Length > i; ++i)
		{
			VisitorParam param = new VisitorParam();
			param.turret2 = this;
			param.offset = list[index[i]];
			param.actionPoint = listSitPoints[index[i]];
			param.exitPoint = listExitPoints[index[i]];
			// actionPoint and exitPoint are passed as stored, without RevisionTurn.
			cat[i].ChangeState( CharacterState.Decoparts_TurretVisitor2, param );
		}
	}
	
	public void LeaveVisitor()
	{
		Playing = false;
	}
	
    protected override DecopartsManager.Param IsUsable( Character chara )
    {
        // 満室か？
        if (IsAllBusy())
        {
            return null;
        }

		// エントリーポイントを満たしているか
			Vector3 localDelta = chara.transform.localPosition - transform.localPosition;
			Vector3 entryPoint = RevisionTurn(m_EntryPoint);
 			if (0 < m_MaxEnteringCount)
			{
				// Rejected when the character's offset from this object is farther than the
				// squared limit from the turned entry point.
				if ((entryPoint - localDelta).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
				{
					return null;
				}

				// 入室
				m_EnteringCount++;

				// 登録
				var param = new RoutineParam();
				// stayPoint, stayPointReachTime and stayAnimTime keep their defaults here.
				param.entryPoint = entryPoint;
				param.drumPoint = RevisionTurn(m_DrumPoint);
				param.exitPoint = RevisionTurn(m_ExitPoint);
				param.thresholdPointReachTime = m_ThresholdPointReachTime;
				param.drumTimeMax = m_DrumTimeMax;
				param.drumTimeMin = m_DrumTimeMin;
				return CreateParam( changeState, param );
			}

        // 入室不可
        return null;
    }

    public bool IsAnimating() // アニメーション再生中かの判定
	{
		// Requires an Animation component on this object, fetched on every call.
		return GetComponent<Animation>().isPlaying;
    }

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 drumPoint;
		public Vector3 stayPoint;
		public Vector3 exitPoint;
		public float thresholdPointReachTime;
        public float drumTimeMax;
        public float drumTimeMin;
		public float stayPointReachTime;
		public float stayAnimTime;
	}

	public class VisitorParam
	{
		public Turret2 turret2;
		public Vector3 offset;
		public Vector3 actionPoint;
		public Vector3 exitPoint;
	}

}
