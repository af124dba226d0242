/*
 * Plays a snapper visit. For the action type whose value is 0, DecopartsRoutine runs InRoutine.
 * InRoutine runs to the entry point and path[0], jumps onto path[1], and idles there for a random
 * time between timeMin and timeMax with occasional dances. It then jumps back to path[0]. Other
 * action types end at once. OnFinished restores the shadow and calls Finish with useFlag, the
 * character and index, while OnDecopartsMoving resets the deco's scale and rotation before the
 * base moving routine.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_ProductSnapperMain : CharacterState_DecopartsBase
{
	private ProductSnapperMain m_Decoparts;

	private ProductSnapperMain.RoutineParam routineParam;

	private ProductSnapperMain.RouteParam routeParam;

	private ProductSnapperMain.ActionType actionType = ProductSnapperMain.ActionType.NUM;

	public CharacterState_Decoparts_ProductSnapperMain (Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_ProductSnapperMain)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();
		if ((bool)decoparts && routineParam != null)
		{
			((ProductSnapperMain)decoparts).Finish(routineParam.useFlag, base.character, routineParam.index);
		}
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (ProductSnapperMain.RoutineParam)param_;
		m_Decoparts = decoparts.GetComponent<ProductSnapperMain>();
		ProductSnapperMain.ActionType type = routineParam.actionType;
		// A nonzero action type returns without moving the character.
		if (type != 0)
		{
			yield break;
		}
		RunAsyncAndBlockedResume(InRoutine(routineParam, resumed), null, null);
		yield return null;
	}

	private IEnumerator InRoutine(ProductSnapperMain.RoutineParam param, bool resumed)
	{
		GotoRunningLiner(param.entryPoint, true, true);
		yield return null;
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path[0]), true, 1f, false);
		yield return null;
		if (!m_Decoparts.IsTurned())
		{
			base.character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			base.character.Direction = Character.DIRECTION.Back;
		}
		// Needs at least two path points: path[1] is the idle spot and path[0] the return point.
		PlayJumpMotionAsync(TransformPoint(param.param.path[1]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		if (!m_Decoparts.IsTurned())
		{
			base.character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			base.character.Direction = Character.DIRECTION.Left;
		}
		animeManager.PlayLoop(CharaAnime.Wait, false);
		yield return null;
		// Countdown by frame time. Each frame draws a number from 0 to 99, and small bands pick a
		// dance: 0–1 HipDance, 2–3 Glad three times, 4–5 FastDance three times, about 6% of frames
		// in all.
		float restTime = UnityEngine.Random.Range(param.timeMin, param.timeMax);
		while (restTime > 0f)
		{
			restTime -= Time.deltaTime;
			int per = UnityEngine.Random.Range(0, 100);
			if (per <= 1)
			{
				PlayAnimeAsync(CharaAnime.HipDance, false);
				yield return null;
			}
			else if (per <= 3)
			{
				PlayAnimeAsync(CharaAnime.Glad, 3, false);
				yield return null;
			}
			else if (per <= 5)
			{
				PlayAnimeAsync(CharaAnime.FastDance, 3, false);
				yield return null;
			}
			// After any dance, or on a plain frame, the Wait loop is resumed.
			animeManager.PlayLoop(CharaAnime.Wait, false);
			yield return null;
		}
		if (!m_Decoparts.IsTurned())
		{
			base.character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			base.character.Direction = Character.DIRECTION.Right;
		}
		// Jumps back to path[0] facing the opposite way from the idle facing.
		PlayJumpMotionAsync(TransformPoint(param.param.path[0]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
	}
}
