/*
 * Runs a swing-tire decoration that characters can sit on or dive at, and handles its tire
 * rotation and dust effect. Occupancy lives in the bitmask used, with one bit per entry point.
 * When simultaneousUse is false, any set bit makes the whole swing busy. IsUsable deep-copies the
 * serialized RoutineParam for the chosen entry point, converts its points with RevisionTurn or
 * TransformPoint, and hands it to CreateParam. Finish releases the bit later.
 */
using UnityEngine;

public class SwingTire : DecopartsManager {

	[SerializeField]
	private bool	simultaneousUse;

	public Vector3[]	entryPoints;
	public Vector3[]	sitPoints;
	public Vector3[]	divePoints;
	public Vector3[]	sleepPoints;
	
	private float[]		sitTimes;
	private float[]		sitStartTimings;
	
	private float		diveParsent;
	private float[]		diveTimes;
	private float[]		diveStartTimings;
	private float[]		diveJumpHeight;
	private float[]		diveAnimeSwitchTimings;
	private float[]		diveSitupTimes;
	private Vector3[]	diveLandingOffset;

	[System.Serializable]
	public class Route : System.ICloneable {
		public Vector3	p;		//! 座標
		public bool		turn;
		public bool		front;	//! true ? 前 : 後ろ
		public bool		end;	//! true ? 着座 : -
		public Route()
		{
			
		}
		/// <summary>
		/// A shallow copy is enough here because Route holds only a Vector3 and bools.
		/// </summary>
		public object Clone()
		{
			return this.MemberwiseClone();
		}
	}

	public enum ActionType {
		Sit,
		Dive,
	}

	[System.Serializable]
	public class RoutineParam : System.ICloneable {
		public Vector3		entryPoint;
		// ブランコの座る位置(0,45,90,135,180,135,90,45)
		public Route[]		landingPoints;
		// 座った時に初期向く位置
		public Vector3		actionPoint;
		// 待機位置
		public Vector3		sleepPoint;
		// タイヤが揺れた場合に召喚される位置
		public Vector3		tireFromPoint;
		public Vector3		tireThresholdPoint;
		public Vector3		tireToPoint;
		// 座るかジャンプするか
		public ActionType	actionType;
		public float		actionTime;
		public float		situpTime;
		public float		actionStartTiming;
		public float		action2StartTiming;
		public float		diveJumpHeight;
		public Vector3		diveLandingOffset;
		
		public int			useFlag;
		
		public float		minSitTime;
		public float		maxSitTime;
		public RoutineParam()
		{
			
		}
		private static Route[] RoutesClone(Route[] routes)
		{
			Route[] clone = new Route[routes.Length];
			for(int i = 0;i < clone.Length;++i) {
				clone[i] = (Route) routes[i].Clone();
			}
			return clone;
		}
		/// <summary>
		/// landingPoints is copied entry by entry, so IsUsable can transform the routes without
		/// changing the serialized template in m_Param. A null landingPoints would throw in
		/// RoutesClone.
		/// </summary>
		public object Clone()
		{
			RoutineParam clone = (RoutineParam) this.MemberwiseClone();
			clone.landingPoints = RoutesClone(landingPoints);
			return clone;
		}
	}
	
	public RoutineParam[]	m_Param;

	private int		used;

	[SerializeField]
	private ParticleSystem	dustParticle;
	///
	/// 土埃発生
	///
	public void EmmitDustParticle() {
		if (dustParticle != null) {
			dustParticle.Play();
		}				
	}

	[SerializeField]
	public GameObject	tire;
	
	[SerializeField]
	public	float	swingAccele = 10.0f;
	[SerializeField]
	public	float	swingCofficient = 1.2f;
	[SerializeField]
	public	float	swingOffset = 1.2f;
	[SerializeField]
	public	float	firstSwingSpeed = 10.0f;
	[SerializeField]
	public	float	maxSwingAngle = 60.0f;
	[SerializeField]
	public	float	maxSwingSpeed = 30.0f;
	[SerializeField]
	public	float	minSwingTime = 10.0f;
	[SerializeField]
	public	float	maxSwingTime = 20.0f;

	[SerializeField]
	private	CharacterState	changeState = CharacterState.Decoparts_SwingTire;

	///
	/// Tire回転
	///
	public void SetTireRotate(float angle) {
		// Only the z rotation is set, which replaces any previous x or y rotation of the tire.
		tire.transform.localEulerAngles = new Vector3(0, 0, angle);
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
		// Without simultaneous use, one rider makes the swing full. With it, every entry bit must
		// be set. For example, with three entries the value must be 7.
		return (!simultaneousUse && used != 0) ||
			   (simultaneousUse && used == ((1 << entryPoints.Length) - 1));
	}
	public override bool IsPlayingAnimation()
	{
		return !simultaneousUse ? IsBusy() : IsAllBusy();
	}
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// Without simultaneous use, any rider makes every entry point report busy.
		return simultaneousUse ? ((1 << entryPointIndex) & used) != 0 : used != 0 ;
	}
	protected override void Awake()
	{
		base.Awake();

		used = 0;
	}
	public void Finish(int useFlag)
	{
		used &= ~useFlag;
	}

	protected override Param IsUsable(Character chara)
	{
		if ( !simultaneousUse && used != 0 ) {
			return null;
		}

		Vector3	vec = chara.transform.localPosition - transform.localPosition;

		// m_Param is indexed by entry point, so it needs at least as many elements as entryPoints.
		for(int i = 0;i < entryPoints.Length;++i) {
			Vector3	entry = RevisionTurn(entryPoints[i]);
			{
				int bit = 1 << i;
				if ((bit & used) != 0) {
					continue;
				}
				if ((entry - vec).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
					continue;
				}
				// The bit is reserved before the copy is built. Finish(param.useFlag) is what
				// frees it.
				used |= bit;
				
				RoutineParam param = ((RoutineParam) m_Param[i].Clone());
				param.entryPoint = RevisionTurn (param.entryPoint);
				param.actionPoint = RevisionTurn (param.actionPoint);
				// The routes of the copy are rewritten in place with TransformPoint, which is safe
				// only because Clone copied them.
				_NormalizeRoutes (param.landingPoints );
				param.tireFromPoint = TransformPoint (param.tireFromPoint);
				param.tireThresholdPoint = TransformPoint (param.tireThresholdPoint);
				param.tireToPoint = TransformPoint (param.tireToPoint);
				param.useFlag = bit;
				param.minSitTime = minSwingTime;
				param.maxSitTime = maxSwingTime;
				return CreateParam( changeState, param );
			}
		}

		return null;
	}

	/// <summary>
	/// This changes the array it is given, so it must only be passed cloned routes.
	/// </summary>
	private void _NormalizeRoutes(Route[] routes)
	{
		for(int i = 0;i < routes.Length;++i) {
			routes[i].p = TransformPoint(routes[i].p);
		}
	}
}
