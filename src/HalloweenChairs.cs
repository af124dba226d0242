/*
 * Runs a seat-like decoration with several entry points, each an index r into parallel arrays of
 * points and sit timings. Occupancy is the bitmask used. IsUsable sets bit r for the lowest free
 * entry within reach and packs that seat's data into RoutineParam, and Finish clears the bits it
 * is given. When simultaneousUse is false, any set bit blocks the whole object. MoveDeco and
 * MoveCharacter start ping-pong iTween bobbing of target, shadow and character, which TweenKill
 * stops.
 */
using UnityEngine;
using System.Collections.Generic;

public class HalloweenChairs : DecopartsManager
{
	/// <summary>
	/// Indexed together by r, so middlePoints, actionPoints, sitTimes and sitStartTimings need at
	/// least entryPoints.Length items.
	/// </summary>
	[SerializeField] private Vector3[] entryPoints;
	[SerializeField] private Vector3[] middlePoints;
	[SerializeField] private Vector3[] actionPoints;
	[SerializeField] public Vector3 moveOffset;
	[SerializeField] private float[] sitTimes;
	[SerializeField] private float[] sitStartTimings;
	[SerializeField] private bool simultaneousUse;
	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_HalloweenChairs;
	[SerializeField] private float minActionTime = 10.0f;
	[SerializeField] private float maxActionTime = 40.0f;
	[SerializeField] private float minPlayTime = 3.0f;
	[SerializeField] private float maxPlayTime = 10.0f;
	[SerializeField] private float poseProbability = 0.1f;
	[SerializeField] private Vector3 jumpOffset;
	[SerializeField] protected List<SoundManager.SE> tapSE;
	[SerializeField] protected List<SoundManager.SE> actionSE;
	[SerializeField] private Renderer objectRenderer;

	[SerializeField] private GameObject m_Target;
	[SerializeField] private GameObject m_Shadow;
	[SerializeField] private float diffY = 0.4f;
	[SerializeField] private float moveTime = 1f;

	private Vector3 defaultScale = new Vector3(1,1,1);

	/// <summary>
	/// Bit r is set while entry r is occupied.
	/// </summary>
	private int used;

	public enum DecoType
	{
		CHAIR,
		BROOM,
	}

