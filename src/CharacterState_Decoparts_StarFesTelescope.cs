/*
 * Walks a character to the StarFesTelescope decoration's sit point and crouches for a random time
 * between minActionTime and maxActionTime. It then walks back to the entry point; both points are
 * offsets from the decoration's position. param is kept so OnFinished can pass useMask to Finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_StarFesTelescope : CharacterState_DecopartsBase
{
	private StarFesTelescope.RoutineParam param = null;

	public CharacterState_Decoparts_StarFesTelescope(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_StarFesTelescope)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null && param != null)
		{
			(decoparts as StarFesTelescope).Finish(param.useMask);
		}
	}

	protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
	{
		param = (StarFesTelescope.RoutineParam)_param;

		Vector3 basePosition = decoparts.transform.localPosition;

		Vector3 entryPoint = basePosition + param.entryPoint;
		Vector3 sitEndPoint	= basePosition + param.sitPoint;
		
		character.SetFront();
		SetDirection(false);

		GotoWalkLinerNoNormalize(sitEndPoint);
		yield return null;

		animeManager.PlayLoop(CharaAnime.Crouch);
		WaitForSecondWithRequestingAbort(Random.Range(param.minActionTime, param.maxActionTime));
		yield return null;

		GotoWalkLiner(entryPoint);
		yield return null;
	}
}
