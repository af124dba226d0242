/*
 * Takes a character onto a StatueRide decoration for a sit of five to ten seconds. It runs to the
 * entry point and to path[0], jumps to path[1] and sits 0.5 lower. It then stands and jumps back
 * to path[0]. Path points go through TransformPoint before use. Only the IN action type is
 * handled. OnFinished restores the shadow and passes useFlag, the character and index to Finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_StatueRide : CharacterState_DecopartsBase
{
	StatueRide drarivanStatue = null;
	StatueRide.RoutineParam routineParam = null;
	StatueRide.RouteParam routeParam = null;
	StatueRide.ActionType actionType = StatueRide.ActionType.NUM;

	public CharacterState_Decoparts_StatueRide(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_StatueRide)
	{
	}
	public override void OnFinished()
	{
		RestoreShadow();
		if (decoparts != null && routineParam != null)
		{
			(decoparts as StatueRide).Finish(routineParam.useFlag, character, routineParam.index);
		}

		base.OnFinished();
	}
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if( null != decoparts ){
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (StatueRide.RoutineParam)param_;
		drarivanStatue = decoparts.GetComponent<StatueRide>();

		switch (routineParam.actionType)
		{
		case StatueRide.ActionType.IN:
			RunAsyncAndBlockedResume(InRoutine(routineParam, resumed));
			yield return null;
			break;
		}
	}

	IEnumerator InRoutine(StatueRide.RoutineParam param, bool resumed)
	{
		GotoRunningLinerNoNormalize(param.entryPoint, true);
		yield return null;

		GotoRunningLinerNoNormalize(TransformPoint(param.param.path[0]), true);
		yield return null;

		//入場時の向きに応じて向きを変える
		if( !drarivanStatue.IsTurned() ){
			// An unturned statue gives Back before the jump and Right after it. A turned one gives
			// BackRight and Left.
			character.Direction = Character.DIRECTION.Back;
		}else{
			character.Direction = Character.DIRECTION.BackRight;
		}

		PlayJumpMotionAsync(TransformPoint(param.param.path[1]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		//入場時の向きに応じて向きを変える
		if( !drarivanStatue.IsTurned() ){
			character.Direction = Character.DIRECTION.Right;
		}else{
			character.Direction = Character.DIRECTION.Left;
		}

		PlayAnimeAndMoveAsync(CharaAnime.Sit, TransformPoint(param.param.path[1] - Vector3.up * 0.5f), -1f);
		yield return null;

		{
			float time = Random.Range(5f, 10f);
			while( 0 < time )
			{
				time -= Time.deltaTime;
				// Random.Range(0, 100) returns 0 to 99, so each frame has a 3 in 100 chance of a
				// SitShake. Each shake also takes an extra second off the remaining time before
				// Sit resumes.
				if( 2 >= Random.Range(0, 100) )
				{
					PlayAnimeAsync(CharaAnime.SitShake, 3);
					yield return null;
					time--;
					animeManager.PlayLoop(CharaAnime.Sit);
				}
				yield return null;
			}
		}

		// Situp moves back up to path[1], undoing the 0.5 offset, before the jump back.
		PlayAnimeAndMoveAsync(CharaAnime.Situp, TransformPoint(param.param.path[1]), -1f);
		yield return null;

		PlayJumpMotionAsync(TransformPoint(param.param.path[0]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
	}

}
