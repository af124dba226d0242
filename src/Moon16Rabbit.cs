/*
 * Drives a rabbit event decoration that only one character can use, and only while the reward
 * state is LEVEL5. Update watches that state from frame to frame: entering LEVEL5 shows both
 * rabbit animations and puts them to sleep, entering LEVEL4 hides them, and while the part is not
 * fixed it reinitializes each frame. Characters pick weighted random actions through GetNextAction
 * and get per-action point lists from GetActionParam as private copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ResourceBundleInternal;
using UnityEngine;

public class Moon16Rabbit : DecopartsManager
{
	[Serializable]
	public class RoutineParam
	{
		public int actionPercent;
		public ACTION_TYPE actionType;
	}

	[Serializable]
	public class ActionParam : ICloneable
	{
		public ACTION_TYPE actionType;
		public List<Vector3> actionPointList;
		public float minActionTime;
		public float maxActionTime;

		private static Vector3 PosClone( Vector3 pos )
		{
			return new Vector3( pos.x, pos.y, pos.z );
		}

		/// <summary>
		/// The point list is rebuilt, so a caller may edit the clone's points without touching the
		/// serialized list.
		/// </summary>
		public object Clone()
		{
			ActionParam clone = (ActionParam)this.MemberwiseClone();
			clone.actionPointList = new List<Vector3>();
			foreach( var pos in this.actionPointList )
			{
				clone.actionPointList.Add( PosClone( pos ) );
			}
			return clone;
		}
	}

	public enum ACTION_TYPE
	{
		NONE = -2,
		WAIT = -1,
		KINE,
		MAX,
	}

	[SerializeField]
	public Vector3 m_EntryPoint;

	private bool m_IsUsing = false;
	private Moon16RabbitEventUtil.STATE m_PrevState;
	[SerializeField] private exSpriteAnimation m_RabbitUsuAnime = null;
	[SerializeField] private exSpriteAnimation m_RabbitDangoAnime = null;
	[SerializeField] private List<RoutineParam> m_ParamList = null;
	[SerializeField] public List<ActionParam> m_ActionParamList = null;
	/// <summary>
	/// Weighted lookup from a ticket number to an action, built on the first call to GetNextAction
	/// and kept afterwards.
	/// </summary>
	private Dictionary<int, ACTION_TYPE> m_CachedActionPer = null;
	
	private Moon16RabbitEventUtil.STATE m_NowState
	{
		get { return Moon16RabbitEventUtil.GetRewardState(); }
	}

	private Moon16RabbitEventUtil.STATE LEVEL4
	{
		get { return Moon16RabbitEventUtil.STATE.LEVEL4; }
	}

	private Moon16RabbitEventUtil.STATE LEVEL5
	{
		get { return Moon16RabbitEventUtil.STATE.LEVEL5; }
	}

	/// <summary>
	/// Offers no entry points while in use or outside LEVEL5, so characters are not drawn here
	/// then.
	/// </summary>
	public override Vector3[] GetEntryPoints()
	{
		if (m_IsUsing)
		{
			return null;
		}
		else if (m_NowState != LEVEL5)
		{
			return null;
		}
		return RevisionTurn(new Vector3[] {m_EntryPoint});
	}

	public Vector3 GetEntryPoint()
	{
		return TransformPoint( m_EntryPoint );
	}
	
	public ObjectManager GetObjectManager()
	{
		return this.objManager;
	}

	public override bool IsBusy()
	{
		return m_IsUsing;
	}
	
	public override bool IsAllBusy()
	{
		return IsBusy();
	}
	
	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		return IsBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}
	
	/// <summary>
	/// Puts the animations back to sleep but keeps them visible.
	/// </summary>
	public void Finish()
	{
		m_IsUsing = false;
		ObjectReset(false);
	}
	
	protected override void Awake()
	{
		base.Awake();
		Initialize();
	}

	protected override void Update()
	{
		base.Update();
		//	再配置された場合はInit
		if (this.objManager != null && this.objManager.IsFixed() == false )
		{
			Initialize();
		}
		
		// The comparison with the previous frame's state makes each branch fire once per
		// transition rather than every frame.
		if (m_PrevState != LEVEL5 && m_NowState == LEVEL5)
		{
			if (m_RabbitDangoAnime != null)
			{
				m_RabbitDangoAnime.gameObject.SetActive(true);
			}
			if (m_RabbitUsuAnime != null)
			{
				m_RabbitUsuAnime.gameObject.SetActive(true);
			}
			ObjectReset();
		}
		
		if (m_PrevState != LEVEL4 && m_NowState == LEVEL4)
		{
			ObjectReset(hide:true);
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

	public override void OnObjectTurn()
	{
	}

	private void Initialize()
	{
		m_IsUsing = false;
		ObjectReset();
	}

	protected override Param IsUsable(Character chara)
	{
		if( IsAllBusy() )
		{
			return null;
		}
		else if (m_NowState != LEVEL5)
		{
			return null;
		}

		Vector3 charaPosition = chara.transform.localPosition - this.transform.localPosition;
		if ((RevisionTurn(m_EntryPoint) - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
		{
			return null;
		}

		m_IsUsing = true;
		// The routine parameter is itself a Param that refers to this part, wrapped again by
		// CreateParam.
		var current = new DecopartsManager.Param(this, this, CharacterState.EventBreedMoon16Rabbit_Free);
		
		return CreateParam(CharacterState.EventBreedMoon16Rabbit_Free, current);
	}
	
	public override bool IsAnimationEnable()
	{
		return !IsBusy();
	}
	
	public void PlayTapAnimation()
	{
		if (m_IsUsing || m_NowState != LEVEL5)
		{
			return;
		}
		this.GetComponent<Animation>().Play("DecopartsTap");
	}

	/// <summary>
	/// Each RoutineParam adds actionPercent tickets. For example, KINE with 70 and WAIT with 30
	/// give keys 0–69 for KINE and 70–99 for WAIT. The draw repeats until the result differs from
	/// prevActionType, so one action never repeats twice in a row.
	/// </summary>
	public ACTION_TYPE GetNextAction( ACTION_TYPE prevActionType )
	{
		if (m_CachedActionPer == null)
		{
			m_CachedActionPer = new Dictionary<int, ACTION_TYPE>();
			int totalIndex = 0;
			m_ParamList.ForEach(
				(o) =>
				{
					for (int i = 0; i < o.actionPercent; i++)
					{
						m_CachedActionPer.Add( totalIndex, o.actionType );
						totalIndex++;
					}
				}
			);
		}
		int nextActionIndex = 0;
		do
		{
			nextActionIndex = UnityEngine.Random.Range( 0, m_CachedActionPer.Count );
		} while (m_CachedActionPer[nextActionIndex] == prevActionType);

		return m_CachedActionPer[nextActionIndex];
	}

	/// <summary>
	/// Always returns both animations to their sleep clips; hide additionally deactivates their
	/// objects.
	/// </summary>
	public void ObjectReset( bool hide = false)
	{
		AnimeReset();
		if (hide == true)
		{
			if (m_RabbitDangoAnime != null)
			{
				m_RabbitDangoAnime.gameObject.SetActive(false);
			}
			if (m_RabbitUsuAnime != null)
			{
				m_RabbitUsuAnime.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Indexed by the enum's integer value, so the list order must follow ACTION_TYPE, with KINE at
	/// position 0.
	/// </summary>
	public ActionParam GetActionParam( ACTION_TYPE type )
	{
		return (ActionParam)m_ActionParamList[(int)type].Clone();
	}
	
	public void AnimeReset()
	{
		if (m_RabbitDangoAnime != null)
		{
			m_RabbitDangoAnime.Play( "MOON16RABBITEVENT_Rabbit_dango_sleep" );
		}
		if (m_RabbitUsuAnime != null)
		{
			m_RabbitUsuAnime.Play( "MOON16RABBITEVENT_Rabbit_usu_sleep" );
		}
	}

	public void AnimePlay()
	{
		if (m_RabbitDangoAnime != null)
		{
			m_RabbitDangoAnime.Play( "MOON16RABBITEVENT_Rabbit_dango" );
		}
		if (m_RabbitUsuAnime != null)
		{
			m_RabbitUsuAnime.Play( "MOON16RABBITEVENT_Rabbit_usu" );
		}
	}
	
}
