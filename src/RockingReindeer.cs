/*
 * Runs a rocking reindeer decoration that characters mount from numbered entry points. IsUsable
 * claims a free entry point near the character in the bit mask used and builds a RoutineParam from
 * that slot's points and timings; the character state then registers with GetOn, leaves with
 * GetOff and releases its bit with Finish. While any bit is set, Update advances a rocking angle
 * driven by the character in slot 0 and passes it to the child RockingReindeerManager, which picks
 * the matching sprite frame and rider pose. With simultaneousUse false, one user blocks every
 * entry point.
 */
using UnityEngine;

public class RockingReindeer : DecopartsManager
{
	public enum ActionType
	{
		Sit,
	}

	[SerializeField] bool simultaneousUse;
	[SerializeField] public Vector3[] entryPoints = null;
	[SerializeField] public Vector3[] sitPoints = null;
	[SerializeField] public Vector3[] jumpPoints = null;
	[SerializeField] public Vector3[] exitPoints = null;
	[SerializeField] GameObject head;
	[SerializeField] GameObject body;
	[SerializeField] private float[] sitTimes;
	[SerializeField] private float[] sitStartTimings;
    [SerializeField] private float minSitTime = 5.0f;
    [SerializeField] private float maxSitTime = 10.0f;

	int	currentFrame;

	/// <summary>
	/// Rocking angle in degrees, advanced by frame time while slot 0 rides and wrapped back to
	/// minAngle on reaching maxAngle; Finish resets it to 0.
	/// </summary>
	float	angle;

	int	used;

	[SerializeField] float				minAngle = 1.0f;
	[SerializeField] float				maxAngle = 2.0f;
	[SerializeField] float				slowSpeed = 11.0f;
	[SerializeField] float				slowDownDt = 0.5f;

	[SerializeField] CharacterState		changeState = CharacterState.Decoparts_RockingReindeer;
	/// <summary>
	/// One character slot per entry point; resized to entryPoints.Length in Awake.
	/// </summary>
	CharacterState_Decoparts_RockingReindeer[]	charas = new CharacterState_Decoparts_RockingReindeer[1];

	bool landing;

	RockingReindeerManager	manager;

	exSprite headSprite;
	exSprite bodySprite;
	exAtlas	 atlas;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public RockingReindeerManager.CharaTransform GetCatTransform(RoutineParam param)
	{
		return manager.GetCharaTransform(param.index);
	}

	public void SetBodyTransform()
	{
		manager.SetSaddlePosition();
	}

	public void GetOn(CharacterState_Decoparts_RockingReindeer	chara, RoutineParam param)
	{
		charas[param.index]	= chara;
	}

	public void GetOff(RoutineParam param)
	{
		if( charas[param.index] != null )
		{
			charas[param.index] = null;
		}
	}

	public void SetDefaultSprite()
	{
		headSprite.SetSprite(atlas, atlas.GetIndexByName("RockingReindeerFront01"), true);
		bodySprite.SetSprite(atlas, atlas.GetIndexByName("RockingReindeerSit01"), true);
	}

	protected override void Update()
	{
		base.Update();

		// Nothing rocks while no slot is claimed, so angle keeps its last value.
		if( used <= 0 )
		{
			return;
		}

		if( angle >= maxAngle )
		{
			angle		= minAngle;
		}

		float	dt	= Time.deltaTime;

		// Only the character in slot 0 drives the rocking.
		if( charas[0] != null && charas[0].Landing && !charas[0].Exit )
		{
			manager.SetAngle(angle);
			angle	+= dt;
		}
		else if( charas[0] != null && charas[0].Landing && charas[0].Exit )
		{
			// キャラアニメーションが中断された帰りの場合
			manager.SetAngle(angle);
			// Slows the rocking on the way out: dt is scaled by InverseLerp(maxAngle, slowSpeed,
			// angle) times slowDownDt plus 1 - slowDownDt. With the defaults 2, 11 and 0.5 and
			// angle below 2, InverseLerp clamps to 0, so dt is halved.
			dt		*= Mathf.InverseLerp(maxAngle, slowSpeed, angle)*slowDownDt + (1-slowDownDt);
			angle	+= dt;
		}
	}


