/*
 * Manages a two-player shuttlecock game. Each entry in paramList is a slot with one bit in used.
 * IsUsable claims the first free slot near the character, clones its template, converts the points
 * and returns it, and Finish clears that bit again. Players register in charas under their param
 * index through Assign and Release, and GetEnemy looks up the other index. Balls are spawned from
 * one prefab into either a success pool or a failed pool.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class Battledore : DecopartsManager {

	public enum BattledoreState{
		NONE,
		NOT_EXIST_ENEMY,
		WAIT,
		PLAYING,
		FINISH,
		ABORT,
	}

	private const int LAYER_ID = 8;

	/// <summary>
	/// Clone copies the point lists, so IsUsable can replace them with transformed lists without
	/// altering the serialized template in paramList.
	/// </summary>
	[Serializable]
	public class RoutineParam : ICloneable {
		public Vector3 entryPoint;
		public List<Vector3> 	throwPoints;
		public List<Vector3> 	targetPoints;
		public List<Vector3> 	turnPoints;
		public Vector3 	exitPoint;
		public bool isFront;
		public bool isFirst;
		public int index; //	0 or 1;
		public int useMask;		//	使用エントリーポイント


		static Vector3 PosClone( Vector3 pos ){
			return new Vector3 (pos.x, pos.y, pos.z);
		}

		#region implemented abstract members of ICloneable
		public object Clone ()
		{
			var clone =  (RoutineParam)MemberwiseClone ();
			clone.entryPoint = PosClone (this.entryPoint);
			clone.throwPoints = new List<Vector3>(throwPoints);
			clone.targetPoints = new List<Vector3>(targetPoints);
			clone.turnPoints = new List<Vector3>(turnPoints);
			clone.exitPoint = PosClone (this.exitPoint);
			return clone;
		}
		#endregion
	}


	[SerializeField]
	private GameObject _Ball;
	[SerializeField]
	private GameObject _SuccessBallPool;
	[SerializeField]
	private GameObject _FailedBallPool;

	private int used = 0;		//	ビットフィールド
	private int useCount = 0;

	private CharacterState_Decoparts_Battledore[] charas;

	public float playingTime = 20f;
	public float waitTimeLimit = 10f;
	public float waitActionInterval = 0.5f;

	public float ballSpeed;
	public float succeedThrowRate = 0.4f;
	public float succeedGladRate = 0.5f;
	public float failedAngryRate = 0.5f;
	public float timeScale = 1f;		//	再生速度

	public Vector3 handOffset;			//	羽根つきの位置
	public Vector3 ballOffset;			//	ボールの位置

	public Vector3 maxBallHeight;		//	ボールの最大標高
	public Vector3 minBallHeight;		//	ボールの最小標高

	public Transform m_BallTarget;


	[SerializeField]
	private List<RoutineParam> paramList;

	bool Busy { get; set; }

	public override Vector3[] GetEntryPoints () {
		return RevisionTurn( paramList.Select( x => x.entryPoint ).ToArray() );
	}
	public override bool IsBusy ()
	{
		return used != 0;
	}
	public override bool IsAllBusy ()
	{
		// Builds a mask with one bit per slot. With two slots, (1 << 2) - 1 is binary 11, and both
		// bits must be set for the game to be fully busy.
		var flags = (1 << paramList.Count) - 1;
		return (used & flags) == flags;
	}
	public override bool IsBusyByEntryPoint (int entryPointIndex)
	{
		return (used & (1 << entryPointIndex)) != 0;
	}
	public override bool IsPlayingAnimation ()
	{
		return IsBusy ();
	}
	
	protected override void Awake ()
	{
		base.Awake ();
		charas = new CharacterState_Decoparts_Battledore[paramList.Count];
		used = 0;
		useCount = 0;
		Busy = false;
	}

	/// <summary>
	/// Clears only this param's bit and empties its seat, so IsUsable can claim that slot again.
	/// </summary>
	public void Finish( RoutineParam param )
	{
		used &= ~param.useMask;
		charas [param.index] = null;
		--useCount;
		Busy = false;
	}

	public void Assign( CharacterState_Decoparts_Battledore chara, RoutineParam param )
	{
		charas [param.index] = chara;
	}

	/// <summary>
	/// Clears the seat only while it still holds this character, so a Release from a character who
	/// no longer occupies the seat leaves the current occupant in place.
	/// </summary>
	public void Release( CharacterState_Decoparts_Battledore chara, RoutineParam param )
	{
		var index = param.index;
		if (charas [index] == chara) {
			charas [param.index] = null;
		}
	}

	public CharacterState_Decoparts_Battledore GetEnemy( RoutineParam param )
	{
		var index = param.index;
		// Assumes two seats, so index 0 faces index 1 and index 1 faces index 0; the result is
		// null until the opponent has been assigned.
		return charas [1 - index];
	}

	public GameObject GenerateSuccessBall()
	{
		GameObject ball = GameObject.Instantiate (_Ball) as GameObject;
		ball.gameObject.layer = LAYER_ID;
		// Strips the suffix Unity appends to instantiated copies, so the ball keeps the prefab's
		// name.
		ball.transform.name = ball.transform.name.Replace ("(Clone)", string.Empty);
		ball.transform.parent = _SuccessBallPool.transform;
		ball.transform.localPosition = Vector3.zero;
		ball.transform.localScale = Vector3.one;
		return ball;
	}

	public GameObject GenerateFailedBall()
	{
		GameObject ball = GameObject.Instantiate (_Ball) as GameObject;
		ball.gameObject.layer = LAYER_ID;
		ball.transform.name = ball.transform.name.Replace ("(Clone)", string.Empty);
		ball.transform.parent = _FailedBallPool.transform;
		ball.transform.localPosition = Vector3.zero;
		ball.transform.localScale = Vector3.one;
		return ball;
	}

	public Vector3 GetThrowPosition( RoutineParam param){
		return param.throwPoints [UnityEngine.Random.Range (0, param.throwPoints.Count)];
	}

	/// <summary>
	/// Target points are left untransformed in IsUsable; only RevisionTurn is applied to them here,
	/// at pick time.
	/// </summary>
	public Vector3 GetTargetPosition( RoutineParam param){
		return RevisionTurn (param.targetPoints [UnityEngine.Random.Range (0, param.targetPoints.Count)]);
	}

	protected override DecopartsManager.Param IsUsable (Character chara)
	{
		Vector3 charaPoint = chara.transform.localPosition - this.transform.localPosition;
		for (int i = 0; i < paramList.Count; ++i) {
			var useFlag = (1 << i);			//	ビットマスクを作る
			if ((used & useFlag) != 0) {	//	ビットマスクを使って使用判定
				continue;
			}
			Vector3 entributePoint = RevisionTurn (paramList[i].entryPoint);
			// Slots are tried in list order, so when several free entry points are in range, the
			// lowest index wins.
			if ((entributePoint - charaPoint).sqrMagnitude <= ENTRY_DISTANCE_LIMIT_SQR) {
				RoutineParam param = (RoutineParam)paramList [i].Clone();
				param.entryPoint = TransformPoint (param.entryPoint);
				param.throwPoints = TransformPointList (param.throwPoints);
				param.turnPoints = TransformPointList (param.turnPoints);
				param.exitPoint = TransformPoint (param.exitPoint);
				param.useMask = useFlag;
				used |= useFlag;
				return CreateParam (CharacterState.Decoparts_Battledore, param);
			}
		}
		return null;
	}
}
