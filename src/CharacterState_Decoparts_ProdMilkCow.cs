/*
 * Moves a character onto a milk-cow decoration and back. DecopartsRoutine turns the parameter's
 * entry, middle, action and exit points into positions offset from the deco's local position. The
 * character jumps to the middle point, then sits at the action point while the deco's sprite
 * animation runs for a random time between minActionTime and maxActionTime. It then stands and
 * jumps to the exit. The shadow is off for the whole visit, so OnFinished and OnDecopartsMoving
 * both turn it back on, stop the sprite animation and call Finish with useMask.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_ProdMilkCow : CharacterState_DecopartsBase
{
	private ProdMilkCow m_Decoparts;

	private ProdMilkCow.RoutineParam routineParam;

	public CharacterState_Decoparts_ProdMilkCow(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_ProdMilkCow)
	{
	}

	public override void OnFinished()
	{
		// The shadow and the deco are restored before the base cleanup runs.
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		if (decoparts != null)
		{
			((ProdMilkCow)decoparts).StopSpriteAnimation();
			if (routineParam != null)
			{
				((ProdMilkCow)decoparts).Finish(routineParam.useMask);
			}
		}
		base.OnFinished();
	}

	/// <summary>
	/// This method contains no yield, so its body runs as soon as it is called, and it returns a
	/// fresh base moving routine.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		playing = false;
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		if (decoparts != null)
		{
			((ProdMilkCow)decoparts).StopSpriteAnimation();
			((ProdMilkCow)decoparts).Finish(routineParam.useMask);
		}
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (ProdMilkCow.RoutineParam)param_;
		m_Decoparts = (ProdMilkCow)decoparts;
		// Each point is an offset added to the deco's localPosition; for example, a base of
		// (2,0,0) plus an entryPoint of (-1,0,0) gives (1,0,0).
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 entryPosition = basePosition + routineParam.entryPoint;
		Vector3 middlePosition = basePosition + routineParam.middlePoint;
		Vector3 actionPosition = basePosition + routineParam.actionPoint;
		Vector3 exitPosition = basePosition + routineParam.exitPoint;
		// playing stays true from here until after the exit jump.
		playing = true;
		animeManager.SetActiveShadow(false);
		if (decoparts.IsTurned())
		{
			base.character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			base.character.Direction = Character.DIRECTION.Left;
		}
		PlayJumpMotionAsync(middlePosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		// Faces direction 1 when the entry lies left of the action point (smaller x), and
		// direction 0 otherwise.
		base.character.Direction = (Character.DIRECTION)((!(entryPosition.x < actionPosition.x)) ? 0 : 1);
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, actionPosition, -1f);
		yield return null;
		m_Decoparts.PlaySpriteAnimation();
		animeManager.PlayLoop(CharaAnime.Sit, false);
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minActionTime, routineParam.maxActionTime));
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.Situp, middlePosition, -1f);
		yield return null;
		// The sprite animation runs only while the character sits, from the end of Sitdown until
		// Situp finishes.
		m_Decoparts.StopSpriteAnimation();
		if (decoparts.IsTurned())
		{
			base.character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			base.character.Direction = Character.DIRECTION.BackRight;
		}
		PlayJumpMotionAsync(exitPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		playing = false;
		yield return null;
	}
}
