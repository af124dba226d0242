/*
 * Runs a sledding slope decoration: characters arrive through a QueueSystem, and each accepted
 * character receives a deep-copied RoutineParam for one of three paths, its points passed through
 * TransformPoint, with a free SnowSled attached. The m_Used bitmask records which paths are taken,
 * and the acceptable flag gates the queue to one hand-off at a time. Finish or CanRide clears a
 * path's bit, reopens the gate and stops the tap particles once no path remains in use. Sleds keep
 * their own seat counts, and the slope counts as full when every sled is full.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class SnowyMountain : DecopartsManager
{
	[System.Serializable]
	public class Route : System.ICloneable {
		public Vector3 position;
		public Vector3 sitOffset;
		public Vector3 emitOffset; // 雪スプレー用!
		public CharaAnime[] animes;	// இ௰இ 全アニメを入れる
		public int  spriteIndex; // -1 の場合は設定しない
		public int barSpriteIndex;
		public bool isFront;
		public bool isRight;
		public bool isTurn;
		public bool isSpray; // 雪しぶきON,OFF用
		public bool isEnd;
		public bool isAnimation;
		public bool isCatVoice;	 // 子ネコイベント
		public bool isRattle; // 配列を揺らすインデックスかどうか
		public bool isStart;
		public bool disableSled;
		public float slideSpeed; // 滑る時のスピード
		public float charaRotate; // キャラの回転角度... 跳ねる演出で使う. 
		public float boatRotate;  // ボートの回転角度
		public object Clone() {
			return MemberwiseClone();
		}
	}
	
	[System.Serializable]
	public class RoutineParam : System.ICloneable {
		public Vector3 entryPoint;
		public System.Collections.Generic.List<Vector3> ridePoints;
		public Vector3 startPoint;
		public Vector3 exitPoint;
		public float tumbleRate = 0.3f; // 跳ね上がる確率    ゼロで確率なし   1.0fで確定演出
		public System.Collections.Generic.List<Route> slidingPoints;
		public System.Collections.Generic.List<Route> tumblePoints;
		public System.Collections.Generic.List<Route> sledPoints;
		public SnowSled sled;
		/// <summary>
		/// Single bit set by Assign naming the path this param took; it is handed back to Finish or
		/// CanRide.
		/// </summary>
		public int useMask;

		/// <summary>
		/// Builds a new array holding a shallow Clone of each Route.
		/// </summary>
		private static Route[] RoutesClone(Route[] routes) {
			Route[] ret = new Route[routes.Length];
			for(int i=0;i<ret.Length;i++) {
				ret[i] = (Route)routes[i].Clone();
			}
			return ret;
		}

		private static Vector3 PosClone(Vector3 pos) {
			return new Vector3(pos.x, pos.y, pos.z); // Vector3はstructなので、こうやって複製出来る
		}

		public object Clone() {
			var ret = (RoutineParam)MemberwiseClone();
			ret.entryPoint = PosClone(entryPoint);
			ret.ridePoints = new System.Collections.Generic.List<Vector3>(ridePoints);
			ret.startPoint = PosClone(startPoint);
			ret.exitPoint = PosClone(exitPoint);
			// ToArray then per-element Clone, so editing a Route in ret never reaches the source
			// list.
			ret.slidingPoints = new System.Collections.Generic.List<Route>(RoutesClone(slidingPoints.ToArray()));
			ret.tumblePoints = new System.Collections.Generic.List<Route>(RoutesClone(tumblePoints.ToArray()));
			ret.sledPoints = new System.Collections.Generic.List<Route>(RoutesClone(sledPoints.ToArray()));
			return ret;
		}
	}
	
	public enum MoveState
	{
		GO_RIDING_POINT,
		RIDING,
		FINISH,
		ABORT,
		TUMBLE, //跳ね演出
	}
	
	[SerializeField]
	public RoutineParam[] paramList;

	[SerializeField]
	public bool _DisableEdit;

	[SerializeField]
	public bool _DisableTumblePath = true;

	[SerializeField]
	public bool _EditSledPath;

	[SerializeField]
	private Vector3[] m_SnowEmitPoints;				//スプレーのエミットポイント

	[SerializeField]
	private GameObject m_SnowParticle;

	[SerializeField]
	private ParticleEmitter[] tapParticleLists;

	[SerializeField]
	public GameObject[] SnowSledParents;

	[SerializeField]
	public GameObject splashParent;

	[SerializeField]
	public int defaultSpriteNum;

	private QueueSystem queue;
	/// <summary>
	/// Gate for AcceptableFromQueue: cleared on each successful acceptance and set again by Finish,
	/// CanRide or Acceptable.
	/// </summary>
	private bool acceptable = true;
	/// <summary>
	/// Bit i set while srcparam entry i of Assign is in use: bit 0 is paramList[1], bit 1
	/// paramList[2], bit 2 paramList[0].
	/// </summary>
	private int m_Used;
	private SnowSled[] sleds;

	/// <summary>
	/// Every sled is returned to this single position, read from SnowSledParents[0] in Awake.
	/// </summary>
	private Vector3 defaultSnowSledPos;

	public override Vector3[] GetEntryPoints()
	{
		return queue.GetEntryPoints();
	}

	/// <summary>
	/// Always false here; per-entry occupancy is answered by the queue through IsBusyByEntryPoint.
	/// </summary>
	public override bool IsBusy()
	{
		return false;
	}

	public override bool IsAllBusy()
	{
		return false;
	}

	public override void TapAction()
	{
		base.TapAction();
		_TapParticle();
	}

	private void _TapParticle()
	{
		// A random emitter is picked; if it is already emitting the tap does nothing, otherwise it
		// emits for a random 1, 2 or 3 seconds, since the integer Random.Range excludes its upper
		// bound.
		if( tapParticleLists != null && 0< tapParticleLists.Length )
		{
			// ランダムに次に出す場所を決める.
			int idx                     = Random.Range( 0, tapParticleLists.Length );
			ParticleEmitter particle    = tapParticleLists[idx];
			if( particle.emit == false ) {
				particle.emit           = true;
				StartCoroutine( ParticleWait(particle,Random.Range(1,4)) );
			}
		}
	}
	
	private IEnumerator ParticleWait(ParticleEmitter particle, float time)
	{
		yield return new WaitForSeconds( time );
		particle.emit = false;
	}

	private void EmitParticle()
	{
		for( int i = 0; i < tapParticleLists.Length; ++i ) {
			tapParticleLists[i].emit = true;
		}
	}

	private void StopParticle()
	{
		for( int i = 0; i < tapParticleLists.Length; ++i ) {
			tapParticleLists[i].emit = false;
		}
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return queue.IsBusyByEntryPoint(entryPointIndex);
	}

	public override bool UsedQueueSystem()
	{
		return true;
	}

	protected override Param IsUsable(Character chara)
	{
		return queue.IsUsable(chara);
	}

	public override bool AcceptableFromQueue()
	{
		// Accepts only when the gate is open, not every sled is full and some sled has a seat; on
		// success the gate closes, so one queued character is taken per opening.
		var ret = this.acceptable && !_Full() && _FreeSled();
		if(ret) this.acceptable = false;
		return ret;
	}

	public override bool IsPlayingAnimation()
	{
		// Reported as playing while every sled is occupied.
		return _Full();
	}

	public void Finish(int useMask)
	{
		this.acceptable = true;
		// Clears only this path's bit, so other paths keep running.
		this.m_Used &= ~useMask;
		if(m_Used == 0) StopParticle();	// 終了を通知
	}

	public void SetSnowSled(RoutineParam param, Route route)
	{
		param.sled.UpdateTransform(route);
	}

	public void PlayLogAnimations(SnowSled boat)
	{
		boat.PlaySledAnimations();
	}

	public void ResetSled(RoutineParam param)
	{
		param.sled.transform.localPosition = defaultSnowSledPos;
	}

	public void EmitSnowParticle(Vector3 pos){

		if( m_SnowParticle == null ) {
			return;
		}

		// ここで親の座標に対してローカルで発生させていく.
		GameObject go = Instantiate(m_SnowParticle);
		go.transform.parent = this.gameObject.transform;
		// Spawned as a child of the slope, so pos is a local point on the slope, adjusted by
		// RevisionTurn before use.
		go.transform.localPosition = RevisionTurn( pos );
	}

	public void PlayAppearAnimation(RoutineParam param)
	{
		if(param == null) return;

		param.sled.PlayAppearAnimation(); // 現れるアニメーション...
	}

	public void Acceptable()
	{
		// Reopens the gate only while some sled still has a seat.
		if( !_Full() ) this.acceptable = true;
	}

	public void CanRide(int useMask)
	{
		this.acceptable = true;
		this.m_Used &= ~useMask;
		if(m_Used == 0) StopParticle();	// 終了を通知
	}

	public void ResetSledParams(RoutineParam param)
	{
		param.sled.ResetSledParams();
	}

	public void ReleaseSled(RoutineParam param)
	{
		param.sled.Release();
	}

	private bool _Full()
	{
		// All on an empty array is true, so a slope with no child sleds counts as full.
		return sleds.All(tmp => tmp.Full);
	}

	private bool _FreeSled()
	{
		SnowSled[] freeSleds = sleds.Where(tmp => !tmp.Full).ToArray();
		return !(freeSleds.Length == 0);
	}

	protected override void Awake()
	{
		base.Awake();
		this.acceptable = true;
		this.queue = GetComponent<QueueSystem>();

		// The default GetComponentsInChildren skips inactive objects, so only sleds active at
		// Awake are used.
		sleds = GetComponentsInChildren<SnowSled>();

		defaultSnowSledPos = SnowSledParents[0].transform.localPosition;
	}


	public RoutineParam Assign(Character chara)
	{
		// 配列の読み込みを変更する仕様
		var srcparam = new System.Collections.Generic.List<RoutineParam>();
		// Paths are tried in the order paramList[1], [2], [0]; paramList needs at least three
		// entries.
		srcparam.Add( paramList[1] );
		srcparam.Add( paramList[2] );
		srcparam.Add( paramList[0] );

		for(int i=0;i<srcparam.Count;i++) {
			// Bit i marks srcparam[i], e.g. i = 2 gives 4, which is paramList[0].
			int useMask = (1 << i);
			if((useMask & m_Used) != 0) continue;
			m_Used |= useMask;

			var freeSled = sleds.Where(tmp => !tmp.Full).ToArray();
			if(freeSled.Length == 0) continue;

			EmitParticle();// 何か選ばれたら

			// Works on a deep copy so the conversions below leave paramList untouched.
			var ret = (RoutineParam)srcparam[i].Clone();
			// Sled picked at random among those not full.
			var sled = ArrayUtility_.RandomElement(freeSled);
			sled.Assign(srcparam[i]);
			// Only ret's points are converted; srcparam keeps its local coordinates for the next
			// Assign.
			ret.entryPoint = TransformPoint(ret.entryPoint);
			ret.exitPoint = TransformPoint(ret.exitPoint);
			ret.startPoint = TransformPoint(ret.startPoint);
			_NormalizePositions(ret.ridePoints);
			_NormalizeRoutes(ret.slidingPoints.ToArray());
			_NormalizeRoutes(ret.tumblePoints.ToArray());
			_NormalizeRoutes(ret.sledPoints.ToArray());
			
			ret.sled = sled;
			ret.useMask = useMask;
			
			return ret;
		}
		// Reached when every path bit is already set or no sled had a seat.
		return null;
	}
	
	/// <summary>
	/// Rewrites in place; the array holds the same Route objects as the list, so the list sees the
	/// change.
	/// </summary>
	private void _NormalizeRoutes(Route[] routes) {
		for(int i=0;i<routes.Length;i++) {
			routes[i].position = TransformPoint(routes[i].position);
		}
	}
	
	private void _NormalizePositions(Vector3 pos) {
		pos = TransformPoint(pos);
	}
	
	/// <summary>
	/// Written back by index because Vector3 is a struct and the list indexer returns a copy.
	/// </summary>
	private void _NormalizePositions(System.Collections.Generic.List<Vector3> poses) {
		for(int i=0;i<poses.Count;i++) {
			poses[i] = TransformPoint(poses[i]);
		}
	}

}
