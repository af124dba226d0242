/*
 * Runs a house decoration that characters enter through numbered entry points, and records which
 * entry points are taken in the bitmask `used`, where bit i stands for entry point i. IsUsable
 * claims the first free entry point within ENTRY_DISTANCE_LIMIT_SQR of the character. It sets that
 * bit, deep-clones the matching RoutineParam, converts the route points with TransformPoint and
 * passes the result to CreateParam. Finish clears the bit again. GimikEventCall runs the side
 * effects along a route: flickering lights through _LightRandCounter and LightFadeIn, and a timed
 * door swap. Awake starts staggered spider animations and switches every light off.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Halloween15House3 : DecopartsManager
{
	public Vector3 baseOffset = new Vector3(0, 0, 0.012f);										//houserに対する子の位置

	public Vector3 reverseBaseOffset;		

	public Vector3 sitdownOffset;
	public Vector3 jumpOffset;
	
	public float jumpSpeed = 7.2f;
	public float endParsent = 30.0f;
	public float sitdownTime;
	public float waitTimeOnTop = 0.5f;
	public float reverseParsent = 100.0f;
	public float roomPersent = 50.0f;
	public float minPlayTime = 10.0f;
	public float maxPlayTime = 20.0f;

	public Vector3[] entryPoints;
	
	public enum ActionType {
		JUMP,     
		WALK,     
		RUN,
		SLEEP,
		ACTION,
		WAIT,
		SIT,
	}

	public enum GimikType
	{
		NONE = 0,
		LIGHT,
		DOOR,
	}

	public enum HouseType
	{
		ORANGE,
		PURPLE,
	}

	[Serializable]
	public class Route : ICloneable
	{
		public Vector3 p;
		public ActionType actionType;
		public GimikType gimikType;
		public float charaRotate;
		public bool reversePoint;
		public bool end;

		// action extra data
		public float runningSpeed = 1;
		public float actionTime = 0.2f;
		public float waitTime = 2;

		public object Clone()
		{
			return MemberwiseClone();
		}
	}

	[Serializable]
	public class RoutineParam : ICloneable
	{
		public Route[] routes;
		public Route[] exit;
		public int useFlag;
		public Vector3 entryPoint;
		public HouseType decopartsType;
		public bool used;
		public int index = 0;

		private static Route[] RoutesClone(Route[] routes)
		{
			Route[] clone = new Route[routes.Length];

			for (int i = 0; i < clone.Length; i++)
			{
				clone[i] = (Route)routes[i].Clone();
			}

			return clone;
		}

		/// <summary>
		/// MemberwiseClone alone would share the routes and exit arrays with the template in
		/// m_param. Both arrays are replaced with element-wise copies so that _NormalizeRoutes
		/// changes only the clone. A Route holds only value-type fields, so its shallow clone is a
		/// full copy.
		/// </summary>
		public object Clone()
		{
			var cloned = (RoutineParam)MemberwiseClone();
			cloned.routes = RoutesClone(routes);
			cloned.exit = RoutesClone(exit);
			return cloned;
		}
	}

	[SerializeField]
	private Stack<int> m_playIndex = new Stack<int>(); 
	public RoutineParam[] m_param;

	[SerializeField]
	private bool simultaneousUse = false;
	
	[SerializeField]
	private TapSound			m_soundAction;
	[SerializeField]
	private Animation[]         m_SpiderAnim;
	[SerializeField]
	private exSprite[]			m_LightList;
	[SerializeField]
	private GameObject			m_OpenDoor;
	[SerializeField]
	private GameObject			m_CloseDoor;

	[SerializeField]
	public HouseType m_HouseType;

	[SerializeField]
	private CharacterState m_CurrentState = CharacterState.Decoparts_Halloween15House3;

	private int used;

	private bool lighting = true;
	public bool Lighting
	{
		set
		{
			lighting = value;
		}
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return used != 0;
	}

	public override bool IsAllBusy()
	{
		// In simultaneous mode the house is full only when every entry point bit is set. For 3
		// entry points that is (1<<3)-1 = 7 = 0b111. In exclusive mode any set bit makes it full.
		return (!simultaneousUse && used != 0) || (simultaneousUse && used == (1 << entryPoints.Length)-1);
	}

	public override bool IsPlayingAnimation()
	{
		return (simultaneousUse) ? IsAllBusy() : IsBusy();
	}
	
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// Entry point 1 tests mask 0b10. In exclusive mode any occupant makes every entry point
		// busy.
		return (simultaneousUse) ? (0 != ((1 << entryPointIndex) & used)) : (used != 0);
	}

	void Awake()
	{
		base.Awake();

		used = 0;

		StartCoroutine(_RandomSpider());
		LightFadeOut();
	}

	private System.Collections.IEnumerator _RandomSpider()
	{
		for(int i = 0; i < m_SpiderAnim.Length; i++)
		{
			// Each spider waits a random time between 1 second and its clip length before it
			// starts. The waits run one after another, so the start delays add up along the array.
			yield return new WaitForSeconds(UnityEngine.Random.Range(1, m_SpiderAnim[i].clip.length));
			m_SpiderAnim[i].Play();
			m_SpiderAnim[i].playAutomatically = true;
		}

		yield return null;
	}

	public void LightFadeOut()
	{
		for(int i =0; i < m_LightList.Length; i++)
		{
			m_LightList[i].color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			if(m_LightList[i].enabled == true)
			{
				m_LightList[i].enabled = false;
			}
		}
	}	

	public System.Collections.IEnumerator LightFadeIn()
	{
		for(int i=0; i < m_LightList.Length; i++)
		{
			// Each light draws its own random index and turns on only if the draw equals its
			// position. Each light is lit with chance 1/Length, so any number of lights, none
			// included, can be on.
			int _rand = UnityEngine.Random.Range(0, m_LightList.Length);

			if(_rand == i)
			{
				m_LightList[i].enabled = true;				
				m_LightList[i].color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			}
			else
			{
				m_LightList[i].enabled = false;
				m_LightList[i].color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			}

			yield return new WaitForSeconds(0.01f);
		}

		yield return null;
	}

	public void GimikEventCall(GimikType type, float startTimer, bool reverse)
	{
		switch(type)
		{
			case GimikType.LIGHT:

				if(reverse == false)
				{
					lighting = true;
					StartCoroutine(_LightRandCounter());
				}
				else
				{
					LightFadeOut();
				}

				break;

			case GimikType.DOOR:

				StartCoroutine(_DoorEvent(startTimer));

				break;
		}
	}

	private System.Collections.IEnumerator _LightRandCounter()
	{
		float time = 20.0f;
		float waitTime = 0.5f;
		float t = 0;

		// t grows by one frame's deltaTime per cycle, while each cycle waits about 0.2 to 1.5
		// seconds. The loop ends when t sums to 20 or when lighting is cleared.
		while(t < time && lighting)
		{
			t += Time.deltaTime;
			StartCoroutine(LightFadeIn());
			yield return new WaitForSeconds(UnityEngine.Random.Range(waitTime/5.0f, waitTime*2.0f));
			LightFadeOut();
			yield return new WaitForSeconds(UnityEngine.Random.Range(waitTime/5.0f, waitTime));
		}

		LightFadeOut();
		yield return null;
	}

	private System.Collections.IEnumerator _DoorEvent(float dt)
	{
		m_CloseDoor.SetActive(false);
		m_OpenDoor.SetActive(true);

		// The door stays open for twice the given startTimer, e.g. 1.5 gives 3 seconds.
		yield return new WaitForSeconds(dt*2.0f);
		
		m_OpenDoor.SetActive(false);
		m_CloseDoor.SetActive(true);

		yield return null;
	}

	public void StopAllGimik()
	{
		// Clearing lighting makes any running _LightRandCounter loop leave at its next check.
		// Resetting used and every param's used flag frees all entry points at once.
		lighting = false;
		used = 0;
		var _exit = StartCoroutine(_LightRandCounter());
		StopCoroutine(_exit);
		LightFadeOut();

		for(int i = 0; i < m_param.Length; i++)
		{
			m_param[i].used = false;
		}
	}

	public void Finish(int pIndex)
	{
		// Expects the mask value stored in useFlag, not the index. For entry point 2 the caller
		// passes 4.
		used &= ~pIndex;
	}

	public void PlayRandomSE()
	{
		if(m_soundAction != null)
		{
			m_soundAction.PlayForceRandomSE();
		}
	}

	/// <summary>
	/// Overwrites each point in place with its TransformPoint result. It is applied only to the
	/// clones made in IsUsable.
	/// </summary>
	void _NormalizeRoutes(Route[] routes)
	{
		for (int i = 0; i < routes.Length; i++)
		{
			routes[i].p = TransformPoint(routes[i].p);
		}
	}

	protected override Param IsUsable(Character chara)
	{
		// In exclusive mode one occupant blocks any new entry.
		if (!simultaneousUse && used != 0)
			return null;

		// The character's position is taken relative to the house and compared with the
		// RevisionTurn-adjusted entry points. entryPoints is read by the same index as m_param.
		var charaLocalPosition = chara.transform.localPosition - transform.localPosition;

		for (int i = 0; i < m_param.Length; i++)
		{
			var vpos = RevisionTurn(entryPoints[i]);
			var useBit = 1 << i;

			// Entry points that are already claimed are skipped.
			if ((useBit & used) != 0)
				continue;

			// check length
			if ((vpos - charaLocalPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
				continue;
			
			// create param
			used |= useBit;

			// The bit is already set in used at this point. useFlag carries the same bit so that
			// Finish can later release exactly this entry point.
			var param = (RoutineParam)m_param[i].Clone();
			param.entryPoint = TransformPoint(entryPoints[i]);
			param.decopartsType = m_HouseType;
			param.useFlag = useBit;
			param.used = true;

			// reflect transform
			_NormalizeRoutes(param.routes);
			_NormalizeRoutes(param.exit);

			// return
			return CreateParam(m_CurrentState, param);
		}

		return null;
	}
}
