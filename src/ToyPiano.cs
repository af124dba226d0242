/*
 * Manages a toy piano decoration that characters can walk up to and play. IsUsable admits a nearby
 * character, counts it, and builds a RoutineParam with turn-corrected entry, stand, sit and exit
 * points plus play and sit timings. That parameter goes to the Decoparts_ToyPiano character state,
 * which is expected to call Finish when done, releasing the slot and restoring sound.
 */
using UnityEngine;

//----------------------------------------
public class ToyPiano : DecopartsManager {
	//entry
	[SerializeField] private Vector3	m_EntryPoint;

	//play
	[SerializeField] private Vector3	m_StandPlayPoint;
	[SerializeField] private Vector3	m_SitPlayPoint;

	[SerializeField] private float		m_SitTime;
	[SerializeField] private float		m_SitStartTiming;

	//exit 
	[SerializeField] private Vector3	m_ExitPoint;

	[SerializeField] private ObjectManager m_ObjectManager;

	//--
	private int							m_EnteringCount;
	/// <summary>
	/// With the default of 1, one entering character makes the piano fully busy.
	/// </summary>
	[SerializeField] private int		m_MaxEnteringCount = 1;

	[SerializeField] private float		m_MinPlayTime = 30.0f;
	[SerializeField] private float		m_MaxPlayTime = 60.0f;

	[SerializeField] private CharacterState	changeState = CharacterState.Decoparts_ToyPiano;


	public class RoutineParam {
		public Vector3		entryPoint;

		public Vector3		middlePoint;

		public Vector3		playPoint;

		public Vector3		exitPoint;
		
		public ObjectManager	objectManager;

		public float		minPlayTime;
		public float		maxPlayTime;

		public float		sitTime;
		public float		sitStartTimings;
	}
	
	//----------------------------------------
	//---
	//---
	//---
	public override Vector3[] GetEntryPoints() {
		return RevisionTurn( new Vector3[]{ m_EntryPoint } );
	}
	public override bool IsBusy() {
		return m_EnteringCount > 0;
	}
	public override bool IsAllBusy() {
		return m_EnteringCount >= m_MaxEnteringCount;
	}
	/// <summary>
	/// The index is ignored because there is only a single entry point.
	/// </summary>
	public override bool IsBusyByEntryPoint(int i) {
		return IsAllBusy();
	}
	public override bool IsPlayingAnimation() {
		return IsAllBusy();
	}
	
	//--
	public void Finish() {
		// The count is clamped at 0, so an extra Finish cannot make it negative. The BGM volume is
		// faded back to default and the bgm sound is stopped.
		m_EnteringCount		= ( m_EnteringCount >= 1 )? ( m_EnteringCount-1 ): 0;
		
		EL_Singleton<SoundManager>.GetInstance().FadeToDefaultVolumeBGM( 0.0f );

		EL_Singleton<SoundManager>.GetInstance().StopSE(bgm);
	}
	//----------------------------------------
	

	//----------------------------------------
	//---
	//---
	//---
	protected override void Awake(){
		base.Awake();
		//--
		m_EnteringCount	= 0;
	}
	//----------------------------------------
	
	//----------------------------------------
	//---
	//---
	//---
	// チェック
	protected override DecopartsManager.Param IsUsable(Character chara){
		//---使用中...
		if( IsAllBusy() ){
			return null;
		}

		//--- 相対位置を割り出す...
		Vector3		relative = chara.transform.localPosition - this.transform.localPosition;

		//--.
		Vector3		pickup		= RevisionTurn( m_EntryPoint );

		//--- 登場座標までの距離を取る...
		//---
		if( m_EnteringCount < m_MaxEnteringCount ){
			//---
			// チェック...
			//---
			//--- 登場座標までの距離チェック...
			if( ( pickup - relative ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ){
				// Characters farther than the base limit from the turn-corrected entry point are
				// refused.
				return null;
			}

			//--- カウント
			m_EnteringCount++;

			//--- 成功したら、パラメータの作成...
			RoutineParam	p = new RoutineParam();
			{ 
				// The stand point is passed as middlePoint and the sit point as playPoint. All
				// four points are turn-corrected like the entry point.
				p.entryPoint		= pickup;
				p.middlePoint		= RevisionTurn( m_StandPlayPoint );
				p.playPoint			= RevisionTurn( m_SitPlayPoint );
				p.exitPoint			= RevisionTurn( m_ExitPoint );
				p.minPlayTime		= m_MinPlayTime;
				p.maxPlayTime		= m_MaxPlayTime;
				p.sitTime			= m_SitTime;
				p.sitStartTimings	= m_SitStartTiming;
				p.objectManager		= m_ObjectManager;
			}
			//---
			return CreateParam( changeState, p );
		}
		//---
		return null;
	}
	//----------------------------------------
	
	//---------
	public bool IsAnimating(){
		// Reads the Animation component on this object.
		return (GetComponent<Animation>().isPlaying);
	}

	//---
	public SoundManager.SE GetSE() {
		return bgm;
	}
}
