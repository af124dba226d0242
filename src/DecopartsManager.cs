using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every placed decoration that cats use. It sits beside the placed object's ObjectManager.
/// Points that a decoration keeps are local to it and drawn for the unturned object: RevisionTurn
/// mirrors them (x) when the object is turned, TransformPoint also moves them to the map space the
/// characters walk in (the decoration's parent space).
/// Use by a character: TryUse(chara) asks IsUsable, which claims a place and returns a Param
/// (this decoration, the routine param for the state, the state to change to); the caller then
/// runs chara.ChangeState(param.state, param). The state (CharacterState_DecopartsBase) reads
/// param.manager and hands param.param to its DecopartsRoutine. TryWaitLine does the same for a
/// customer that waits in the line of a shop (IsWaitLine).
/// </summary>
public abstract class DecopartsManager : MonoBehaviour
{
	/// <summary>
	/// What a decoration hands to the state of the character that uses it.
	/// </summary>
	public class Param
	{
		public DecopartsManager manager;
		public object param;
		public CharacterState state;

		public Param(DecopartsManager manager, object param, CharacterState state)
		{
			this.manager = manager;
			this.param = param;
			this.state = state;
		}
	}

	public const float ENTRY_DISTANCE_LIMIT_SQR = Decoparts.ENTRY_DISTANCE_LIMIT_SQR;

	/// <summary>How many characters can use the decoration at once.</summary>
	[SerializeField]
	public int attracts = 1;
	/// <summary>How many free cats are called over when the player calls cats to it.</summary>
	[NonSerialized]
	public int attractsWhenCall = 1;
	/// <summary>Seconds added to a character's wait before it uses a decoration again.</summary>
	[SerializeField]
	public int extraUseInterval = 0;
	[SerializeField]
	protected bool wearingEnable = true;
	/// <summary>The sound PlayBGM plays while the decoration performs.</summary>
	[SerializeField]
	public SoundManager.SE bgm = SoundManager.SE.NONE;

	/// <summary>Grid cells, as offsets from the object's coordinate, from which it is entered.</summary>
	protected List<EntryGrid> entryGrids;

	protected ObjectManager objManager;

	private int m_GotoCharaCount;
	private bool m_Observed;
	private Vector2Int m_LastCoord;
	private bool m_LastTurned;

	public static void ResetStaticValues()
	{
	}

	protected virtual void Awake()
	{
		objManager = GetComponent<ObjectManager>();
		attractsWhenCall = attracts;
		SetEntryGrid();
	}

	/// <summary>
	/// Tells the decoration when its placed object was moved or turned.
	/// </summary>
	protected virtual void Update()
	{
		if (objManager == null)
		{
			objManager = GetComponent<ObjectManager>();
			if (objManager == null)
			{
				return;
			}
		}
		if (!m_Observed)
		{
			m_Observed = true;
			m_LastCoord = objManager.m_Coord;
			m_LastTurned = objManager.HasTurned;
			return;
		}
		if (m_LastCoord != objManager.m_Coord)
		{
			m_LastCoord = objManager.m_Coord;
			OnChangePosition();
		}
		if (m_LastTurned != objManager.HasTurned)
		{
			m_LastTurned = objManager.HasTurned;
			OnChangeTurn();
		}
	}

	#region what each decoration tells

	/// <summary>
	/// Claims a place for the character when it stands at a free entry point, and returns what its
	/// state needs (CreateParam); null when it can't use the decoration now.
	/// </summary>
	protected virtual Param IsUsable(Character chara)
	{
		return null;
	}

	/// <summary>The Param of a customer that waits in the decoration's line; null when there is no room.</summary>
	protected virtual Param IsWaitLine(Character chara)
	{
		return null;
	}

	public virtual Vector3[] GetEntryPoints()
	{
		return new Vector3[0];
	}

	public virtual bool IsBusy()
	{
		return false;
	}

