/*
 * Takes a character into a pumpkin house and seats it. The house plays its tap animation, then a
 * random number of further animations, and the character walks back out with a random closing
 * reaction. Every point in the routine parameter is an offset added to the decoration's local
 * position. The character's position at the start of the routine is saved, and OnDecopartsMoving
 * puts the character back there when the house is moved. The playing flag is true only from
 * sitting down until standing up.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Halloween16PumpkinHouse : CharacterState_DecopartsBase
{
	private Halloween16PumpkinHouse.RoutineParam m_Param;

	private Halloween16PumpkinHouse m_Deco;

	/// <summary>
	/// Starts at zero and is overwritten at the start of DecopartsRoutine. A move before the
	/// routine runs therefore sends the character to the origin.
	/// </summary>
	private Vector3 m_DefaultPosition = Vector3.zero;

	public CharacterState_Decoparts_Halloween16PumpkinHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Halloween16PumpkinHouse)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		if (m_Deco != null)
		{
			// m_Deco is assigned just before m_Param in DecopartsRoutine, so a non-null m_Deco
			// means the routine has already started.
			m_Deco.Finish(m_Param.useMask);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		SetPosition(m_DefaultPosition);
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Deco = (Halloween16PumpkinHouse)decoparts;
		m_Param = (Halloween16PumpkinHouse.RoutineParam)param_;
		m_DefaultPosition = GetPosition();
		Vector3 entryPosition = decoparts.transform.localPosition + m_Param.entryPoint;
		Vector3 thresholdPosition = decoparts.transform.localPosition + m_Param.thresholdPoint;
		Vector3 stayPosition = decoparts.transform.localPosition + m_Param.stayPoint;
		Vector3 sitPosition = decoparts.transform.localPosition + m_Param.sitPoint;
		Vector3 sitLookPosition = decoparts.transform.localPosition + m_Param.sitLookPoint;
		GotoRunningLinerNoNormalize(thresholdPosition);
		yield return null;
		GotoRunningLinerNoNormalize(stayPosition);
		yield return null;
		playing = true;
		SetLookDirection(sitLookPosition);
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, sitPosition, 0.3f);
		yield return null;
		RunAsyncAndBlockedResume(_FirstStayAnimation(m_Param.stayAnimTime), null, null);
		yield return null;
		// Integer Random.Range excludes its upper bound. Example: min 2 and max 5 give 2 to 4
		// extra animations. The loop stops early when an abort is requested.
		for (int stayCount = UnityEngine.Random.Range(m_Param.minStayCount, m_Param.maxStayCount); stayCount > 0 && !RequestingAbort(); stayCount--)
		{
			RunAsyncAndBlockedResume(_StayAnimation(m_Param.stayAnimTime), null, null);
			yield return null;
		}
		PlayAnimeAndMoveAsync(CharaAnime.Situp2, stayPosition, 0.3f);
		yield return null;
		playing = false;
		GotoRunningLinerNoNormalize(thresholdPosition);
		yield return null;
		GotoRunningLinerNoNormalize(entryPosition);
		yield return null;
		// Range(0, 4) yields 0 to 3, and 3 has no case, so one exit in four plays no reaction.
		switch (UnityEngine.Random.Range(0, 4))
		{
		case 0:
			PlayAnimeAsync(CharaAnime.Glad);
			yield return null;
			break;
		case 1:
			PlayAnimeAsync(CharaAnime.FarmCare);
			yield return null;
			break;
		case 2:
			PlayAnimeAsync(CharaAnime.Tumble);
			yield return null;
			PlayAnimeAsync(CharaAnime.Surprise);
			yield return null;
			break;
		}
	}

	/// <summary>
	/// Starts the house's tap animation, waits animTime seconds by summing frame deltas, then adds
	/// a one-second wait that an abort can cut short.
	/// </summary>
	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		Halloween16PumpkinHouse decoHouse = (Halloween16PumpkinHouse)decoparts;
		float now = 0f;
		float limit = animTime;
		decoHouse.PlayTapAnimation();
		while (now < limit)
		{
			now += Time.deltaTime;
			yield return null;
		}
		WaitForSecondWithRequestingAbort(1f);
		yield return null;
	}

	protected IEnumerator _StayAnimation(float animTime)
	{
		Halloween16PumpkinHouse decoHouse = (Halloween16PumpkinHouse)decoparts;
		float now = 0f;
		float limit = animTime;
		decoHouse.PlayAnimation();
		while (now < limit)
		{
			now += Time.deltaTime;
			yield return null;
		}
		// Adds a random pause of 0.1 to 0.5 s between repeated house animations.
		yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));
	}
}
