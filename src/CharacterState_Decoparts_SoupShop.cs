/*
 * Has a character sit at a SoupShop while its facility is cooking. The character goes to a point
 * partway from entryPoint to sitPoint, plays Sitdown2 onto the seat and loops Sit2. It stays until
 * an abort request, until cooking stops or the wait-item list empties, or until a random time
 * passes, whichever comes first. It then stands back up with Situp2 and walks out. OnFinished
 * returns useMask to the shop.
 */
using ex2D;
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_SoupShop : CharacterState_DecopartsBase
{
	private SoupShop.RoutineParam routineParam;
	private SoupShop soupShop;

	public CharacterState_Decoparts_SoupShop(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_SoupShop)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (this.decoparts != null && this.routineParam != null)
		{
			((SoupShop)decoparts).Finish(this.routineParam.useMask);
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.routineParam = (SoupShop.RoutineParam)param_;
		this.soupShop = (SoupShop)this.decoparts;
		Vector3 basePosition = this.decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + this.routineParam.entryPoint;
		Vector3 toPosition = basePosition + this.routineParam.sitPoint;
		// sitStartTiming is the fraction of the entry-to-seat distance where sitting begins.
		Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, this.routineParam.sitStartTiming);
		this.KeepGotoNoNormalize(middlePosition);
		yield return null;
		this.SetLookDirection(fromPosition);
		// The same sitTime sets the length of both sitting down and standing up.
		this.PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, toPosition, this.routineParam.sitTime);
		yield return null;
		this.SetPosition(toPosition);
		this.SetLookDirection(this.decoparts.GetCenter());
		this.animeManager.PlayLoop(CharaAnime.Sit2, false);
		float deltaTime = 0f;
		float nextTime = UnityEngine.Random.Range(this.routineParam.minActionTime, this.routineParam.maxActionTime);
		// If any condition already fails when the character sits, the loop ends at once and the
		// character stands right back up.
		while (!base.RequestingAbort() && this.routineParam.facility.m_CookingStartTime > 0L && this.routineParam.facility.GetWaitItemList().Count > 0)
		{
			// nextTime caps the stay in seconds. For example, 4 s ends the loop after about 4 s of
			// frames even while cooking continues.
			if (nextTime <= deltaTime)
			{
				break;
			}
			deltaTime += Time.deltaTime;
			yield return null;
		}
		this.SetLookDirection(fromPosition);
		this.PlayAnimeAndMoveAsync(CharaAnime.Situp2, middlePosition, this.routineParam.sitTime);
		yield return null;
		this.SetPosition(middlePosition);
		this.GotoWalkLinerNoNormalize(fromPosition, null, 1f);
		yield return null;
		yield break;
	}
}