	public virtual bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return IsBusy();
	}

	public virtual bool IsAllBusy()
	{
		return IsBusy();
	}

	public virtual bool IsPlayingAnimation()
	{
		return false;
	}

	public virtual bool IsAnimationEnable()
	{
		return true;
	}

	public virtual void TapAction()
	{
	}

	/// <summary>Plays the decoration's own tap animation, when it has one.</summary>
	public void PlayDecopartsTapAnime()
	{
		Animation anime = GetComponent<Animation>();
		if (anime != null)
		{
			anime.Play("DecopartsTap");
		}
	}

	public virtual bool UsedQueueSystem()
	{
		return false;
	}

	/// <summary>Whether the character at the head of the queue may come in now.</summary>
	public virtual bool AcceptableFromQueue()
	{
		return true;
	}

	public virtual void OnObjectTurn()
	{
	}

	/// <summary>Called when a character's state on this decoration ends.</summary>
	public virtual void OnFinish()
	{
	}

	protected virtual void OnChangePosition()
	{
	}

	protected virtual void OnChangeTurn()
	{
	}

	protected virtual void SetEntryGrid()
	{
	}

	#endregion

	#region use by characters

	/// <summary>
	/// The Param to hand to chara.ChangeState(param.state, param) when the character can use the
	/// decoration from where it stands (the place is then claimed); else null.
	/// </summary>
	public Param TryUse(Character chara)
	{
		if (!CanUsing() || !IsReady() || (objManager != null && !objManager.IsFixed()))
		{
			return null;
		}
		Param param = IsUsable(chara);
		if (param != null)
		{
			chara.LastUseDecoparts = this;
		}
		return param;
	}

	/// <summary>Like TryUse, for a customer that waits in the decoration's line.</summary>
	public Param TryWaitLine(Character chara)
	{
		if (!IsReady())
		{
			return null;
		}
		return IsWaitLine(chara);
	}

	/// <summary>A decoration can be used when it has somewhere to enter.</summary>
	public bool CanUsing()
	{
		return GetEntryPoints().Length > 0;
	}

	/// <summary>True once the placed object has loaded.</summary>
	public bool IsReady()
	{
		return objManager == null || objManager.IsReady();
	}

	public bool IsWearingEnable()
	{
		return wearingEnable;
	}

	/// <summary>True while the decoration performs (a ride turning, a stage playing).</summary>
	public bool Working
	{
		get { return IsPlayingAnimation(); }
	}

	public void AquireGotoDecoparts()
	{
		m_GotoCharaCount++;
	}

	public void ReleaseGotoDecoparts()
	{
		if (m_GotoCharaCount > 0)
		{
			m_GotoCharaCount--;
		}
	}

	/// <summary>How many characters are on their way here.</summary>
	public int GetGotoDecopartsChara()
	{
		return m_GotoCharaCount;
	}

	protected Param CreateParam(CharacterState state, object param)
	{
		return new Param(this, param, state);
	}

	protected Param CreateParam<T>(CharacterState state, T param)
	{
		return new Param(this, param, state);
	}

	#endregion

	#region points

	public bool IsTurned()
	{
		return objManager != null && objManager.HasTurned;
	}

	public Vector3 GetCenter()
	{
		if (objManager != null)
		{
			return objManager.GetCenter();
		}
		return transform.localPosition;
	}

	/// <summary>
	/// Points round the placed object, in map space: the middles of its lower-left, lower-right,
	/// upper-left and upper-right sides and its top corner (mirrored with the object). A state
	/// turns a cat towards them or sends it there.
	/// </summary>
	public Vector3 LEFT_DOWN { get { return _AroundPoint(-1f, -0.5f); } }
	public Vector3 RIGHT_DOWN { get { return _AroundPoint(1f, -0.5f); } }
	public Vector3 LEFT_UP { get { return _AroundPoint(-1f, 0.5f); } }
	public Vector3 RIGHT_UP { get { return _AroundPoint(1f, 0.5f); } }
	public Vector3 CENTER_UP { get { return _AroundPoint(0f, 1f); } }

	Vector3 _AroundPoint(float x, float y)
	{
		// The object's footprint is a diamond twice as wide as high round GetCenter; its edge
		// length in cells sets its size.
		float edge = objManager != null ? objManager.EdgeLength() : 1f;
		return GetCenter() + RevisionTurn(new Vector3(x * edge, y * edge, 0f));
	}

	/// <summary>Mirrors x when the object is turned.</summary>
	public Vector3 RevisionTurn(Vector3 p)
	{
		if (IsTurned())
		{
			p.x = -p.x;
		}
		return p;
	}

	public Vector3[] RevisionTurn(Vector3[] p)
	{
		if (p == null)
		{
			return null;
		}
		return Array.ConvertAll(p, RevisionTurn);
	}

	public List<Vector3> RevisionTurn(List<Vector3> p)
	{
		if (p == null)
		{
			return null;
		}
		return p.ConvertAll(RevisionTurn);
	}

	/// <summary>A point of the decoration in map space.</summary>
	public Vector3 TransformPoint(Vector3 p)
	{
		return transform.localPosition + RevisionTurn(p);
	}

	public Vector3[] TransformPoint(Vector3[] p)
	{
		if (p == null)
		{
			return null;
		}
		return Array.ConvertAll(p, TransformPoint);
	}

	public Vector3[] TransformPoint(List<Vector3> p)
	{
		if (p == null)
		{
			return null;
		}
		return TransformPoint(p.ToArray());
	}

	public List<Vector3> TransformPointList(List<Vector3> p)
	{
		if (p == null)
		{
			return null;
		}
		return p.ConvertAll(TransformPoint);
	}

	/// <summary>A map-space point as a point of the unturned decoration.</summary>
	public Vector3 InverseTransformPoint(Vector3 p)
	{
		return RevisionTurn(p - transform.localPosition);
	}

	#endregion

	#region sound

	/// <summary>Plays bgm at this object and lowers the island's music under it.</summary>
	protected void PlayBGM(bool loop)
	{
		SoundManager sound = SoundManager.GetInstance();
		if (sound == null)
		{
			return;
		}
		int subIndex = SoundManager.ObjectManagerToSubIndex(objManager);
		if (loop)
		{
			sound.PlayLoop(bgm, subIndex);
		}
		else
		{
			sound.Play(bgm, subIndex);
		}
		sound.FadeToLowVolumeBGM(1f);
	}

	protected void StopBGM()
	{
		SoundManager sound = SoundManager.GetInstance();
		if (sound == null)
		{
			return;
		}
		sound.StopSE(bgm);
		sound.FadeToDefaultVolumeBGM(1f, true);
	}

	/// <summary>
	/// Asks for a sound the decoration plays later. The sound manager loads a clip when it is first
	/// played, so nothing has to be fetched ahead here.
	/// </summary>
	protected void SoundDelayLoad(SEClips clip)
	{
	}

	#endregion
}