	public override bool IsBusy()
	{
		return used != 0;
	}

	public override bool IsAllBusy()
	{
		if( simultaneousUse == false && used != 0 )
			return true;

		// Full means every bit is set: with 3 entry points the mask is (1<<3)-1 = 7.
		if( simultaneousUse == true && (used == ((1<<entryPoints.Length)-1)))
			return true;

		return false;
	}

	public override bool IsPlayingAnimation()
	{
		if( simultaneousUse == false )
		{
			return IsBusy();
		}
		else
		{
			return IsAllBusy();
		}
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// Without simultaneous use, any claimed slot makes every entry point busy.
		if( simultaneousUse == false )
		{
			return used != 0;
		}
		else
		{
			return (((1<<entryPointIndex) & used) != 0);
		}
	}

	protected override void Awake ()
	{
		base.Awake();

		used	= 0;

		// Replaces the one-element field initializer so charas has a slot per entry point.
		charas	= new CharacterState_Decoparts_RockingReindeer[entryPoints.Length];

		headSprite = head.GetComponent<exSprite>();
		bodySprite = body.GetComponent<exSprite>();

		atlas = headSprite.atlas;

		manager	= GetComponentInChildren<RockingReindeerManager>();
	}

	public void Finish(RoutineParam param)
	{
		// Clears only the bit; the charas slot stays filled until GetOff.
		used	&= ~(1<<(param.index&31));
		angle	= 0.0f;
	}

	protected override Param IsUsable(Character chara)
	{
		// A single-user reindeer refuses everyone once any slot is taken.
		if( simultaneousUse == false && used != 0 )
			return null;

		Vector3 p	= chara.transform.localPosition - transform.localPosition;

		for( int i=0; i<entryPoints.Length; i++ )
		{
			// jumpPoints and exitPoints are read for every index, so they need at least as many
			// elements as entryPoints.
			Vector3	ep	= RevisionTurn(entryPoints[i]);
			Vector3	jp	= RevisionTurn(jumpPoints[i]);
			Vector3	xp	= RevisionTurn(exitPoints[i]);

			Vector3 sp;

			// sitPoints may be shorter than entryPoints; a missing sit point falls back to the
			// zero vector.
			if (i < sitPoints.Length)
			{
				sp	= RevisionTurn(sitPoints[i]);
			}
			else
			{
				sp	= Vector3.zero;
			}
			
			int flag = (1<<i);
			if( (flag&used) != 0 )
				continue;

			if( (ep-p).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
			{
				continue;
			}

			used |= flag;

			RoutineParam param = new RoutineParam();

			bool check = true;

			if (check)
			{
                // sitTimes and sitStartTimings also need an element per entry point; situpTime
                // reuses the sit time.
                param.actionStartTiming = sitStartTimings[i];
                param.actionTime = sitTimes[i];
                param.situpTime = sitTimes[i];
                param.actionPoint = sp;
                param.entryPoint = ep;
                param.jumpPoint = jp;
                param.exitPoint = xp;
                param.actionType = ActionType.Sit;
			}

			param.useFlag	= flag;

			param.minSitTime = minSitTime;
			param.maxSitTime = maxSitTime;

			param.index	= i;

			param.landing	= landing;
			// Starts the reindeer from its angle 0 pose for the new rider.
			manager.SetAngle(0);

			return CreateParam(changeState, param);

		}

		return null;
	}

	public class RoutineParam
	{
		public Vector3			entryPoint;
		public Vector3			actionPoint;
		public Vector3			jumpPoint;
		public Vector3			exitPoint;

		public ActionType		actionType;
		public float			actionTime;
		public float			situpTime;
		public float			actionStartTiming;
		public float			action2StartTiming;

		public int				useFlag;

        public float            minSitTime;
        public float            maxSitTime;

		public int				index;

		public bool				landing;
	}
}
