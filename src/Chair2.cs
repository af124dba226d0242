// --------------------------------------------------
// include
// --------------------------------------------------
using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// チェアー02デコパーツ.
/// </summary>
public class Chair2 : DecopartsManager {
	// --------------------------------------------------
	/// <summary>
	/// ルートに定義される行動の種類.
	/// </summary>
	public enum ActionType {
		IN,			//! デコパーツに入る.
		NUM,		//! ルートパターン数.
	}

	// --------------------------------------------------
	/// <summary>
	/// Chair2 用パラメータ.
	/// </summary>
	public class RoutineParam {
		public Vector3			entryPoint;
		public Vector3			actionPoint;
		public ActionType		actionType;
		public float			timeMin;
		public float			timeMax;
		public int				index;
		public int				useFlag;
		public RouteParam		param;
	}

	[Serializable]
	public class RouteParam {
		public ActionType		type;			//! ルートの種別.
		public Vector3[]		path;			//! ルートの成分.
		public int				index;			//! インデックス
		public Character.DIRECTION	dir;		//! 進行方向
	};

	// --------------------------------------------------
	// const
	// --------------------------------------------------
	/// <summary>
	/// 作用点.
	/// </summary>
	public Vector3[]			entryPoints;

	/// <summary>
	/// ルート過程プリセット.
	/// </summary>
	public RouteParam[]			routeParam;

	/// <summary>
	/// 使用したルートIndexのマスク.
	/// </summary>
	private int					m_Used;

	/// <summary>
	/// 直前の使用ルートIndexのマスク.
	/// </summary>
	private int					m_PrevUsed;

	// --------------------------------------------------
	/// <summary>
	/// 次移動開始時間.
	/// </summary>
	private float				m_WaitTime;

	/// <summary>
	/// 次移動開始時間の上限.
	/// </summary>
	private float				m_WaitTimeMax;

	// --------------------------------------------------
	/// <summary>
	/// 次移動の最小時間.
	/// </summary>
	public float				timeMin = 1.5f;

	/// <summary>
	/// 次移動の最大時間.
	/// </summary>
	public float				timeMax = 2.0f;

	// --------------------------------------------------
	/// <summary>
	/// 猫リスト.
	/// </summary>
	private List<Character>		m_CharaList = new List<Character>();

	// --------------------------------------------------
	/// <summary>
	/// 初期化.
	/// </summary>
	private void Clear()
	{
		m_Used = 0;
		m_PrevUsed = 0;
		m_WaitTime = 0;
		m_WaitTimeMax = 0;

		m_CharaList.Clear();
	}

	// --------------------------------------------------
	/// <summary>
	/// ルートプリセットデータの取得.
	/// </summary>
	public RouteParam GetRouteParam( ActionType type )
	{
		// Returns the first preset that matches type, or null when none does.
		for( int n = 0; n < routeParam.Length; ++n )
		{
			if( routeParam[n].type == type )
			{
				return routeParam[n];
			}
		}

		return null;
	}

	// --------------------------------------------------
	/// <summary>
	/// ルートの存在確認.
	/// </summary>
	public bool IsActive(int index)
	{
		if ((m_Used & (1 << index)) != 0)
		{
			return true;
		}
		return false;
	}

	// --------------------------------------------------
	/// <summary>
	/// 存在する作用点を返す.
	/// </summary>
	/// <returns>存在する作用点.</returns>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	// --------------------------------------------------
	/// <summary>
	/// 初期化.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		Clear();
	}

	// --------------------------------------------------
	/// <summary>
	/// 座標入れ替え.
	/// </summary>
	protected override void OnChangePosition()
	{
		// Moving or turning the chair drops all reservations and tracked cats, because the entry
		// points are no longer valid.
		Clear();
	}

	// --------------------------------------------------
	/// <summary>
	/// 反転まえたいなお.
	/// </summary>
	protected override void OnChangeTurn()
	{
		Clear();
	}

	// --------------------------------------------------
	/// <summary>
	/// 終了.
	/// </summary>
	/// <param name="useFlag">使用フラグ.</param>
	public void		Finish( int useFlag ,  Character chara , int index)
	{
		m_Used &= ~useFlag;
		if (m_CharaList.Contains(chara))
		{
			m_CharaList.Remove(chara);
		}
	}

	// --------------------------------------------------
	/// <summary>
	/// 現在使用可能か.
	/// </summary>
	/// <returns>使用可能ならtrue.</returns>
	protected override Param IsUsable(Character chara)
	{
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;

		for (int i = 0; i < entryPoints.Length; ++i)
		{
			int index = i;
			Vector3 entryPoint = RevisionTurn(entryPoints[index]);
			int useBit = (1 << index);

			// 指定された作用点が使用中なら処理をスキップ.
			if ((useBit & m_Used) != 0)
			{
				continue;
			}

			// もし、作用点と猫の位置が遠すぎる場合はスキップ.
			Vector2 entryVec = (entryPoint - charaPos);
			// Distance is checked in X and Y only; Z depth is ignored.
			float distanceSq = new Vector2(entryVec.x, (entryPoint - charaPos).y).sqrMagnitude;

			// A limit of 4 means within 2 units. A free entry point that is too far is skipped, so a
			// later one that is close enough is still tried.
			if ( distanceSq > 4.0f)
			{
				continue;
			}

			// 開始。
			m_Used |= useBit;

			// パラメータ生成.
			RoutineParam param = new RoutineParam();
			
			param.actionType = ActionType.IN;
			param.index = index;
			param.useFlag = useBit;
			param.timeMin = timeMin;
			param.timeMax = timeMax;

			// The entry point goes through TransformPoint into room space, while the distance
			// check above used the turned local point.
			param.entryPoint	= TransformPoint(entryPoints[index]);
			// The route preset is picked by entry index, so routeParam must have at least as many
			// entries as entryPoints.
			param.param			= routeParam[param.index];

			if (m_CharaList.Contains(chara) == false)
			{
				m_CharaList.Add(chara);
			}

			return CreateParam(CharacterState.Decoparts_Chair2, param);
		}
		
		return null;
	}
	
	// --------------------------------------------------
	/// <summary>
	/// タップ時の処理.
	/// </summary>
	public override void TapAction()
	{
		base.TapAction();
	}

	// --------------------------------------------------
	/// <summary>
	/// 更新.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		if (objManager.IsFixed() == false)
		{
			Clear();
			return;
		}
	}
}
