/*
 * Runs one ball-toss station that characters walk into. IsUsable admits up to two characters and
 * gives each a RoutineParam of turned entry, throw, turn and exit points plus a ball color chosen
 * from the object's name. Update follows the shared BallTossGameManager state each frame: it
 * creates two child pools when play begins and destroys them, with a particle burst, the next time
 * the station is back in WAIT_READY. Balls from GenerateSuccessBall are parented under the success
 * pool, and that pool's child count is the score the manager and other components read. Finish
 * releases a character and, after the last one, withdraws the station from the manager.
 */
using UnityEngine;
using System.Collections.Generic;

public class BallTossGame : DecopartsManager
{
	private const int GAME_LAYER_ID = 8;

	[ System.Serializable ]
	public class Ball
	{
		public Color Red = new Color32( 230, 35, 35, 255 );
		public Color White = new Color32( 252, 246, 206, 255 );
		public Color Pink = new Color32( 254, 253, 245, 255 );
		public Color Blue = new Color32( 80, 233, 255, 255 );
	}

	[ System.Serializable ]
	public class DebugToggle
	{ 
		public bool ShowEntryPoint;
		public bool ShowThrowPoint;
		public bool ShowExitPoint;
	}

	[ System.Serializable ]
	public class GameParam
	{  
		public float WaitEntryTime = 5.0f;
	}

	/// <summary>
	/// Route for one character, passed to the character state through CreateParam; the point lists
	/// are new List instances, so changing them leaves the serialized fields untouched.
	/// </summary>
	public class RoutineParam
	{
		public int           characterIndex;
		public Vector3       entryPoint;
		public List<Vector3> throwPointsL;
		public List<Vector3> throwPointsR;
		public List<Vector3> turnPoints;
		public Vector3       exitPoint;
		public Color         ballColor;
	}

	[ SerializeField]
	private Vector3 m_EntryPoint;
	[ SerializeField ]
	private List<Vector3> m_ThrowPointsL;
	[ SerializeField ]
	private List<Vector3> m_ThrowPointsR;
	[ SerializeField ]
	private List<Vector3> m_TurnPoint;
	[ SerializeField ]
	private Vector3 m_ExitPoint;
	[ SerializeField ]
    private GameObject m_ClearParticle; 

    [ SerializeField ]
    private GameObject m_BallPrefab; 
	public Transform   m_BallTarget; 
	public Vector3 m_HandOffsetPoint;
	public float   m_BallSpeed; 
	public Vector3 m_MaxBallHeight;
	[ SerializeField ]
	private Vector3 m_MinBallHeight;

	[ SerializeField ]
	private exSprite m_BaseSprite;
	[ SerializeField ]
	private exSprite m_MaskSprite;
	[ SerializeField ]
	private TextMeshHelper    m_Counter;  
	[ SerializeField ]
	private DebugToggle m_DebugToggle;

	[ SerializeField ]
	private Ball      m_Ball = new Ball();
	[ SerializeField ]
	private GameParam m_GameParam = new GameParam();
	private int m_PlayingBit = 0;
	/// <summary>
	/// Read by the manager, which needs every entered station in WAIT_READY before its countdown,
	/// and by the counter display.
	/// </summary>
	public  BallTossGameState m_State = BallTossGameState.WAIT_READY;
	/// <summary>
	/// Number of characters currently inside: IsUsable raises it and Finish lowers it, and its
	/// value before raising becomes the next character's index.
	/// </summary>
	public int m_EnteringCount = 0;
	private int m_EnteringCountLimit = 2;
	private int m_GameCountIndex     = 0;
	/// <summary>
	/// Created when play begins, and its child count is the success score; it survives the result
	/// phase until the next WAIT_READY destroys it.
	/// </summary>
	public GameObject m_SuccessBallPool;
	public GameObject m_FailedBallPool;

	/*-------------------------------------------------------------------
	 * Overrides
	 */
	#region Overrides

