/*
 * Runs a frog fountain decoration whose slots are bits in sits. IsUsable gives a nearby character
 * the first free slot and fills a RoutineParam with turned path points, sit timings and an action
 * time range. Finish clears the same mask. When isSplash is set, slot 0 becomes the splash slot
 * with an extra sit point. Separate helpers play the water, splash and fountain sprite animations,
 * stop the water and splash ones, and report whether the water clip still runs.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// アマガエル噴水
/// </summary>
public class FrogFountain : DecopartsManager
{
	/// <summary>
	/// useMask carries the claimed slot's single bit back to Finish; sitPoint is filled only for
	/// the splash slot.
	/// </summary>
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 middlePoint;
		public Vector3 actionPoint;
		public Vector3 exitPoint;
		public Vector3 sitPoint;
		public float sitTime;
		public float sitStartTiming;
		public bool splash;
		public int useMask;
		public float minActionTime;
		public float maxActionTime;
	}

	/// <summary>
	/// Entry, middle, action and exit lists are read with the same slot index, so each needs at
	/// least as many items as m_EntryPoints.
	/// </summary>
	[SerializeField] private List<Vector3>	m_EntryPoints;
	[SerializeField] private List<Vector3>	m_MiddlePoints;
	[SerializeField] private List<Vector3>	m_ActionPoints;
	[SerializeField] private List<Vector3>  m_ExitPoints;
	[SerializeField] private Vector3 m_SitPoint;
	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_FrogFountain;

	/// <summary>
	/// Centre timings; the side pair below replaces them for the splash slot when that slot is not
	/// the centre.
	/// </summary>
	[SerializeField] private float	m_SitTime = 0.8f;
	[SerializeField] private float	m_SitStartTimiing = 0.7f;

	[SerializeField] private float 	m_SideSitTime = 0.8f;
	[SerializeField] private float	m_SideSitStartTiming = 0.7f;
	[SerializeField] private float 	m_MinActionTime = 10.0f;
	[SerializeField] private float	m_MaxActionTime = 15.0f;

	[SerializeField] private bool isSplash = true;

	[SerializeField] exSpriteAnimation m_WaterAnimation;
	[SerializeField] exSpriteAnimation m_SplashAnimation;
	[SerializeField] exSpriteAnimation m_FountainAnimation;

	readonly string WATER_ANIM_NAME    = "FrogFountain_Water";
	readonly string SPLASH_ANIM_NAME   = "FrogFountain_Splash";
	readonly string FOUNTAIN_ANIM_NAME = "FrogFountain_Fountain";

	/// <summary>
	/// Bit i set means slot i is taken; Finish clears bits.
	/// </summary>
	private int		sits;
	
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints.ToArray());
	}

	public override bool IsBusy()
	{
		return sits != 0;
	}

	public override bool IsAllBusy()
	{
		// Full when every bit below the action point count is set: three action points give mask
		// 7.
		int	mask = ( 1 << m_ActionPoints.Count ) - 1;
		return ( sits & mask ) == mask;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return ( sits & ( 1 << entryPointIndex ) ) != 0;
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	protected override void Awake()
	{
		base.Awake();

		sits = 0;
	}

	public void Finish(int useMask)
	{
		sits &= ~useMask;
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		Vector3 charaPosition = chara.transform.localPosition - transform.localPosition;

		// The first free slot within range wins.
		for (int i = 0; i < m_EntryPoints.Count; ++i)
		{
			Vector3 entryPoint       = RevisionTurn(m_EntryPoints[i]);
			int entryPointUseFlag = 1<<i;
			if ((sits & entryPointUseFlag) != 0)
			{
				continue;
			}
			
			Vector3 diff = entryPoint - charaPosition;
			if (diff.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			RoutineParam param = new RoutineParam();

			param.entryPoint  = entryPoint;
			// Only slot 0 can splash. isCeneter compares Count/2 with i, which is 0 here. With
			// three action points, 3/2 = 1, so the side timings are used; only a count of zero or
			// one picks the centre timings.
			if ( i == 0 && isSplash)
			{
				bool isCeneter = (m_ActionPoints.Count/2) == i;
				param.sitStartTiming = !isCeneter ? m_SideSitStartTiming : m_SitStartTimiing;
				param.sitTime        = !isCeneter ? m_SideSitTime : m_SitTime;
				param.middlePoint = RevisionTurn(m_MiddlePoints[i]);
				param.actionPoint = RevisionTurn(m_ActionPoints[i]);
				param.exitPoint   = RevisionTurn(m_ExitPoints[i]);
				param.sitPoint    = RevisionTurn(m_SitPoint);
				param.useMask     = entryPointUseFlag;
				param.splash      = true;
				param.minActionTime = m_MinActionTime;
				param.maxActionTime = m_MaxActionTime;
			}
			else
			{
				param.sitStartTiming = m_SitStartTimiing;
				param.sitTime        = m_SitTime;
				param.middlePoint = RevisionTurn(m_MiddlePoints[i]);
				param.actionPoint = RevisionTurn(m_ActionPoints[i]);
				param.exitPoint   = RevisionTurn(m_ExitPoints[i]);
				param.useMask     = entryPointUseFlag;
				param.splash      = false;
				param.minActionTime = m_MinActionTime;
				param.maxActionTime = m_MaxActionTime;
			}

			// Claim the slot before handing the param out.
			sits |= param.useMask;

			return CreateParam(changeState, param);
		}

		return null;
	}

	public void PlayWaterAnimation(){
		// Each play helper does nothing when its sprite animation is unassigned, and otherwise
		// activates the object before playing the named clip.
		if(m_WaterAnimation != null){
			m_WaterAnimation.gameObject.SetActive(true);
			m_WaterAnimation.Play(WATER_ANIM_NAME);
		}
	}

	public void PlaySplashAnimation(){
		if(m_SplashAnimation != null){
			m_SplashAnimation.gameObject.SetActive(true);
			m_SplashAnimation.Play(SPLASH_ANIM_NAME);
		}
	}

	public void PlayFountainAnimation(){
		if(m_FountainAnimation != null){
			m_FountainAnimation.gameObject.SetActive(true);
			m_FountainAnimation.Play(FOUNTAIN_ANIM_NAME);
		}
	}

	/// <summary>
	/// Stops and hides the water and splash sprites; the fountain sprite is not touched.
	/// </summary>
	public void StopAnimation(){
		m_WaterAnimation.Stop();
		m_WaterAnimation.gameObject.SetActive(false);
		m_SplashAnimation.Stop();
		m_SplashAnimation.gameObject.SetActive(false);
	}

	public bool IsPlaySpriteAnimation(){
		// Reports only on the water clip.
		return m_WaterAnimation.IsPlaying(WATER_ANIM_NAME);
	}
}
