/*
 * Seats a customer at a shop. The customer walks to a point sitStartTiming of the way from the
 * entry point to the seat, then sits while moving to the seat over sitTime. The customer stays
 * until an abort is requested, cooking has not started, the facility's wait list is empty, or a
 * random time between minActionTime and maxActionTime passes. The customer then stands, moving
 * back to the same middle point, and walks out to the entry point. OnFinished returns useMask to
 * the shop.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_SecondFacilityShop : CharacterState_DecopartsBase
{
	private SecondFacilityShop.RoutineParam m_RoutineParam;

	private SecondFacilityShop m_Shop;

	public CharacterState_Decoparts_SecondFacilityShop(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_SecondFacilityShop)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null && m_RoutineParam != null)
		{
			((SecondFacilityShop)decoparts).Finish(m_RoutineParam.useMask);
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_RoutineParam = (SecondFacilityShop.RoutineParam)param_;
		m_Shop = (SecondFacilityShop)decoparts;
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + m_RoutineParam.entryPoint;
		Vector3 toPosition = basePosition + m_RoutineParam.sitPoint;
		// For example, a sitStartTiming of 0.5 puts the sit start halfway between the entry point
		// and the seat; Lerp clamps values outside 0 to 1.
		Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, m_RoutineParam.sitStartTiming);
		KeepGotoNoNormalize(middlePosition);
		yield return null;
		SetLookDirection(fromPosition);
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, toPosition, m_RoutineParam.sitTime);
		yield return null;
		SetPosition(toPosition);
		SetLookDirection(decoparts.GetCenter());
		animeManager.PlayLoop(CharaAnime.Sit2);
		float actionTime = UnityEngine.Random.Range(m_RoutineParam.minActionTime, m_RoutineParam.maxActionTime);
		float t_wait = 0f;
		// Leaves as soon as any condition fails, so an empty wait list or an m_CookingStartTime of
		// zero or less ends the stay on the first check.
		while (!RequestingAbort() && m_RoutineParam.facility.m_CookingStartTime > 0 && m_RoutineParam.facility.GetWaitItemList().Count > 0 && actionTime > t_wait)
		{
			t_wait += Time.deltaTime;
			yield return null;
		}
		SetLookDirection(fromPosition);
		PlayAnimeAndMoveAsync(CharaAnime.Situp2, middlePosition, m_RoutineParam.sitTime);
		yield return null;
		SetPosition(middlePosition);
		GotoWalkLinerNoNormalize(fromPosition);
		yield return null;
	}
}
