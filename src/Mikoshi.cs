/*
 * Runs a portable shrine that several characters can carry at once. IsUsable admits up to
 * m_MaxEnteringCount characters, giving each one a cloned routine whose points are converted into
 * this part's space, and it records the rest and raised positions the shrine moves between.
 * Characters report the routes they reach through SetCurrentLastRoute, and GetLastRouteAction
 * decides from that list when the action starts. SummonVisitor sends nearby walking cats to watch.
 * Finish and KillPlay end the show through LeaveVisitor, which restores the position recorded in
 * IsUsable, so IsUsable must run before LeaveVisitor, DecoMove or _Move.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ResourceBundleInternal;
using static Decoparts;

public class Mikoshi : DecopartsManager
{
	public enum ActionType
	{
		RUN,
		WAIT,
		ACTION,
		PLAING
	}

	/// <summary>
	/// Positions given to each cat that SummonVisitor sends, already adjusted by RevisionTurn for
	/// the part's facing.
	/// </summary>
	public class VisitorParam
	{
		public Mikoshi m_Instance;
		public Vector3 m_Offset;
		public Vector3 m_ActionPoint;
		public Vector3 m_ExitPoint;
		public bool m_turnX;
	}

	[System.Serializable]
	public class Route : ICloneable
	{
		public Vector3 p;
		public ActionType actionType;
		public bool action;
		public bool flip;
		public bool end;
		public float runningSpeed = 1f;

		public object Clone()
		{
			return MemberwiseClone();
		}
	}

	/// <summary>
	/// Clone copies both route arrays element by element, so _NormalizeRoutes can rewrite the
	/// points of a copy without changing the serialized m_param data.
	/// </summary>
	[System.Serializable]
	public class RoutineParam : ICloneable
	{
		public Route[] route;
		public Route[] action;
		public Vector3 entryPoint;
		public int index;

		public bool used;

		static private Route[] RoutesClone(Route[] routes)
		{
			Route[] result = new Route[routes.Length];
			for (int i = 0; i < result.Length; ++i)
			{
				result[i] = (Route)routes[i].Clone();
			}
			return result;
		}

		public object Clone()
		{
			RoutineParam result = (RoutineParam)MemberwiseClone();
			result.route = RoutesClone(route);
			result.action = RoutesClone(action);
			return result;
		}
	}

	[SerializeField]
	private int m_MaxEnteringCount = 4;
	[SerializeField]
	private Vector3 m_EntryPoint;
	[SerializeField]
	public float m_PlayTime;
	
	public bool Playing { get; private set; }
	[SerializeField]
	private CharacterState currentState = CharacterState.Decoparts_Mikoshi;

	/// <summary>
	/// Number of characters admitted by IsUsable and not yet finished; it also picks which m_param
	/// entry the next character receives.
	/// </summary>
	private int m_EnteringCount;
	private int m_LockRequestCount;
	private float m_LastExitTime;
	[SerializeField]
	public Vector3 m_BaseOffset = new Vector3(0.0f, 0.0f, 0.012f);
	[SerializeField]
	public Vector3 m_MikoshiOffset = new Vector3(0.0f, 0.6f, 0.0f);

	//おみこしが上がったままにしておく時間
	[SerializeField]
	public float m_WaitTimeOnTop = 0.5f;

	[SerializeField]
	public float m_LimitTime = 10.0f;
	//ネコが集まり始めるまでの時間
	private float limitTime;

	[SerializeField]
	public bool m_CallCats;
	[SerializeField]
	private GameObject[] shadowObjectList;

	//上司と同じトリガー数が溜まるまでいてもいいよ。
	private int m_DecoTriggerCount = 3;

	private int defaultIndex;
	/// <summary>
	/// Set in IsUsable: the shrine's resting local position, and that position plus the turned
	/// m_MikoshiOffset, the height it is lifted to.
	/// </summary>
	private Vector3 defaultPosition;
	private Vector3 limitPosition;

	public bool CanVisitor
	{
		get
		{
			return canVisitor;
		}
		set
		{
			canVisitor = value;
		}
	}
	private bool canVisitor;

	[SerializeField]
	private Vector3[] m_VisitorPoints;
	[SerializeField]
	private Vector3[] m_VisitorExitPoints;
	[SerializeField]
	private Vector3[] m_VisitorStartPoints;

	[SerializeField]
	public RoutineParam[] m_param;

	//------------------------------------
	// Call by Character.
	//------------------------------------
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(new Vector3[] { m_EntryPoint });
	}

	public override bool IsBusy()
	{
		return (m_EnteringCount > 0);
	}

	public override bool IsAllBusy()
	{
		return (m_EnteringCount >= m_MaxEnteringCount);
	}
	
	public override bool IsBusyByEntryPoint( int i )
	{
		return IsAllBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}
	/// <summary>
	/// 一人分の処理が終わった時に使われる処理・
	/// 人数ぶん使うと
	/// </summary>
	/// <param name="useFlag">Use flag.</param>
	public void Finish(int useFlag)
	{
		m_EnteringCount--;
		if (m_EnteringCount == 0)
		{
			canVisitor = true;
		}
		if( m_EnteringCount < 0 )
		{
			m_EnteringCount = 0;
		}
		LeaveVisitor();
	}

	public void KillPlay()
	{
		m_EnteringCount = 0;
		limitTime = 0.0f;
		canVisitor = true;
		LeaveVisitor();
	}

	[SerializeField]
	public List<Route> m_currentRoutes;

	protected override void Awake()
	{
		base.Awake();
		m_EnteringCount = 0;

		//おみこしにたかるために必要な秒数
		limitTime = 0.0f;
		canVisitor = true;
		m_CallCats = false;

		Playing = false;
		m_currentRoutes = new List<Route>();
	}

	private void _NormalizeRoutes(Route[] routes)
	{
		for (int i = 0; i < routes.Length; ++i)
		{
			routes[i].p = TransformPoint(routes[i].p);
		}
	}

	public void SetCurrentLastRoute(Route route, int index)
	{
		m_currentRoutes.Add(route);
	}

	/// <summary>
	/// With the default trigger count of 3: fewer than 3 reported routes gives false; exactly 3
	/// waits on the limit timer; 4 or more gives true as soon as a route with action set comes
	/// before any null entry.
	/// </summary>
	public bool GetLastRouteAction()
	{
		if (m_currentRoutes.Count < m_DecoTriggerCount)
		{
			return false;
		}

		if (m_currentRoutes.Count <= m_DecoTriggerCount)
		{
			return _GetLimitTimer();
		}

		for (int i = 0; i < m_currentRoutes.Count; i++)
		{
			if (m_currentRoutes[i] == null)
			{
				return false;
			}

			if (m_currentRoutes[i].action == true)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// The loop body returns on its first pass, so each call adds one frame's deltaTime and reports
	/// false until limitTime reaches m_LimitTime. With a 10 second limit this takes about ten
	/// seconds of per-frame calls; LeaveVisitor and KillPlay reset it.
	/// </summary>
	private bool _GetLimitTimer()
	{
		while(limitTime < m_LimitTime)
		{
			limitTime += UnityEngine.Time.deltaTime;
			return false;
		}
		return true;
	}

	public void LeaveVisitor()
	{
		Playing = false;
		m_CallCats = false;

		defaultIndex = 0;
		limitTime = 0.0f;
		m_currentRoutes.Clear();
		this.transform.localPosition = defaultPosition;
		this.GetComponent<Animation>().Stop();
		PlayEffect(false);
	}

	/// <summary>
	/// Asks for one free cat per start point, excluding the player. Cat i takes start, action and
	/// exit point i, so each point array needs at least as many entries as cats returned.
	/// </summary>
	public void SummonVisitor(Character player)
	{
		Playing = true;
		int[] idx = new int[m_VisitorStartPoints.Length];

		Character[] charas = CatController.GetNearFreeCat(this.transform.localPosition, idx.Length, new[] { player }, false);
		for (int i = 0; i < idx.Length; ++i)
		{
			idx[i] = i;
		}
		ArrayUtility_.Shuffle(idx);
		for (int i = 0; i < charas.Length; ++i)
		{
			var info = new VisitorParam();
			info.m_Instance = this;
			info.m_Offset = RevisionTurn(m_VisitorStartPoints[i]);
			info.m_ActionPoint = RevisionTurn(m_VisitorPoints[i]);
			info.m_ExitPoint = RevisionTurn(m_VisitorExitPoints[i]);

			// The fourth and later cats are flagged to turn on the X axis.
			if (i > 2)
			{
				info.m_turnX = true;
			}
			// Only cats currently walking are switched to the visitor state.
			if (charas[i].State != CharacterState.Decoparts_Mikoshi && charas[i].State==CharacterState.Walk)
			{
				charas[i].ChangeState(CharacterState.Decoparts_MikoshiVisitor, info, false);
			}
		}
	}

	//------------------------------------
	// Implements abstract method.
	//------------------------------------
	protected override Param IsUsable(Character chara)
	{
		//違ったら終わる
		if (IsAllBusy()||!canVisitor)
		{
			return null;
		}

		// Captured on every admission, so the rest position follows the part if it was moved
		// between shows.
		defaultPosition = this.transform.localPosition;
		limitPosition = defaultPosition + RevisionTurn(m_MikoshiOffset);

		Vector3 charaPosition = chara.transform.localPosition - this.transform.localPosition;
		Vector3 entryPoint = RevisionTurn(m_EntryPoint);

		//今入ろうとしているおみこし

		int i = 0;
		if (i < m_param.Length)
		{
			{
				// The distance check uses squared lengths, which avoids a square root; the
				// character's position is taken relative to the shrine.
				if ((entryPoint - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
				{
					return null;
				}
				if (m_param[i].used)
				{
					return null;
				}
				m_PlayTime = UnityEngine.Random.Range(minActionTime, maxActionTime);

				var routineParam = (RoutineParam)m_param[m_EnteringCount].Clone();
				_NormalizeRoutes(routineParam.route);
				_NormalizeRoutes(routineParam.action);
				routineParam.entryPoint = TransformPoint(m_EntryPoint);
				routineParam.index = m_EnteringCount;
				routineParam.used = true;
				m_EnteringCount++;

				return CreateParam(currentState, routineParam);
			}
		}
		return null;
	}

	/// <summary>
	/// Exactly one shadow object is active: index 1 while playing, index 0 otherwise.
	/// </summary>
	public void PlayEffect(bool pPlaing)
	{
		defaultIndex = (pPlaing == false) ? 0 : 1;
		for (int i = 0; i < shadowObjectList.Length; i++)
		{
			shadowObjectList[i].SetActive(i == defaultIndex);
		}
	}

	public bool IsAnimating()
	{
		return this.GetComponent<Animation>().isPlaying;
	}

	public void DecoMove()
	{
		if (!IsAnimating())
		{
			this.GetComponent<Animation>().Play("MikoshiMove");
		}
		this.transform.localPosition = limitPosition;
	}

	/// <summary>
	/// Tweens only the y coordinate over 0.3 seconds, to the raised height or back to rest, and
	/// TweenResult stops the move tween when it completes.
	/// </summary>
	private void _Move(bool moving)
	{
		iTween.MoveTo( gameObject, iTween.Hash( 
	 		"y", (moving==false) ? defaultPosition.y : limitPosition.y,
			"time", 0.3f, 
			"oncomplete", "TweenResult", 
			"oncompletetarget", this.gameObject,
			"easeType", type));
	}
	public void HandsUp()
	{
		_Move(true);
		PlayEffect(true);
	}

	public void CatsBgm()
	{
		if (m_CallCats)
		{
			m_CallCats = false;
			EL_Singleton<SoundManager>.GetInstance().Play(bgm, -1);
		}
	}

	public void HandsDown()
	{
		_Move(false);
		PlayEffect(false);
	}

	iTween.EaseType type = iTween.EaseType.linear;
	public void TweenResult()
	{
		iTween.Stop(this.gameObject, "move");
	}

	//どのくらい遊んでアクション終了するかの時間
	private float minActionTime = 30;
	private float maxActionTime = 90;

}
