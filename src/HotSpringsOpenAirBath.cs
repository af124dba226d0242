/*
 * Hands out bathing slots to nearby characters. Each entry in paramList is one slot, tracked by
 * its own bit in m_Used and counted in m_UseCount. IsUsable claims the first free slot whose
 * turned entry point lies within ENTRY_DISTANCE_LIMIT_SQR of the character. It deep-copies that
 * slot's RoutineParam, converts its points and action positions with TransformPoint, and returns
 * it through CreateParam with the slot's bit stored in useMask. Finish releases a slot when given
 * that mask, and the bell, particle and sound helpers are separate effects.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 露天風呂（熱源設備）
/// </summary>
public class HotSpringsOpenAirBath : DecopartsManager
{

	#region definition

	/// <summary>
	/// 動作状態.
	/// </summary>
	public enum MoveState
	{
		WAIT = 0,   ///< 待機. 入場待ち.
		ACTION,     ///< 行動中.
		FINISH,     ///< 終了.
		ABORT       ///< 中止.
	}

	#endregion

	#region fields

	/// <summary>
	/// 入場点から土台に入った際のモーション情報.
	/// </summary>
	[System.Serializable]
	public class ActionParam : System.ICloneable
	{
		public Vector3 p;           ///< 位置座標.
		public CharaAnime anime;    ///< モーションインデックス.
		public bool isFront;        ///< キャラクターの正面を向くフラグ.
		public bool isRight;        ///< キャラの右の移動に相当するフラグ
		public bool isStay;			///< 位置を固定するフラグ
		public bool isJump;			///< ジャンプフラグ
		public bool isSplashBegin;  ///< ジャンプ着水開始フラグ
		public bool isSplashEnd;    ///< ジャンプ着水終了フラグ
		public bool isEnd;          ///< 土台入場終了フラグ
		public float charaRotate;   ///< アクション内で指定した方向に踵が向くように回転を補正するフラグ

		public float speed = 1.0f;	///< 移動速度
		public float actionRate = 1.0f;	///< モーションを変えた後、何％の時間待ってからアクションをするかのフラグ（1.0fでモーション途中で行動変化、0.0fでモーション末尾）
		public int actionCount = 1;	///< このアクションの回数

		/// <summary>
		/// Clone this instance.
		/// </summary>
		public object Clone()
		{
			// Fields are copied member by member, so rewriting p on the copy leaves the template
			// in paramList unchanged.
			return MemberwiseClone();
		}
	}


	/// <summary>
	/// 専用設備動作実行時に登録するパラメータ.
	/// </summary>
	[System.Serializable]
	public class RoutineParam : System.ICloneable
	{
		public Vector3 entryPoint;          ///< 入場点.
		public Vector3 endPoint;            ///< 出口点.
		public Vector3 exitPoint;           ///< 再配置点.
		public List<ActionParam> actions;   ///< 動作パラメータ配列.
		public int index;	///< 登録インデックス
		public int useMask;	///< 利用マスク

		public RoutineParam() {}

		private static ActionParam[] ActionClone(ActionParam[] actions)
    	{
			// Returns a new array of the same length whose elements are separate copies made by
			// ActionParam.Clone.
			ActionParam[] ret = new ActionParam[ actions.Length ];
			for( int i = 0; i < ret.Length; ++i )
			{
				ret[i] = (ActionParam)actions[i].Clone();
			}
			return ret;
		}

		private static Vector3 PosClone(Vector3 pos)
		{
			return new Vector3(pos.x, pos.y, pos.z);
		}

		public object Clone()
		{
			// MemberwiseClone carries over index and useMask. The actions list is then rebuilt
			// from cloned ActionParam objects so that IsUsable can rewrite action positions
			// without touching the serialized template. A null actions list throws here.
			RoutineParam param = (RoutineParam)MemberwiseClone();
			param.entryPoint = PosClone(entryPoint);
			param.endPoint = PosClone(endPoint);
			param.exitPoint = PosClone(exitPoint);
			param.actions = new List<ActionParam>(ActionClone(actions.ToArray()));
			return param;
		}
	}

	/// <summary>
    /// 使用済みフラグを直接変更する
    /// </summary>
    public void Finish(int useFlag)
    {
		// Expects the mask from RoutineParam.useMask: m_Used 3 and useFlag 2 leave m_Used 1 and
		// one fewer counted use. The count drops on every call, so each claimed slot should be
		// finished exactly once.
		m_UseCount--;
		m_Used &= ~useFlag;
	}

    private bool _Full()
    {
		// True once m_UseCount reaches the slot count, for example 3 uses with 3 slots.
		return m_UseCount > paramList.Length - 1;
    }

    #endregion

    /// <summary>
    /// Bit i set means paramList[i] is in use.
    /// </summary>
    private int m_Used;

    /// <summary>
    /// Number of slots currently claimed; raised in IsUsable and lowered in Finish.
    /// </summary>
    private int m_UseCount;

	[SerializeField]
	private Animation bellAnimation;

	[SerializeField]
	private Renderer decoRenderer;

	[SerializeField]
	private string beginAnimName = string.Empty;
	
	[SerializeField]
	private string endAnimName = string.Empty;

	[SerializeField]
	private GameObject particle;

	[SerializeField]
	public int minTermCount = 2;
	[SerializeField]
	public int maxTermCount = 5;
	[SerializeField]
	public int minJumpCount = 3;
	[SerializeField]
	public int maxJumpCount = 5;

	[SerializeField]
	public RoutineParam[] paramList;

	public override Vector3[] GetEntryPoints()
	{
		List<Vector3> entryPoints = new List<Vector3>();
		for( int i = 0; i < paramList.Length; ++i )
		{
			entryPoints.Add(paramList[i].entryPoint);
		}

		// Order matches paramList, so array index i corresponds to bit i tested by
		// IsBusyByEntryPoint.
		return RevisionTurn(entryPoints.ToArray());
	}

	/// <summary>
	/// 使用中.
	/// </summary>
	public override bool IsBusy()
	{
		return !( m_Used == 0 );
	}

	/// <summary>
	/// Determines whether this instance is all busy.
	/// </summary>
	/// <returns><c>true</c> if this instance is all busy; otherwise, <c>false</c>.</returns>
	public override bool IsAllBusy()
	{
		// Every slot's bit is set; with 3 slots that is binary 111, which is 7.
		return m_Used == ((1 << paramList.Length)-1);
    }

    /// <summary>
    /// Determines whether this instance is busy the specified entryPointIndex.
    /// </summary>
    /// <returns><c>true</c> if this instance is busy the specified entryPointIndex; otherwise, <c>false</c>.</returns>
    /// <param name="entryPointIndex">Entry point index.</param>
    public override  bool IsBusyByEntryPoint( int entryPointIndex )
    {
		// Shift binds tighter than &, so this tests bit entryPointIndex of m_Used.
		return !(( 1 << entryPointIndex & m_Used ) == 0);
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

	public void PlayBellAnimation()
	{
		// Both clip names must be set, even though only the begin clip is played here.
		if( bellAnimation == null || beginAnimName == string.Empty || endAnimName == string.Empty )
			return;

		bellAnimation.Stop();
		bellAnimation.Play(beginAnimName);
	}

	public void StopBellAnimation()
	{
		if( bellAnimation == null || beginAnimName == string.Empty || endAnimName == string.Empty )
			return;

		bellAnimation.Stop();
		bellAnimation.Play(endAnimName);
	}

	public void CreateParticle( Vector3 pos )
	{
		// No particle or sound is produced while the decoration's renderer is not visible to any
		// camera.
		if( !decoRenderer.isVisible )
			return;

		var obj = GameObject.Instantiate(particle);
		obj.SetParent( this.transform );

		// Position is assigned in world space after parenting, so pos is taken as a world
		// position.
		obj.transform.position = pos;

		var localPos = obj.transform.localPosition;

		obj.transform.localPosition = new Vector3(localPos.x, localPos.y, localPos.z);

		obj.SetActive( true );

		SoundManager.GetInstance().Play( SoundManager.SE.Ripple );
	}


    /// <summary>
    /// Determines whether this instance is usable the specified chara.
    /// </summary>
    /// <returns>The usable.</returns>
    /// <param name="chara">Chara.</param>
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
		// Character offset from the bath, compared below against entry points passed through
		// RevisionTurn.
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
        for (int i = 0; i < paramList.Length; ++i)
        {
            Vector3 entryPoint = RevisionTurn(paramList[i].entryPoint);

            var useFlag = (1 << i);

            // Claimed slots are skipped, so two characters never hold the same slot at once.
            if ((useFlag & m_Used) != 0)
                continue;

			// 対象地点と近いか.
			if ((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
				continue;

            // Cloned so the conversions below change only this use's copy and not the serialized
            // template.
            RoutineParam param = (RoutineParam)paramList[i].Clone();
            // Example: with slot 0 busy (m_Used 1) and slot 1 in range, useFlag is 2, m_Used
            // becomes 3 and m_UseCount becomes 2.
            m_Used |= useFlag;

            param.entryPoint = TransformPoint(param.entryPoint);
            param.endPoint = TransformPoint(param.endPoint);
            param.exitPoint = TransformPoint(param.exitPoint);

			param.useMask = useFlag;
			// ToArray makes a new array, but its elements are the same ActionParam objects held in
			// param.actions, so the positions are rewritten in the list handed to the caller.
			_NormalizeActionParams(param.actions.ToArray());

			++m_UseCount;

            return CreateParam(CharacterState.Decoparts_HotSpringsOpenAirBath, param);
        }
        // Null when every free slot is out of range or all slots are taken.
        return null;
    }

	private void _NormalizeActionParams(ActionParam[] actions)
	{
		for( int i = 0; i < actions.Length; ++i )
		{
			actions[i].p = TransformPoint(actions[i].p);
		}
    }

	private void _NormalizePositions(Vector3 pos)
	{
		pos = TransformPoint(pos);
	}

	private void _NormalizePositions(List<Vector3> poses)
	{
		for( int i = 0; i < poses.Count; ++i )
		{
			// Rewrites each element in place through the list indexer.
			poses[i] = TransformPoint(poses[i]);
		}
	}
}
