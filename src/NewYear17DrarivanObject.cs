/*
 * Runs a countdown-and-party show for characters that walk onto this decoration part. IsUsable
 * hands out entry points while the show is idle, keeping each taken point as one bit in m_Used,
 * and Finish gives the bit back. Update drives a state machine from READY through CAT_WAIT,
 * COUNT_DOWN, START and PARTY to END_WAIT, then ticks separate star and cat sub-states whose
 * output other code reads through CheckCatJumpArray, GetCatIndex, IsState and IsCatState.
 * Characters report waiting through AddWaitCount and DecWaitCount, which gates the countdown.
 * Clear returns every field and sprite to the idle look; it runs on Awake, on position or turn
 * change, when the last entry is released, and on each frame the object manager is not fixed.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public class NewYear17DrarivanObject : DecopartsManager {
	private const float FireStartTime = 0.2f;
	private const float FireBigStartTime = 0.25f;
	private const float FireStopTime = 1.0f;

	/// <summary>
	/// IN is the only value assigned in this class; NUM is the count of real values.
	/// </summary>
	public enum ActionType
	{
		IN,

		NUM
	}
	/// <summary>
	/// Per-entry route data, picked by the same index as entryPoints in IsUsable.
	/// </summary>
	[System.Serializable]
	public class RouteParam
	{
		public ActionType type;
		public Vector3[] path;
		public int index;
	}

	/// <summary>
	/// Bundle that IsUsable hands to CreateParam, carrying the chosen entry index, its m_Used bit,
	/// its route data and the entry point passed through TransformPoint.
	/// </summary>
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public ActionType actionType;
		public int index;
		public int useFlag;
		public RouteParam param;
		public Vector3[] path;
	}

	[System.Serializable]
	public class RoutePath
	{
		public Vector3[] path;
	}

	/// <summary>
	/// 色付きのパーツを記録しておくクラス
	/// </summary>
	public class ColorParts
	{
		/// <summary>
		/// Fades one sprite from startColor to targetColor over progressTimeMax seconds, then holds
		/// for waitTime and steps colorIndex to the next pair from colorTable.
		/// </summary>
		public Color startColor;
		public Color targetColor;

		/// <summary>
		/// startWaitTime is a one-off delay that only Clear restores, so it staggers the first
		/// fade; waitTime is re-armed after every finished fade.
		/// </summary>
		public float startWaitTime;
		public float startWaitTimeDefault;

		public float waitTime;
		public float waitTimeDefault;

		public float progressTime;
		public float progressTimeMax;

		public int colorIndex;
		public int colorIndexDefault;

		public exSprite partsSprite;
		public Color[] colorTable;

		/// <summary>
		/// Clear derives the first colour pair and paints it, so the table must be non-empty before
		/// Init is called.
		/// </summary>
		public void Init( exSprite sprite, Color[] table, int index, float time, float startWait, float wait ) {
			partsSprite = sprite;
			progressTimeMax = time;
			this.startWaitTimeDefault = startWait;
			this.waitTimeDefault = wait;
			colorTable = table;
			colorIndexDefault = index;
			Clear();
		}

		public void Clear() {
			progressTime = 0.0f;
			startWaitTime = startWaitTimeDefault;
			waitTime = waitTimeDefault;
			colorIndex = colorIndexDefault;
			UpdateColor();
			if( partsSprite != null ) {
				partsSprite.color = GetColor();
			}
		}

		Color GetColor() {
			// The lerp factor is elapsed over total fade time; 0.5 s into a 2 s fade gives a
			// colour a quarter of the way from start to target.
			return Color.Lerp( startColor, targetColor, progressTime / progressTimeMax );
		}

		void UpdateColor() {
			startColor = colorTable[ GetColorIndex( 0 ) ];
			targetColor = colorTable[ GetColorIndex( 1 ) ];
		}

		/// <summary>
		/// Maps step colorIndex + nextIndex to a table slot. Steps come in blocks of four; block n
		/// alternates between slots n and n+1, and odd blocks start on n+1. Steps 0..7 give slots
		/// 0,1,0,1,2,1,2,1, so colorIndex 3 fades slot 1 to slot 2 and colorIndex 4 fades slot 2 to
		/// slot 1. The final modulo wraps past the end: slot 7 in a 7-colour table becomes 0.
		/// </summary>
		int GetColorIndex( int nextIndex = 0 ) {
			int index = 0;
			int rowNum = ( colorIndex + nextIndex ) / 4;
			int eNum = colorIndex + nextIndex;
			if( ( rowNum % 2 ) == 0 ) {
				if( eNum % 4 == 0 ) {
					index = rowNum;
				}
				if( eNum % 4 == 1 ) {
					index = rowNum + 1;
				}
				if( eNum % 4 == 2 ) {
					index = rowNum;
				}
				if( eNum % 4 == 3 ) {
					index = rowNum + 1;
				}
			} else {
				if( eNum % 4 == 0 ) {
					index = rowNum + 1;
				}
				if( eNum % 4 == 1 ) {
					index = rowNum;
				}
				if( eNum % 4 == 2 ) {
					index = rowNum + 1;
				}
				if( eNum % 4 == 3 ) {
					index = rowNum;
				}
			}
			return index % colorTable.Length;
		}

		/// <summary>
		/// Burns down the start delay first, then the between-fade wait, and only then advances the
		/// fade; a frame spent on a delay does not also advance the fade.
		/// </summary>
		public void Update() {
			if( startWaitTime > 0.0f ) {
				startWaitTime -= Time.deltaTime;
				return;
			}
			if( waitTime > 0.0f ) {
				waitTime -= Time.deltaTime;
				return;
			}
			progressTime += Time.deltaTime;
			if( partsSprite != null ) {
				partsSprite.color = GetColor();
			}
			// The sprite is snapped to the exact target, the wait is re-armed and colorIndex moves
			// on; the next fade starts from the colour just reached, because target slot k+1
			// equals the next start slot.
			if( progressTime >= progressTimeMax ) {
				progressTime = progressTimeMax;
				if( partsSprite != null ) {
					partsSprite.color = GetColor();
				}
				waitTime = waitTimeDefault;
				progressTime = 0.0f;
				colorIndex++;
				UpdateColor();
			}
		}
	}

	/// <summary>
	/// Inspector settings for fireworks; PositionList serves both the opening burst, one per
	/// position, and the random bursts during the party.
	/// </summary>
	[System.Serializable]
	public class FireWorksDefine
	{
		// 花火のPrefab
		public Fireworks		Prefab;
		// ランダム花火の出る確率
		public int				RandomPercent;
		// 左右に出る花火の位置
		public List<Vector3>	PositionList;
	}

	/// <summary>
	/// IsUsable indexes entryPoints, routeParam and routePath together, so the route arrays need at
	/// least as many entries as entryPoints; entry i owns bit 1 &lt;&lt; i in m_Used.
	/// </summary>
	public Vector3[] entryPoints;
	public RouteParam[] routeParam;
	public exSprite[] countDownStar;
	public exSprite[] stageLight;
	
	public exSprite[] stage1ElectricSpectaculars;
	public exSprite[] stage2ElectricSpectaculars;
	
	public exSprite[] countDownObj;
	public exSprite starSprite;
	public exSprite nekoSprite;
	public Color[] rainbowColor;
	public exSprite[] backRibbonSprite;
	public exSprite[] gateRibbonSprite;
	public float backRibbonTime;
	public float gateRibbonTime;
	public float backRibbonWaitTime;
	public float gateRibbonWaitTime;
	public float gateRibbonCycleTime;
	public int gateColorIndex;

	/// <summary>
	/// Bitmask of taken entry points. m_OldUsed holds the value last seen by ExecReady or
	/// ExecCatWait, so a change can restart the wait timer.
	/// </summary>
	private int m_Used;
	private int m_OldUsed;
	private int m_PrevUsed;
	private float m_WaitTime;
	private float m_WaitTimeMax;
	public RoutePath[] routePath;

	private Color FireDefColor = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
	private Color FireColor = new Color( 1.0f, 1.0f, 1.0f, 1.0f );

	public enum STATE
	{
		READY,
		CAT_WAIT,
		COUNT_DOWN,
		START,
		PARTY,
		END_WAIT,

		NUM
	}
	private STATE m_State;
	/// <summary>
	/// Changed only through AddWaitCount and DecWaitCount and reset by Clear; ExecCatWait compares
	/// it with entryPoints.Length.
	/// </summary>
	private int m_WaitCount;
	private float m_CountDownTime;
	private ColorParts[] m_BackRibbonColor;
	private ColorParts[] m_GateRibbonColor;
	private List<Character> m_CharaList = new List<Character>();
	private int m_OldCountDown = 0;
	/// <summary>
	/// Six one-shot flags, all set each time the countdown digit changes and read and cleared one
	/// by one through CheckCatJumpArray.
	/// </summary>
	private bool[] m_CatJumpArray = new bool[ 6 ];
	private int m_CatIndex = -1;

	public ParticleEmitter[] confettiParticle;

	public enum CAT_STATE
	{
		READY,
		HIPDANCE,
		HIPDANCE_WAIT,
		GLAD,
		GLAD_WAIT,

		NUM
	}

	public enum STAR_STATE
	{
		READY,
		LEFT1,
		RIGHT1,
		CENTER1,

		NUM
	}
	private STAR_STATE m_StarState;
	private float m_StarWaitTime;
	private int m_StarAnimIndex;
	private int m_CatAnimIndex;
	private float m_CatAnimTime;
	private CAT_STATE m_CatState;

	/// <summary>
	/// 花火定義構造体
	/// </summary>
	public FireWorksDefine m_FireWorksDefine;

	/// <summary>
	/// Puts every state machine, timer and flag back to idle and restores the idle look: no
	/// countdown object, lights and signs off, star sprite shown, neko hidden, confetti off,
	/// ribbons back on their first colours and start delays.
	/// </summary>
	private void Clear() {
		m_Used = 0;
		m_OldUsed = 0;
		m_PrevUsed = 0;
		m_WaitTime = 0.0f;
		m_WaitTimeMax = 0.0f;
		m_State = STATE.READY;
		m_WaitCount = 0;
		m_CountDownTime = 0.0f;
		m_OldCountDown = 0;
		m_StarState = STAR_STATE.READY;
		m_StarWaitTime = 0.0f;
		m_StarAnimIndex = 0;
		m_CatAnimIndex = 0;
		m_CatAnimTime = 0.0f;
		m_CatIndex = -1;
		m_CatState = CAT_STATE.READY;
		for( int i = 0; i < m_CatJumpArray.Length; i++ ) {
			m_CatJumpArray[ i ] = false;
		}
		m_CharaList.Clear();

		// The ribbon arrays are built in Awake, so Clear relies on Awake having run first.
		for( int i = 0; i < m_BackRibbonColor.Length; i++ ) {
			if( m_BackRibbonColor[ i ] != null ) {
				m_BackRibbonColor[ i ].Clear();
			}
		}
		for( int i = 0; i < m_GateRibbonColor.Length; i++ ) {
			if( m_GateRibbonColor[ i ] != null ) {
				m_GateRibbonColor[ i ].Clear();
			}
		}

		// カウントダウン用の星を初期化する
		SetActiveCountDownStar( 0 );
		// カウントダウン用の構えを消す
		SetActiveStageLight( false );
		SetActiveStage1Electric( false );
		SetActiveStage2Electric( false );
		SetActiveCountDown( -1 );
		SetActiveStarSprite( true );
		SetActiveNekoSprite( false );
		SetEmitConfettiParticle( false );
		// COUNT_DOWNオブジェクトのX反転初期化
		for( int i = 0; i < countDownObj.Length; i++ ) {
			var s = countDownObj[ i ].scale;
			s.x = Mathf.Abs( s.x );
			countDownObj[ i ].scale = s;
		}

		// 警笛を止める
		StopBGM();
	}

	/// <summary>
	/// Each ribbon's start delay is its index times the per-ribbon wait; with 0.1 s the third back
	/// ribbon (i = 2) starts 0.2 s after the first. Both ribbon sets get gateRibbonCycleTime as the
	/// pause between fades. Clear comes last because it walks these arrays.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		m_BackRibbonColor = new ColorParts[ backRibbonSprite.Length ];
		m_GateRibbonColor = new ColorParts[ gateRibbonSprite.Length ];
		for( int i = 0; i < m_BackRibbonColor.Length; i++ ) {
			m_BackRibbonColor[ i ] = new ColorParts();
			m_BackRibbonColor[ i ].Init( backRibbonSprite[ i ], rainbowColor, 0, backRibbonTime, i * backRibbonWaitTime, gateRibbonCycleTime );
		}
		for( int i = 0; i < m_GateRibbonColor.Length; i++ ) {
			m_GateRibbonColor[ i ] = new ColorParts();
			m_GateRibbonColor[ i ].Init( gateRibbonSprite[ i ], rainbowColor, gateColorIndex, gateRibbonTime, i * gateRibbonWaitTime, gateRibbonCycleTime );
		}
		Clear();
	}

	protected override void OnChangePosition() {
		Clear();
	}

	protected override void OnChangeTurn() {
		Clear();
	}

	/// <summary>
	/// Releases the bit taken in IsUsable; once no bit remains, the whole show resets through Clear
	/// from whatever state it is in.
	/// </summary>
	public void Finish( int useFlag, Character chara, int index ) {
		m_Used &= ~useFlag;
		if( m_CharaList.Contains( chara ) ) {
			m_CharaList.Remove( chara );
		}
		if( m_Used == 0 ) {
			Clear();
		}
	}

	/// <summary>
	/// Characters are accepted only before the countdown. A free entry point that is out of range
	/// is skipped, so a later free point in range is still taken.
	/// </summary>
	override protected Param IsUsable( Character chara ) {
		// Refusing every state past CAT_WAIT also blocks new entries during the party and
		// END_WAIT.
		if( m_State != STATE.READY && m_State != STATE.CAT_WAIT ) {
			return null;
		}
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		for( int i = 0; i < entryPoints.Length; i++ ) {
			int index = i;
			Vector3 point = RevisionTurn( entryPoints[ index ] );
			int useFlag = ( 1 << index );
			if( ( useFlag & m_Used ) != 0 ) {
				continue;
			}
			// Only X and Y count. The squared distance must be at most 2.0, which is within about
			// 1.41 units of the turned entry point.
			float distance = ( (Vector2)( point - charaPos ) ).sqrMagnitude;
			if( distance > 2.0f ) {
				continue;
			}
			// The bit is set before returning, so a later call skips this point until Finish
			// clears it.
			m_Used |= useFlag;
			RoutineParam param = new RoutineParam();
			param.actionType		= ActionType.IN;
			param.index				= index;
			param.useFlag			= useFlag;
			param.entryPoint		= TransformPoint( entryPoints[ index ] );
			param.param				= routeParam[ index ];
			param.path				= routePath[ index ].path;

			// A character is listed once even if it takes several entries.
			if( !m_CharaList.Contains( chara ) ) {
				m_CharaList.Add( chara );
			}
			return CreateParam( CharacterState.Decoparts_NewYear17DrarivanObject, param );
		}
		return null;
	}

	/// <summary>
	/// ExecCatWait uses this with index 5 to decide whether the timed countdown start applies.
	/// </summary>
	public bool IsActive( int index ) {
		if( ( ( m_Used & ( 1 << index ) ) != 0 ) ) {
			return true;
		}
		return false;
	}

	public bool IsState( STATE state ) {
		if( m_State == state ) {
			return true;
		}
		return false;
	}

	override public Vector3[] GetEntryPoints() {
		return RevisionTurn( entryPoints );
	}

	/// <summary>
	/// While the object manager reports not fixed, the show is reset on every frame and no state
	/// advances.
	/// </summary>
	override protected void Update() {
		base.Update();
		if( !objManager.IsFixed() ) {
			Clear();
			return;
		}

		switch( m_State ) {
		case STATE.READY:
			ExecReady();
			break;
		case STATE.CAT_WAIT:
			ExecCatWait();
			break;
		case STATE.COUNT_DOWN:
			ExecCountDown();
			break;
		case STATE.START:
			ExecStart();
			break;
		case STATE.PARTY:
			ExecParty();
			break;
		case STATE.END_WAIT:
			ExecEndWait();
			break;
		}

		// 演出の星
		UpdateStarState();

		// 招き猫の状態を更新する
		UpdateCatState();
	}

	/// <summary>
	/// The first taken entry moves the show to CAT_WAIT; m_OldUsed is primed here so that this move
	/// does not restart the timer.
	/// </summary>
	private void ExecReady() {
		if( m_Used != 0 ) {
			m_OldUsed = m_Used;
			m_State = STATE.CAT_WAIT;
		}
	}

	private void ExecCatWait() {
		// Any change in the taken entries restarts the 3 s timer.
		if( m_OldUsed != m_Used ) {
			m_OldUsed = m_Used;
			m_WaitTime = 0.0f;
		}
		// While at least one character counts as waiting, the idle star gives way to ten countdown
		// stars and countdown object 10, and the timer runs.
		if( m_WaitCount > 0 ) {
			// 星のスプライト消して
			SetActiveStarSprite( false );
			SetActiveCountDownStar( 10 );
			SetActiveCountDown( 10 );
			m_WaitTime += Time.deltaTime;
		}
		// Starts the countdown when the wait count reaches the number of entry points, or after 3
		// s on the timer while entry 5 is free. With six points and two waiting, that is 3 s after
		// the last entry change.
		if( m_WaitCount >= entryPoints.Length ||
			( m_WaitTime >= 3.0f && !IsActive( 5 ) ) ) {
			m_WaitTime = 0.0f;
			// m_OldCountDown starts at 10, so the first digit read in ExecCountDown differs and
			// plays the whistle and sets the cat flags.
			m_CountDownTime = 10.0f;
			m_OldCountDown = 10;

			// 警笛の再生
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.ExperienceEnter );

			m_State = STATE.COUNT_DOWN;
		}
	}

	public bool CheckCatJumpArray( int index ) {
		if( m_CatJumpArray[ index ] ) {
			m_CatJumpArray[ index ] = false;
			return true;
		} else {
			m_CatJumpArray[ index ] = false;
			return false;
		}
	}

	private void ExecCountDown() {
		// The digit is the first character of the remaining time as text: 9.98 gives 9 and 0.42
		// gives 0. Each change replays the whistle and sets all six cat flags.
		m_CountDownTime -= Time.deltaTime;
		string str = Mathf.Abs( m_CountDownTime ).ToString();
		if( str.Length > 0 ) {
			str = str.Substring( 0, 1 );
			int index = int.Parse( str );
			
			if( m_OldCountDown != index ) {
				m_OldCountDown = index;

				// 警笛の再生
				EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.ExperienceEnter );

				// 猫のインデックス
				for( int i = 0; i < m_CatJumpArray.Length; i++ ) {
					m_CatJumpArray[ i ] = true;
				}
			}
			SetActiveCountDown( index );
			SetActiveCountDownStar( index );
		}
		// At zero the drum roll plays, object 0 stays shown with no stars and START begins.
		// m_WaitTime was zeroed on leaving CAT_WAIT, so START's 1.5 s counts from here.
		if( m_CountDownTime <= 0.0f ) {
			// ドラムロール再生
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.DRUMROLLSHORT );

			m_CountDownTime = 0.0f;
			SetActiveCountDown( 0 );
			SetActiveCountDownStar( 0 );
			m_State = STATE.START;
		}
	}

	/// <summary>
	/// After 1.5 s, turns on confetti, fires one firework per position, starts BGM and starts the
	/// star and cat sequences, which Update then ticks every frame until Clear sets them back to
	/// READY.
	/// </summary>
	private void ExecStart() {
		m_WaitTime += Time.deltaTime;
		// 開始演出
		if( m_WaitTime >= 1.5f ) {
			this.SetEmitConfettiParticle( true );

			// とりあえず花火
			PlayFireworks();

			// BGMの再生
			PlayBGM( true );

			m_WaitTime = 0.0f;
			m_StarState = STAR_STATE.LEFT1;
			m_CatState = CAT_STATE.GLAD;
			m_State = STATE.PARTY;
		}
	}

	/// <summary>
	/// Each frame may launch one random firework. Time modulo 2 at most 1.0 shows stage 1 and neko,
	/// otherwise stage 2 and the star; 2.5 s gives 0.5, the first set. The setters only touch
	/// objects whose state differs, so repeating them every frame changes only what differs.
	/// </summary>
	private void ExecParty() {
		// 花火演出
		PlayFireworksRandome();

		m_WaitTime += Time.deltaTime;
		if( ( m_WaitTime % 2.0f ) <= 1.0f ) {
			SetActiveStage1Electric( true );
			SetActiveStage2Electric( false );

			SetActiveNekoSprite( true );
			SetActiveStarSprite( false );
		} else {
			SetActiveStage1Electric( false );
			SetActiveStage2Electric( true );

			SetActiveNekoSprite( false );
			SetActiveStarSprite( true );
		}
		SetActiveStageLight( true );
		SetActiveCountDown( -1 );
		// The ribbons animate only in PARTY and hold their colour in other states.
		for( int i = 0; i < m_BackRibbonColor.Length; i++ ) {
			if( m_BackRibbonColor[ i ] != null ) {
				m_BackRibbonColor[ i ].Update();
			}
		}
		for( int i = 0; i < m_GateRibbonColor.Length; i++ ) {
			if( m_GateRibbonColor[ i ] != null ) {
				m_GateRibbonColor[ i ].Update();
			}
		}

		// 30秒でフィニッシュ
		if( m_WaitTime >= 30.0f ) {
			// Passing -1 to SetActiveCountDownStar hides every star.
			SetActiveStage1Electric( false );
			SetActiveStage2Electric( false );
			SetActiveStageLight( false );
			SetActiveNekoSprite( false );
			SetActiveStarSprite( false );
			SetActiveCountDownStar( -1 );
			SetEmitConfettiParticle( false );

			m_WaitTime = 0.0f;
			m_State = STATE.END_WAIT;
		}
	}

	/// <summary>
	/// END_WAIT makes no transition here; the show leaves it only through Clear.
	/// </summary>
	private void ExecEndWait() {
		if( m_WaitCount <= 0 ) {
		} else {
			return;
		}
	}

	/// <summary>
	/// Not clamped; ExecCatWait treats any value above zero as waiting.
	/// </summary>
	public void AddWaitCount() {
		m_WaitCount++;
	}

	public void DecWaitCount() {
		m_WaitCount--;
	}

	public int GetWaitCount() {
		return m_WaitCount;
	}

	/// <summary>
	/// Shows stars 0..count-1 and hides the rest: 0 or -1 hide all, and 10 shows the first ten.
	/// </summary>
	private void SetActiveCountDownStar( int count ) {
		for( int i = 0; i < countDownStar.Length; i++ ) {
			if( i < count ) {
				SetActiveCountDownStar( i, true );
			} else {
				SetActiveCountDownStar( i, false );
			}
		}
	}
	/// <summary>
	/// Sets one star by index; the star sequences use 0..9, so countDownStar needs at least ten
	/// entries.
	/// </summary>
	private void SetActiveCountDownStar( int count, bool act ) {
		if( countDownStar[ count ].gameObject.activeInHierarchy != act ) {
			countDownStar[ count ].gameObject.SetActive( act );
		}
	}

	public void SetActiveStageLight( bool act ) {
		for( int i = 0; i < stageLight.Length; i++ ) {
			if( stageLight[ i ].gameObject.activeInHierarchy != act ) {
				stageLight[ i ].gameObject.SetActive( act );
			}
		}
	}

	public void SetActiveStage1Electric( bool act ) {
		for( int i = 0; i < stage1ElectricSpectaculars.Length; i++ ) {
			if( stage1ElectricSpectaculars[ i ].gameObject.activeInHierarchy != act ) {
				stage1ElectricSpectaculars[ i ].gameObject.SetActive( act );
			}
		}
	}

	public void SetActiveStage2Electric( bool act ) {
		for( int i = 0; i < stage2ElectricSpectaculars.Length; i++ ) {
			if( stage2ElectricSpectaculars[ i ].gameObject.activeInHierarchy != act ) {
				stage2ElectricSpectaculars[ i ].gameObject.SetActive( act );
			}
		}
	}

	/// <summary>
	/// Shows only the object at index count; -1 matches none and hides all.
	/// </summary>
	public void SetActiveCountDown( int count ) {
		for( int i = 0; i < countDownObj.Length; i++ ) {
			if( i == count ) {
				if( countDownObj[ i ].gameObject.activeInHierarchy != true ) {
					countDownObj[ i ].gameObject.SetActive( true );
				}
			} else {
				if( countDownObj[ i ].gameObject.activeInHierarchy != false ) {
					countDownObj[ i ].gameObject.SetActive( false );
				}
			}
		}
	}

	public void SetActiveNekoSprite( bool act ) {
		if( nekoSprite != null ) {
			if( nekoSprite.gameObject.activeInHierarchy != act ) {
				nekoSprite.gameObject.SetActive( act );
			}
		}
	}
	public void SetActiveStarSprite( bool act ) {
		if( starSprite != null ) {
			if( starSprite.gameObject.activeInHierarchy != act ) {
				starSprite.gameObject.SetActive( act );
			}
		}
	}

	public bool IsCatState( CAT_STATE state ) {
		if( m_CatState == state ) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// READY has no case, so nothing happens until ExecStart sets GLAD.
	/// </summary>
	private void UpdateCatState() {
		switch( m_CatState ) {
		case CAT_STATE.GLAD:
			ExecCatStateGlad();
			break;
		case CAT_STATE.GLAD_WAIT:
			ExecCatStateGladWait();
			break;
		case CAT_STATE.HIPDANCE:
			ExecCatHipDance();
			break;
		case CAT_STATE.HIPDANCE_WAIT:
			ExecCatStateHipDanceWait();
			break;
		}
	}

	/// <summary>
	/// Every 0.35 s it takes one of 12 beats. Beats 0..10 pick 4,3,2,0,1,5,1,0,2,3,4 and beat 11
	/// picks -1 and moves to GLAD_WAIT, about 4.2 s per pass.
	/// </summary>
	private void ExecCatStateGlad() {
		m_CatAnimTime += Time.deltaTime;
		if( m_CatAnimTime >= 0.35f ) {
			m_CatIndex = -1;
			if( m_CatAnimIndex == 0 ) {
				m_CatIndex = 4;
			}
			if( m_CatAnimIndex == 1 ) {
				m_CatIndex = 3;
			}
			if( m_CatAnimIndex == 2 ) {
				m_CatIndex = 2;
			}
			if( m_CatAnimIndex == 3 ) {
				m_CatIndex = 0;
			}
			if( m_CatAnimIndex == 4 ) {
				m_CatIndex = 1;
			}
			if( m_CatAnimIndex == 5 ) {
				m_CatIndex = 5;
			}
			if( m_CatAnimIndex == 6 ) {
				m_CatIndex = 1;
			}
			if( m_CatAnimIndex == 7 ) {
				m_CatIndex = 0;
			}
			if( m_CatAnimIndex == 8 ) {
				m_CatIndex = 2;
			}
			if( m_CatAnimIndex == 9 ) {
				m_CatIndex = 3;
			}
			if( m_CatAnimIndex == 10 ) {
				m_CatIndex = 4;
			}
			m_CatAnimIndex++;
			if( m_CatAnimIndex >= 12 ) {
				m_CatIndex = -1;
				m_CatAnimIndex = 0;
				m_CatState = CAT_STATE.GLAD_WAIT;
			}
			m_CatAnimTime = 0.0f;
		}
	}

	/// <summary>
	/// After a 0.5 s pause, HIPDANCE begins.
	/// </summary>
	private void ExecCatStateGladWait() {
		m_CatAnimTime += Time.deltaTime;
		if( m_CatAnimTime >= 0.5f ) {
			m_CatAnimTime = 0.0f;
			m_CatState = CAT_STATE.HIPDANCE;
		}
	}

	/// <summary>
	/// Same index sequence as GLAD at one beat per second, about 12 s a pass, then a 2 s pause back
	/// to GLAD.
	/// </summary>
	private void ExecCatHipDance() {
		m_CatAnimTime += Time.deltaTime;
		if( m_CatAnimTime >= 1.0f ) {
			m_CatIndex = -1;
			if( m_CatAnimIndex == 0 ) {
				m_CatIndex = 4;
			}
			if( m_CatAnimIndex == 1 ) {
				m_CatIndex = 3;
			}
			if( m_CatAnimIndex == 2 ) {
				m_CatIndex = 2;
			}
			if( m_CatAnimIndex == 3 ) {
				m_CatIndex = 0;
			}
			if( m_CatAnimIndex == 4 ) {
				m_CatIndex = 1;
			}
			if( m_CatAnimIndex == 5 ) {
				m_CatIndex = 5;
			}
			if( m_CatAnimIndex == 6 ) {
				m_CatIndex = 1;
			}
			if( m_CatAnimIndex == 7 ) {
				m_CatIndex = 0;
			}
			if( m_CatAnimIndex == 8 ) {
				m_CatIndex = 2;
			}
			if( m_CatAnimIndex == 9 ) {
				m_CatIndex = 3;
			}
			if( m_CatAnimIndex == 10 ) {
				m_CatIndex = 4;
			}
			m_CatAnimIndex++;
			if( m_CatAnimIndex >= 12 ) {
				m_CatIndex = -1;
				m_CatAnimIndex = 0;
				m_CatState = CAT_STATE.HIPDANCE_WAIT;
			}
			m_CatAnimTime = 0.0f;
		}
	}

	private void ExecCatStateHipDanceWait() {
		m_CatAnimTime += Time.deltaTime;
		if( m_CatAnimTime >= 2.0f ) {
			m_CatAnimTime = 0.0f;
			m_CatState = CAT_STATE.GLAD;
		}
	}

	// 星の演出用のステート
	private void UpdateStarState() {
		// READY has no case. ExecStart starts at LEFT1, and the sequence cycles LEFT1, RIGHT1,
		// CENTER1 until Clear.
		switch( m_StarState ) {
		case STAR_STATE.LEFT1:
			ExecStarStateLeft1();
			break;
		case STAR_STATE.RIGHT1:
			ExecStarStateRight1();
			break;
		case STAR_STATE.CENTER1:
			ExecStarStateCenter1();
			break;
		}
	}

	/// <summary>
	/// Twenty 0.1 s steps: steps 0..9 hide stars 0 to 9 in order, and steps 10..19 relight them
	/// from 9 back to 0.
	/// </summary>
	private void ExecStarStateLeft1() {
		m_StarWaitTime += Time.deltaTime;
		if( m_StarWaitTime >= 0.1f ) {
			if( m_StarAnimIndex <= 9 ) {
				SetActiveCountDownStar( m_StarAnimIndex, false );
			}
			if( m_StarAnimIndex >= 10 && m_StarAnimIndex <= 19 ) {
				SetActiveCountDownStar( 19 - m_StarAnimIndex, true );
			}
			m_StarAnimIndex++;
			m_StarWaitTime = 0.0f;
			if( m_StarAnimIndex >= 20 ) {
				m_StarAnimIndex = 0;
				m_StarState = STAR_STATE.RIGHT1;
			}
		}
	}

	/// <summary>
	/// Mirrors LEFT1: it hides 9 down to 0, then relights 0 up to 9.
	/// </summary>
	private void ExecStarStateRight1() {
		m_StarWaitTime += Time.deltaTime;
		if( m_StarWaitTime >= 0.1f ) {
			if( m_StarAnimIndex <= 9 ) {
				SetActiveCountDownStar( 9 - m_StarAnimIndex, false );
			}
			if( m_StarAnimIndex >= 10 && m_StarAnimIndex <= 19 ) {
				SetActiveCountDownStar( m_StarAnimIndex - 10, true );
			}
			m_StarAnimIndex++;
			m_StarWaitTime = 0.0f;
			if( m_StarAnimIndex >= 20 ) {
				m_StarAnimIndex = 0;
				m_StarState = STAR_STATE.CENTER1;
			}
		}
	}

	/// <summary>
	/// Ten steps: steps 0..4 hide pairs from the ends inward, (9,0) to (5,4), and steps 5..9
	/// relight from the middle out, (5,4) to (9,0).
	/// </summary>
	private void ExecStarStateCenter1() {
		m_StarWaitTime += Time.deltaTime;
		if( m_StarWaitTime >= 0.1f ) {
			if( m_StarAnimIndex <= 4 ) {
				SetActiveCountDownStar( 9 - m_StarAnimIndex, false );
				SetActiveCountDownStar( m_StarAnimIndex, false );
			}
			if( m_StarAnimIndex >= 5 && m_StarAnimIndex <= 9 ) {
				SetActiveCountDownStar( m_StarAnimIndex - 5 + 5, true );
				SetActiveCountDownStar( 4 - ( m_StarAnimIndex - 5 ), true );
			}
			m_StarAnimIndex++;
			m_StarWaitTime = 0.0f;
			if( m_StarAnimIndex >= 10 ) {
				m_StarAnimIndex = 0;
				m_StarState = STAR_STATE.LEFT1;
			}
		}
	}

	public int GetCatIndex() {
		return m_CatIndex;
	}

	public void SetEmitConfettiParticle( bool act ) {
		for( int i = 0; i < confettiParticle.Length; i++ ) {
			if( confettiParticle[ i ] != null ) {
				confettiParticle[ i ].emit = act;
			}
		}
	}

	public void PlayFireworks() {
		for( int i = 0; i < m_FireWorksDefine.PositionList.Count; i++ ) {
			GenerateFireworks( i );
		}
	}

	/// <summary>
	/// Range with two int arguments gives an integer from 0 to 99, so RandomPercent 5 fires on
	/// about 5% of frames, 0 never fires and 100 fires every frame.
	/// </summary>
	public void PlayFireworksRandome() {
		float rnd = UnityEngine.Random.Range( 0, 100 );
		if( rnd < m_FireWorksDefine.RandomPercent ) {
			GenerateFireworks();
		}
	}

	/// <summary>
	/// Index -1 picks a random PositionList slot, and any other value is used as given. The
	/// firework is parented under the child at Objects/Fireworks, and its position goes through
	/// RevisionTurn like the entry points.
	/// </summary>
	private void GenerateFireworks( int index = -1 ) {
		int rnd = UnityEngine.Random.Range( 0, m_FireWorksDefine.PositionList.Count );
		if( index != -1 ) {
			rnd = index;
		}

		Fireworks obj = Instantiate( m_FireWorksDefine.Prefab ) as Fireworks;
		obj.transform.parent = transform.FindChild( "Objects/Fireworks" );
		obj.transform.localPosition = RevisionTurn( m_FireWorksDefine.PositionList[ rnd ] );
		obj.gameObject.SetActive( true );
	}
}
