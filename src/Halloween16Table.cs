/*
 * Runs a decoration that one character at a time can use, and only while Halloween16TableEventUtil
 * reports the LEVEL5 reward state. It also cross-fades two sets of sprites, those found under
 * Objects/Base/ON and under Objects/Base/OFF. Awake collects the sprites and calls Initialize.
 * Update reinitializes while objManager is not fixed and resets animations on the frame the state
 * becomes LEVEL4 or LEVEL5. Once fixed, it drives the fade and randomly timed idle animations
 * every frame. IsUsable claims the table by setting m_IsUsing, which every busy query reports, and
 * Finish releases it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Halloween16Table : DecopartsManager
{
	[SerializeField]
	public Vector3 m_EntryPoint;

	/// <summary>
	/// Set by IsUsable on a successful claim and cleared by Finish or Initialize; GetEntryPoints,
	/// PlayTapAnimation and all busy queries read it.
	/// </summary>
	private bool m_IsUsing = false;
	/// <summary>
	/// Chooses the fade direction: when true ExecVisible runs and ExecHide returns early, when
	/// false the reverse.
	/// </summary>
	private bool m_Visible = false;
	private bool m_GhostAnime = false;
	/// <summary>
	/// Fade progress in seconds, kept within 0..m_TimeMax; divided by m_TimeMax it is the lerp
	/// factor for both sprite sets.
	/// </summary>
	private float m_TimeStart = 0.0f;

	/// <summary>
	/// State seen on the previous Update, compared with the new one so the LEVEL4 and LEVEL5 resets
	/// run only on the frame of the change.
	/// </summary>
	private Halloween16TableEventUtil.STATE m_PrevState;
	/// <summary>
	/// Queries Halloween16TableEventUtil on every access instead of caching, so Update copies it
	/// into a local once to use one value for the whole frame.
	/// </summary>
	private Halloween16TableEventUtil.STATE m_NowState
	{
		get
		{
			return Halloween16TableEventUtil.GetRewardState();
		}
	}
	private Halloween16TableEventUtil.STATE LEVEL4
	{
		get
		{
			return Halloween16TableEventUtil.STATE.LEVEL4;
		}
	}
	private Halloween16TableEventUtil.STATE LEVEL5
	{
		get
		{
			return Halloween16TableEventUtil.STATE.LEVEL5;
		}
	}

	/// <summary>
	/// Offers the single entry point only when the table is free and in LEVEL5; otherwise null, so
	/// no approach target is given.
	/// </summary>
	public override Vector3[] GetEntryPoints()
	{
		if (m_IsUsing)
		{
			return null;
		}

		if (m_NowState != LEVEL5)
		{
			return null;
		}

		return RevisionTurn(new Vector3[]
		{
			m_EntryPoint
		});
	}

	/// <summary>
	/// Unlike GetEntryPoints, converts the raw point with TransformPoint and ignores both busy
	/// state and reward state.
	/// </summary>
	public Vector3 GetEntryPoint()
	{
		return TransformPoint(m_EntryPoint);
	}

	public ObjectManager GetObjectManager()
	{
		return objManager;
	}

	/// <summary>
	/// With a single user, every busy query below reduces to m_IsUsing.
	/// </summary>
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
	/// Releases the table and resets animations; ObjectReset's default false leaves the fade state
	/// untouched.
	/// </summary>
	public void Finish()
	{
		m_IsUsing = false;
		ObjectReset();
	}

	protected override void Awake()
	{
		base.Awake();

		// GetSprite walks all descendants, so nested sprites under ON and OFF are collected too;
		// Awake is the only place these lists are filled.
		Transform findChild = this.transform.FindChild( "Objects/Base/ON" );
		if (findChild != null)
		{
			GetSprite( m_OnSprite, findChild );
		}
		findChild = this.transform.FindChild( "Objects/Base/OFF" );
		if (findChild != null)
		{
			GetSprite( m_OffSprite, findChild );
		}

		// Runs after collection so the initial colors reach the sprites just found.
		Initialize();
	}

	protected override void Update()
	{
		base.Update();

		Halloween16TableEventUtil.STATE nowState = m_NowState;

		// While objManager is not fixed, every frame restarts fade and timers, holding the table
		// at its resting look.
		if (objManager != null && !objManager.IsFixed())
		{
			Initialize( nowState );
		}

		if (m_PrevState != LEVEL5 && nowState == LEVEL5)
		{
			ObjectReset();
		}
		// ガチャ回し中
		if (m_PrevState != LEVEL4 && nowState == LEVEL4)
		{
			ObjectReset();
		}

		// Both are called; m_Visible makes exactly one of them return early.
		if (objManager != null && objManager.IsFixed())
		{
			ExecVisible( nowState );
			ExecHide( nowState );
			ExecGhostAnime();
		}
		// Stored last so the next frame's transition checks compare against this frame's state.
		m_PrevState = nowState;
	}

	/// <summary>
	/// Length of a full fade in seconds. Example: after 0.25 s the factor is 0.25 / 0.5 = 0.5, so
	/// OFF sprites are at half alpha.
	/// </summary>
	private float m_TimeMax = 0.5f;
	/// <summary>
	/// Counts m_TimeStart up and fades OFF sprites from white to transparent and ON sprites from
	/// transparent to white. GhostCake and GhostCandy start from half alpha. In LEVEL4 every ON
	/// sprite stays transparent whatever the progress.
	/// </summary>
	private void ExecVisible(Halloween16TableEventUtil.STATE nowState)
	{
		if (!m_Visible)
		{
			return;
		}

		m_TimeStart += Time.deltaTime;
		if (m_TimeStart >= m_TimeMax)
		{
			m_TimeStart = m_TimeMax;
		}

		for (var i = 0; i < m_OffSprite.Count; ++i)
		{
			m_OffSprite[i].color = Color.Lerp(Color.white, m_AlphaColor, m_TimeStart / m_TimeMax);
		}

		for (var i = 0; i < m_OnSprite.Count; ++i)
		{
			m_OnSprite[i].color = Color.Lerp( m_AlphaColor, Color.white, m_TimeStart / m_TimeMax );
			if (m_OnSprite[i].name == "GhostCake" ||
				m_OnSprite[i].name == "GhostCandy")
			{
				m_OnSprite[i].color = Color.Lerp( m_GhostColor, Color.white, m_TimeStart / m_TimeMax );
			}

            // ガチャ回し中
			if (nowState == LEVEL4)
			{
				m_OnSprite[i].color = m_AlphaColor;
			}
		}
	}

	/// <summary>
	/// Mirrors ExecVisible by counting m_TimeStart down to 0, so the same lerps run backward. After
	/// Initialize (0, not visible) the table rests at factor 0: OFF opaque, ON hidden, ghosts at
	/// half alpha.
	/// </summary>
	private void ExecHide(Halloween16TableEventUtil.STATE nowState)
	{
		if (m_Visible)
		{
			return;
		}

		m_TimeStart -= Time.deltaTime;
		if (m_TimeStart <= 0.0f)
		{
			m_TimeStart = 0.0f;
		}

		for (var i = 0; i < m_OffSprite.Count; ++i)
		{
			m_OffSprite[i].color = Color.Lerp(Color.white, m_AlphaColor, m_TimeStart / m_TimeMax);
		}

        for (var i = 0; i < m_OnSprite.Count; ++i)
        {
			var target = m_OnSprite[i];
			target.color = Color.Lerp( m_AlphaColor, Color.white, m_TimeStart / m_TimeMax );
			switch (target.name)
			{
				case "GhostCake":
				case "GhostCandy":
					target.color = Color.Lerp( m_GhostColor, Color.white, m_TimeStart / m_TimeMax );
					break;

				default:
					break;
			}

			// ガチャ回し中
			if (nowState == LEVEL4)
            {
                target.color = m_AlphaColor;
            }
        }
	}

	/// <summary>
	/// Moving or turning the object reruns Initialize, cancelling any claim and fade.
	/// </summary>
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
		Initialize( m_NowState );
	}

	/// <summary>
	/// Clears the claim and fade, and gives each of the five idle props its own 1–2 s timer so they
	/// start out of step. It also sets ON sprites to the factor-0 colors (all transparent in
	/// LEVEL4) and OFF sprites to opaque white.
	/// </summary>
	private void Initialize(Halloween16TableEventUtil.STATE nowState)
	{
		m_IsUsing = false;
		m_Visible = false;
		m_GhostAnime = false;

		m_TimeStart = 0.0f;

		m_GhostCakeTime = Random.Range( 1.0f, 2.0f );
		m_GhostCandyTime = Random.Range( 1.0f, 2.0f );
		m_BigCakeyTime = Random.Range( 1.0f, 2.0f );
		m_CandyBucketTime = Random.Range( 1.0f, 2.0f );
		m_CupCake4Time = Random.Range( 1.0f, 2.0f );

		AnimeReset();

		for (var i = 0; i < m_OnSprite.Count; ++i)
		{
			m_OnSprite[i].color = m_AlphaColor;
			if (m_OnSprite[i].name == "GhostCake" ||
				m_OnSprite[i].name == "GhostCandy")
			{
				m_OnSprite[i].color = m_GhostColor;
			}

            // ガチャ回し中
			if (nowState == LEVEL4)
			{
				m_OnSprite[i].color = m_AlphaColor;
			}
		}
		for (var i = 0; i < m_OffSprite.Count; ++i)
		{
			m_OffSprite[i].color = Color.white;
		}
	}

	/// <summary>
	/// Half-transparent white: the hidden color of sprites named GhostCake and GhostCandy, while
	/// m_AlphaColor below is fully transparent white.
	/// </summary>
	private Color m_GhostColor = new Color(1.0f, 1.0f, 1.0f, 0.5f);
	private Color m_AlphaColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
	/// <summary>
	/// Restarting from 0 makes the fade-in take the full m_TimeMax even if a fade-out was midway.
	/// </summary>
	public void StartVisible()
	{
		m_Visible = true;
		m_TimeStart = 0.0f;
	}

	public void StartGhostAnime()
	{
		m_GhostAnime = true;
	}

	/// <summary>
	/// Rejects the character when the table is busy, not in LEVEL5, or when the character's offset
	/// from the table is farther from the turn-adjusted entry point than the squared limit. On
	/// success it marks the table used before returning, so a second character is rejected until
	/// Finish.
	/// </summary>
	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		if (IsAllBusy())
		{
			return null;
		}

		if (m_NowState != LEVEL5)
		{
			return null;
		}

		Vector3 diff = chara.transform.localPosition - (this.transform.localPosition);
		if ((RevisionTurn( m_EntryPoint ) - diff).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
		{
			return null;
		}

		m_IsUsing = true;
		Param param = new Param( this, this, CharacterState.EventBreedHalloween16Table_Free );
		return CreateParam( CharacterState.EventBreedHalloween16Table_Free, param );
	}

	public override bool IsAnimationEnable()
	{
		return !(IsBusy());
	}

	public void PlayTapAnimation()
	{
		if (!m_IsUsing)
		{
			var nowState = m_NowState;

			if (nowState == LEVEL5)
			{
				// バイブレーションアニメ実施
				var anim = GetComponent<Animation>();
				anim.Play( "DecopartsTap" );
			}
		}
	}

	/// <summary>
	/// One weight entry: GetNextAction gives actionType as many slots as actionPercent.
	/// </summary>
	[System.Serializable]
	public class RoutineParam
	{
		public int actionPercent = 0;
		public ACTION_TYPE actionType;
	}
    /// <summary>
    /// SIT = 0 doubles as an index into m_ActionParamList in GetActionParam, so that list must
    /// follow the enum values from 0.
    /// </summary>
    public enum ACTION_TYPE
    {
        NONE = -2,
        WAIT = -1,
        SIT = 0,
        MAX,
    }

	/// <summary>
	/// Clone makes a new actionPointList so a caller can change points without touching the
	/// serialized list; the other fields are copied by MemberwiseClone.
	/// </summary>
	[System.Serializable]
	public class ActionParam : System.ICloneable
	{
		public ACTION_TYPE actionType;
		public List<Vector3> actionPointList = null;
		public float minActionTime = 0.0f;
		public float maxActionTime = 0.0f;

		private static Vector3 PosClone(Vector3 pos)
		{
			return new Vector3( pos.x, pos.y, pos.z );
		}

		public object Clone()
		{
			var org = (ActionParam)MemberwiseClone();
			org.actionPointList = new List<Vector3>();
			foreach (var item in actionPointList)
			{
				org.actionPointList.Add( PosClone( item ) );
			}

			return org;
		}
	}

	[SerializeField]
	private List<Halloween16Table.RoutineParam> m_ParamList;

	[SerializeField]
	public List<ActionParam> m_ActionParamList;

	private Dictionary<int, ACTION_TYPE> m_CachedActionPer;
	/// <summary>
	/// On the first call builds a table of consecutive integer keys, each type repeated
	/// actionPercent times, then draws keys uniformly until one differs from prevActionType.
	/// Example: SIT 70 and WAIT 30 give keys 0–69 SIT and 70–99 WAIT; with prev WAIT the result is
	/// always SIT. The table is cached, so later m_ParamList edits are not seen.
	/// </summary>
	public ACTION_TYPE GetNextAction(ACTION_TYPE prevActionType)
	{
		if (m_CachedActionPer == null)
		{
			m_CachedActionPer = new Dictionary<int, ACTION_TYPE>();
			var totalIndex = 0;

			m_ParamList.ForEach( o =>
			{
				for (int i = 0; i < o.actionPercent; i++)
				{
					m_CachedActionPer.Add( totalIndex, o.actionType );
					totalIndex++;
				}
			} );
		}

		var randomValue = 0;
		do
		{
			// The integer Random.Range excludes its upper bound, matching keys 0..Count-1.
			randomValue = Random.Range( 0, m_CachedActionPer.Count );
		} while (m_CachedActionPer[randomValue] == prevActionType);

		return m_CachedActionPer[randomValue];
	}

	private List<exSprite> m_OnSprite = new List<exSprite>();
	private List<exSprite> m_OffSprite = new List<exSprite>();

	/// <summary>
	/// Always resets animations. With reset true it also switches to hiding from m_TimeStart =
	/// m_TimeMax, so ExecHide fades out from fully shown over the full m_TimeMax.
	/// </summary>
	public void ObjectReset(bool reset = false)
	{
		AnimeReset();
		if (reset)
		{
			m_Visible = false;
			m_TimeStart = m_TimeMax;
		}
	}

	public ActionParam GetActionParam(ACTION_TYPE type)
	{
		return (ActionParam)m_ActionParamList[((int)type)].Clone();
    }

	/// <summary>
	/// Puts both ghosts on their sleep clips and moves the three props back to their local origin;
	/// null references are skipped.
	/// </summary>
	public void AnimeReset()
	{
		if (m_GhostCakeAnime != null)
		{
			m_GhostCakeAnime.Play( "HALLOWEEN16TABLE_GhostCake_Sleep" );
		}
		if (m_GhostCandyAnime != null)
		{
			m_GhostCandyAnime.Play( "HALLOWEEN16TABLE_GhostCandy_Sleep" );
		}
		if (m_BigCakeAnime != null)
		{
			m_BigCakeAnime.transform.localPosition = Vector3.zero;
		}
		if (m_CandyBucketAnime != null)
		{
			m_CandyBucketAnime.transform.localPosition = Vector3.zero;
		}
		if (m_CupCake4Anime != null)
		{
			m_CupCake4Anime.transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// Seconds until each prop's next idle play, rerolled to 1–2 s whenever one expires.
	/// </summary>
	private float m_GhostCakeTime = 0.0f;
	private float m_GhostCandyTime = 0.0f;
	private float m_BigCakeyTime = 0.0f;
	private float m_CandyBucketTime = 0.0f;
	private float m_CupCake4Time = 0.0f;

	[SerializeField]
	private exSpriteAnimation m_GhostCakeAnime;
	[SerializeField]
	private exSpriteAnimation m_GhostCandyAnime;
	[SerializeField]
	private Animation m_BigCakeAnime;
	[SerializeField]
	private Animation m_CandyBucketAnime;
	[SerializeField]
	private Animation m_CupCake4Anime;
	/// <summary>
	/// Subtracts deltaTime from each timer; a timer at or below 0 plays its clip and rerolls.
	/// Example: a 1.4 s timer fires after about 84 frames at 60 fps. It runs on every fixed frame
	/// in any reward state.
	/// </summary>
	private void ExecGhostAnime()
	{
		if (m_GhostCakeAnime != null)
		{
			m_GhostCakeTime -= Time.deltaTime;
			if (m_GhostCakeTime <= 0.0f)
            {
				m_GhostCakeTime = Random.Range( 1.0f, 2.0f );
				m_GhostCakeAnime.Play( "HALLOWEEN16TABLE_GhostCake" );
			}
		}

		if (m_GhostCandyAnime != null)
		{
			m_GhostCandyTime -= Time.deltaTime;
			if (m_GhostCandyTime <= 0.0f)
			{
				m_GhostCandyTime = Random.Range( 1.0f, 2.0f );
				m_GhostCandyAnime.Play( "HALLOWEEN16TABLE_GhostCandy" );
			}
		}

		if (m_BigCakeAnime != null)
		{
			m_BigCakeyTime -= Time.deltaTime;
			if (m_BigCakeyTime <= 0.0f)
			{
				m_BigCakeyTime = Random.Range( 1.0f, 2.0f );
				m_BigCakeAnime.Play();
			}
		}

		if (m_CandyBucketAnime != null)
		{
			m_CandyBucketTime -= Time.deltaTime;
			if (m_CandyBucketTime <= 0.0f)
			{
				m_CandyBucketTime = Random.Range( 1.0f, 2.0f );
				m_CandyBucketAnime.Play();
			}
		}

		if (m_CupCake4Anime != null)
		{
			m_CupCake4Time -= Time.deltaTime;
			if (m_CupCake4Time <= 0.0f)
			{
				m_CupCake4Time = Random.Range( 1.0f, 2.0f );
				m_CupCake4Anime.Play();
			}
		}
	}

	/// <summary>
	/// Depth-first walk over every descendant of trans, appending each exSprite it finds to list.
	/// </summary>
	private void GetSprite(List<exSprite> list, Transform trans)
	{
		Transform child = null;
		exSprite sprite = null;
		for (int i = 0; i < trans.childCount; ++i)
		{
			child = trans.GetChild(i);
			if (child != null)
			{
				sprite = child.GetComponent<exSprite>();
			}
			if (sprite != null)
			{
				list.Add( sprite );
			}
			GetSprite( list, child );
		}
	}
}
