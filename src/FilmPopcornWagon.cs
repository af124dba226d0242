/*
 * Hands out places at the wagon, with bit i of m_UseBits marking place i as taken. IsUsable sets
 * the bit and passes it as useMask in the routine param. The character state is expected to return
 * that mask to Finish, which clears only that bit. The particle and goods-animation methods are
 * driven from outside. StartPopCornParticle keeps a single timed coroutine, so calling it again
 * replaces the running timer rather than adding a second one.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The popcorn wagon of the film festival: a cat that comes to an entry point goes to its place
/// at the wagon and makes popcorn for a while (the popcorn pops, the goods on the wagon move),
/// sometimes ending in a burst of popcorn. One place per entry point, as bits in m_UseBits.
/// </summary>
public class FilmPopcornWagon : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public Vector3 lookPoint;
		public float minActionTime;
		public float maxActionTime;
		public int index;
		public int useMask;
	}

	[SerializeField] private Vector3[] entryPoints = new Vector3[0];
	[SerializeField] private Vector3[] actionPoints = new Vector3[0];
	[SerializeField] private Vector3[] lookPoints = new Vector3[0];
	[SerializeField] private float minActionTime = 5f;
	[SerializeField] private float maxActionTime = 10f;
	[SerializeField] private ParticleSystem popCornParticle;
	[SerializeField] private ParticleSystem popCornFeverParticle;
	[SerializeField] private Animation goodsAnimation;

	private int m_UseBits;
	private Coroutine m_PopCornRoutine;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return m_UseBits != 0;
	}

	public override bool IsAllBusy()
	{
		// This is a mask of one bit per entry point. For example, 3 entry points give 0b111 = 7,
		// and all are busy only when every one of those bits is set.
		int all = (1 << entryPoints.Length) - 1;
		return (m_UseBits & all) == all;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (m_UseBits & (1 << entryPointIndex)) != 0;
	}

	public override bool IsPlayingAnimation()
	{
		return IsBusy();
	}

	protected override void Awake()
	{
		base.Awake();
		m_UseBits = 0;
	}

	protected override Param IsUsable(Character chara)
	{
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoints.Length; i++)
		{
			int mask = 1 << i;
			// Skips places already taken and entry points farther than the limit, measured in
			// turned local space.
			if ((m_UseBits & mask) != 0 || (RevisionTurn(entryPoints[i]) - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			// The bit is claimed before the param is returned, so a second cat cannot get the same
			// place in the same frame.
			m_UseBits |= mask;
			RoutineParam param = new RoutineParam();
			param.entryPoint = TransformPoint(entryPoints[i]);
			param.actionPoint = TransformPoint(actionPoints[i]);
			param.lookPoint = TransformPoint(lookPoints[i]);
			param.minActionTime = minActionTime;
			param.maxActionTime = maxActionTime;
			param.index = i;
			param.useMask = mask;
			return CreateParam(CharacterState.Decoparts_FilmPopcornWagon, param);
		}
		return null;
	}

	public void Finish(int useMask)
	{
		// Clears only the caller's bit; other places keep their users.
		m_UseBits &= ~useMask;
	}

	/// <summary>Pops popcorn for the time.</summary>
	public void StartPopCornParticle(float time)
	{
		if (popCornParticle == null)
		{
			return;
		}
		if (m_PopCornRoutine != null)
		{
			// Stopping the old timer stops it from halting the particle early, so the latest call
			// sets the end time.
			StopCoroutine(m_PopCornRoutine);
		}
		m_PopCornRoutine = StartCoroutine(_PopCorn(time));
	}

	public void StopPopCornParticle()
	{
		if (m_PopCornRoutine != null)
		{
			StopCoroutine(m_PopCornRoutine);
			m_PopCornRoutine = null;
		}
		if (popCornParticle != null)
		{
			popCornParticle.Stop();
		}
	}

	public void StartPopCornFeverParticle()
	{
		if (popCornFeverParticle != null)
		{
			popCornFeverParticle.Play();
		}
	}

	public void StopPopCornFeverParticle()
	{
		if (popCornFeverParticle != null)
		{
			popCornFeverParticle.Stop();
		}
	}

	public void StartGoodsAnimation()
	{
		if (goodsAnimation != null)
		{
			goodsAnimation.Play();
		}
	}

	public void StopGoodsAnimation()
	{
		if (goodsAnimation != null)
		{
			goodsAnimation.Stop();
		}
	}

	IEnumerator _PopCorn(float time)
	{
		// Reached only through StartPopCornParticle, which has already checked that the particle
		// is set.
		popCornParticle.Play();
		yield return new WaitForSeconds(time);
		popCornParticle.Stop();
		// Clears the handle so that a later Stop call does not stop a finished routine.
		m_PopCornRoutine = null;
	}
}
