/*
 * Drives one cat through a group show on a decoration. The cat runs in along a path and jumps onto
 * its spot, then follows the decoration's shared state through waiting, countdown, start and a
 * per-cat reaction phase until END_WAIT. A wait count held by the decoration is raised by each cat
 * on arrival and lowered at the end, and no cat jumps off until the count reaches zero. Only the
 * IN action type starts a routine; any other action ends DecopartsRoutine at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_NewYear17DrarivanObject : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_NewYear17DrarivanObject(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_NewYear17DrarivanObject)
	{
	}

	public override void OnFinished()
	{
		this.RestoreShadow();
		if (this.decoparts != null && this.routineParam != null)
		{
			((NewYear17DrarivanObject)this.decoparts).Finish(this.routineParam.useFlag, this.character, this.routineParam.index);
		}
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		this.RestoreShadow();
		if (this.decoparts != null)
		{
			// Moving the decoration resets its scale and rotation to identity.
			this.decoparts.transform.localScale = Vector3.one;
			this.decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		this.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
		yield break;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.routineParam = (NewYear17DrarivanObject.RoutineParam)param_;
		this.m_Decoparts = this.decoparts.GetComponent<NewYear17DrarivanObject>();
		NewYear17DrarivanObject.ActionType a = this.routineParam.actionType;
		if (a == NewYear17DrarivanObject.ActionType.IN)
		{
			this.RunAsyncAndBlockedResume(this.InRoutine(this.routineParam, resumed), null, null);
			yield return null;
		}
		yield break;
	}

	private IEnumerator InRoutine(NewYear17DrarivanObject.RoutineParam param, bool resumed)
	{
		this.GotoRunningLiner(param.entryPoint, true, true);
		yield return null;
		this.GotoRunningLiner(this.TransformPoint(param.path), true, true);
		yield return null;
		// The spot index selects the facing: indices 0 to 2, 3 to 4, and 5 each have their own
		// pair, mirrored when the decoration is turned. Any other index keeps the current facing.
		if (param.index == 0 || param.index == 1 || param.index == 2)
		{
			if (!this.m_Decoparts.IsTurned())
			{
				this.character.Direction = Character.DIRECTION.BackRight;
			}
			else
			{
				this.character.Direction = Character.DIRECTION.Back;
			}
		}
		if (param.index == 3 || param.index == 4)
		{
			if (!this.m_Decoparts.IsTurned())
			{
				this.character.Direction = Character.DIRECTION.Back;
			}
			else
			{
				this.character.Direction = Character.DIRECTION.BackRight;
			}
		}
		if (param.index == 5)
		{
			if (!this.m_Decoparts.IsTurned())
			{
				this.character.Direction = Character.DIRECTION.Right;
			}
			else
			{
				this.character.Direction = Character.DIRECTION.Left;
			}
		}
		// The jump target is the first point of the nested route, not of the run-in path.
		this.PlayJumpMotionAsync(this.TransformPoint(param.param.path[0]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		if (!this.m_Decoparts.IsTurned())
		{
			this.character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Right;
		}
		this.animeManager.PlayLoop(CharaAnime.Wait, false);
		yield return null;
		this.m_Decoparts.AddWaitCount();
		while (this.m_Decoparts.IsState(NewYear17DrarivanObject.STATE.CAT_WAIT) || this.m_Decoparts.IsState(NewYear17DrarivanObject.STATE.COUNT_DOWN))
		{
			if (this.m_Decoparts.IsState(NewYear17DrarivanObject.STATE.COUNT_DOWN))
			{
				// During the countdown, Glad plays only when the decoration's jump check reports
				// this cat's index.
				if (this.m_Decoparts.CheckCatJumpArray(param.index))
				{
					this.PlayAnimeAsync(CharaAnime.Glad, false);
					yield return null;
					this.animeManager.PlayLoop(CharaAnime.Wait, false);
				}
			}
			yield return null;
		}
		while (this.m_Decoparts.IsState(NewYear17DrarivanObject.STATE.START))
		{
			this.PlayAnimeAsync(CharaAnime.FastTurn, false);
			yield return null;
		}
		this.animeManager.PlayLoop(CharaAnime.Wait, false);
		for (;;)
		{
			// Only the cat whose index the decoration currently names reacts with Glad or
			// HipDance; the others idle until END_WAIT.
			if (this.m_Decoparts.GetCatIndex() == param.index)
			{
				if (this.m_Decoparts.IsCatState(NewYear17DrarivanObject.CAT_STATE.GLAD) || this.m_Decoparts.IsCatState(NewYear17DrarivanObject.CAT_STATE.GLAD_WAIT))
				{
					this.PlayAnimeAsync(CharaAnime.Glad, false);
				}
				yield return null;
				if (this.m_Decoparts.IsCatState(NewYear17DrarivanObject.CAT_STATE.HIPDANCE) || this.m_Decoparts.IsCatState(NewYear17DrarivanObject.CAT_STATE.HIPDANCE_WAIT))
				{
					this.PlayAnimeAsync(CharaAnime.HipDance, false);
				}
				yield return null;
				this.animeManager.PlayLoop(CharaAnime.Wait, false);
			}
			yield return null;
			if (this.m_Decoparts.IsState(NewYear17DrarivanObject.STATE.END_WAIT))
			{
				break;
			}
		}
		this.m_Decoparts.DecWaitCount();
		// The jump-off starts only once every cat that raised the shared count has lowered it
		// again.
		while (this.m_Decoparts.GetWaitCount() > 0)
		{
			yield return null;
		}
		this.PlayJumpMotionAsync(this.TransformPoint(param.path[param.path.Length - 1]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		yield break;
	}

	private NewYear17DrarivanObject m_Decoparts;

	private NewYear17DrarivanObject.RoutineParam routineParam;

	private NewYear17DrarivanObject.RouteParam routeParam;

	private NewYear17DrarivanObject.ActionType actionType = NewYear17DrarivanObject.ActionType.NUM;
}
