/*
 * Lets characters claim entry routes of a maze decoration, one per element of paramList, with bit
 * i of m_Used marking paramList[i] as taken. IsUsable picks the first free route whose entry point
 * is close enough. It deep-copies that route and converts its points with TransformPoint, leaving
 * paramList unchanged. Finish releases the bit and lowers m_UseCount. The bell methods act only
 * when the Animation reference and both clip names are set.
 */
using System.Collections.Generic;
using UnityEngine;

public class HugeMaze : DecopartsManager
{
	[System.Serializable]
	public class ActionParam : System.ICloneable
	{
		//Exitの場合は(0,0,0)にしておけば良い
		public Vector3 p;

		//移動中のモーションステータス
		public CharaAnime anime;

		//顔を前にするか
		public bool isFront;

		//顔を右にするか
		public bool isRight;

		//モーションステータスを維持するために待つかどうか
		public bool isStay;

		//ジャンプするかどうか
		public bool isJump;

		//キャラクターが消えていく状態で移動するかどうか
		public bool isEnd;

		//キャラクターの回転角度
		public float charaRotate;

		//移動速度の最大幅
		public float speed = 1.0f;

		//移動速度スピード変動幅
		public float actionRate = 1.0f;

		//移動回数
		public int actionCount = 1;

		public object Clone()
		{
			return this.MemberwiseClone();
		}
	}

	[System.Serializable]
	public class RoutineParam : System.ICloneable
	{
		//初めに飛び込む場所 Entry
		public Vector3 entryPoint;

		//真っ黒になる位置
		public Vector3 endPoint;

		//次の場所へはじき出される位置
		public Vector3 exitPoint;

		public List<ActionParam> actions;

		public int index = 0;

		public int useMask;

		/// <summary>
		/// Clones each element so converting p for one claim does not alter the entries stored in
		/// paramList.
		/// </summary>
		private static ActionParam[] ActionClone(ActionParam[] actions)
		{
			ActionParam[] clones = new ActionParam[actions.Length];
			for (int i = 0; i < clones.Length; i++)
				clones[i] = (ActionParam)actions[i].Clone();
			return clones;
		}

		private static Vector3 PosClone(Vector3 pos)
		{
			return new Vector3(pos.x, pos.y, pos.z);
		}

		/// <summary>
		/// Builds a new list of cloned actions, because the memberwise copy alone would share
		/// paramList's list and _NormalizeActionParams would rewrite the stored actions.
		/// </summary>
		public object Clone()
		{
			RoutineParam c = (RoutineParam)this.MemberwiseClone();
			c.entryPoint = PosClone(this.entryPoint);
			c.endPoint = PosClone(this.endPoint);
			c.exitPoint = PosClone(this.exitPoint);
			c.actions = new List<ActionParam>(ActionClone(this.actions.ToArray()));
			return c;
		}
	}

	public enum MoveState
	{
		WAIT,
		ACTION,
		FINISH,
		ABORT
	}

	/// <summary>
	/// Bit mask of claimed routes, set in IsUsable and cleared in Finish alongside m_UseCount.
	/// </summary>
	private int m_Used;
	private int m_UseCount;

	[SerializeField]
	public HugeMaze.RoutineParam[] paramList;

	[SerializeField]
	private string beginAnimName = string.Empty;

	[SerializeField]
	private string endAnimName = string.Empty;

	[SerializeField]
	private Animation bellAnimation = null;

	public override Vector3[] GetEntryPoints()
	{
		List<Vector3> poses = new List<Vector3>();
		for (int i = 0; i < this.paramList.Length; i++)
		{
			poses.Add(this.paramList[i].entryPoint);
		}

		return this.RevisionTurn(poses.ToArray());
	}

	public override bool IsBusy()
	{
		return m_Used != 0;
	}

	public override bool IsAllBusy()
	{
		// All bits for paramList must be set: 3 routes need m_Used == 0b111 = 7.
		return m_Used == (1 << this.paramList.Length) - 1;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return ((1 << entryPointIndex) & m_Used) != 0;
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	protected override void Awake()
	{
		base.Awake();
		m_UseCount = 0;
	}

	public void Finish(int useFlag)
	{
		m_UseCount--;
		m_Used &= ~(useFlag);
	}

	/// <summary>
	/// True once the count reaches the route count, e.g. 3 claims with 3 routes.
	/// </summary>
	private bool _Full()
	{
		return m_UseCount > (this.paramList.Length - 1);
	}

	public void PlayBellAnimation()
	{
		// Both names are required even though each method plays only one of them.
		if (this.bellAnimation == null || this.beginAnimName == string.Empty || this.endAnimName == string.Empty)
		{
			return;
		}

		this.bellAnimation.Stop();
		this.bellAnimation.Play(beginAnimName);
	}

	public void StopBellAnimation()
	{
		if (this.bellAnimation == null || this.beginAnimName == string.Empty || this.endAnimName == string.Empty)
		{
			return;
		}

		this.bellAnimation.Stop();
		this.bellAnimation.Play(endAnimName);
	}

	protected override Param IsUsable(Character chara)
	{

		Vector3 relativelyPosition = chara.transform.localPosition - this.transform.localPosition;

		for (int idx = 0; idx < this.paramList.Length; ++idx)
		{
			Vector3 convertedEntryPoint = this.RevisionTurn(this.paramList[idx].entryPoint);

			int useFlag = 1 << idx;
			if ((useFlag & m_Used) != 0)
			{
				continue;
			}

			float sqrDist = (convertedEntryPoint - relativelyPosition).sqrMagnitude;
			if (sqrDist > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			// The clone is taken before any transform, so paramList keeps its untransformed points
			// for later claims.
			RoutineParam rp = (RoutineParam)this.paramList[idx].Clone();
			m_Used |= useFlag;

			rp.entryPoint = this.TransformPoint(rp.entryPoint);
			rp.endPoint = this.TransformPoint(rp.endPoint);
			rp.exitPoint = this.TransformPoint(rp.exitPoint);
			rp.useMask = useFlag;
			// ToArray copies only references, so transforming the array elements updates the
			// cloned actions held in rp.actions.
			_NormalizeActionParams(rp.actions.ToArray());
			m_UseCount++;

			return CreateParam(CharacterState.Decoparts_HugeMaze, rp);
		}
		return null;
	}

	private void _NormalizeActionParams(ActionParam[] actions)
	{
		for (int i = 0; i < actions.Length; ++i)
		{
			actions[i].p = this.TransformPoint(actions[i].p);
		}
	}

	private void _NormalizePositions(Vector3 pos)
	{
		pos = this.TransformPoint(pos);
	}

	private void _NormalizePositions(List<Vector3> poses)
	{
		for (int i = 0; i < poses.Count; ++i)
		{
			poses[i] = this.TransformPoint(poses[i]);
		}
	}
}
