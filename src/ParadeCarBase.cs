using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One car of a parade (a child object of its ParadeBase). Each car holds seats (drarivanPos,
/// offsets from the car) numbered across the whole parade; the parade hands it a route of local
/// positions, which the car drives one leg per step time. Every frame it runs RootSearchAction,
/// then its move, then UpdateCharaAnime, UpdateSprite and UpdateBase, which each car overrides.
/// </summary>
public abstract class ParadeCarBase : MonoBehaviour
{
	public enum STATE
	{
		WAIT,
		MOVE,
		MOVE_COMPLETE,
	}

	/// <summary>A seat: its number in the parade, its index in drarivanPos and who sits there.</summary>
	public class RideCharacter
	{
		public int no;
		public int posIndex;
		public Character chara;
		public bool sitDown;
		public ParadeCarBase car;
	}

	/// <summary>Seats, as offsets from the car.</summary>
	[SerializeField]
	public Vector3[] drarivanPos = new Vector3[0];

	protected Character.DIRECTION nowDirection = Character.DIRECTION.Left;
	protected CharaAnime charaAnime = CharaAnime.Wait;
	/// <summary>Progress along the current leg, 0 to 1.</summary>
	protected float moveTime;
	/// <summary>Where the car parks.</summary>
	protected Vector3 startPos;

	private STATE m_State = STATE.WAIT;
	private List<RideCharacter> m_RideCharaList = new List<RideCharacter>();
	private List<Vector3> m_Route;
	private int m_Leg;
	private float m_StepTime = 1f;
	private bool m_Parked;
	private Character.DIRECTION m_RestDirection = Character.DIRECTION.Left;

	/// <summary>Called when the island changes; the cars keep nothing across islands.</summary>
	public static void ClearParams()
	{
	}

	void Start()
	{
		if (!m_Parked)
		{
			Park(m_RestDirection);
		}
	}

	void Update()
	{
		RootSearchAction();
		if (m_State == STATE.MOVE)
		{
			_Move();
		}
		UpdateCharaAnime();
		UpdateSprite();
		UpdateBase();
	}

	#region parade side

	/// <summary>Sets where the car rests and which way it faces there.</summary>
	public void Park(Character.DIRECTION restDirection)
	{
		m_Parked = true;
		m_RestDirection = restDirection;
		startPos = transform.localPosition;
		nowDirection = restDirection;
	}

	/// <summary>Drives the route (local positions, starting at the parked position), stepTime a leg.</summary>
	public void StartMove(List<Vector3> route, float stepTime)
	{
		m_Route = route;
		m_Leg = 0;
		m_StepTime = stepTime > 0f ? stepTime : 1f;
		moveTime = 0f;
		m_State = STATE.MOVE;
		_SetLegDirection();
	}

	public void SetRideCharaList(Character chara, int no, int posIndex)
	{
		RideCharacter ride = GetRideCharacter(no);
		if (ride == null)
		{
			ride = new RideCharacter();
			ride.no = no;
			ride.car = this;
			m_RideCharaList.Add(ride);
		}
		ride.posIndex = posIndex;
		ride.chara = chara;
		ride.sitDown = false;
	}

	/// <summary>The seat with this number, if this car holds it.</summary>
	public RideCharacter GetRideCharacter(int no)
	{
		return m_RideCharaList.Find(r => r.no == no);
	}

	public bool IsState(STATE state)
	{
		return m_State == state;
	}

	#endregion

	#region what the cars and riders read

	public Character.DIRECTION GetNowDirection()
	{
		return nowDirection;
	}

	public CharaAnime GetCharaAnime()
	{
		return charaAnime;
	}

	/// <summary>True from departure until the car parks again.</summary>
	public bool IsMoving()
	{
		return m_State != STATE.WAIT;
	}

	/// <summary>True while the car faces right, so its seats are mirrored.</summary>
	public bool IsHTurn()
	{
		return nowDirection == Character.DIRECTION.Right || nowDirection == Character.DIRECTION.BackRight;
	}

	/// <summary>True when someone sits in one of the car's seats.</summary>
	public bool CheckRideChara()
	{
		return m_RideCharaList.Exists(r => r.sitDown && r.chara != null);
	}

	#endregion

	#region overridden by each car

	public virtual void RootSearchAction()
	{
		CheckRideChara();
	}

	public virtual void UpdateBase()
	{
	}

	public virtual void UpdateCharaAnime()
	{
	}

	public virtual void UpdateSprite()
	{
	}

	/// <summary>Parks the car again and empties its seats.</summary>
	public virtual void ClearBase()
	{
		m_State = STATE.WAIT;
		m_Route = null;
		moveTime = 0f;
		transform.localPosition = startPos;
		nowDirection = m_RestDirection;
		charaAnime = CharaAnime.Wait;
		foreach (RideCharacter ride in m_RideCharaList)
		{
			ride.chara = null;
			ride.sitDown = false;
		}
	}

	#endregion

	void _Move()
	{
		moveTime += Time.deltaTime / m_StepTime;
		while (moveTime >= 1f && m_Leg < m_Route.Count - 2)
		{
			moveTime -= 1f;
			m_Leg++;
			_SetLegDirection();
		}
		if (moveTime >= 1f)
		{
			moveTime = 1f;
			transform.localPosition = m_Route[m_Route.Count - 1];
			m_State = STATE.MOVE_COMPLETE;
			return;
		}
		transform.localPosition = Vector3.Lerp(m_Route[m_Leg], m_Route[m_Leg + 1], moveTime);
	}

	void _SetLegDirection()
	{
		if (m_Route == null || m_Leg + 1 >= m_Route.Count)
		{
			return;
		}
		Vector3 v = m_Route[m_Leg + 1] - m_Route[m_Leg];
		if (v.y < 0f)
		{
			nowDirection = v.x < 0f ? Character.DIRECTION.Left : Character.DIRECTION.Right;
		}
		else
		{
			nowDirection = v.x < 0f ? Character.DIRECTION.Back : Character.DIRECTION.BackRight;
		}
	}
}