	/**
	 * エントリーポイント
	 */
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( new Vector3[]{ this.m_EntryPoint } );
	}

	/**
	 * わかんちゃん、エントリー状態をチェック
	 */
	public override bool IsBusy()
	{
		return this.m_EnteringCount > 0;
	}
	public override bool IsAllBusy()
	{
		return this.m_EnteringCount >= this.m_EnteringCountLimit;
	}
	public override bool IsBusyByEntryPoint( int i )
	{
		return IsAllBusy();
	}
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	protected override void Awake()
	{
		base.Awake();

		this.m_PlayingBit = 0;

		// Tints base and mask by object name, using BALLTOSSGAMECOLOR index 0 for white, 1 for
		// red, 2 for pink and 3 for blue; a name matching none leaves both sprites as they are.
		if(IsWhite()){
			this.m_BaseSprite.color = GameController.sInstance.BALLTOSSGAMECOLOR[0];
			this.m_MaskSprite.color = GameController.sInstance.BALLTOSSGAMECOLOR[0];
		}
		if(IsRed()){
			this.m_BaseSprite.color = GameController.sInstance.BALLTOSSGAMECOLOR[1];
			this.m_MaskSprite.color = GameController.sInstance.BALLTOSSGAMECOLOR[1];
		}
		if(IsPink()){
			this.m_BaseSprite.color = GameController.sInstance.BALLTOSSGAMECOLOR[2];
			this.m_MaskSprite.color = GameController.sInstance.BALLTOSSGAMECOLOR[2];
		}
		if(IsBlue()){
			this.m_BaseSprite.color = GameController.sInstance.BALLTOSSGAMECOLOR[3];
			this.m_MaskSprite.color = GameController.sInstance.BALLTOSSGAMECOLOR[3];
		}
	}

	protected override void Update()
	{
		base.Update();

		// These are separate ifs rather than else-ifs, so a state set in one block is handled by
		// the blocks below in the same frame; for example, UNKNOWN becomes NOT_ENTRY and is
		// checked again at once.
		if ( this.m_State == BallTossGameState.UNKNOWN )
		{
			this.m_State = BallTossGameState.NOT_ENTRY;
		}

		if ( this.m_State == BallTossGameState.NOT_ENTRY )
		{
		}

		if ( this.m_State == BallTossGameState.WAIT_READY )
		{
			// Both pools are created together, so testing the success pool alone covers both.
			if( this.m_SuccessBallPool != null){
				this.ClearParticle();
				GameObject.Destroy( this.m_SuccessBallPool );
				GameObject.Destroy( this.m_FailedBallPool );
			}
			// The station moves to COUNTDOWN whether the manager is still counting down or already
			// playing; in the latter case the next block moves it on to GAMING in the same frame.
			if ( Singleton<BallTossGameManager>.I.m_State == BallTossGameManagerState.COUNTDOWN ||
				Singleton<BallTossGameManager>.I.m_State == BallTossGameManagerState.GAMING )
			{
				this.m_State = BallTossGameState.COUNTDOWN;
			}
		}

		if ( this.m_State == BallTossGameState.COUNTDOWN )
		{
			// mangerがカウントダウンをしているので、gameは待機
			if ( Singleton<BallTossGameManager>.I.m_State == BallTossGameManagerState.GAMING )
			{
				// Fresh pools are made on every change to GAMING, on the game layer at the
				// station's origin, so balls parented under them share the station's space.
				this.m_SuccessBallPool = new GameObject();
				this.m_SuccessBallPool.gameObject.layer = GAME_LAYER_ID;
				this.m_SuccessBallPool.name             = "BallPool";
				this.m_SuccessBallPool.transform.parent = this.transform;
				this.m_SuccessBallPool.transform.localPosition = Vector3.zero;
				this.m_SuccessBallPool.transform.localScale    = Vector3.one;
				this.m_SuccessBallPool.SetActive( true );
				this.m_FailedBallPool = new GameObject();
				this.m_FailedBallPool.gameObject.layer = GAME_LAYER_ID;
				this.m_FailedBallPool.name             = "BallPoolFailed";
				this.m_FailedBallPool.transform.parent = this.transform;
				this.m_FailedBallPool.transform.localPosition = Vector3.zero;
				this.m_FailedBallPool.transform.localScale    = Vector3.one;
				this.m_FailedBallPool.SetActive( true );
				this.m_State = BallTossGameState.GAMING;
			}
		}

		if ( this.m_State == BallTossGameState.GAMING )
		{
			if ( Singleton<BallTossGameManager>.I.m_State == BallTossGameManagerState.RESULTING )
			{
				this.m_State = BallTossGameState.RESULTING;
			}
		}
		
		if ( this.m_State == BallTossGameState.RESULTING )
		{
			if ( Singleton<BallTossGameManager>.I.m_State == BallTossGameManagerState.ACCEPTING_NEVER )
			{
				this.m_State = BallTossGameState.NOT_ENTRY;
			}
		}
	}

	/**
	 * ここからValidate処理
	 */
	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		// Rejects a character when both places are taken or when its offset from the station is
		// farther from the turned entry point than the limit; both distances are compared squared.
		if ( this.IsAllBusy() == true )
		{
			return null;
		}
		Vector3 distance = chara.transform.localPosition - this.transform.localPosition;
		if ( ( this.RevisionTurn( this.m_EntryPoint )	 - distance).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
		{
			return null;
		}

		RoutineParam param = new RoutineParam();
		param.entryPoint    = this.RevisionTurn( this.m_EntryPoint );
		// For example, the first character gets 0 and the second gets 1, after which IsAllBusy
		// holds.
		param.characterIndex = this.m_EnteringCount;
		param.throwPointsL   = new List<Vector3>( this.RevisionTurn( this.m_ThrowPointsL.ToArray() ) );
		param.throwPointsR   = new List<Vector3>( this.RevisionTurn( this.m_ThrowPointsR.ToArray() ) );
		param.turnPoints     = new List<Vector3>( this.RevisionTurn( this.m_TurnPoint.ToArray() ) );
		param.exitPoint      = this.RevisionTurn( this.m_ExitPoint );
		param.ballColor      = this.GetBallColor();

		// The count is raised only once a param is built, so a rejected character never holds a
		// place; Finish must be called once for each admitted character.
		this.m_EnteringCount++;
		return this.CreateParam( CharacterState.Decoparts_BallTossGame, param );
	}
	#endregion
	private Color GetBallColor(){
		// Uses the same name mapping as Awake; a name matching none falls back to White.
		if(this.IsWhite()){
			return m_Ball.White;
		}else if(this.IsRed()){
			return m_Ball.Red;
		}else if(this.IsBlue()){
			return m_Ball.Blue;
		}else if(this.IsPink()){
			return m_Ball.Pink;
		}
		return m_Ball.White;
	}

	/*-------------------------------------------------------------------
	 * Public interfaces (for maneger)
	 */
	public bool IsRed()
	{
		return this.gameObject.name == "SPORTSBALLPUT";
	}
	public bool IsWhite()
	{
		return this.gameObject.name == "SPORTSBALLPUT2";
	}
	public bool IsPink()
	{
		return this.gameObject.name == "SPORTSBALLPUT4";
	}
	public bool IsBlue()
	{
		return this.gameObject.name == "SPORTSBALLPUT3";
	}
	public void EntryToManager()
	{
		Singleton<BallTossGameManager>.I.EntryToGame( this );
	}

	public void StartGame()
	{
		this.m_State = BallTossGameState.GAMING;
	}

	public void EndGame()
	{
		this.m_State = BallTossGameState.RESULTING;
	}

	public bool IsMost()
	{
		return Singleton<BallTossGameManager>.I.IsMost( this );
	}

	public void Finish()
	{
		// When the last character leaves, the station drops out of the manager's entry list and
		// returns to NOT_ENTRY, ready for OnCharacterReached.
		this.m_EnteringCount--;
		if ( this.m_EnteringCount == 0 )
		{
			Singleton<BallTossGameManager>.I.AbstentionGame( this );
			this.m_State = BallTossGameState.NOT_ENTRY;
		}
	}

	public bool IsAnimating()
	{
		return this.GetComponent<Animation>().isPlaying;
	}

	public GameObject GenerateSuccessBall()
	{
		// Outside GAMING the result is null and callers must check for it; the pools are created
		// when Update moves to GAMING.
		if (this.m_State != BallTossGameState.GAMING)
		{
			return null;
		}
		GameObject ball = GameObject.Instantiate( this.m_BallPrefab );
		ball.gameObject.layer = GAME_LAYER_ID;
		// Strips the (Clone) suffix that Unity adds to instantiated copies.
		ball.transform.name   = ball.transform.name.Replace( "(Clone)", string.Empty );
		// Parenting the ball under the success pool raises that pool's child count, which the
		// manager compares with m_GameSetCount.
		ball.transform.parent = this.m_SuccessBallPool.transform;
		ball.transform.localPosition = Vector3.zero;
		ball.transform.localScale    = Vector3.one;
		ball.GetComponent<exSprite>().color = this.GetBallColor();
		return ball;
	}
	public GameObject GenerateFailedBall()
	{
		if (this.m_State != BallTossGameState.GAMING)
		{
			return null;
		}
		GameObject ball = GameObject.Instantiate( this.m_BallPrefab );
		ball.gameObject.layer = GAME_LAYER_ID;
		ball.transform.name   = ball.transform.name.Replace( "(Clone)", string.Empty );
		// Failed balls go to a separate pool, so they never count toward the score.
		ball.transform.parent = this.m_FailedBallPool.transform;
		ball.transform.localPosition = Vector3.zero;
		ball.transform.localScale    = Vector3.one;
		ball.GetComponent<exSprite>().color = this.GetBallColor();
		return ball;
	}
	public Vector3 GetFailedPosition( int index )
	{
		// Index 0 draws from the right-hand throw points and any other index from the left; the
		// int form of Random.Range excludes its upper bound, so every element can be chosen, and
		// the chosen list must not be empty.
		if(index == 0){
			return m_ThrowPointsR[ Random.Range( 0, this.m_ThrowPointsR.Count ) ];
		} else {
			return m_ThrowPointsL[ Random.Range( 0, this.m_ThrowPointsL.Count ) ];
		}
	}

	private void ResetAllStatus()
	{

	}

	/*-------------------------------------------------------------------
	 * Private methods
	 */
	public void OnCharacterReached()
	{
		if ( this.m_State == BallTossGameState.NOT_ENTRY )
		{
			this.m_State = BallTossGameState.WAIT_READY;
		}
	}

	private void ClearParticle(){
		GameObject particle = GameObject.Instantiate( this.m_ClearParticle );
		particle.transform.parent = this.transform;
		particle.transform.localPosition = new Vector3( 0.0f, 5.0f, 0.0f);
		particle.transform.localScale = new Vector3( 0.5f, 0.5f, 1.0f );

		OneShot one_shot = particle.GetComponent<OneShot>();
		if( one_shot != null ){
			one_shot.SetOneShot( 0.5f );
		}

	}

}
