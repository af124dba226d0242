/*
 * Moves a character through a beach house decoration along the points and action type in the
 * BeachHouse.RoutineParam passed in. SIT_AROUND walks the path, slides into a sit at the action
 * point, sits, and walks the path back. RANDOM_POSE loops random glad, dance or jump animations
 * for a random play time. JUMP_SLEEP jumps to the middle point, sleeps at the action point and
 * jumps back. OnFinished reports the stored useFlag to the decoration.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_BeachHouse : CharacterState_DecopartsBase
{
	private BeachHouse beachHouse;
	/// <summary>
	/// Set by DecopartsRoutine so OnFinished can return its useFlag; while it is null, Finish is
	/// skipped.
	/// </summary>
	private BeachHouse.RoutineParam routineParam;

	public CharacterState_Decoparts_BeachHouse(Character chara, CharacterAnimeManager anime, System.Object param, bool resume = false) : base(chara, anime, CharacterState.Decoparts_BeachHouse)
	{}

	public override void OnFinished()
	{
 		RestoreShadow();
		base.OnFinished();
		if (decoparts != null && routineParam != null) {
			((BeachHouse)decoparts).Finish(routineParam.useFlag);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		if(decoparts != null)
		{
			// Scale and rotation are reset before the base moving routine runs.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(System.Object param_, bool resumed)
	{
		routineParam = (BeachHouse.RoutineParam)param_;
		beachHouse	= decoparts.GetComponent<BeachHouse>();

		Vector3 fromPosition 	= routineParam.entryPoint;
		Vector3 middlePosition	= routineParam.middlePoint;
		Vector3 turnPosition 	= routineParam.turnPoint;
		Vector3 turnEndPosition	= routineParam.turnEndPoint;
		Vector3 breakPosition 	= routineParam.breakPoint;
		Vector3 breakEndPosition= routineParam.breakEndPoint;
		Vector3 toPosition 		= routineParam.actionPoint;

		KeepGotoNoNormalize(fromPosition);
		yield return null;
		// playing is raised only after the entry point is reached, and each branch clears it at
		// its end.
		playing = true;

		if (routineParam.actionType == BeachHouse.ActionType.SIT_AROUND)
		{
			KeepGotoNoNormalize(middlePosition);
			yield return null;
			KeepGotoNoNormalize(turnPosition);
			yield return null;
			KeepGotoNoNormalize(breakPosition);
			yield return null;
			KeepGotoNoNormalize(breakEndPosition);
			yield return null;

			// Bit 0 picks the x side and bit 1 the y side, with a 0.3 margin on y; e.g. entry
			// (1,0) and action point (3,2) gives 0|0, direction value 0.
			Character.DIRECTION sitDirection = (Character.DIRECTION)(((fromPosition.x < toPosition.x) ? 0 : 1) | ((fromPosition.y < toPosition.y + 0.3f) ? 0 : 2));
			character.Direction = sitDirection;
			animeManager.Play(CharaAnime.Sitdown2);

			// 座るアニメーションに合わせて移動
			float t = 0;
			// actionTime sets both the sit-down and the stand-up slide; Lerp clamps t/time at 1,
			// and the exact position is set afterwards.
			float time = routineParam.actionTime;
			while (t < time)
			{
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(breakEndPosition, toPosition, t / time));
				yield return null;
			}
			animeManager.PlayLoop(CharaAnime.Sit2);
			SetPosition(toPosition);

			// 座りタイム
			WaitForSecondWithRequestingAbort(routineParam.sittingTime);
			yield return null;

			SetLookDirection(breakEndPosition);
			animeManager.Play(CharaAnime.Situp2);

			// 立ち上がる座標まで移動する（アニメーションに合わせて
			t = 0;
			while (t < time)
			{
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(toPosition, breakEndPosition, t / time));
				yield return null;
			}
			SetPosition(breakEndPosition);
			yield return null;

			GotoWalkLinerNoNormalize(breakPosition);
			yield return null;
			GotoWalkLinerNoNormalize(turnEndPosition);
			yield return null;
			GotoWalkLinerNoNormalize(turnPosition);
			yield return null;
			GotoWalkLinerNoNormalize(middlePosition);
			yield return null;
			GotoWalkLinerNoNormalize(fromPosition);
			yield return null;

			playing = false;
		}
		else if (routineParam.actionType == BeachHouse.ActionType.RANDOM_POSE)
		{
			KeepGotoNoNormalize(toPosition);
			yield return null;

			// プレイ時間までランダムで何かしてくれる
			float nowTime = 0.0f;
			// Float Random.Range can return any time from minPlayTime to maxPlayTime, both
			// included.
			float waitTime = Random.Range(routineParam.minPlayTime, routineParam.maxPlayTime);
			float actionTime = 0.0f;
			float actionInterval = 0.0f;

			animeManager.Play(CharaAnime.Wait);
			SetPosition(toPosition);
			while (nowTime < waitTime && !RequestingAbort())
			{
				// A new animation is picked each time actionTime is reset to 0, which happens
				// after six lengths of the current one; e.g. a 0.5 s Dance runs 3 s before the
				// next pick.
				if (actionTime == 0.0f)
				{
					switch(Random.Range(0, 3))
					{
					case 0:	// 喜ぶ
						actionInterval = animeManager.GetAnimeLength(CharaAnime.GladMute) * 6;
						animeManager.PlayLoop(CharaAnime.GladMute);
						break;
					case 1:	// ダンス
						actionInterval = animeManager.GetAnimeLength(CharaAnime.Dance) * 6;
						animeManager.PlayLoop(CharaAnime.Dance);
						break;
					case 2:	// ジャンプ
						actionInterval = animeManager.GetAnimeLength(CharaAnime.Jump1) * 6;
						animeManager.PlayLoop(CharaAnime.Jump1);
						break;
					}
				}

				nowTime += Time.deltaTime;
				actionTime += Time.deltaTime;
				if (actionInterval < actionTime)
				{
					actionTime = 0.0f;
				}
				yield return null;
			}

			SetLookDirection(fromPosition);
			KeepGotoNoNormalize(fromPosition);
			yield return null;

			playing = false;
		}
		else if (routineParam.actionType == BeachHouse.ActionType.JUMP_SLEEP)
		{
			SetLookDirection(middlePosition);
			PlayJumpMotionAsync(middlePosition);
			yield return null;

			// Same bit layout as SIT_AROUND, but with the x bit inverted, so the sleeper faces the
			// other x side.
			Character.DIRECTION sitDirection = (Character.DIRECTION)(((fromPosition.x < toPosition.x) ? 1 : 0) | ((fromPosition.y < toPosition.y + 0.3f) ? 0 : 2));
			character.Direction = sitDirection;
			animeManager.Play(CharaAnime.SleepBegin);

			// 寝るアニメーションに合わせて移動
			float t = 0;
			float time = routineParam.actionTime;
			while (t < time)
			{
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
				yield return null;
			}
			animeManager.PlayLoop(CharaAnime.Sleeping);
			SetPosition(toPosition);

			// 寝るタイム
			WaitForSecondWithRequestingAbort(Random.Range(routineParam.minActionTime, routineParam.maxActionTime));
			yield return null;

			SetLookDirection(middlePosition);
			animeManager.Play(CharaAnime.SleepEnd);

			// 起き上がる座標まで移動する（アニメーションに合わせて
			t = 0;
			// Getting up uses half of actionTime; e.g. actionTime 2 gives a 1 s slide back to the
			// middle point.
			time = routineParam.actionTime / 2;
			while (t < time)
			{
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(toPosition, middlePosition, t / time));
				yield return null;
			}
			SetLookDirection(middlePosition);

			GotoWalkLinerNoNormalize(middlePosition);
			yield return null;
			SetLookDirection(fromPosition);
			PlayJumpMotionAsync(fromPosition);
			yield return null;

			playing = false;
		}
	}
}
