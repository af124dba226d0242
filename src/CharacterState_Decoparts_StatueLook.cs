/*
 * Runs a character to a StatueLook decoration's entry point and turns it toward the statue. It
 * waits in the Wait loop for a random time between timeMin and timeMax, then plays GladMute2. Only
 * the IN action type does anything; any other type ends DecopartsRoutine at once. OnFinished
 * restores the shadow and passes useFlag, the character and index to Finish before the base
 * cleanup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_StatueLook : CharacterState_DecopartsBase
{
	StatueLook drarivanStatue = null;
	StatueLook.RoutineParam routineParam = null;
	StatueLook.RouteParam routeParam = null;
	StatueLook.ActionType actionType = StatueLook.ActionType.NUM;

	public CharacterState_Decoparts_StatueLook(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_StatueLook)
	{
	}
	public override void OnFinished()
	{
		RestoreShadow();
		if (decoparts != null && routineParam != null)
		{
			(decoparts as StatueLook).Finish(routineParam.useFlag, character, routineParam.index);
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
		routineParam = (StatueLook.RoutineParam)param_;
		drarivanStatue = decoparts.GetComponent<StatueLook>();

		switch (routineParam.actionType)
		{
		case StatueLook.ActionType.IN:
			RunAsyncAndBlockedResume(InRoutine(routineParam, resumed));
			yield return null;
			break;
		}
	}

	IEnumerator InRoutine(StatueLook.RoutineParam param, bool resumed)
	{
		GotoRunningLinerNoNormalize(param.entryPoint, true);
		yield return null;

		//入場時の向きに応じて向きを変える
		if( drarivanStatue.reversFlag )
		{
			if( !drarivanStatue.IsTurned() ){
				// reversFlag swaps the mapping. Without it, an unturned statue gives BackRight and
				// a turned one gives Back; with it, the other way round.
				character.Direction = Character.DIRECTION.Back;
			}else{
				character.Direction = Character.DIRECTION.BackRight;
			}
		}
		else
		{
			if( !drarivanStatue.IsTurned() ){
				character.Direction = Character.DIRECTION.BackRight;
			}else{
				character.Direction = Character.DIRECTION.Back;
			}
		}

		animeManager.PlayLoop(CharaAnime.Wait);
		yield return null;

		float time = Random.Range(param.timeMin, param.timeMax);
		// Counts the random duration down by one frame delta per frame. Random.Range with float
		// bounds may return either bound.
		while( 0 < time )
		{
			time -= Time.deltaTime;
			yield return null;
		}

		PlayAnimeAsync(CharaAnime.GladMute2);
		yield return null;
	}
}
