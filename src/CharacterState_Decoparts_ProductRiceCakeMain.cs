/*
 * Plays one of two rice-cake visits, chosen by the parameter's actionType. SleepRoutine runs
 * through the entry point to path[0] and path[1], plays Sleeping while moving onto path[2] and
 * sleeps for 10 to 15 seconds. It then moves back to path[1] and runs to path[0]. SitRoutine runs
 * the whole path and sits just below path[2] with the shadow hidden for 4 to 6 seconds, with
 * occasional shakes. It then stands and runs the path in reverse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_ProductRiceCakeMain : CharacterState_DecopartsBase
{
	private ProductRiceCakeMain m_Decoparts;

	private ProductRiceCakeMain.RoutineParam routineParam;

	private ProductRiceCakeMain.RouteParam routeParam;

	private ProductRiceCakeMain.ActionType actionType = ProductRiceCakeMain.ActionType.NUM;

	public CharacterState_Decoparts_ProductRiceCakeMain (Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_ProductRiceCakeMain)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();
		if ((bool)decoparts && routineParam != null)
		{
			((ProductRiceCakeMain)decoparts).Finish(routineParam.useFlag, base.character, routineParam.index);
		}
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// The deco's transform is reset to unit scale and zero rotation before the base moving
		// routine.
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
		routineParam = (ProductRiceCakeMain.RoutineParam)param_;
		m_Decoparts = decoparts.GetComponent<ProductRiceCakeMain>();
		// Only SLEEP and SIT start a sub-routine; any other value ends the routine at once.
		switch (routineParam.actionType)
		{
		case ProductRiceCakeMain.ActionType.SLEEP:
			RunAsyncAndBlockedResume(SleepRoutine(routineParam, resumed), null, null);
			yield return null;
			break;
		case ProductRiceCakeMain.ActionType.SIT:
			RunAsyncAndBlockedResume(SitRoutine(routineParam, resumed), null, null);
			yield return null;
			break;
		}
	}

	private IEnumerator SleepRoutine(ProductRiceCakeMain.RoutineParam param, bool resumed)
	{
		// Uses path[0] to path[2], so the route needs at least three points.
		GotoRunningLiner(param.entryPoint, true, true);
		yield return null;
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path[0]), true, 1f, false);
		yield return null;
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path[1]), true, 1f, false);
		yield return null;
		if (!m_Decoparts.IsTurned())
		{
			base.character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			base.character.Direction = Character.DIRECTION.Right;
		}
		PlayAnimeAndMoveAsync(CharaAnime.Sleeping, TransformPoint(param.param.path[2]), 0.3f);
		yield return null;
		animeManager.PlayLoop(CharaAnime.Sleeping, false);
		yield return null;
		// The sleep time is a random float from 10 to 15 s, counted down by frame time.
		float restTime = UnityEngine.Random.Range(10f, 15f);
		while (restTime > 0f)
		{
			restTime -= Time.deltaTime;
			yield return null;
		}
		// The same Sleeping animation carries the character back to path[1].
		PlayAnimeAndMoveAsync(CharaAnime.Sleeping, TransformPoint(param.param.path[1]), 0.3f);
		yield return null;
		if (!m_Decoparts.IsTurned())
		{
			base.character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			base.character.Direction = Character.DIRECTION.Right;
		}
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path[0]), true, 1f, false);
		yield return null;
	}

	private IEnumerator SitRoutine(ProductRiceCakeMain.RoutineParam param, bool resumed)
	{
		GotoRunningLiner(param.entryPoint, true, true);
		yield return null;
		// Runs the whole path array before sitting, ending at its last point.
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path), true, 1f, false);
		yield return null;
		HideShadow();
		// The sit position is path[2] lowered by 0.2 on y and is reached over 0.1.
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, TransformPoint(param.param.path[2] - Vector3.up * 0.2f), 0.1f);
		yield return null;
		if (!m_Decoparts.IsTurned())
		{
			base.character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			base.character.Direction = Character.DIRECTION.Right;
		}
		HideShadow();
		animeManager.PlayLoop(CharaAnime.Sit, false);
		yield return null;
		float restTime = UnityEngine.Random.Range(4f, 6f);
		while (restTime > 0f)
		{
			restTime -= Time.deltaTime;
			// Integer Random.Range(0, 100) yields 0 to 99, so per <= 10 holds for 11 values. That
			// gives about an 11% chance per frame to shake three times and cut 0.5 s from the sit.
			int per = UnityEngine.Random.Range(0, 100);
			if (per <= 10)
			{
				restTime -= 0.5f;
				HideShadow();
				PlayAnimeAsync(CharaAnime.SitShake, 3, false);
				yield return null;
			}
			// HideShadow is repeated before each animation call in the sit phase.
			HideShadow();
			animeManager.PlayLoop(CharaAnime.Sit, false);
			yield return null;
		}
		PlayAnimeAndMoveAsync(CharaAnime.Situp, TransformPoint(param.param.path[2]), 0.1f);
		yield return null;
		RestoreShadow();
		if (!m_Decoparts.IsTurned())
		{
			base.character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			base.character.Direction = Character.DIRECTION.Left;
		}
		// The List constructor copies the path, so reversing it leaves param.param.path unchanged;
		// for example, the path A,B,C becomes C,B,A for the run back.
		List<Vector3> pointList = new List<Vector3>(param.param.path);
		pointList.Reverse();
		GotoRunningLinerNoNormalize(TransformPoint(pointList.ToArray()), true, 1f, false);
		yield return null;
	}
}
