/*
 * Runs a doll house decoration that characters visit. IsUsable reserves one routine slot by
 * setting a bit in m_UseMask. It then clones that routine's points into world space and passes the
 * result to CreateParam; Finish later clears the bit and lowers the entering count. The door,
 * light and smoke helpers are counted, so the door closes only when every open request is matched,
 * and the light and smoke go off only once no one is entering. A static list of live houses lets
 * GetRandomDecoHouse pick a fixed, not fully busy house. The animation helpers choose '___turn'
 * clip variants when the house is turned.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class Xmas2015DollHouse: DecopartsManager {

	public enum ActionType{
		TREE,
		CALENDAR,
		EAT,
		SLEEP,
		FUN,
	}
	[SerializeField]
	float[] offsetOfEachChara = new float[MAX_ACTION_COUNT]; //順番に依存，怪しい実装．．．
	[SerializeField]
	float m_ExitRoomInterval = 1.0f;
	[SerializeField]
	List<Vector3> m_EntryPoints = null;	//入口
	[SerializeField]
	List<RoutineParam> paramList = null;	
	
	[SerializeField]
	List<GameObject> m_CloseDoorObjects = null;	//ドアを閉じる際に使うオブジェクト
	[SerializeField]
	List<GameObject> m_OpenDoorObjects = null;	//ドアが開いたときに使うオブジェクト
	[SerializeField]
	List<GameObject> m_LightOnObjects = null;	//電気が付いた時用
	[SerializeField]
	List<GameObject> m_LightOffObjects = null;	//電気が消えたとき用
	[SerializeField]
	List<ParticleEmitter> m_SmokeParticles = null;	//煉瓦煙突用
	
	[SerializeField]
	List<GameObject> m_CloseWindowObjects = null;	//窓を閉じる際に使うオブジェクト
	[SerializeField]
	List<GameObject> m_OpenWindowObjects = null;	//窓が開いたときに使うオブジェクト
	
	[SerializeField]
	List<string> m_PhenomAnimationNames = null;	//現象発生中アニメーション
	[SerializeField]
	List<string> m_FeverAnimationNames = null;	//フィーバー中アニメーション
	
	[SerializeField]
	List<Animation> tapAnimations = null;	//タップ時アニメーション
	
	[SerializeField]
	List<GameObject> m_PhenomObjects = null;		//現象で生えるオブジ

	[SerializeField]
	List<Animation> m_FoodAnimations = null;	//食べ物出現/退避アニメーション
	[SerializeField]
	List<GameObject> m_FoodObject = null;		//食べ物

	[SerializeField]
	static int MAX_TREE_COUNT = 2;
	[SerializeField]
	static int MAX_CALENDAR_COUNT = 2;
	[SerializeField]
	static int MAX_EAT_COUNT = 2;
	[SerializeField]
	static int MAX_SLEEP_COUNT = 1;
	[SerializeField]
	static int MAX_FUN_COUNT = 2;

	/// <summary>
	/// Static fields initialize in textual order, so the counts above are already set here and the
	/// sum is 9.
	/// </summary>
	static int MAX_ACTION_COUNT =
		MAX_TREE_COUNT + MAX_CALENDAR_COUNT + MAX_EAT_COUNT + MAX_SLEEP_COUNT + MAX_FUN_COUNT;

	/// <summary>
	/// Shared by every instance: Awake adds a house and OnDestroy removes it.
	/// </summary>
	static List<Xmas2015DollHouse> decoHouses = new List<Xmas2015DollHouse>();

	/// <summary>
	/// OpenDoor raises this and CloseDoor lowers it; the closed-door objects return only when it
	/// reaches zero.
	/// </summary>
	int m_OpenDoorRequestCount = 0;
	/// <summary>
	/// Raised when IsUsable reserves a slot and lowered in Finish. SetLight(false) and
	/// SetSmog(false) act only while it is zero.
	/// </summary>
	int m_EnteringCount = 0;

	/// <summary>
	/// Changed by RequestLockAnimation; any positive value blocks PlayTapAnimation and
	/// PlayAnimation.
	/// </summary>
	int m_LockRequestCount = 0;


	[System.Serializable]
	public class RoutineParam: System.ICloneable {
		
		public ActionType actionType;											//使用するアイテム
		public Vector3 entryPoint;												//入場位置
		public Vector3 thresholdPoint;											//移動先１（オブジェの前まで来る）
		public List<Vector3> actionRoute1;										//移動先2（オブジェで何かする）
		public List<Vector3> actionRoute2;
		public List<Vector3> actionRoute3;
		public float minActionTime;												//オブジェで何かしてから帰ってくるまでに待つ最低時間
		public float maxActionTime;
		public Vector3 exitPoint;												//退場先位置
		public int index;
		public int useMask;
		
		static Vector3 PosClone( Vector3 pos ) { return new Vector3( pos.x, pos.y, pos.z ); }

		#region ICloneable implementation
		/// <summary>
		/// MemberwiseClone alone would share the three route lists with the template, and IsUsable
		/// rewrites those lists in place. Copying the lists keeps the template's points untouched.
		/// </summary>
		public object Clone ()
		{
			var param = (RoutineParam)this.MemberwiseClone();
			param.entryPoint = PosClone( entryPoint );
			param.thresholdPoint = PosClone( thresholdPoint );
			param.actionRoute1 = new List<Vector3>(actionRoute1);
			param.actionRoute2 = new List<Vector3>(actionRoute2);
			param.actionRoute3 = new List<Vector3>(actionRoute3);
			param.exitPoint = PosClone( exitPoint );
			return param;
		}
		#endregion
	}

	/// <summary>
	/// Copies the matches into a new array, so callers get a snapshot of the shared list.
	/// </summary>
	static Xmas2015DollHouse[] GetDecoHouses(System.Predicate<Xmas2015DollHouse> predicate){
		return decoHouses.Where(h => predicate(h)).ToArray();
	}

	public override Vector3[] GetEntryPoints(){
		return RevisionTurn(m_EntryPoints.ToArray());
	}

	public override bool IsBusy(){
		return m_UseMask != 0;
	}
	public override bool IsAllBusy(){
		// Builds one bit per entry point: with 3 entry points, all is 0b111 = 7, and the house is
		// full only when all three bits are set.
		int all = ( 1 << m_EntryPoints.Count ) - 1;
		return ( m_UseMask & all ) == all;
	}
	public override bool IsBusyByEntryPoint(int entryPointIndex){
		return ( m_UseMask & ( 1 << entryPointIndex ) ) != 0;
	}
	/// <summary>
	/// Reports occupancy, not decoAnimation: it is true only while every entry bit is taken.
	/// </summary>
	public override bool IsPlayingAnimation (){
		return IsAllBusy();
	}
	/// <summary>
	/// Clears the caller's bit and lowers the entering count before switching the light and smoke,
	/// so they go off only when this was the last character inside.
	/// </summary>
	public void Finish(int useMask){
		m_UseMask &= ~useMask;
		m_EnteringCount--;
		SetLight( false );
		SetSmog ( false );
	}

	int m_UseMask;

	Animation decoAnimation;

	protected override void Awake () {
		base.Awake ();
		m_UseMask = 0;
		m_EnteringCount = 0;
		Xmas2015DollHouse.decoHouses.Add( this );

		decoAnimation = this.transform.GetComponent<Animation>();
	}

	void OnDestroy(){
		Xmas2015DollHouse.decoHouses.Remove( this );
	}

	/// <summary>
	/// Returns null when no house is registered or none passes the filter. Null houses, houses
	/// without objManager, unfixed houses and full houses are skipped. Each remaining house is
	/// equally likely, since the int overload of Range excludes its upper bound.
	/// </summary>
	public static Xmas2015DollHouse GetRandomDecoHouse(){
		if( Xmas2015DollHouse.decoHouses.Count == 0 ){ return null; }
		var houses = Xmas2015DollHouse.GetDecoHouses( 
		                                             (house) =>{
			if( house == null || house.objManager == null ){ return false; }
			if( house.objManager.IsFixed() == false ){ return false; }
			if(house.IsAllBusy() == true) { return false; } 
			return true; 
		} );
		if( houses.Length == 0 ){ return null; }
		
		return houses[ UnityEngine.Random.Range( 0, houses.Length ) ];
	}

    /// <summary>
    /// Takes a random template and uses its index field as the slot bit; for index 2 the flag is
    /// 1&lt;&lt;2 = 4. If that bit is already taken, the call returns null instead of trying
    /// another template.
    /// </summary>
    protected override DecopartsManager.Param IsUsable( Character chara ){
			if( IsAllBusy() ){ return null; }
			var param = ArrayUtility_.RandomElement( paramList );
			var index = param.index;
			var flag = 1 << index;
			if( ( flag & m_UseMask ) != 0 ){ return null; } 

			// Clones the template, then reserves the bit and counts the entrant before any point
			// is converted.
			var routine = (RoutineParam)paramList[ index ].Clone();
			m_UseMask |= flag;
			m_EnteringCount++;
			// Converts the copied points to world space. The route lists are converted in place
			// further down, which is only safe because they were cloned.
			routine.entryPoint = TransformPoint( routine.entryPoint );
			routine.thresholdPoint = TransformPoint( routine.thresholdPoint );
			routine.exitPoint = TransformPoint ( routine.exitPoint );

			_NormalizePositions( routine.actionRoute1 );
			_NormalizePositions( routine.actionRoute2 );
			_NormalizePositions( routine.actionRoute3 );

			// Stored so that Finish clears exactly this bit.
			routine.useMask = flag;

			return this.CreateParam( CharacterState.Decoparts_Xmas2015DollHouse, routine );
	}

	void _NormalizePositions( Vector3 pos ){
		pos = TransformPoint(  pos );
	}

	/// <summary>
	/// Overwrites each element with its transformed value, so it must only be given a cloned list.
	/// </summary>
	void _NormalizePositions( List<Vector3> poses ){
		for( int i = 0; i < poses.Count; ++i ){
			poses[i] = base.TransformPoint( poses[i] );
		}
	}

	/// <summary>
	/// animNum picks one of two food slots, and 1 - animNum is the other slot. Appear plays only
	/// when neither slot's object is active; disappear plays only when this slot's object is
	/// active.
	/// </summary>
	public void PlayFoodAnimation(bool appear,int animNum){
		if(appear){
			if( ! this.m_FoodObject[animNum].activeSelf && ! this.m_FoodObject[1 - animNum].activeSelf){
				m_FoodAnimations[animNum].Play("Xmas2015DollHouse_FoodAppear");
			}
		}
		else{
			if( this.m_FoodObject[animNum].activeSelf ){
				m_FoodAnimations[animNum].Play("Xmas2015DollHouse_FoodDisappear");
			}
		}
	}

	/// <summary>
	/// Stops any running clip, then picks the name at index 0 or 1 with even odds. The '___turn'
	/// suffix is added when IsTurned is true.
	/// </summary>
	public void PlayPhenomAnimation(){
		if( decoAnimation != null && m_PhenomAnimationNames.Count > 0 ){
			if( decoAnimation.isPlaying ){
				decoAnimation.Stop();
			}
			if( Random.value > 0.5f ){
				if(IsTurned()){
					decoAnimation.Play( m_PhenomAnimationNames[0] + "___turn");
				}
				else{
					decoAnimation.Play( m_PhenomAnimationNames[0] );
				}
			}
			else{
				if(IsTurned()){
					decoAnimation.Play( m_PhenomAnimationNames[1] + "___turn");
				}
				else{
					decoAnimation.Play( m_PhenomAnimationNames[1] );
				}
			}
		}
	}

	/// <summary>
	/// Stops any running clip and plays the first fever name, with the '___turn' suffix when the
	/// house is turned.
	/// </summary>
	public void PlayFeverAnimation(){
		if( decoAnimation != null && m_FeverAnimationNames.Count > 0 ){
			if( decoAnimation.isPlaying ){
				decoAnimation.Stop();
			}
			if(IsTurned()){
				decoAnimation.Play( m_FeverAnimationNames[0] + "___turn");
			}
			else{
				decoAnimation.Play( m_FeverAnimationNames[0] );
			}
		}
	}


	/// <summary>
	/// False while any bit of m_UseMask is set, that is, while a character holds a routine.
	/// </summary>
	override public bool IsAnimationEnable(){
		//現象の時はアニメーションさせない．
		if(IsBusy()){
			return false;
		}else{
			return true;
		}
	}
			                                              
	/// <summary>
	/// Calls must come in pairs: each true adds one, each false removes one, and animation stays
	/// locked while the count is above zero.
	/// </summary>
	public void RequestLockAnimation(bool isLock){
		if(isLock){
			m_LockRequestCount++;
		}else{
			m_LockRequestCount--;
		}
	}

	/// <summary>
	/// Shifts only z by the per-character offset. For index 3 with an offset of 0.2, (1,0,5)
	/// becomes (1,0,5.2). An index at or past the array length leaves pos unchanged.
	/// </summary>
	private Vector3 AdjustPos(Vector3 pos, int index){
		float offset = 0f;
		if( index < offsetOfEachChara.Length ){
			offset = System.Linq.Enumerable.ElementAtOrDefault(offsetOfEachChara,index);
		}
		pos.z += offset;
		return pos;
	}

	/// <summary>
	/// Returns a new list; the input list is not modified.
	/// </summary>
	private List<Vector3> AdjustPosList(List<Vector3> posList, int index){
		List<Vector3> adjusted = new List<Vector3>();
		foreach( Vector3 pos in posList){
			adjusted.Add(AdjustPos(pos, index));
		}
		return adjusted;
	}

	/// <summary>
	/// Returns a new array; the input array is not modified.
	/// </summary>
	private Vector3[] AdjustPosArray(Vector3[] positions, int index){
		Vector3[] adjusted = new Vector3[positions.Length];
		for( int i = 0; i < positions.Length; i++){
			adjusted[i] = AdjustPos(positions[i], index);
		}
		return adjusted;
	}

	/// <summary>
	/// Switches to the open-door objects on every call and counts the request, so each call needs a
	/// matching CloseDoor.
	/// </summary>
	public void OpenDoor(){
		m_CloseDoorObjects.ForEach(o => o.SetActive (false));
		m_OpenDoorObjects.ForEach(o => o.SetActive (true));
		m_OpenDoorRequestCount++;
	}

	/// <summary>
	/// Only the call that brings the count to zero restores the closed look; earlier calls just
	/// lower the count.
	/// </summary>
	public void CloseDoor(){
		m_OpenDoorRequestCount--;
		if( m_OpenDoorRequestCount == 0 ){
			m_CloseDoorObjects.ForEach(o => o.SetActive (true));
			m_OpenDoorObjects.ForEach(o => o.SetActive (false));
		}
	}

	/// <summary>
	/// Sets the count to zero and forces the door closed and the light and smoke off, ignoring
	/// m_EnteringCount.
	/// </summary>
	public void ResetDoor(){
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObjects.ForEach(o => o.SetActive (true));
		m_OpenDoorObjects.ForEach(o => o.SetActive (false));
		SetLightForce ( false );
		SetSmogForce ( false );
	}

	public void ResetPhenomObject(){
		if( m_PhenomObjects.Count > 0){
			m_PhenomObjects.ForEach(o => o.SetActive (false));
		}
		if( decoAnimation.isPlaying ){
			decoAnimation.Stop();
		}
	}

	public void OpenWindow(){
		m_CloseWindowObjects.ForEach(o => o.SetActive (false));
		m_OpenWindowObjects.ForEach(o => o.SetActive (true));
	}
	
	public void CloseWindow(){
		m_CloseWindowObjects.ForEach(o => o.SetActive (true));
		m_OpenWindowObjects.ForEach(o => o.SetActive (false));
	}

	float m_LastExitTime = 0.0f;

	/// <summary>
	/// Turning the light on always applies. Turning it off applies only when m_EnteringCount is
	/// zero, so one character leaving while another is inside keeps the light on.
	/// </summary>
	public void SetLight(bool isEnable){
		if(isEnable){
			m_LightOnObjects.ForEach(o => o.SetActive (true));
			m_LightOffObjects.ForEach(o => o.SetActive (false));
		}
		//他の部屋で使っていないからOFFにする
		else if ( !isEnable && this.m_EnteringCount == 0 ){
			m_LightOnObjects.ForEach(o => o.SetActive (false));
			m_LightOffObjects.ForEach(o => o.SetActive (true));
		}
	}

	void SetLightForce(bool isEnable){
		m_LightOnObjects.ForEach(o => o.SetActive (isEnable));
		m_LightOffObjects.ForEach(o => o.SetActive (!isEnable));
	}

	/// <summary>
	/// Same rule as SetLight: emission starts unconditionally but stops only when no one is
	/// entering.
	/// </summary>
	public void SetSmog(bool isEnable){
		m_SmokeParticles.ForEach(
			smoke => {
			if(isEnable){
				smoke.emit = true;
			}
			//ドールハウス内にいるキャラがいないならOFFにする
			else if ( !isEnable && this.m_EnteringCount == 0 ){
				smoke.emit = false;
			}
		} );
	}

	void SetSmogForce(bool isEnable){
			m_SmokeParticles.ForEach( smoke => { smoke.emit = isEnable; } );
	}

	/// <summary>
	/// Returns true at most once per m_ExitRoomInterval seconds and stamps the time only on
	/// success. With an interval of 1.0 and m_LastExitTime at 0, calls at 0.5, 1.2 and 1.8 return
	/// false, true and false.
	/// </summary>
	public bool CanExitRoom(){
		//退場が連続して行われないようにディレイを入れる．
		if(Time.time - m_LastExitTime > m_ExitRoomInterval){
			m_LastExitTime = Time.time;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Restarts every tap animation: a clip that is playing is stopped before Play.
	/// </summary>
	public override void TapAction(){
		base.TapAction();
		if( tapAnimations !=null && tapAnimations.Count > 0){
			for(int i = 0;i < tapAnimations.Count;i++){
				if (tapAnimations[i].isPlaying){
					tapAnimations[i].Stop();
				}
				tapAnimations[i].Play();
			}
		}
	}

	/// <summary>
	/// Skipped while decoAnimation plays or the lock count is positive. Each tap clip is played
	/// only if the Animation component has it.
	/// </summary>
	public void PlayTapAnimation(){
		if (!IsAnimating() && !IsLockingAnimation()){
			if (GetComponent<Animation>().GetClip("DecopartsTap") != null)
				GetComponent<Animation>().Play("DecopartsTap");
			if (GetComponent<Animation>().GetClip("DecopartsTap2") != null)
				GetComponent<Animation>().Play("DecopartsTap2");
		}
	}

	/// <summary>
	/// Chooses 'DecoHouse' plus an integer from 0 to GetClipCount()-2, since the int Range excludes
	/// its maximum. With 4 clips, the candidates are DecoHouse0 to DecoHouse2.
	/// </summary>
	public void PlayAnimation(){
		//他の部屋から投げ込みされるので、それを考慮して再生する。
		if (!IsAnimating() && !IsLockingAnimation()){
			int randomClip = UnityEngine.Random.Range(0,GetComponent<Animation>().GetClipCount()-1);
			GetComponent<Animation>().Play("DecoHouse" + randomClip);
		}
	}

	public bool IsAnimating(){
		return decoAnimation.isPlaying;
	}

	bool IsLockingAnimation(){
		return m_LockRequestCount > 0;
	}
}
