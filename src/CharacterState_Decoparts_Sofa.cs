/*
 * Seats a character on a Sofa part using a Sofa.RoutineParam passed in as param_. The character
 * goes to a point between entryPoint and actionPoint, plays Sitdown while sliding onto actionPoint
 * over actionTime, and loops Sit for a random time. It then plays Situp while sliding back over
 * situpTime and walks out to entryPoint. OnFinished hands useFlag back to the Sofa.
 */
using ex2D;
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class CharacterState_Decoparts_Sofa : CharacterState_DecopartsBase
{
	private Sofa.RoutineParam m_routineParam;

	public CharacterState_Decoparts_Sofa(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_Sofa)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		// Skipped when the routine ended before m_routineParam was set.
		if (this.decoparts != null && this.m_routineParam != null)
		{
			((Sofa)decoparts).Finish(this.m_routineParam.useFlag);
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		Sofa sofa = this.decoparts.GetComponent<Sofa>();
		this.m_routineParam = (Sofa.RoutineParam)param_;
		Vector3 basePosition = this.decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + this.m_routineParam.entryPoint;
		Vector3 toPosition = basePosition + this.m_routineParam.actionPoint;
		// actionStartTiming is the fraction of the way from entry to action where sitting starts.
		// For example, 0.6 with entry (0,0) and action (5,0) gives (3,0).
		Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, this.m_routineParam.actionStartTiming);
		this.KeepGotoNoNormalize(middlePosition);
		yield return null;
		// Faces FRONT_RIGHT when the entry lies right of, or level with, the seat, and FRONT_LEFT
		// otherwise.
		Character.DIRECTION sitDirection = (fromPosition.x >= toPosition.x) ? Character.DIRECTION.FRONT_RIGHT : Character.DIRECTION.FRONT_LEFT;
		this.character.Direction = sitDirection;
		this.animeManager.Play(CharaAnime.Sitdown, null, false);
		float time = this.m_routineParam.actionTime;
		sofa.PlayFluffySE();
		float t = 0f;
		while (t < time)
		{
			t += Time.deltaTime;
			// t / time can pass 1 on the last frame, but Lerp clamps it, and the next lines snap
			// to toPosition anyway.
			this.SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
			yield return null;
		}
		this.animeManager.PlayLoop(CharaAnime.Sit, false);
		this.SetPosition(toPosition);
		// The sit time is drawn from [minSitTime, maxSitTime], and an abort request can cut it
		// short.
		this.WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(this.m_routineParam.minSitTime, this.m_routineParam.maxSitTime));
		yield return null;
		this.SetLookDirectionLR(fromPosition, false);
		this.animeManager.Play(CharaAnime.Situp, null, false);
		t = 0f;
		time = this.m_routineParam.situpTime;
		while (t < time)
		{
			t += Time.deltaTime;
			this.SetPosition(Vector3.Lerp(toPosition, middlePosition, t / time));
			yield return null;
		}
		this.SetPosition(middlePosition);
		this.GotoWalkLinerNoNormalize(fromPosition, null, 1f);
		yield return null;
		yield break;
	}
}
