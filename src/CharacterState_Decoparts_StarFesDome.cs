/*
 * Runs one visit to a StarFesDome decoration. The character walks to points given as offsets from
 * the decoration's position and sits or sleeps for a random time between minActionTime and
 * maxActionTime. It then walks back to the entry point. param is kept so OnFinished can pass its
 * useMask to Finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_StarFesDome : CharacterState_DecopartsBase
{
	private StarFesDome.RoutineParam param = null;

	public CharacterState_Decoparts_StarFesDome(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_StarFesDome)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null && param != null)
		{
			(decoparts as StarFesDome).Finish(param.useMask);
		}
	}

	protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
	{
		param = (StarFesDome.RoutineParam)_param;

		Vector3 basePosition = decoparts.transform.localPosition;

		Vector3 entryPoint = basePosition + param.entryPoint;
		Vector3 sitEndPoint	= basePosition + param.sitPoint;
		
		character.SetFront();
		SetDirection(false);
		// SIT_ON goes straight to the sit point and crouches facing back. Any other type walks the
		// wayPoint offsets in order, sleeps facing the decoration, then walks them in reverse, so
		// [a, b] is walked a, b, sit, b, a.
		if (param.type == (int)StarFesDome.ActionType.SIT_ON)
		{
			GotoWalkLinerNoNormalize(sitEndPoint);
			yield return null;

			character.SetBack();
			SetDirection(false);
			animeManager.PlayLoop(CharaAnime.Crouch);
			WaitForSecondWithRequestingAbort(Random.Range(param.minActionTime, param.maxActionTime));
			yield return null;
		}
		else
		{
			foreach (Vector3 p in param.wayPoint)
			{
				GotoWalkLinerNoNormalize(p + basePosition);
				yield return null;
			}

			GotoWalkLinerNoNormalize(sitEndPoint);
			yield return null;

			SetLookDirectionLR(decoparts.transform.localPosition, true);
			PlayAnimeAsync(CharaAnime.SleepBegin, false);
			yield return null;

			animeManager.PlayLoop(CharaAnime.SleepingOpenEye, false);
			WaitForSecondWithRequestingAbort(Random.Range(param.minActionTime, param.maxActionTime));
			yield return null;

			for (int i=param.wayPoint.Count - 1; i >= 0; i--)
			{
				GotoWalkLinerNoNormalize(param.wayPoint[i] + basePosition);
				yield return null;
			}
		}

		GotoWalkLiner(entryPoint);
		yield return null;
	}
}
