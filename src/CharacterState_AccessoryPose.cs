/*
 * Plays one accessory special motion picked at random from what the character wears. If the
 * character cannot move afterwards, it walks back onto the nearest grid point. The constructor
 * sets a tap to switch to Focus only when no next state is pending. It also registers
 * JumpToSpaceRoutine to run when IsNotMovableLight holds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_AccessoryPose : CharacterStateBase
{
	public CharacterState_AccessoryPose(Character chara, CharacterAnimeManager anime, System.Object param, bool resume)
		: base(chara, anime, CharacterState.AccessoryPose, CharacterStateType.Play)
	{
		RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
		DefaultTapReaction = TapReactionContext.CreateImmediate(() =>
		{
			if (chara.IsNextStateWorking() == false)
			{
				ChangeState(CharacterState.Focus, null);
			}
		});
		RegisterInterrupt(
			IsNotMovableLight,
			JumpToSpaceRoutine
		);
	}

	public override IEnumerator Routine(System.Object param, bool resumed)
	{
		List<WearAccessoryInfo> specialMotions = character.m_AccessoryManager.GetSpecialMotions();
		// Needs at least one special motion: the int Random.Range(0, Count) excludes Count, so an
		// empty list leaves no valid index.
		WearAccessoryInfo targetMotion = specialMotions[UnityEngine.Random.Range(0, specialMotions.Count)];

		if (targetMotion.SpecialMotion == CharaAnime.CatPlay)
		{
			// The int Random.Range excludes its upper bound, so Range(2, 3) always gives a repeat
			// count of 2.
			PlaySleep(targetMotion.SpecialMotion, UnityEngine.Random.Range(2, 3));
			yield return null;
		}
		else if (targetMotion.SpecialMotion == CharaAnime.YukataGoldFish || targetMotion.SpecialMotion == CharaAnime.YukataFireWork)
		{
			// The yukata motions tint the fan with the motion's colour, play twice, and then
			// switch back to Wait.
			animeManager.SetToolColor(targetMotion.SpecialMotion, "YUKATA_FAN_COLOR", targetMotion.SpecialMotionColor);
			PlayAnimeAsync(targetMotion.SpecialMotion, 2, false); // 2：アニメの再生回数
			yield return null;
			PlayAnimeAsync(CharaAnime.Wait, false);
			yield return null;
		}
		else
		{
			if (targetMotion.SpecialMotion == CharaAnime.RainCoat)
			{
				animeManager.SetToolColor(CharaAnime.RainCoat, "RAINCOAT0", targetMotion.SpecialMotionColor);
			}
			PlayAnimeAsync(targetMotion.SpecialMotion, UnityEngine.Random.Range(2, 3), false); // 2：アニメの再生回数
			yield return null;
		}

		if (IsNotMovable())
		{
			var currentPosition = GetPosition();
			var currentCoord = MapController.sInstance.Position2NearCoord(currentPosition);
			var currentGridPosition = CharacterStateBase.GetPositionByCoord(currentCoord);
			// A squared distance above 0.01 means the character sits more than 0.1 units away from
			// the grid point.
			if ((currentGridPosition - currentPosition).sqrMagnitude > 0.01f)
			{
				GotoWalkLiner(currentGridPosition, null);
				yield return null;
			}
		}
	}
}