	[SerializeField] private Character m_Character;
	[SerializeField] private DecoType m_DecoType = DecoType.CHAIR;

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 middlePoint;
		public Vector3 actionPoint;
		public float actionTime;
		public float actionStartTiming;
		public int useFlag;
		public int randomType;
		public float minActionTime;
		public float maxActionTime;
		public float minPlayTime;
		public float maxPlayTime;
		public float poseProbability;
		public Vector3 jumpOffset;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( entryPoints );
	}

	public override bool IsBusy()
	{
		return used != 0;
	}

	public override bool IsAllBusy()
	{
		// Simultaneous use is full when every entry bit is set; for 3 entries that is (1 << 3) - 1
		// = 7, binary 111.
		return ( !simultaneousUse && used != 0 )
			|| (  simultaneousUse && used == (1 << entryPoints.Length) - 1 );
	}

	public override bool IsPlayingAnimation()
	{
		return simultaneousUse ? IsAllBusy() : IsBusy();
	}

	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		if( simultaneousUse )
		{
			return 0 != ( (1 << entryPointIndex) & used );
		}
		else
		{
			return used != 0;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		used = 0;
	}

	/// <summary>
	/// Plays a random tap sound. If a character is recorded, it also places the target at the
	/// parent's local position plus moveOffset and shifts the character by moveOffset.
	/// </summary>
	public override void TapAction()
	{
		if( tapSE.Count > 0 )
		{
			int index = Random.Range( 0, tapSE.Count );
			SoundManager.GetInstance().Play( tapSE[index], -1 );
		}

		if(m_Character != null)
		{
			m_Target.transform.localPosition = transform.parent.localPosition + moveOffset;
			m_Shadow.transform.localScale = m_Shadow.transform.localScale;
			m_Character.transform.localPosition = m_Character.transform.localPosition + moveOffset;
		}

	}

	public void PlaySE()
	{
		if( actionSE.Count > 0 )
		{
			int index = Random.Range( 0, actionSE.Count );
			// The action sound is played only while objectRenderer is visible to a camera.
			if( objectRenderer.isVisible )
			{
				SoundManager.GetInstance().Play( actionSE[index], -1 );
			}
		}
	}

	/// <summary>
	/// Forward: tweens the target's local y to moveOffset.y and the shadow's scale to 1.1,
	/// ping-ponging over moveTime. Reverse: snaps the target to the parent's local position with z
	/// 0 and restores the shadow's position and scale.
	/// </summary>
	public void MoveDeco(bool reverse = false)
	{
		if(!reverse)
		{
			iTween.MoveTo
			(
				m_Target,
				iTween.Hash
				(
					"y", moveOffset.y,
					"time", moveTime,
					"oncomplete","TweenResult",
					"oncompletetarget", this.gameObject,
					"loopType", iTween.LoopType.pingPong,
					"easeType", iTween.EaseType.linear,
					"islocal",true
				)
			);

			iTween.ScaleTo
			(
				m_Shadow,
				iTween.Hash
				(
					"scale", new Vector3(1.1f, 1.1f, 1.0f),
					"time", moveTime,
					"oncomplete","TweenResultShadow",
					"oncompletetarget", this.m_Shadow,
					"loopType", iTween.LoopType.pingPong,
					"easeType", iTween.EaseType.linear
				)
			);
		}
		else
		{
			var t = this.transform.parent.localPosition;
			t.z = 0.0f;
			this.m_Target.transform.localPosition = t;
			this.m_Shadow.transform.localPosition = new Vector3(0,0,1);
			this.m_Shadow.transform.localScale = defaultScale;
		}
	}

	public void MoveCharacter(Character character, bool reverse = false)
	{
		this.m_Character = character;
		if(!reverse)
		{
			// The target y is the current y plus the offset, so the character bobs between where
			// it stood and that height.
			iTween.MoveTo
			(
				this.m_Character.gameObject,
				iTween.Hash
				(
					"y", this.m_Character.transform.localPosition.y + moveOffset.y,
					"time", moveTime,
					"oncomplete","CharacterTweenResult",
					"oncompletetarget", this.m_Character.gameObject,
					"loopType", iTween.LoopType.pingPong,
					"easeType", iTween.EaseType.linear
				)
			);
		}
		else
		{
			// Subtracts the whole moveOffset from wherever the character currently is.
			this.m_Character.transform.localPosition = this.m_Character.transform.localPosition - moveOffset;
		}
	}

	/// <summary>
	/// Stops all three tweens and forgets the character, so a later TapAction no longer moves it.
	/// </summary>
	public void TweenKill()
	{
		if(this.m_Character != null)
		{
			iTween.Stop(this.m_Character.gameObject, "move");
			m_Character = null;
		}
		iTween.Stop(this.m_Target, "move");
		iTween.Stop(this.m_Shadow, "scale");
	}

	void CharacterTweenResult()
	{
	}

	void TweenResult()
	{
	}

	void TweenResultShadow()
	{
	}

	public void Finish( int useFlag )
	{
		// useFlag is the bit handed out in RoutineParam.useFlag; clearing it frees only that seat,
		// though tweens stop for the whole object.
		used &= ~useFlag;
		TweenKill();
		return;
	}

	protected override Param IsUsable( Character chara )
	{
		if( !simultaneousUse && used != 0 ) { return null; }
		// Compares offsets relative to this object with turn-adjusted entry points, while the
		// param carries points converted by TransformPoint.
		Vector3 diff = chara.transform.localPosition - this.transform.localPosition;
		for( int r=0; r<entryPoints.Length; ++r )
		{
			Vector3 entryPoint = RevisionTurn( entryPoints[r] );
			int useFlag = 1 << r;
			if( (useFlag & used) != 0 ) { continue; }
			if( (entryPoint - diff).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) { continue; }
			// The bit is set before returning so the same seat cannot be handed out twice.
			used |= useFlag;
			RoutineParam param = new RoutineParam();
			param.entryPoint = TransformPoint( entryPoints[r] );
			param.middlePoint = TransformPoint( middlePoints[r] );
			param.actionPoint = TransformPoint( actionPoints[r] );
			param.actionTime = sitTimes[r];
			param.actionStartTiming = sitStartTimings[r];
			param.useFlag = useFlag;
			param.minActionTime = minActionTime;
			param.maxActionTime = maxActionTime;
			param.minPlayTime = minPlayTime;
			param.maxPlayTime = maxPlayTime;
			param.poseProbability = poseProbability;
			param.jumpOffset = jumpOffset;
			return CreateParam( changeState, param );
		}

		return null;
	}
}
