/*
 * Plays a tofu-basket visit. DecopartsRoutine stores the routine parameter and the ProdTofuBasket
 * component, and runs InRoutine only for the action type whose value is 0. InRoutine runs to the
 * entry point and then path[0], jumps onto path[1] and sits half a unit lower for ten seconds. It
 * then stands, pauses half a second and jumps back to path[0]. Other action types end at once.
 * OnFinished restores the shadow and passes useFlag, the character and index to Finish.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_ProdTofuBasket : CharacterState_DecopartsBase
{
	private ProdTofuBasket m_Decoparts;

	private ProdTofuBasket.RoutineParam routineParam;

	private ProdTofuBasket.RouteParam routeParam;

	private ProdTofuBasket.ActionType actionType = ProdTofuBasket.ActionType.NUM;

	public CharacterState_Decoparts_ProdTofuBasket (Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_ProdTofuBasket)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();
		if ((bool)decoparts && routineParam != null)
		{
			((ProdTofuBasket)decoparts).Finish(routineParam.useFlag, base.character, routineParam.index);
		}
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (decoparts != null)
		{
			// The deco's scale and rotation are reset to identity before the base moving routine
			// runs.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (ProdTofuBasket.RoutineParam)param_;
		m_Decoparts = decoparts.GetComponent<ProdTofuBasket>();
		ProdTofuBasket.ActionType type = routineParam.actionType;
		// Any action type other than the enum's zero value ends the routine without moving the
		// character.
		if (type != 0)
		{
			yield break;
		}
		RunAsyncAndBlockedResume(InRoutine(routineParam, resumed), null, null);
		yield return null;
	}

	private IEnumerator InRoutine(ProdTofuBasket.RoutineParam param, bool resumed)
	{
		GotoRunningLiner(param.entryPoint, true, true);
		yield return null;
		// Path entries go through TransformPoint before use, and this routine needs at least two
		// path points.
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
		animeManager.PlayLoop(CharaAnime.Wait, false);
		yield return null;
		PlayJumpMotionAsync(TransformPoint(param.param.path[1]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		if (!m_Decoparts.IsTurned())
		{
			base.character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			base.character.Direction = Character.DIRECTION.Right;
		}
		// The sit target is path[1] lowered by 0.5 on y and is reached over 0.3; Situp below
		// returns to path[1] itself.
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, TransformPoint(param.param.path[1] - Vector3.up * 0.5f), 0.3f);
		yield return null;
		animeManager.PlayLoop(CharaAnime.Sit, false);
		yield return null;
		// Countdown by frame time, giving about 10 s of sitting, for example 600 frames at 60 fps.
		float restTime = 10f;
		while (restTime > 0f)
		{
			restTime -= Time.deltaTime;
			yield return null;
		}
		PlayAnimeAndMoveAsync(CharaAnime.Situp, TransformPoint(param.param.path[1]), 0.3f);
		yield return null;
		animeManager.PlayLoop(CharaAnime.Wait, false);
		yield return null;
		// A half-second pause in the Wait loop before jumping back down.
		restTime = 0.5f;
		while (restTime > 0f)
		{
			restTime -= Time.deltaTime;
			yield return null;
		}
		PlayJumpMotionAsync(TransformPoint(param.param.path[0]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
	}
}
