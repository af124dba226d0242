/*
 * Makes a character dive onto a cushion deco part. It runs part of the way toward the action
 * point, jumps along a curve onto it, sits, tumbles and jumps back to the entry point. Points come
 * from routineParam as offsets from the part's local position. OnFinished restores the shadow and
 * releases the part with useFlag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_SnoopyCushion : CharacterState_DecopartsBase
{
	SnoopyCushion.RoutineParam routineParam = null;


	public CharacterState_Decoparts_SnoopyCushion(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_SnoopyCushion)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		
		RestoreShadow();		

		if (decoparts != null && routineParam != null)
		{
			((SnoopyCushion)decoparts).Finish(routineParam.useFlag);
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (SnoopyCushion.RoutineParam)param_;				
		Vector3 basePosition = decoparts.transform.localPosition;		
        SnoopyCushion cushion = decoparts.GetComponent<SnoopyCushion>();
		
		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 toPosition   = basePosition + routineParam.actionPoint;

		// actionStartTiming picks where the run-up stops. For example, 0.25 stops a quarter of the
		// way from the entry point to the action point.
		Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.actionStartTiming);
		
		KeepGotoNoNormalize(middlePosition);		
		yield return null;

		SetLookDirection(toPosition);
		
        Vector3 offset = (toPosition + middlePosition) * 0.5f;
		// The curve's middle point lies halfway between the run-up end and the action point,
		// raised by diveJumpHeight along Character.JumpVector.
		Bezier2 bezier = new Bezier2(middlePosition, offset + Character.JumpVector * routineParam.diveJumpHeight, toPosition);
        PlayAnimeAsync(CharaAnime.Jump1);
		yield return null;
        animeManager.Play(CharaAnime.Jump2);

		float t = 0.0f;
		float time = routineParam.actionTime;
		bool switchAnime = false;
		// progress runs from 0 to 1 over actionTime seconds. The dive animation replaces Jump2
		// only once, on the first frame where progress passes action2StartTiming.
		while (t < time)
		{
			t += Time.deltaTime;
			float progress = Mathf.Clamp01(t / time);
			
			if (!switchAnime && progress > routineParam.action2StartTiming)
			{
				animeManager.Play(CharaAnime.Dive);
				switchAnime = true;
			}
			
			SetPosition(bezier.GetPointAtTime(progress));
			yield return null;
		}
		
		// Dust is emitted only when the part has a SnoopyCushion component.
		if (cushion != null) {
		    cushion.EmmitDustParticle();
        }

        middlePosition = fromPosition + routineParam.diveLandingOffset;
		SetPosition(toPosition);

		// The sit time is drawn once, between minSitTime and maxSitTime.
		WaitForSecondWithRequestingAbort(Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
		yield return null;

        PlayAnimeAsync(CharaAnime.Tumble2);
		yield return null;

		SetLookDirection(fromPosition);
        PlayJumpMotionAsync(fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
	}
}
