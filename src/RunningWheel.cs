/*
 * Runs a running wheel decoration with one slot per entry point, each slot tracked as a bit of
 * used. IsUsable picks the first free slot near the character and clones that slot's configured
 * RoutineParam from m_Param. It turns the clone's points and landing routes, stamps the slot bit
 * and sit times on it, and returns it. Finish clears the bit and stops the wheel animation once no
 * slot is in use. PlayWheelAnimation starts the wheel sprite animation only if it is not already
 * playing.
 */
using UnityEngine;

public class RunningWheel : DecopartsManager
{
    private float minSitTime = 5f;
    private float maxSitTime = 10f;
	public enum ActionType
	{
		Run = 0,
		Tumble = 1,
	}

	[System.Serializable]
	public class Route : System.ICloneable
	{
		public Vector3		p;
		public bool			turn;
		public bool			front;
		public bool			end;

		/// <summary>
		/// A shallow copy is enough because Route holds only a vector and flags.
		/// </summary>
		public object Clone()
		{
			return this.MemberwiseClone();
		}
	}

	[System.Serializable]
	public class RoutineParam : System.ICloneable
	{
		public Vector3		entryPoint;
		public Vector3		exitPoint;

		public Route[]		landingPoints;
		public Vector3		actionPoint;
		public Vector3		sleepPoint;

		public ActionType		actionType;
		public float			actionTime;
		public float			situpTime;
		public float			actionStartTiming;
		public float			action2StartTiming;
        public float            diveJumpHeight;
        public Vector3          diveLandingOffset;
		public int				useFlag;

        public float minSitTime;
        public float maxSitTime;

		private static Route[] RoutesClone(Route[] routes)
		{
			Route[] result = new Route[routes.Length];
			for(int i = 0; i < result.Length; ++i)
			{
				result[i] = (Route)routes[i].Clone();
			}
			return result;
		}


        /// <summary>
        /// MemberwiseClone shares arrays, so landingPoints is replaced by per-Route copies. Without
        /// this, _NormalizeRoutes would transform the serialized routes in m_Param, and each use
        /// would move them again.
        /// </summary>
        public object Clone()
		{
			RoutineParam result = (RoutineParam)this.MemberwiseClone();
			result.landingPoints = RoutesClone(this.landingPoints);
			return result;
		}
	}

	[SerializeField]
	private bool				simultaneousUse;
	public Vector3[]			entryPoints;
	public Vector3[]			exitPoints;
	public Vector3[]			sitPoints;
	public Vector3[]			divePoints;
	public Vector3[]			sleepPoints;

    private float[]             sitTimes;
    private float[]             sitStartTimings;

    private float				diveParsent;					//	飛び込み成功確率
    private float[]             diveTimes;
    private float[]             diveStartTimings;
    private float[]             diveJumpHeight;
    private float[]             diveAnimeSwitchTimings;
    private float[]             diveSitupTimes;
    private Vector3[]           diveLandingOffset;

	/// <summary>
	/// One configured routine per entry point, indexed the same as entryPoints, so it needs at
	/// least as many elements.
	/// </summary>
	public RoutineParam[]		m_Param;
	/// <summary>
	/// Bit i set means entry point i is in use.
	/// </summary>
	private int					used;

	[SerializeField] private UnityEngine.ParticleSystem dustParticle;
    [SerializeField] private exSpriteAnimation wheelAnimation;
    [SerializeField] private string wheelAnimName;

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_RunningWheel;

	public void	EmmitDustParticle()
	{
		if(dustParticle != null)
		{
			dustParticle.Play();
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
		// With two entry points the full mask is (1 << 2) - 1 = 3.
		return (!simultaneousUse && this.used != 0) || (simultaneousUse && this.used == ((1 << entryPoints.Length) - 1));
	}

	public override bool IsPlayingAnimation()
	{
		return simultaneousUse ? IsAllBusy() : IsBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if(simultaneousUse)
		{
			return ((1 << entryPointIndex) & used) != 0;
		}

		return used != 0;
	}

	protected override void Awake()
	{
		base.Awake();
		used = 0;
	}

	public void Finish(int useFlag)
	{
		used &= ~useFlag;

		if(!IsBusy())
		{
			StopWheelAnimation();
		}
	}

	protected override Param IsUsable(Character chara)
	{
		if(!simultaneousUse && used != 0)
		{
			return null;
		}

		Vector3 deltaPos = chara.transform.localPosition - this.transform.localPosition;

		for(int i=0; i<entryPoints.Length; ++i)
		{
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);
			int useFlag = 1 << i;

			if((useFlag & this.used) != 0) // 既に誰か使ってる
			{
                continue;
			}

			if((entryPoint - deltaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
                continue;
			}

			/*******使えるので使うぞ******/
			used |= useFlag;

			// Works on a copy so that the turn and transform below never change the configured
			// template.
			RunningWheel.RoutineParam param = (RunningWheel.RoutineParam)this.m_Param[i].Clone();

			param.entryPoint = RevisionTurn(param.entryPoint);
			param.exitPoint = RevisionTurn(param.exitPoint);
            param.actionPoint = RevisionTurn(param.actionPoint);
			// Landing routes go through TransformPoint, while entry, exit and action points go
			// through RevisionTurn.
			_NormalizeRoutes(param.landingPoints);

			param.useFlag = useFlag;
            param.minSitTime = minSitTime;
            param.maxSitTime = maxSitTime;

			return CreateParam(this.changeState, param);
		}

        return null;
	}

	private void	_NormalizeRoutes(Route[] routes)
	{
		for(int i = 0; i < routes.Length; ++i)
		{
			routes[i].p = this.TransformPoint(routes[i].p);
		}
	}

	public void	PlayWheelAnimation()
	{
        // Checked first so that a repeat call does not restart the animation from the beginning.
        if (!this.wheelAnimation.IsPlaying(this.wheelAnimName))
        {
            this.wheelAnimation.Play(this.wheelAnimName);
        }
	}

	public void	StopWheelAnimation()
	{
		this.wheelAnimation.Stop();
	}
}
