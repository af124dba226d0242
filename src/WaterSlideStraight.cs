/*
 * Gives characters a water-slide route. IsUsable claims the first free entry point near the
 * character in the used bitmask. It returns a copy of that entry's RoutineParam, with the points
 * moved through TransformPoint and every route carrying the ripple object. Finish releases the
 * bit. The busy queries read the same bitmask, and simultaneousUse decides whether one rider or
 * all entry points make the slide full.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Water Slideの情報をまとめるヤツ
/// </summary>
public class WaterSlideStraight : DecopartsManager
{
	/// <summary>
	/// 行動の種類
	/// </summary>
	[SerializeField]
	public enum ActionType
	{
		RUN,
		WALK,
		JUMP,
		SLIDE,
	}

	/// <summary>
	/// 経路
	/// ・・・左上⇒のすべりだし
	/// </summary>
	[Serializable]
	public class Route : ICloneable
	{
		/// <summary>
		/// 通過点
		/// </summary>
		public Vector3 p;

		/// <summary>
		/// 行動
		/// </summary>
		public ActionType actionType;

		/// <summary>
		/// 移動速度
		/// </summary>
		public float slideSpeed = 2;

		/// <summary>
		/// ダッシュ速度
		/// </summary>
		public float runningSpeed = 1;

		/// <summary>
		/// 振り向くヤツ
		/// </summary>
		public float charaRotate;

		/// <summary>
		/// 開始のタイミング
		/// </summary>
		public float startTimer;

		/// <summary>
		/// 滑りだしの座標か
		/// </summary>
		public bool slidePoint;

		/// <summary>
		/// 歩きが開始される
		/// </summary>
		public bool swimGrounded;

		/// <summary>
		/// 滑りだしの前
		/// </summary>
		public bool standBy;

		/// <summary>
		/// ここで終了！
		/// </summary>
		public bool end;

		/// <summary>
		/// 波紋のエフェクト
		/// </summary>
		public GameObject ripple;

		public object Clone()
		{
			// A shallow copy is enough here: the fields are values plus a GameObject reference,
			// which the copy shares.
			return MemberwiseClone();
		}
	}

	/// <summary>
	/// Slideの
	/// </summary>
	[Serializable]
	public class RoutineParam : ICloneable
	{
		/// <summary>
		/// 経路
		/// </summary>
		public Route[] routes;

		/// <summary>
		/// どう滑るか
		/// </summary>
		public Route[] slide;

		public Vector3 entryPoint;

		public int useFlag;

		/// <summary>
		/// 実際のカウントダウン
		/// </summary>
		public float timer;

		public object Clone()
		{
			// The route arrays are copied element by element, so normalizing in IsUsable changes
			// only the copy and not m_param.
			var newValue = (RoutineParam)MemberwiseClone();

			// Routeのコピー
			newValue.routes = RoutesClone(routes);

			// Slideのコピー
			newValue.slide = RoutesClone(slide);

			return newValue;
		}

		private static Route[] RoutesClone(Route[] routes)
		{
			var newRoutes = new Route[routes.Length];
			for (int i = 0; i < newRoutes.Length; ++i)
			{
				newRoutes[i] = (Route)routes[i].Clone();
			}

			return newRoutes;
		}
	}

	/// <summary>
	/// 入口(ワールド座標)
	/// </summary>
	public Vector3[] entryPoints;
	public Transform effectRoot;
	/// <summary>
	/// ルーティンパラメータ
	/// </summary>
	public RoutineParam[] m_param;

	/// <summary>
	/// 滑り台の終点の座標
	/// </summary>
	public Vector3 baseOffset = new Vector3(0, 0, 0.012f);
	[SerializeField]
	TapSound m_soundAction;
	[SerializeField]
	bool simultaneousUse;

	/// <summary>
	/// Bit i is set while entry point i is in use.
	/// </summary>
	int used;

	/// <summary>
	/// 座る
	/// </summary>
	public Vector3 sitdownOffset;
	[SerializeField]
	SoundManager.SE currentSound;

	/// <summary>
	/// クルクル回る時間
	/// </summary>
	public float sitdownTime;

	/// <summary>
	/// コロコロする時間
	/// </summary>
	public float tumbleTime;

	/// <summary>
	/// ドボンする座標
	/// </summary>
	public Vector3 tumbleOffset;

	/// <summary>
	/// ジャンプ
	/// </summary>
	public Vector3 jumpOffset;

	public int maxUseCount;

	/// <summary>
	/// ウォータースライドのスピード
	/// </summary>
	public float jumpSpeed = 7.2f;
	public float slideSpeed = 4.2f;
	public float endParsent = 30.0f;
	public float waitTimeOnTop = 0.5f;
	public float reverseParsent = 100.0f;
	public float slideParsent = 85.0f;
	public float jumpPath1Parsent = 2.5f;
	public float minPlayTime = 10;
	public float maxPlayTime = 20;
	public float waitTime = 10;

	private Stack<int> m_playIndex = new Stack<int>();
	[SerializeField]
	GameObject m_Ripple;
	[SerializeField]
	CharacterState m_CurrentState = CharacterState.Decoparts_WaterSlideStraight;


	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	// 使用中かどうか
	public override bool IsBusy()
	{
		return used != 0;
	}

	public override bool IsAllBusy()
	{
		// With simultaneous use, every entry bit must be set; for example, two entry points need
		// used == 3.
		return (!simultaneousUse && used != 0) ||
			(simultaneousUse && used == ((1 << entryPoints.Length) - 1));
	}

	public override bool IsPlayingAnimation()
	{
		return simultaneousUse ? IsAllBusy() : IsBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if (simultaneousUse)
		{
			return ((1 << entryPointIndex) & used) != 0;
		}
		else
		{
			return used != 0;
		}
	}

	public bool CharacterStandBy(Route[] routes)
	{
		var sum = false;
		for (int i = 0; i < routes.Length; i++)
		{
			sum = routes[i].standBy;
		}
		return sum;
	}

	public float GetStartTimer(Route[] routes)
	{
		var rotate = 0f;
		for (int i = 0; i < routes.Length; i++)
		{
			// Sums every route's startTimer; for example, 0.5, 1 and 0 give 1.5.
			rotate = rotate + routes[i].startTimer;
		}

		return rotate;
	}

	protected override void Awake()
	{
		base.Awake();
		used = 0;
	}

	public void Finish(int pUseFlag)
	{
		// Clears only the bits in pUseFlag, which IsUsable set as a single entry bit.
		used &= ~pUseFlag;
	}

	public void PlaySE()
	{
		EL_Singleton<SoundManager>.GetInstance().Play(currentSound, -1);
	}

	void _NormalizeRoutes(Route[] routes)
	{
		for (int i = 0; i < routes.Length; ++i)
		{
			// Rewrites the points in place, so it must only be given cloned routes.
			routes[i].p = TransformPoint(routes[i].p);
		}
	}


	/// <summary>
	/// 波紋のGameObjectを設定する
	/// </summary>
	void _NormalizeGo(Route[] routes)
	{
		for (int i = 0; i < routes.Length; ++i)
		{
			// Every route gets the same m_Ripple reference, replacing whatever the template held.
			routes[i].ripple = m_Ripple;
		}
	}

	protected override Param IsUsable(Character chara)
	{
		// Without simultaneous use, any rider makes the slide unavailable.
		if (!simultaneousUse && used != 0)
		{
			return null;
		}

		Vector3 chara_pos = chara.transform.localPosition - transform.localPosition;

		for (int index = 0; index < entryPoints.Length; ++index)
		{
			var entryPoint = RevisionTurn(entryPoints[index]);
			int bit = 1 << index;

			if ((bit & used) != 0)
			{
				continue;
			}

			if ((entryPoint - chara_pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			// The bit is claimed before the parameters are built, so any later IsUsable call skips
			// this entry until Finish clears it.
			used |= bit;

			var theParam = (RoutineParam)m_param[index].Clone();
			_NormalizeRoutes(theParam.routes);
			_NormalizeRoutes(theParam.slide);

			_NormalizeGo(theParam.routes);
			_NormalizeGo(theParam.slide);

			theParam.useFlag = bit;
			// Stored through TransformPoint here, while GetEntryPoints returns the same points
			// through RevisionTurn.
			theParam.entryPoint = TransformPoint(entryPoints[index]);
			return CreateParam(m_CurrentState, theParam);
		}

		return null;
	}
}
