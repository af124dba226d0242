/*
 * Runs a Halloween doll house decoration that lets characters claim entry slots and plays or
 * resets the house's sprite and Animation clips. Occupied slots are bits in m_UsedMask: IsUsable
 * sets the bit of the first free entry point near a character, and Finish clears it, so a
 * character must pass its useMask back or the slot stays busy. Awake clears the mask, creates the
 * smoke emitter and starts three independent ghost coroutines. The nested param classes hold local
 * points that their properties convert through the owning house's TransformPointList. The table
 * animations share a request counter, so overlapping starts and stops drive one playback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// \~japanese
/// ハロウィン16お家ファクトリー向けのデコパーツ制御クラスです。
/// 使用者はデザイナーです。
/// \~english
/// This is decoparts management class for Halloween16 house.
/// \~chinese
/// HALLOWEEN16 OBAKEYASHIKITAKUTOKOJO YOU NO DECORODE SEIGYOKURASU DESU.
/// SHIYOUSHA HA DHZAINAHDESU.
/// \~
public class Halloween16DollHouse : DecopartsManager {

	/// \~japanese 煙エミッター表示座標
	/// \~english Smoke emitter display coordinates
	[SerializeField]
	private Transform m_SmokePos;

	/// \~japanese 煙エミッター
	private ParticleEmitter m_SmokeParticle;

	/// \~japanese 窓の点灯・消灯オブジェクト
	[SerializeField]
	private List<GameObject> m_Window;


	/// \~japanese 揺りかご前用アニメーション
	[SerializeField]
	public exSpriteAnimation m_RockingChairFront;

	/// \~japanese 揺りかご後ろ用アニメーション
	[SerializeField]
	public exSpriteAnimation	m_RockingChairBack;

	/// \~japanese 本のアニメーション
	[SerializeField]
	public List<Animation> m_Books;

	/// \~japanese ふとんアニメーション
	[SerializeField]
	private Animation	m_Futon;

	/// \~japanese クッションのアニメーション
	/// \~english Animations of cushion
	[SerializeField]
	private Animation	m_Cushion;

	/// \~japanese 窓の中からのスポットライト光
	/// \~english Spot light light in the middle of the window
	[SerializeField]
	private List<GameObject> m_Lamp;


	/// \~japanese ベットルーム 窓からのお化け
	/// \~english Bed Ruhm Obake from the window
	[SerializeField]
	private List<Animation> m_Ghost;

	/// \~japanese シャンデリアアニメーション
	/// \~english Chandelier animation
	[SerializeField]
	private Animation	m_Chandelier;


	/// \~japanese バケツアニメーション
	/// \~english Bucket animation
	[SerializeField]
	private Animation	m_Bucket;

	/// \~japanese 後ろの燭台アニメーション
	[SerializeField]
	private Animation	m_CandlestickBack;


	/// \~japanese 野菜スープアニメーション
	[SerializeField]
	private Animation	m_Soup;

	/// \~japanese 前の燭台アニメーション
	[SerializeField]
	private Animation	m_CandlestickFront;


	/// \~japanese 前のクロッシュアニメーション
	[SerializeField]
	private	Animation	m_ClocheFront;

	/// \~japanese 絵のアニメーション1
	[SerializeField]
	private Animation	m_Picture1;

	/// \~japanese 絵のアニメーション2
	[SerializeField]
	private Animation	m_Picture2;

	/// \~japanese ゴーストボックス
	[SerializeField]
	private Transform	m_GhostBox;

	/// \~japanese ゴーストボックスプレハブ
	[SerializeField]
	private GameObject	m_GhostPrefab;


	// \~japanese 1が使用中     0は未使用
	int	m_UsedMask;

	// \~japanese 揺りかごの情報
	[SerializeField]
	public RockingChairParam m_RockingChairParam;

	/// <summary>
	/// Serializable so its lists are set in the inspector; m_Decoparts must reference the owning
	/// house, because every property below calls through it and would throw on null.
	/// </summary>
	[System.Serializable]
	public class RockingChairParam {
		public List<float>	m_AnimationTimes = null;
		public List<float>	m_AnimationAngles = null;
		public Halloween16DollHouse	m_Decoparts = null;
		public List<Vector3>	m_RoutePointList = null;
		public List<Vector3>	m_SitPointList = null;
		public List<Vector3>	m_ExitRoutePointList = null;

		/// <summary>
		/// Each access builds a new converted list from the stored local points, so cache the
		/// result rather than reading it repeatedly in a loop.
		/// </summary>
		public List<Vector3> RoutePointList{
			get{ return m_Decoparts.TransformPointList( m_RoutePointList ); }
		}
		public List<Vector3> SitPointList{
			get{ return m_Decoparts.TransformPointList( m_SitPointList ); }
		}
		public List<Vector3> ExitRoutePointList{
			get{ return m_Decoparts.TransformPointList( m_ExitRoutePointList ); }
		}
	}

	/// ベットの情報
	[SerializeField]
	public SleepBedParam m_SleepBedParam;
	/// <summary>
	/// Same pattern as RockingChairParam: stored local points, converted on each read through the
	/// house assigned to m_Decoparts.
	/// </summary>
	[System.Serializable]
	public class SleepBedParam {
		public	Halloween16DollHouse	m_Decoparts					= null;
		public	List<Vector3>			m_RoutePointList			= null;
		public	List<Vector3>			m_SleepPointList			= null;
		
		public List<Vector3> RoutePointList{
			get{ return m_Decoparts.TransformPointList( m_RoutePointList ); }
		}
		public List<Vector3> SleepPointList{
			get{ return m_Decoparts.TransformPointList( m_SleepPointList ); }
		}
	};


	/// <summary>
	/// 食事の情報
	/// </summary>
	[SerializeField]
	public	List<EatParam>	m_EatParamList;
	/// <summary>
	/// One entry of m_EatParamList; its RoutePointList is converted through m_Decoparts like the
	/// other param classes.
	/// </summary>
	[System.Serializable]
	public class EatParam {
		public	Halloween16DollHouse	m_Decoparts					= null;
		public	List<Vector3>			m_RoutePointList			= null;

		public List<Vector3> RoutePointList{
			get{ return m_Decoparts.TransformPointList( m_RoutePointList ); }
		}
	};


	/// <summary>
	/// 行動の種類
	/// </summary>
	public enum ACTION_TYPE {
		ROCKINGCHAIR,	///揺りかご
		SLEEPBED,		///ベット
		TABLE1,			///机1
		TABLE2,			///机2
		TABLE3,			///机3
	}

	/// <summary>
	/// Built by IsUsable and handed to the character through CreateParam; useMask holds the single
	/// bit the character must later pass to Finish to free its slot.
	/// </summary>
	public class RoutineParam {
		public ACTION_TYPE	actionType;
		public int			index;
		public int			useMask;
	}

	// 入り口座標
	[SerializeField]
	public	List<Vector3>		m_EntryPointList = new List<Vector3>();
	/// <summary>
	/// Converts through TransformPointList, whereas GetEntryPoints applies RevisionTurn to the same
	/// stored points.
	/// </summary>
	public List<Vector3> EntryPointList{
		get{
			return	TransformPointList( m_EntryPointList );
		}
	}


	//出口座標
	[SerializeField]
	public List<Vector3>		m_ExitPointList = new List<Vector3>();
	public List<Vector3> ExitPointList{
		get{
			return	TransformPointList( m_ExitPointList );
		}
	}


	///入り口座標の取得
	public override Vector3[] GetEntryPoints () {
		// Uses the same RevisionTurn adjustment that IsUsable applies before its distance test, so
		// the reported points match the ones tested.
		return RevisionTurn( m_EntryPointList ).ToArray();
	}


	///今使われてるか？
	/// <returns>The busy.</returns>
	public override bool IsBusy () {
		return( m_UsedMask != 0 );
	}


	///すべてが使われいるかどうか
	/// <returns><c>true</c>, if all busy was ised, <c>false</c> otherwise.</returns>
	public override bool IsAllBusy () {
		// With three entry points, limit = (1 << 3) - 1 = 7 (binary 111), so the house is full
		// only when bits 0 to 2 are all set; with an empty list, limit is 0 and the method returns
		// true.
		var	limit = ( 1 << m_EntryPointList.Count )- 1;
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
		// Animation counts as playing exactly when every entry slot is occupied.
		return( IsAllBusy() );
	}


	///　アニメーション可能
	public override bool IsAnimationEnable () {
		// Animation is allowed only while no slot is occupied.
		return( !IsBusy() );
	}


	#region 初期化処理 -Unity MonoBehaviour
	protected override void Awake (){
		base.Awake();

		// Starts with no slot occupied, so IsUsable can hand out any entry point.
		m_UsedMask = 0;

		// Creates the smoke emitter under m_SmokePos and starts it emitting.
		EnableSmoke();

		// Three coroutines run side by side, each instantiating and looping its own ghost.
		for( int i = 0; i < 3; i ++ ){
			StartCoroutine( _Ghost() );
		}
	}

	///ゴースト描画
	private IEnumerator _Ghost(){
		// A random 0 to 2 second delay staggers the three ghosts so they do not appear in step.
		yield return new WaitForSeconds( Random.Range( 0.0f, 2.0f ) );
		var	game = Instantiate( m_GhostPrefab );
		var spite = game.transform.FindChild( "Sprite" ).GetComponent<exSprite>();
		var	spriteAnimation = game.transform.FindChild( "Sprite" ).GetComponent<exSpriteAnimation>();
		var anim = game.transform.FindChild( "Sprite" ).GetComponent<Animation>();

		game.transform.parent = m_GhostBox;
		game.SetActive( true );
		game.transform.localScale = Vector3.one;
		// Places the ghost under m_GhostBox at a random local x from -5 to 5 and y from 3 to 15,
		// at z = -1.
		game.transform.localPosition = new Vector3( Random.Range( -5.0f, 5.0f), Random.Range( 3.0f, 15.0f) ,-1.0f);

		int animIndex = 0;

		// The integer Random.Range excludes its upper bound, so animIndex is 1, 2 or 3, selecting
		// clips Ghost1 to Ghost3.
		animIndex = Random.Range( 1, 4 );
		spriteAnimation.Play( "HALLOWEEN16DOLLHOUSE_Ghost" + animIndex );
		anim.Play( "HALLOWEEN16DOLLHOUSE_Ghost" + animIndex );

		while( true ){
			// A fully transparent sprite marks the end of a fade cycle; the ghost moves to a new
			// random spot, waits 1 to 10 seconds and replays a random clip, appending "___turn" to
			// the Animation clip name when IsTurned() is true.
			if( spite.color.a == 0.0f )
			{
				game.transform.localPosition = new Vector3( Random.Range( -5.0f, 5.0f), Random.Range( 3.0f, 15.0f) ,-1.0f);
				yield return new WaitForSeconds( Random.Range( 1.0f, 10.0f ));
				animIndex = Random.Range( 1, 4 );
				spriteAnimation.Play( "HALLOWEEN16DOLLHOUSE_Ghost" + animIndex );
				anim.Play( "HALLOWEEN16DOLLHOUSE_Ghost" + animIndex + ( IsTurned() ? "___turn" : string.Empty ) );
				// Yields one frame after restarting the clips before the loop reads the alpha
				// again.
				yield return null;
			}
			yield return null;
		}

	}
	#endregion

	#region -Unity MonoBehaviour
	protected override void Update()
	{
		base.Update();
	}
	#endregion

	///動いていたキャラクターを終了する
	public void Finish( int useMask ) {
		// Clears only the bits given; passing a RoutineParam's useMask frees that one slot and
		// leaves the others occupied.
		m_UsedMask &= ~useMask;
	}


	/// <summary>
	/// Returns null when all slots are taken or no free entry point is within reach; otherwise it
	/// claims the first match, whose index also becomes the action type. Example: a character
	/// beside free entry point 2 gets actionType TABLE1 and useMask 4.
	/// </summary>
	protected override Param IsUsable( Character chara )
	{
		if( IsAllBusy() )
			return null;
		////近ければ入り口点へ移動
		var	temp = chara.transform.localPosition - transform.localPosition;
		for( int i = 0; i < System.Enum.GetNames( typeof(ACTION_TYPE) ).Length; ++i ) {
			if( IsBusyByEntryPoint( i ) ) continue;

			var	temp2 = RevisionTurn( m_EntryPointList[i] );
			// Squared distances are compared, so no square root is needed.
			if( ( temp2 - temp ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) continue;


			RoutineParam param = new RoutineParam();
			param.actionType	= (ACTION_TYPE)i;
			param.index 		= i;
			param.useMask		= ( 1 << i );
			// The bit is set before returning, so a later call for another character sees this
			// slot as busy.
			m_UsedMask			|= param.useMask;

			return CreateParam( CharacterState.Decoparts_Halloween16DollHouse, param );
		}


		return null;
	}


	#region 演出制御
	///■煙エフェクト再生
	public void EnableSmoke(){
		// Builds the emitter only when none exists yet; calls after that do nothing.
		if( m_SmokeParticle == null ){
			// Loads the "Smoke/Smoke" prefab from Resources and attaches it to m_SmokePos with
			// zero offset and unit scale.
			m_SmokeParticle	= ( Instantiate( Resources.Load( "Smoke/Smoke" ) ) as GameObject ).GetComponent<ParticleEmitter>(); 
			m_SmokeParticle.transform.parent = m_SmokePos;
			m_SmokeParticle.transform.localPosition = Vector3.zero;
			m_SmokeParticle.transform.localScale = Vector3.one;
			m_SmokeParticle.emit = true;
		}
	}


	///　煙エフェクト停止
	public void DisableSmoke(){
		if (m_SmokeParticle != null) {
			// Only stops emission; the emitter object is kept.
			m_SmokeParticle.emit = false;
		}
	}

	/// ライティングをon
	public void EnableLamp(){
		// Expects m_Lamp to hold at least two objects, which are switched together.
		m_Lamp[ 0 ].SetActive( true );
		m_Lamp[ 1 ].SetActive( true );
	}


	/// ライティングをoff
	public void DisableLamp(){
		m_Lamp[ 0 ].SetActive( false );
		m_Lamp[ 1 ].SetActive( false );
	}


	//窓点灯
	public void EnableWindow(){
		// Index 0 is the lit window and index 1 the unlit one; the two methods keep exactly one of
		// them active.
		m_Window[ 0 ].SetActive( true );
		m_Window[ 1 ].SetActive( false );
	}

	//窓消灯
	public void DisableWindow(){
		m_Window[ 0 ].SetActive( false );
		m_Window[ 1 ].SetActive( true );
	}
	#endregion


	#region 導入
	///　お化け家開始：安定の揺りかご	イントロ
	public void StartAnimeRockingChair(){

		m_RockingChairFront.Play( "HALLOWEEN16DOLLHOUSE_2F_RockingChairFront" );
		m_RockingChairBack.Play( "HALLOWEEN16DOLLHOUSE_2F_RockingChairBack" );
	}

	///　揺りかごのアニメーション中か
	public bool IsAnimatingRockingChair() {
		// Only the front animation is checked.
		return m_RockingChairFront.IsPlaying();
	}

	/// お化け家終了：安定の揺りかご	
	public void StopAnimeRockingChair() {

		// Each part is stopped and then given its reset clip, returning it to its rest pose.
		m_RockingChairFront.Stop();
		m_RockingChairFront.Play( "HALLOWEEN16DOLLHOUSE_2F_RockingChairFront_Reset" );

		m_RockingChairBack.Stop();
		m_RockingChairBack.Play( "HALLOWEEN16DOLLHOUSE_2F_RockingChairBack_Reset" );
	}

	///　お化け家開始：リズムよく本　エクスプレイン
	public void StartAnimeBooks(){

		foreach( var anime in m_Books ){
			// objManager.HasTurned selects the "___turn" variant of the book clip.
			anime.Play( "HALLOWEEN16DOLLHOUSE_2F_Book" + ( (objManager.HasTurned) ? "___turn":string.Empty ) );
		}

	}

	/// お化け家開始：手足の生えたベット	エクスプレイン
	public void StartAnimeBed(){
		// Requires m_Ghost to hold at least two entries.
		m_Futon.Play( "HALLOWEEN16DOLLHOUSE_2F_Futon" );
		m_Cushion.Play( "HALLOWEEN16DOLLHOUSE_2F_Cushion" );
		m_Ghost[ 0 ].Play( "HALLOWEEN16DOLLHOUSE_2F_Ghost" );
		m_Ghost[ 1 ].Play( "HALLOWEEN16DOLLHOUSE_2F_Ghost" );
	}

	/// お化け家終了：手足の生えたベット	
	public void StopAnimeBed(){
		m_Futon.Stop();
		m_Futon.Play( "HALLOWEEN16DOLLHOUSE_2F_Futon_Reset" );
		m_Cushion.Stop();
		m_Cushion.Play( "HALLOWEEN16DOLLHOUSE_2F_Cushion_Reset" );
		m_Ghost[ 0 ].Stop();
		m_Ghost[ 0 ].Play( "HALLOWEEN16DOLLHOUSE_2F_Ghost_Reset" );

		m_Ghost[ 1 ].Stop();
		m_Ghost[ 1 ].Play( "HALLOWEEN16DOLLHOUSE_2F_Ghost_Reset" );
	}

	/// <summary>
	/// Number of outstanding table start requests, kept between 0 and 3.
	/// </summary>
	int	m_RequestCounter;
	///　食事アニメーション開始
	public void StartAnimeTable(){

		// Playback starts only when the count reaches 3; for example, three calls give counts 1, 2
		// and 3, and only the third plays the clips.
		m_RequestCounter = Mathf.Min( m_RequestCounter + 1, 3 );

		if( m_RequestCounter == 3 ) {
			m_Chandelier.Play( "HALLOWEEN16DOLLHOUSE_1F_Chandelier" );
			m_Bucket.Play( "HALLOWEEN16DOLLHOUSE_1F_Bucket" );
			m_CandlestickBack.Play( "HALLOWEEN16DOLLHOUSE_1F_CandlestickBack" );
			m_Soup.Play( "HALLOWEEN16DOLLHOUSE_1F_Soup" );
			m_CandlestickFront.Play( "HALLOWEEN16DOLLHOUSE_1F_CandlestickFront" );
			m_ClocheFront.Play( "HALLOWEEN16DOLLHOUSE_1F_Cloche" );
			m_Picture1.Play( "HALLOWEEN16DOLLHOUSE_1F_Picture1" );
			m_Picture2.Play( "HALLOWEEN16DOLLHOUSE_1F_Picture2" );
		}
	}

	/// 食事アニメーション中か
	public bool IsAnimatingTable() {
		// Only the chandelier clip is checked.
		return m_Chandelier.IsPlaying( "HALLOWEEN16DOLLHOUSE_1F_Chandelier" );
	}

	/// 食事アニメーション停止
	public void StopAnimeTable(){

		// The reset runs only when the count drops to 0; from 3, one stop leaves 2 and the
		// animations keep playing.
		m_RequestCounter = Mathf.Max( m_RequestCounter - 1, 0 );

		if( m_RequestCounter == 0 ) {
			m_Chandelier.Stop();
			m_Chandelier.Play( "HALLOWEEN16DOLLHOUSE_1F_Chandelier_Reset" );
			m_Bucket.Stop();
			m_Bucket.Play( "HALLOWEEN16DOLLHOUSE_1F_Bucket_Reset" );
			m_CandlestickBack.Stop();
			m_CandlestickBack.Play( "HALLOWEEN16DOLLHOUSE_1F_CandlestickBack_Reset" );
			m_Soup.Stop();
			m_Soup.Play( "HALLOWEEN16DOLLHOUSE_1F_Soup_Reset" );
			m_CandlestickFront.Stop();
			m_CandlestickFront.Play( "HALLOWEEN16DOLLHOUSE_1F_CandlestickFront_Reset" );
			m_ClocheFront.Stop();
			m_ClocheFront.Play( "HALLOWEEN16DOLLHOUSE_1F_Cloche_Reset" );
			m_Picture1.Stop();
			m_Picture1.Play( "HALLOWEEN16DOLLHOUSE_1F_Picture1_Reset" );
			m_Picture2.Stop();
			m_Picture2.Play( "HALLOWEEN16DOLLHOUSE_1F_Picture2_Reset" );

		}
	}
	#endregion
}
