/*
 * Walks a character to the pot's entry point and jumps it to half a unit above the sit point. It
 * sits for 5 to 10 seconds, stands, waits and jumps back to the entry. Each facing direction is
 * chosen from the decoration's IsTurned. Finish runs in OnFinished only once the routine has
 * stored its param.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_PotJump : CharacterState_DecopartsBase
{
	private PotJump m_Decoparts;

	private PotJump.RoutineParam routineParam;

	public CharacterState_Decoparts_PotJump(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_PotJump)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();
		if (decoparts != null && routineParam != null)
		{
			((PotJump)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
		}
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (decoparts != null)
		{
			// Resets the pot's scale and rotation to identity before the base moving routine runs.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (PotJump.RoutineParam)param_;
		m_Decoparts = decoparts.GetComponent<PotJump>();
		GotoRunningLinerNoNormalize(routineParam.entryPoint, false, 1f);
		yield return null;
		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		yield return null;
		PlayAnimeAsync(CharaAnime.Wait);
		yield return null;
		HideShadow();
		// The jump lands 0.5 above the seat, and PlayAnimeAndMoveAsync then lowers the character
		// onto sitPoint. Standing up reverses this step.
		PlayJumpMotionAsync(routineParam.sitPoint + Vector3.up * 0.5f);
		yield return null;
		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		yield return null;
		HideShadow();
		PlayAnimeAndMoveAsync(CharaAnime.Sit, routineParam.sitPoint);
		yield return null;
		// Random.Range on floats, so the sit lasts anywhere from 5 to 10 seconds.
		float time = UnityEngine.Random.Range(5f, 10f);
		PlayLoop(CharaAnime.Sit);
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		PlayLoop(CharaAnime.Situp);
		PlayAnimeAndMoveAsync(CharaAnime.Situp, routineParam.sitPoint + Vector3.up * 0.5f);
		yield return null;
		RestoreShadow();
		PlayLoop(CharaAnime.Wait);
		WaitForSecond(1f);
		yield return null;
		PlayJumpMotionAsync(routineParam.entryPoint);
		yield return null;
	}
}
