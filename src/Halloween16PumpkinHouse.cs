/*
 * Runs a pumpkin house decoration that lets characters claim entry slots and plays the house's own
 * door, tap and decorative animations. Slot use is tracked with the same bitmask scheme as the
 * doll house: IsUsable sets a bit and packs that slot's turn-adjusted points and the timing
 * settings into a RoutineParam, and Finish clears the bit. The entry, threshold, stay, sit and
 * sit-look lists are read by the same slot index. CanExitRoom spaces exits through m_LastExitTime,
 * and RandomSubAnimation keeps running only while any slot is busy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// \~japanese
/// ハロウィン16かぼちゃハウス向けのデコパーツ制御クラスです。
/// 使用者はデザイナーです。
/// \~english
/// This is decoparts management class for Halloween16 pumpkin house.
/// \~
public class Halloween16PumpkinHouse : DecopartsManager {
	//入口点
	[SerializeField]
	protected List<Vector3> m_EntryPoints;
	/// <summary>
	/// Applies RevisionTurn to every entry point, matching the adjustment IsUsable uses for its
	/// distance test.
	/// </summary>
	public override Vector3[] GetEntryPoints () {
		return RevisionTurn( m_EntryPoints.ToArray() );
	}



	//敷居点
	[SerializeField]
	protected List<Vector3> m_ThresholdPoints;
	//滞在点
	[SerializeField]
	protected List<Vector3> m_StayPoints;
	//着席点
	[SerializeField]
	protected List<Vector3> m_SitPoints;
	//着席目線点
	[SerializeField]
	protected List<Vector3> m_SitLookPoints;

	//点灯窓
	[SerializeField]
	protected GameObject m_LightUpWindow;
	//消灯窓
	[SerializeField]
	protected GameObject m_LightDownWindow;

	//敷居点に着くまでの時間
	[SerializeField]
	protected float m_ThresholdPointReachTime = 0.8f;
	//滞在点に着くまでの時間
	[SerializeField]
	protected float m_StayPointReachTime = 0.8f;
	//懲りて到着するまでのアニメーション時間
	[SerializeField]
	protected float m_StayAnimTime = 0.8f;
	//最小滞在回数
	[SerializeField]
	protected int m_MinStayCount = 3;
	//最大滞在回数
	[SerializeField]
	protected int m_MaxStayCount = 5;
	//退室の間隔
	[SerializeField]
	protected float m_ExitRoomInterval = 1.0f;

	#region お化け家用

	///使用データマスク
	private int m_UsedMask;
	private int m_OpenDoorRequestCount;
	///今使われてるか？
	/// <returns>The busy.</returns>
	public override bool IsBusy () {
		return( m_UsedMask != 0 );
	}
	///すべてが使われいるかどうか
	/// <returns><c>true</c>, if all busy was ised, <c>false</c> otherwise.</returns>
	public override bool IsAllBusy () {
		// With two entry points, limit = (1 << 2) - 1 = 3, so the house is full when bits 0 and 1
		// are both set.
		var		limit = ( 1 << m_EntryPoints.Count ) - 1;
		return( ( m_UsedMask & limit ) == limit );
	}
	///会合ポイントが使われているか
	/// <returns><c>true</c>, if busy with entry point was ised, <c>false</c> otherwise.</returns>
	/// <param name="entryPointIndex">Entry point index.</param>
	public override bool IsBusyByEntryPoint (int entryPointIndex) {
		return( (m_UsedMask & ( 1 << entryPointIndex )) != 0 );
	}


	///　アニメーション再生
	public override bool IsPlayingAnimation(){
		return( IsAllBusy() );
	}



	///　動いていたキャラクターを終了する
	public void Finish ( int useMask ) {
		m_UsedMask &= ~useMask;
	}



	protected override void Awake () {
		base.Awake();

		m_UsedMask = 0;
	}

	/// 配置されているキャラクタが、しようしているデコパーツに触れるかどうか、
		///使用できるかどうかチェックする
	protected override Param IsUsable( Character chara ) {
		// Slots are scanned by the index of m_EntryPoints, so the threshold, stay, sit and
		// sit-look lists each need at least as many entries or the indexing below throws.
		if( IsAllBusy() )
			return null;

		//入口点に接触しているかを判定する

		for( int i = 0; i < m_EntryPoints.Count; ++i ) {
			if( IsBusyByEntryPoint( i ) )
				continue;

			var		temp = chara.transform.localPosition - transform.localPosition;
			var		temp2 = RevisionTurn( m_EntryPoints[ i ] );

			// Squared distances are compared against ENTRY_DISTANCE_LIMIT_SQR, so no square root
			// is needed.
			if( ( temp2 - temp ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
				continue;

			RoutineParam	param = new RoutineParam();
			// Every point is turn-adjusted the same way, so the character's route stays consistent
			// with the house's orientation.
			param.entryPoint				= temp2;
			param.thresholdPoint			= RevisionTurn( m_ThresholdPoints[ i ] );
			param.stayPoint					= RevisionTurn( m_StayPoints[ i ] );
			param.sitPoint					= RevisionTurn( m_SitPoints[ i ] );
			param.sitLookPoint				= RevisionTurn( m_SitLookPoints[ i ] );
			param.thresholdPointReachTime	= m_ThresholdPointReachTime;
			param.stayPointReachTime		= m_StayPointReachTime;
			param.stayAnimTime				= m_StayAnimTime;
			param.minStayCount				= m_MinStayCount;
			param.maxStayCount				= m_MaxStayCount;
			param.useMask					= ( 1 << i );

			// Claims the slot before returning, so a later call for another character sees it as
			// busy.
			m_UsedMask						|= param.useMask;

			return CreateParam( CharacterState.Decoparts_Halloween16PumpkinHouse, param );
		}

		return null;
	}
	#endregion

	/// ドアの出入りの制御
	public bool CanExitRoom() {
		// Example with the default interval of 1.0: an exit allowed at 10.0 makes a call at 10.5
		// return false and one at 11.2 return true, resetting the timer.
		if( Time.time - m_LastExitTime > m_ExitRoomInterval ) {
			m_LastExitTime = Time.time;
			return true;
		}
		return false;
	}

	/// <summary>
	/// タップ時のアニメーションを再生する
	/// </summary>
	public void PlayTapAnimation() {
		// Nothing plays while the house's own Animation is already playing; each tap clip is
		// played only if it exists on that component.
		if( !IsAnimating() ) {
			if( gameObject.GetComponent<Animation>().GetClip("DecopartsTap") != null ) {
				gameObject.GetComponent<Animation>().Play("DecopartsTap");
			}
			if (gameObject.GetComponent<Animation> ().GetClip ("DecopartsTap2") != null) {
				gameObject.GetComponent<Animation>().Play("DecopartsTap2");
			}
		}
	}


	/// <summary>
	///  ドアのアニメーションを再生する
	/// </summary>
	public virtual void PlayAnimation() {
		if( !IsAnimating() && m_isStayAnimation ) {
			// The integer Random.Range excludes its upper bound, so with four clips animNum is 0,
			// 1 or 2 and plays "DecoHouse0" to "DecoHouse2".
			int animNum = Random.Range( 0, gameObject.GetComponent<Animation>().GetClipCount() - 1 );
			gameObject.GetComponent<Animation>().Play("DecoHouse" + animNum );
		}
	}

	[SerializeField]
	protected Animation[]	m_AnimationList;
	[SerializeField]
	private float	m_AnimeMinTime	= 4.0f;	//1パターンのアニメーションの最小
	[SerializeField]
	private float	m_AnimeMaxTime	= 20.0f; //1パターンのアニメーションの最大


	/// <summary>
	/// Draws a duration between m_AnimeMinTime and m_AnimeMaxTime and repeatedly picks a random
	/// animation; an idle one is played and the coroutine waits its clip length, while t advances
	/// by one Time.deltaTime per pass.
	/// </summary>
	public virtual IEnumerator RandomAnimationPlay(){
		if( m_AnimationList.Length > 0 ){
			float	time = Random.Range( m_AnimeMinTime, m_AnimeMaxTime );
			float	t = 0.0f;
			while( t < time ){
				t += Time.deltaTime;
				var		_count = Random.Range( 0, m_AnimationList.Length );
				if( !m_AnimationList[ _count ].isPlaying ){
					m_AnimationList[ _count ].Play();
					yield return new WaitForSeconds( m_AnimationList[ _count ].clip.length );
				}
			}
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Stops every animation in m_AnimationList.
	/// </summary>
	void StopAnimate(){
		if( m_AnimationList.Length > 0 && m_AnimationList != null ){
			for( int _count = 0; _count < m_AnimationList.Length; _count ++ ){
				m_AnimationList[ _count ].Stop();
			}
		}
	}
	
	[SerializeField]
	private bool	m_isStayAnimation	= true;
	[SerializeField]
	private int		m_subAnimeProb		= 20;
	[SerializeField]
	private	List<Animation>	m_subAnimation	=	new List<Animation>();
	
	///　使用中に再生するサブアニメ
	public virtual IEnumerator RandomSubAnimation(){
		// Every 0.5 seconds while any slot is busy, each idle sub-animation gets a roll from 0 to
		// 99; with the default 20, rolls of 0 to 20 play it.
		if( m_subAnimation.Count > 0 ){
			while( IsBusy() ){
				foreach( var anim in m_subAnimation ){
					if( !anim.isPlaying ){
						int		p = Random.Range( 0, 100 );
						if( p <= m_subAnimeProb ){
							anim.Play();
						}
					}
				}
				yield return new WaitForSeconds( 0.5f );
			}
		}
	}

	/// <summary>
	/// ドアのアニメーションが再生されているかを判定する
	/// </summary>
	public bool IsAnimating() {
		// Reads the Animation component on this GameObject, which must exist.
		return gameObject.GetComponent<Animation>().isPlaying;
	}

	/// <summary>
	/// Values for one claimed slot, handed to the character through CreateParam; useMask is the bit
	/// to pass back to Finish.
	/// </summary>
	public class RoutineParam {
		///使用データマスク
		public int useMask;
		///入口点
		public Vector3 entryPoint;
		///敷居点
		public Vector3 thresholdPoint;
		///滞在点
		public Vector3 stayPoint;
		///着席点
		public Vector3 sitPoint;
		///着席目線点
		public Vector3 sitLookPoint;
		///敷居点まで行くのに到着するまでの時間
		public float thresholdPointReachTime;
		///滞在点まで行くのに到着するまでの時間
		public float stayPointReachTime;
		///懲りて到着するまでのアニメーション時間
		public float stayAnimTime;
		///最小滞在回数
		public int minStayCount;
		///最大滞在回数
		public int maxStayCount;

	}

	/// <summary>
	/// Time of the last exit allowed by CanExitRoom; it starts at 0, so the first exit is allowed
	/// once Time.time exceeds the interval.
	/// </summary>
	private float m_LastExitTime;
}
