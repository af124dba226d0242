/*
 * Runs a ride-on cloud that one character at a time can use. While m_IsUsing is false, IsUsable
 * takes the first entry point within ENTRY_DISTANCE_LIMIT_SQR, sets the flag, and builds a
 * RoutineParam from the first step and sit points plus the look-around and sitting settings.
 * Finish clears the flag. The tap and character-triggered animations play only when the Animation
 * component is idle and holds the named clip.
 */
using UnityEngine;

public class CloudRide : DecopartsManager
{
	[SerializeField] private Vector3[] m_EntryPoints;
	[SerializeField] private Vector3[] m_StepPoints;
	[SerializeField] private Vector3[] m_SitPoints;

	[SerializeField]
	float m_LookAroundMinTime = 1.5f;//周囲を見る最小インターバル（秒）
	[SerializeField]
	float m_LookAroundMaxTime = 5f;//周囲を見る最大インターバル（秒）
	[SerializeField]
	float m_SitParsent = 0.5f;//座る確率（％指定）
	[SerializeField]
	float m_MinSitTime = 5f;//座っている最小時間（秒）
	/// <summary>
	/// Has no default, so it stays 0 unless a value is set in the inspector.
	/// </summary>
	[SerializeField]
	float m_MaxSitTime;//座っている最大時間（秒）
	
	[SerializeField]
	float m_param1; //猫従業員の向き
	[SerializeField]
	float m_param2; //猫の歩行スピード
	[SerializeField]
	float m_param3; //猫の歩行スピード 補正
	[SerializeField] //クリック中の補正
	float m_param4;
	[SerializeField] //猫の向き 補正
	float m_param5;
	[SerializeField] //猫の歩行スピード 補正
	float m_param6;
	
	[SerializeField]
	CharacterState changeState = CharacterState.Decoparts_CloudRide;

	/// <summary>
	/// Single occupancy flag; every busy query returns it, whatever entry point index is asked
	/// about.
	/// </summary>
	bool m_IsUsing = false;
	
	// Use this for initialization
	protected override void Awake()
	{
		base.Awake();
		
		m_IsUsing = false;
	}

	public float Param1 { get { return m_param1; } }
	public float Param2 { get { return m_param2; } }
	public float Param3 { get { return m_param3; } }
	public float Param4 { get { return m_param4; } }
	public float Param5 { get { return m_param5; } }
	public float Param6 { get { return m_param6; } }

	/// <summary>
	/// Filled lazily by m_Animation; the new keyword hides the inherited Component.animation
	/// member.
	/// </summary>
	new Animation animation;

	public new Animation m_Animation
	{
		get
		{
			// The lookup runs once and the result is reused; if no Animation is attached, the
			// lookup repeats on each access.
			if( animation == null )
				animation = GetComponent<Animation>();
			return animation;
		}
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints);
	}
	
	public override bool IsBusy()
	{
		return m_IsUsing;
	}

	public override bool IsAllBusy()
	{
		return IsBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return IsAllBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish()
	{
		m_IsUsing = false;
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		var pos = chara.transform.localPosition - transform.localPosition;

		for (int i = 0; i < m_EntryPoints.Length; i++)
		{
			// Once the cloud is taken, every iteration skips and the method returns null.
			if (m_IsUsing == true)
			{
				continue;
			}

			var entryPoint = RevisionTurn(m_EntryPoints[i]);

			if ((entryPoint - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			RoutineParam param = new RoutineParam();

			param.entryPoint = entryPoint;
			// Only index 0 of the step and sit arrays is used, whichever entry point matched.
			param.stepPoint = RevisionTurn(m_StepPoints[0]);
			param.sitPoint = RevisionTurn(m_SitPoints[0]);
			param.lookAroundMinTime = m_LookAroundMinTime;
			param.lookAroundMaxTime = m_LookAroundMaxTime;
			param.sitParsent = m_SitParsent;
			param.minSitTime = m_MinSitTime;
			param.maxSitTime = m_MaxSitTime;

			m_IsUsing = true;

			return CreateParam(changeState, param);
		}
		return null;
	}

	public bool IsAnimating()
	{
		return m_Animation.isPlaying;
	}

	/// <summary>
	/// Does nothing while any clip is playing, so taps made during an animation are dropped rather
	/// than queued; it also does nothing when the DecopartsTap3 clip is absent.
	/// </summary>
	public void PlayTapAnimation()
	{
		// アニメーションが再生中でなければ、アニメーションを実行
		if (!IsAnimating() && m_Animation.GetClip("DecopartsTap3") != null)
		{
			m_Animation.Play("DecopartsTap3");
		}
	}

	public void PlayAnimationByCharacter()
	{
		// アニメーションが再生中でなければ、アニメーションを実行
		if (!IsAnimating() && m_Animation.GetClip("DecopartsTap2") != null)
		{
			m_Animation.Play("DecopartsTap2");
		}
	}


	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 stepPoint;
		public Vector3 sitPoint;
		public float lookAroundMinTime;
		public float lookAroundMaxTime;
		public float sitParsent;
		public float minSitTime;
		public float maxSitTime;

		/// <summary>
		/// IsUsable leaves this at its default of 0.
		/// </summary>
		public float stayAnimTime;
	}
}
