/*
 * Runs an event reward decoration that takes one character at a time at a single entry point, and
 * only while the reward state from PenguinEventUtil is LEVEL5. Update watches that state and, on
 * the frame LEVEL4 or LEVEL5 is entered, replays reset and show clips on the penguin Animation
 * lists. IsUsable hands an entering character an EventBreedPenguin_Free param and Finish frees the
 * building. GetNextAction draws actions from a weighted table built from m_ParamList, and
 * GetActionParam returns cloned per-action settings.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DecopartsUtil;
using System.Text;


public class PenguinEventReward : DecopartsManager {

	[SerializeField]
	public Vector3 m_EntryPoint;//左の入口			//★表示に必要行動開始側のポイント

	/// <summary>
	/// Single occupancy flag: IsUsable sets it, and Finish and Initialize clear it.
	/// </summary>
	bool m_IsUsing;

	/// <summary>
	/// State seen on the previous Update, used to detect the frame a state is entered.
	/// </summary>
	PenguinEventUtil.STATE m_PrevState;
	/// <summary>
	/// Read fresh on every access, so it can differ between two checks in one frame.
	/// </summary>
	PenguinEventUtil.STATE m_NowState{
		get {
			return PenguinEventUtil.GetRewardState();
		}
	}

	private PenguinEventUtil.STATE LEVEL4 {get{ return PenguinEventUtil.STATE.LEVEL4;}}
	private PenguinEventUtil.STATE LEVEL5 {get{ return PenguinEventUtil.STATE.LEVEL5;}}

	/// <summary>
	/// PUSH and JUMP double as indexes into m_ActionParamList.
	/// </summary>
	public enum ACTION_TYPE{
		NONE = -2,
		WAIT = -1,
		PUSH = 0,
		JUMP = 1,
		MAX = 2,
	}

	[Serializable]
	public class RoutineParam {
		/// <summary>
		/// Number of slots this action gets in the weighted table; values 60 and 40 choose the two
		/// actions in a 60:40 ratio.
		/// </summary>
		public int actionPercent;
		public ACTION_TYPE actionType;
	}

	[ SerializeField ] public float m_HipDanceTime;
	[ SerializeField ] private List<RoutineParam> m_ParamList;

	[Serializable]
	public class ActionParam : ICloneable {
		public ACTION_TYPE actionType;
		public List<Vector3> actionPointList;//アクションポイント場所アニメ指定する
		public float minActionTime;
		public float maxActionTime;

		private static Vector3 PosClone(Vector3 pos)
		{
			return new Vector3(pos.x, pos.y, pos.z);
		}

		/// <summary>
		/// Gives the clone its own point list, so callers can change or transform positions without
		/// touching the serialized entry.
		/// </summary>
		public object Clone()
		{
			ActionParam act = (ActionParam)MemberwiseClone();
			//今回はクローンのフィールドは参照型の場合はディープコピー
			act.actionPointList = new List<Vector3>();
			foreach (Vector3 pos  in actionPointList) {
				act.actionPointList.Add (PosClone (pos));
			}
			return act;
		}
	}

	[ SerializeField ] public List<ActionParam> m_ActionParamList;//アクションタイプ

	/// <summary>
	/// Maps slot number to action. It is filled on the first GetNextAction call and never rebuilt,
	/// so later changes to m_ParamList are not seen.
	/// </summary>
	private Dictionary<int, ACTION_TYPE> m_CachedActionPer;


	[ SerializeField ] private List<UnityEngine.Animation> m_PenguinWaits = new List<UnityEngine.Animation>();
	[ SerializeField ] private List<UnityEngine.Animation> m_PenguinWorks = new List<UnityEngine.Animation>();

	[ SerializeField ] private List<UnityEngine.Animation> m_PenguinPushable = new List<UnityEngine.Animation>();

	[ SerializeField ] private List<UnityEngine.Animation> m_PenguinJumpable = new List<UnityEngine.Animation>();


	/// <summary>
	/// Offers no entry point while occupied or outside LEVEL5.
	/// </summary>
	public override Vector3[] GetEntryPoints()
	{
		//プレイヤー側の角度で回転した位置
		if (m_IsUsing) { return null; }

		if (m_NowState != LEVEL5) { return null; }

		return RevisionTurn(new Vector3[]{m_EntryPoint});
	}

	public Vector3 GetEntryPoint()
	{
		return TransformPoint(m_EntryPoint);
	}

	public ObjectManager GetObjectManager()
	{
		return objManager;
	}

	public override bool IsBusy()
	{
		return m_IsUsing;
	}

	public override bool IsAllBusy()
	{
		return IsBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return IsBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish()
	{
		m_IsUsing = false;
	}

	protected override void Awake()
	{
		base.Awake();
		Initialize();
	}

	protected override void Update()
	{
		base.Update();

		// Initialize runs every frame while the object manager reports not fixed, which also keeps
		// m_IsUsing cleared for that time.
		if (objManager != null && !objManager.IsFixed())
		{
			Initialize();
		}

		// Rising-edge checks: these hold only on the first frame of a new state, because
		// m_PrevState is updated at the end.
		if (m_PrevState != LEVEL5 && m_NowState == LEVEL5)
		{
			ObjectReset();
			PenguinSpriteWorkFastShow();

		}

		if (m_PrevState != LEVEL4 && m_NowState == LEVEL4)
		{
			ObjectReset();
		}

		m_PrevState = m_NowState;
	}

	protected override void OnChangePosition()
	{
		Initialize();
	}

	protected override void OnChangeTurn()
	{
		Initialize();
	}
	
	private void Initialize ()
	{
		m_IsUsing = false;

		ObjectReset();
	}

	/// <summary>
	/// 接触のバリデーション
	/// あたってたらパラメータ作ってキャラに渡して ここだけ変わります
	/// </summary>
	protected override Param IsUsable(Character chara)
	{
		//物置の使用数オーバー
		if (IsAllBusy())
		{
			return null;
		}

		if (m_NowState != LEVEL5)
		{
			return null;
		}

		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;

		Vector3 entryPoint = RevisionTurn(m_EntryPoint);
		if ((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
		{
			return null;
		}

		// Claimed before returning, so a second character in the same frame is refused until
		// Finish releases it.
		m_IsUsing = true;

		DecopartsManager.Param param;
		param = new DecopartsManager.Param(this , this, CharacterState.EventBreedPenguin_Free);

		param = CreateParam( CharacterState.EventBreedPenguin_Free, param );

		return param;
	}

	private void _NormalizePositions(Vector3 pos)
	{
		pos = TransformPoint(pos);
	}

	/// <summary>
	/// Writes back through the indexer, because Vector3 is a struct and changing a loop copy would
	/// leave the list unchanged.
	/// </summary>
	private void _NormalizePositions(List<Vector3> poses)
	{
		for (var i = 0; i < poses.Count; i++)
		{
			poses[i] = TransformPoint(poses[i]);
		}
	}

	public override bool IsAnimationEnable()
	{
		return !IsBusy();
	}

	/// <summary>
	/// 城が揺れる動き
	/// </summary>
	public void PlayTapAnimation()
	{
		if (!m_IsUsing && m_NowState == LEVEL5)
		{
			GetComponent<Animation>().Play("DecopartsTap");
		}
	}

	/// <summary>
	/// With PUSH 60 and JUMP 40, keys 0 to 59 hold PUSH and 60 to 99 hold JUMP. With prevActionType
	/// PUSH, the loop rerolls until the index is 60 or more and returns JUMP. An empty m_ParamList
	/// leaves the table empty, and prevActionType comes back.
	/// </summary>
	public ACTION_TYPE GetNextAction(ACTION_TYPE prevActionType) {
		if(m_CachedActionPer == null)
		{
			m_CachedActionPer = new Dictionary<int , ACTION_TYPE>();

			int totalIndex = 0;

			m_ParamList.ForEach((o) =>
			{
				for (var i = 0; i < o.actionPercent; i++)
				{
					m_CachedActionPer.Add(totalIndex, o.actionType);
					totalIndex++;
				}
			});
		}

		var randIndex = 0;
		bool hasOther = false;
		// Scans first, so the reroll loop below is entered only when it can end.
		foreach (var type in m_CachedActionPer.Values)
		{
			if (type != prevActionType) { hasOther = true; break; }
		}
		// Loops again until the result differs from prevActionType. If no slot holds another type,
		// prevActionType is returned.
		if (!hasOther)
		{
			return prevActionType;
		}
		do
		{
			randIndex = UnityEngine.Random.Range(0, m_CachedActionPer.Count);
		}
		while (m_CachedActionPer[randIndex] == prevActionType);

		return m_CachedActionPer[randIndex];
	}

	/// <summary>
	/// The sprite and position resets run for every state. LEVEL4 then leaves all penguins in their
	/// reset pose, LEVEL5 shows the working set, and any other state shows the waiting set.
	/// </summary>
	public void ObjectReset() {
		PenguinSpriteReset();
		PenguinPosReset();
		if(m_NowState == LEVEL4)
		{
			//レベル4は HIDE

		}
		else if(m_NowState == LEVEL5)
		{
			PenguinSpriteWorkFastShow();
			return;
		}
		else
		{
			//レベル3は 今回はない
			PenguinSpriteWaitFastShow();
		}
	}

	/// <summary>
	/// The enum value is the list index, so m_ActionParamList must hold PUSH at 0 and JUMP at 1;
	/// WAIT and NONE have no entry.
	/// </summary>
	public PenguinEventReward.ActionParam GetActionParam(PenguinEventReward.ACTION_TYPE type) {
		return (PenguinEventReward.ActionParam)m_ActionParamList[(int)type].Clone();
	}

	public void PenguinSpriteReset() {
		for(int i = 0 ; i < m_PenguinWaits.Count; i++)
		{
			m_PenguinWaits[i].Play("PENGUINEVENTREWARD_Penguin_Reset");
		}
		for(int i = 0 ; i < m_PenguinWorks.Count; i++)
		{
			m_PenguinWorks[i].Play("PENGUINEVENTREWARD_Penguin_Reset");
		}
	}

	public void PenguinSpriteWorkFastShow() {
		for(int i = 0 ; i < m_PenguinWaits.Count; i++)
		{
			m_PenguinWaits[i].Play("PENGUINEVENTREWARD_Penguin_Reset");
		}
		for(int i = 0 ; i < m_PenguinWorks.Count; i++)
		{
			m_PenguinWorks[i].Play("PENGUINEVENTREWARD_Penguin_Show");
		}
	}

	public void PenguinSpriteWorkShow() {
		for(int i = 0 ; i < m_PenguinWaits.Count; i++)
		{
			m_PenguinWaits[i].Play("PENGUINEVENTREWARD_Penguin_Reset");
		}
		for(int i = 0 ; i < m_PenguinWorks.Count; i++)
		{
			m_PenguinWorks[i].Play("PENGUINEVENTREWARD_Penguin_Appear");
		}
	}

	public void PenguinSpriteWaitFastShow() {
		for(int i = 0 ; i < m_PenguinWaits.Count; i++)
		{
			m_PenguinWaits[i].Play("PENGUINEVENTREWARD_Penguin_Show");
		}
		for(int i = 0 ; i < m_PenguinWorks.Count; i++)
		{
			m_PenguinWorks[i].Play("PENGUINEVENTREWARD_Penguin_Reset");
		}
	}

	public void PenguinSpriteWaitShow() {
		for(int i = 0 ; i < m_PenguinWaits.Count; i++)
		{
			m_PenguinWaits[i].Play("PENGUINEVENTREWARD_Penguin_Appear");
		}
		for(int i = 0 ; i < m_PenguinWorks.Count; i++)
		{
			m_PenguinWorks[i].Play("PENGUINEVENTREWARD_Penguin_Reset");
		}
	}

	/// <summary>
	/// Clip names come from each pushable's object name: an object named X gives
	/// PENGUINEVENTREWARD_Penguin_X_Go, with ___turn appended when the manager has turned. Objects
	/// without that clip are skipped.
	/// </summary>
	public void PenguinPosGoPush() {
		for(int i = 0 ; i < m_PenguinPushable.Count; i++)
		{
			//後ろから前へ押してくるアニメに変更
			var posePattarn = new StringBuilder().Append("PENGUINEVENTREWARD_Penguin_").Append(m_PenguinPushable[i].name).Append("_Go");
			if(objManager.HasTurned)
			{
				posePattarn.Append("___turn");
			}
			var finalpose =  posePattarn.ToString();
			AnimationClip clip = (AnimationClip)m_PenguinPushable[i].GetClip(finalpose);
			if(clip != null)
			{
				m_PenguinPushable[i].Play(finalpose);
			}
		}
	}

	public void PenguinPosBackPush() {
		for(int i = 0 ; i < m_PenguinPushable.Count; i++)
		{
			//後ろから前へ押してくるアニメに変更
			var posePattarn = new StringBuilder().Append("PENGUINEVENTREWARD_Penguin_").Append(m_PenguinPushable[i].name).Append("_Back");
			if(objManager.HasTurned)
			{
				posePattarn.Append("___turn");
			}
			var finalpose =  posePattarn.ToString();
			AnimationClip clip = (AnimationClip)m_PenguinPushable[i].GetClip(finalpose);
			if(clip != null)
			{
				m_PenguinPushable[i].Play(finalpose);
			}
		}
	}

	/// <summary>
	/// Same naming with _Push, and no turned variant.
	/// </summary>
	public void PenguinPosPush() {
		for(int i = 0 ; i < m_PenguinPushable.Count; i++)
		{
			var posePattarn = "PENGUINEVENTREWARD_Penguin_" + m_PenguinPushable[i].name + "_Push";
			var finalpose =  posePattarn;
			AnimationClip clip = (AnimationClip)m_PenguinPushable[i].GetClip(finalpose);
			if(clip != null)
			{
				m_PenguinPushable[i].Play(finalpose);
			}
		}
	}

	public void PenguinRandomJump() {
		StartCoroutine(_PenguinRandomJump());
	}

	/// <summary>
	/// Waits one frame, then draws 7 random indexes and keeps the distinct ones in draw order. At
	/// most 7 penguins jump, never more than the list holds, each started 0.1 seconds after the one
	/// before.
	/// </summary>
	private IEnumerator _PenguinRandomJump()
	{
		yield return null;
		var seeds = new List<int>();
		for (int i = 0; i < 7; i++)
		{
			var seed = UnityEngine.Random.Range(0, m_PenguinJumpable.Count);

			if(!seeds.Contains(seed))
			{
				seeds.Add(seed);
			}
		}

		for (int i = 0; i < seeds.Count; i++)
		{
			m_PenguinJumpable[seeds[i]].Play("PENGUINEVENTREWARD_Penguin_PenPen_Jump");
			yield return new WaitForSeconds(0.1f);
		}

		yield return null;
	}

	/// <summary>
	/// Only working penguins are moved back to their parent's origin; the other lists keep their
	/// positions.
	/// </summary>
	public void PenguinPosReset() {
		for(int i = 0 ; i < m_PenguinWorks.Count; i++)
		{
			m_PenguinWorks[i].transform.localPosition = Vector3.zero;
		}
	}
}
