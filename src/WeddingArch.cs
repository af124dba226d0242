/*
 * Two wedding decoration parts, an arch and a cake, each track which of their entry points are
 * taken in an int bitmask with one bit per index. IsUsable looks for the first free entry point
 * within ENTRY_DISTANCE_LIMIT_SQR of the character, sets its bit and returns a RoutineParam
 * wrapped by CreateParam. The character's state later passes that same mask back to Finish to
 * clear the bit. The arch also locks a side while a character enters through it, and drives a bell
 * and two heart animations, which Update hides once they stop or whenever objManager.IsFixed() is
 * false. The cake adds look, seat and sit-timing values to its parameters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CharacterSystem;

public class WeddingArch : DecopartsManager
{
	/// <summary>
	/// IsUsable reads this list, m_ThresholdPoints and m_ExitPoints at the same index, so the other
	/// two lists need at least as many entries as this one.
	/// </summary>
	[SerializeField]
	private List<Vector3> m_EntryPoints;
	
	[SerializeField]
	private List<Vector3> m_ThresholdPoints;
	
	[SerializeField]
	private List<Vector3> m_ExitPoints;

	[SerializeField]
	private GameObject m_Bell;

	[SerializeField]
	private exSpriteAnimation m_BellAnim;

	[SerializeField]
	private Animation m_LeftHeart;

	[SerializeField]
	private Animation m_RightHeart;

	private const int MAX_ENTRY_COUNT = 2;

	private const int BELL_SOUND_COUNT = 2;

	// 現在使用中のエントリーポイント ビットフラグ
	private int m_UseMask;

	// 左ゲートに入場中か
	private bool m_IsEnteringLeft;

	// 右ゲートに入場中か
	private bool m_IsEnteringRight;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints.ToArray());
	}
	
	public override bool IsBusy()
	{
		return m_UseMask != 0;
	}

	public override bool IsAllBusy()
	{
		// The flag sets every bit below the entry count. With four entry points it is (1 << 4) - 1
		// = 15, so a mask of 7 (three in use) is not all busy, while a mask of 15 is.
		int busyFlag = (1 << m_EntryPoints.Count) - 1;
		return (m_UseMask & busyFlag) == busyFlag;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (m_UseMask & (1 << entryPointIndex)) != 0;

	}
	
	/// <summary>
	/// An animation counts as playing only once every entry point is taken, while IsAnimationEnable
	/// allows one only when none is taken.
	/// </summary>
	public override bool IsPlayingAnimation()
	{
		return this.IsAllBusy();
	}

	public override bool IsAnimationEnable()
	{
		return !this.IsBusy();
	}
	
	/// <summary>
	/// Takes the index and mask that IsUsable stored in RoutineParam. It clears those bits and
	/// frees the matching side lock: indices 0 and 2 are the left side, 1 and 3 the right, and any
	/// other index leaves both side flags as they are.
	/// </summary>
	public void Finish( int index, int useMask )
	{
		m_UseMask &= ~useMask;

		// ゲート入場中だったら
		if ( index == 0 || index == 2 ) {
			m_IsEnteringLeft = false;
		} else if ( index == 1 || index == 3 ) {
			m_IsEnteringRight = false;
		}
	}

	// ベルを鳴らすアニメーションと鳴る音の再生
	public void StartBellAction()
	{
		// A bell animation that is already running is stopped and replayed so it starts again from
		// the beginning. The sound effect is played on every call either way.
		if ( this.m_BellAnim.IsPlaying("WeddingArchBell") ) {
			this.m_BellAnim.Stop();
            this.m_BellAnim.Play("WeddingArchBell");
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.WEDDINGARCH, -1 );
		} else {
	        this.m_BellAnim.Play("WeddingArchBell");
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.WEDDINGARCH, -1 );
        }
	}

	public void ForceStopBellAction()
	{
		this.m_BellAnim.Stop();
	}

	// ゲート左のハートの再生
	public void RequestLeftHeartAnimation()
	{
		// Stopping first makes a repeated request restart the clip. The object is activated here
		// because Update deactivates it once the clip has ended.
		if ( m_LeftHeart.isPlaying ) {
			m_LeftHeart.Stop();
		}
		m_LeftHeart.gameObject.SetActive(true);
		m_LeftHeart.Play();
	}
	
	// ゲート右のハートの再生
	public void RequestRightHeartAnimation()
	{
		if ( m_RightHeart.isPlaying ) {
			m_RightHeart.Stop();
		}
		m_RightHeart.gameObject.SetActive(true);
		m_RightHeart.Play();
	}
	
	protected override void Awake()
	{
		base.Awake();

		m_UseMask = 0;
		m_IsEnteringLeft = false;
		m_IsEnteringRight = false;
    }

	protected override void Update()
	{
		base.Update();

		// While objManager.IsFixed() holds, a heart is hidden only after its clip has finished.
		// Otherwise both hearts are hidden and stopped every frame, so a heart requested in that
		// phase is hidden again on the next Update.
		if ( this.objManager.IsFixed() ) {
			// 止まってるのセット
			if ( m_RightHeart.gameObject.activeSelf && !m_RightHeart.isPlaying	) {
				m_RightHeart.gameObject.SetActive( false );
			}
			
			if ( m_LeftHeart.gameObject.activeSelf && !m_LeftHeart.isPlaying	) {
				m_LeftHeart.gameObject.SetActive( false );
			}
		} else {
			m_RightHeart.gameObject.SetActive( false );
			if ( m_RightHeart.isPlaying ) {
				m_RightHeart.Stop();
			}
			m_LeftHeart.gameObject.SetActive( false );
			if ( m_LeftHeart.isPlaying ) {
				m_LeftHeart.Stop();
			}
		}
	}

	/// <summary>
	/// アニメーションが可能であればアニメーションのパラメータを渡す
	/// キャラクタ側でステートを遷移できなかったら再使用できるように戻す
	/// </summary>
	protected override Param IsUsable( Character chara )
	{
		if ( this.IsAllBusy() ) {
			return null;
		}

		// The character's offset from the arch in local positions, compared with each
		// RevisionTurn-adjusted entry point below.
		Vector3 deltaPos = chara.transform.localPosition - this.transform.localPosition;

		// 空間上にノードが配置してあるので、ノードの数だけ検査する
		for ( int i = 0; i < m_EntryPoints.Count; ++i ) {

			// 使用済みのグリッドである
			if ( this.IsBusyByEntryPoint( i ) ) {
				continue;
			}

			// 左側から出入する
			if ( i == 0 || i == 2 ) {
				if ( m_IsEnteringLeft ) {
					continue;
				}
			}
			// 右側から ...
			else if ( i == 1 || i == 3 ) {
				if ( m_IsEnteringRight ) {
					continue;
				}
			}
			
			// 回転を加味した各グリッドの座標
			Vector3 entryPos = this.RevisionTurn(m_EntryPoints[i]);
			
			// 近距離でなければ処理の対象外とする
			if ( (entryPos - deltaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) {
				continue;
			}

			var param = new RoutineParam();
			param.index      = i;
			param.useMask    = 1 << i;
			// The distance test uses RevisionTurn, but the stored points go through
			// TransformPoint.
			param.entryPoint     = this.TransformPoint(m_EntryPoints[i]);
			param.thresholdPoint = this.TransformPoint(m_ThresholdPoints[i]);
			param.exitPoint      = this.TransformPoint(m_ExitPoints[i]);
			// The bit is claimed before returning, so later IsUsable calls skip this entry point
			// until Finish clears it.
			m_UseMask |= param.useMask;

			if ( i == 0 || i == 2 ) {
				m_IsEnteringLeft = true;
				param.isLeft = true;
			}
			else if ( i == 1 || i == 3 ) {
				m_IsEnteringRight = true;
				param.isLeft = false;
			}
			
			return CreateParam(CharacterState.Decoparts_WeddingArch, param);
		}

		return null;
	}

	/// <summary>
	/// 乱数で分岐してステートに渡す為の情報
	/// </summary>
	public class RoutineParam
	{
		public int index;
		
		public int useMask;
		
		// 入りワールド座標
		public Vector3 entryPoint;
		
		// 通り過ぎ
		public Vector3 thresholdPoint;
		
		// 出口
		public Vector3 exitPoint;

		// 左か
		public bool isLeft;
	}
		

};

/// <summary>
/// Seat use is kept in the sits bitmask, one bit per entry point index.
/// </summary>
public class WeddingCake2 : DecopartsManager
{
    [SerializeField]
    private Vector3 lookTarget;
    
    [SerializeField]
    private Vector3[] entryPoints;
    
    [SerializeField]
    private Vector3[] actionPoints;
    
    [SerializeField]
    private Animation[] heartAnimes;
    
    [SerializeField]
    private float sideSitTime = 0.8f;
    
    [SerializeField]
    private float sideSitStartTiming = 0.7f;
    
    [SerializeField]
    private float minSitTime = 5f;
    
    [SerializeField]
    private float maxSitTime = 10f;
    
    [SerializeField]
    private int sleepPro = 33;
    
    [SerializeField]
    private int gladPro = 33;
    
    private int sits;
    
    public override Vector3[] GetEntryPoints() {
        return base.RevisionTurn(this.entryPoints);
    }
    
    public override bool IsBusy() {
        bool result = this.sits != 0;
        return result;
    }
    
    public override bool IsAllBusy() {
        // With three action points the full mask is 7. IsUsable reads actionPoints at each
        // entryPoints index, so actionPoints must be at least as long as entryPoints.
        int allSeatsMask = (1 << this.actionPoints.Length) - 1;
        return (this.sits & allSeatsMask) == allSeatsMask;
    }
    
    public override bool IsBusyByEntryPoint(int entryPointIndex) {
        // Shift binds tighter than &, so this tests sits & (1 << entryPointIndex).
        bool result = (this.sits & 1 << entryPointIndex) != 0;
        return result;
    }
    
    public override bool IsPlayingAnimation() {
        return this.IsAllBusy();
    }
    
    protected override void Awake() {
        base.Awake();
        this.sits = 0;
    }
    
    public void Finish(int useMask) {
        // Only the bits in useMask are cleared, so passing the mask from RoutineParam frees just
        // that seat.
        this.sits &= ~useMask;
    }
    
    public void RequestHeartAnimation(int index) {
        // Stopping a running clip first makes a repeated request replay it from the start.
        if (this.heartAnimes[index].isPlaying) {
            this.heartAnimes[index].Stop();
        }
        this.heartAnimes[index].Play();
    }
    
    protected override DecopartsManager.Param IsUsable(Character chara) {
        // There is no IsAllBusy check up front; the loop skips taken seats itself and returns null
        // when no seat is both free and near.
        Vector3 deltaPos = chara.transform.localPosition - base.transform.localPosition;
        for (int i = 0; i < this.entryPoints.Length; i++) {
            Vector3 entryPos = base.RevisionTurn(this.entryPoints[i]);
            int useFlag = 1 << i;
            if ((this.sits & useFlag) != 0) {
                continue;
            }
            if ((entryPos - deltaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
                continue;
            }
            WeddingCake2.RoutineParam routineParam = new WeddingCake2.RoutineParam();
            routineParam.index = i;
            routineParam.entryPoint = entryPos;
            // Every point in this parameter is a RevisionTurn-adjusted offset rather than a
            // TransformPoint result.
            routineParam.lookPoint = base.RevisionTurn(this.lookTarget);
            routineParam.actionPoint = base.RevisionTurn(this.actionPoints[i]);
            routineParam.useMask = useFlag;
            routineParam.minActionTime = this.minSitTime;
            routineParam.maxActionTime = this.maxSitTime;
            routineParam.sleepPro = this.sleepPro;
            routineParam.gladPro = this.gladPro;
            // The seat bit is set before CreateParam, so the next character cannot take the same
            // seat until Finish clears it.
            this.sits |= routineParam.useMask;
            return base.CreateParam(CharacterState.Decoparts_WeddingCake2, routineParam);
        }
        return null;
    }
    
    public class RoutineParam
    {
        public int index;
        
        public Vector3 lookPoint;
        
        public Vector3 entryPoint;
        
        public Vector3 actionPoint;
        
        public int useMask;

        public float minActionTime;

        public float maxActionTime;

        public int sleepPro;

        public int gladPro;
    }
}
