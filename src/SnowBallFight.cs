/*
 * Pairs characters by slot, so slots 0 and 1 face each other, as do 2 and 3. IsUsable claims a
 * free slot near the character by setting its bit in used and returns a converted clone of that
 * slot's template. Assign and Release record which state object holds each slot so GetEnemy can
 * find the opponent, and Finish frees the slot. The Generate methods make balls under the success
 * or failure pool, and GetThrowPosition and GetTargetPosition pick random points.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class SnowBallFight : DecopartsManager {

	private const int LAYER_ID = 8;
	public enum SnowBallFightState {
		NONE,
		NOT_EXIST_ENEMY,
		WAIT,
		PLAYING,
		FINISH,
		ABORT,
	}
	
	[System.Serializable]
	public class RoutineParam : ICloneable {
		public Vector3 entryPoint;
		public List<Vector3> throwPoints;
		public List<Vector3> targetPoints;
		public List<Vector3> turnPoints;
		public Vector3 exitPoint;
		public bool isFront;
		public int index;
		public int useMask;

		private static Vector3 PosClone(Vector3 pos)
		{
			return new Vector3(pos.x, pos.y, pos.z);
		}

		public object Clone()
		{
			var copy = (RoutineParam)MemberwiseClone();
			copy.entryPoint = PosClone(entryPoint);
			copy.throwPoints = new List<Vector3>(throwPoints);
			copy.targetPoints = new List<Vector3>(targetPoints);
			copy.turnPoints = new List<Vector3>(turnPoints);
			copy.exitPoint = PosClone(exitPoint);
			return copy;
		}
	}

	[SerializeField]
	private GameObject				_Ball;
	[SerializeField]
	private GameObject				_SuccessBallPool;
	[SerializeField]
	private GameObject				_FailedBallPool;
	
	/// <summary>
	/// Bit i is set while slot i of paramList is claimed.
	/// </summary>
	private int						used;
	private int						useCount;
	
	/// <summary>
	/// State object holding each slot, indexed like paramList; null while the slot is empty.
	/// </summary>
	private CharacterState_Decoparts_SnowBallFight[] charas;
	
	private bool Busy { get; set; }
	
	//パラメーター
	[SerializeField]
	public float					ballSpeed;
	[SerializeField]
	public float					playingTime			= 20f;
	[SerializeField]
	public float					waitTimeLimit		= 10f;
	[SerializeField]
	public float					waitActionInterval	= 0.5f;
	[SerializeField]
	public float					succeedThrowRate	= 0.4f;
	[SerializeField]
	public float					succeedGladRate		= 0.5f;
	[SerializeField]
	public float					failedAngryRate		= 0.5f;
	[SerializeField]
	public float					timeScale			= 1f;
	[SerializeField]
	public Vector3					handOffset;
	[SerializeField]
	public Vector3					maxBallHeight;
	[SerializeField]
	public Vector3					minBallHeight;
	public Transform				m_BallTarget;
	
	// データ
	[SerializeField]
	private List<RoutineParam>		paramList;
	
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn((from x in paramList select x.entryPoint).ToArray());
	}

	public override bool IsBusy()
	{
		// どちらの場所が使われてるか？
		return used != 0;
	}
	
	public override bool IsAllBusy()
	{
		// Every slot bit set: with 4 slots the mask is 15, binary 1111.
		int allMask = (1 << paramList.Count) - 1;
		return (used & allMask) == allMask;
	}
	
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		var bit = 1 << entryPointIndex;
		return (used & bit) != 0;
	}
	
	public override bool IsPlayingAnimation() {
		return IsBusy();
	}
	
	protected override void Awake() {
		base.Awake();
		// 雪合戦分初期化
		charas = new CharacterState_Decoparts_SnowBallFight[paramList.Count];
		used = 0;
		useCount = 0;
		Busy = false;
	}
	
	public void Finish(RoutineParam param)
	{
		// 使われてる場所を EXCLUSIVE FLAG を使って解除
		used &= ~param.useMask;
		charas[param.index] = null;
		useCount--;
		Busy = false;
	}

	public void Assign(CharacterState_Decoparts_SnowBallFight chara, RoutineParam param)
	{
		int index = param.index;
		charas[index] = chara;
	}
	
	public void Release(CharacterState_Decoparts_SnowBallFight chara, RoutineParam param)
	{
		int index = param.index;
		// Clears only if the slot still holds this state, so a late release from an earlier
		// occupant does not drop a newer one.
		if(charas[index] == chara)
			charas[index] = null;
	}
	
	public CharacterState_Decoparts_SnowBallFight GetEnemy(RoutineParam param)
	{
		int index = param.index;
		// Even slots pair with the next slot and odd slots with the previous one: index 2 gives 3
		// and index 3 gives 2; null comes back while the opponent slot is empty.
		if(index % 2 == 0)
		{
			return charas[index + 1];
		}
		else
		{
			return charas[index - 1];
		}
	}
	
	public GameObject GenerateSuccessBall()
	{
		var ballObj = GameObject.Instantiate(_Ball);
		ballObj.gameObject.layer = LAYER_ID;
		// Instantiate appends (Clone) to the name; stripping it keeps the prefab's name.
		ballObj.transform.name = ballObj.transform.name.Replace("(Clone)", string.Empty);
		ballObj.transform.parent = _SuccessBallPool.transform;
		ballObj.transform.localPosition = Vector3.zero;
		ballObj.transform.localScale = Vector3.one;
		return ballObj;
	}

	public GameObject GenerateFailedBall()
	{
		var ballObj = GameObject.Instantiate(_Ball);
		ballObj.gameObject.layer = LAYER_ID;
		ballObj.transform.name = ballObj.transform.name.Replace("(Clone)", string.Empty);
		ballObj.transform.parent = _FailedBallPool.transform;
		ballObj.transform.localPosition = Vector3.zero;
		ballObj.transform.localScale = Vector3.one;
		return ballObj;
	}
	
	public Vector3 GetThrowPosition(RoutineParam param)
	{
		// Random.Range with int bounds excludes Count, so any stored point may be picked, and the
		// list must not be empty; throw points were already converted in IsUsable and are returned
		// as stored.
		return param.throwPoints[UnityEngine.Random.Range(0, param.throwPoints.Count)];
	}
	
	public Vector3 GetTargetPosition(RoutineParam param)
	{
		// Target points are not converted in IsUsable, so they are turned here on every read.
		return RevisionTurn(param.targetPoints[UnityEngine.Random.Range(0, param.targetPoints.Count)]);
	}
	
	protected override Param IsUsable(Character chara) 
	{
		var charaPos = chara.transform.localPosition - transform.localPosition;
		for(int i = 0; i < paramList.Count; i++)
		{
			var bit = 1 << i;
			if((used & bit) != 0)
			{
				continue;
			}
			
			var entryPoint = RevisionTurn(paramList[i].entryPoint);
			if((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			// Working on a clone keeps the template's points in authoring space for the next
			// claim; p.index comes from the template and must equal i for charas and GetEnemy to
			// match.
			var p = (RoutineParam)paramList[i].Clone();
			
			p.entryPoint	= TransformPoint(p.entryPoint);
			p.throwPoints	= TransformPointList(p.throwPoints);
			p.turnPoints	= TransformPointList(p.turnPoints);
			p.exitPoint		= TransformPoint(p.exitPoint);
			
			// useMask lets Finish clear exactly this slot's bit.
			p.useMask		= bit;
			used |= bit;
			
			return CreateParam(CharacterState.Decoparts_SnowBallFight, p);
		}
		return null;
	}
}
