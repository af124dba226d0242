/*
 * Moves a character across stepping stones. Without a running path it makes two jumps, to the jump
 * point and then to the end point. With a path it runs to each point in turn and then on to the
 * end. OnFinished finishes the stone and restores the shadow.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_SteppingStone : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_SteppingStone(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_SteppingStone)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null)
		{
			((SteppingStone)decoparts).Finish();
		}

		RestoreShadow();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		SteppingStone.RoutineParam param = (SteppingStone.RoutineParam)param_;
		if (param.runningPath == null)
		{
			SetLookDirection(param.endPoint);
			PlayJumpMotionAsync(param.jumpPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
			yield return null;
			PlayJumpMotionAsync(param.endPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
			yield return null;
		}
		else
		{
			// Each leg's duration is distance divided by RunningSpeed, so the run speed stays
			// constant. For example, 3 units at speed 1.5 takes 2 seconds.
			Vector3[] path = param.runningPath;
			SetLookDirection(param.endPoint);
			for (int runningPointIndex = 0; runningPointIndex < path.Length; runningPointIndex++)
			{
				float length = (GetPosition() - path[runningPointIndex]).magnitude;
				PlayAnimeAndMoveAsync(CharaAnime.Run, path[runningPointIndex], length / character.RunningSpeed);
				yield return null;
			}
			GotoRunningLinerNoNormalize(param.endPoint, restart_frame: false);
			yield return null;
		}

		// Set once either branch has finished.
		character.ForceTryUseDcopartsFrame = 3;
	}
}
