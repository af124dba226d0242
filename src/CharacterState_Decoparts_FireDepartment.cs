/*
 * Drives a character through one of three scripted sequences at a FireDepartment decoration,
 * chosen by routineParam.actionType (BELL, POLE or GUEST). Each routine visits the waypoints in
 * param.param.path, converted with TransformPoint, in a fixed index order and yields after every
 * movement or animation call. Bell and pole characters coordinate through the decoration's shared
 * flags. The cat jingle is set while the bell rings, the pool-use flag is claimed for the climbing
 * section, and the finish flag holds each character until CheckFinish reports true or 15 seconds
 * pass.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_FireDepartment : CharacterState_DecopartsBase
{
	/// <summary>
	/// The decoration's FireDepartment component, fetched in DecopartsRoutine; every routine reads
	/// its turned state and shared flags through it.
	/// </summary>
	private FireDepartment m_Decoparts;

	private FireDepartment.RoutineParam routineParam;

	private FireDepartment.RouteParam routeParam;

	private FireDepartment.ActionType actionType = FireDepartment.ActionType.NUM;

	public CharacterState_Decoparts_FireDepartment(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_FireDepartment)
	{
	}

	public override void OnFinished()
	{
		// The shadow is restored first because BellRoutine hides it during a jump, and finishing
		// during that jump would otherwise leave it hidden.
		RestoreShadow();
		// routineParam stays null if DecopartsRoutine never ran, and then Finish is skipped;
		// otherwise the flag, character and index go back to the decoration before the base
		// cleanup.
		if (base.decoparts != null && this.routineParam != null)
		{
			FireDepartment fireDepartment = base.decoparts as FireDepartment;
			fireDepartment.Finish(this.routineParam.useFlag, base.character, this.routineParam.index);
		}
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (base.decoparts != null)
		{
			// Scale and rotation are reset to identity before the base moving routine runs.
			base.decoparts.transform.localScale = Vector3.one;
			base.decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
		yield break;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.routineParam = (FireDepartment.RoutineParam)param_;
		this.m_Decoparts = base.decoparts.GetComponent<FireDepartment>();
		// Action types other than BELL, POLE and GUEST match no case, so the routine ends without
		// moving the character.
		switch (this.routineParam.actionType)
		{
		case FireDepartment.ActionType.BELL:
			RunAsyncAndBlockedResume(this.BellRoutine(this.routineParam, resumed), null, null);
			yield return null;
			break;
		case FireDepartment.ActionType.POLE:
			RunAsyncAndBlockedResume(this.PoleRoutine(this.routineParam, resumed), null, null);
			yield return null;
			break;
		case FireDepartment.ActionType.GUEST:
			RunAsyncAndBlockedResume(this.GuestRoutine(this.routineParam, resumed), null, null);
			yield return null;
			break;
		}
		yield break;
	}

	private IEnumerator BellRoutine(FireDepartment.RoutineParam param, bool resumed)
	{
		this.GotoRunningLiner(param.entryPoint, true, true);
		yield return null;
		// Points 0 to 3 are run to in order; index 5 is never visited here, since the climb ends
		// at 4 and the jump goes straight to 6.
		for (int i = 0; i < 4; i++)
		{
			this.GotoRunningLinerNoNormalize(base.TransformPoint(param.param.path[i]), true, 1f, false);
			yield return null;
		}
		// IsTurned mirrors the decoration, so each facing in these routines swaps in pairs: Left
		// with Right and Back with BackRight.
		if (!this.m_Decoparts.IsTurned())
		{
			base.character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			base.character.Direction = Character.DIRECTION.Right;
		}
		this.PlayLoop(CharaAnime.RopeClimbing);
		yield return null;
		this.PlayAnimeAndMoveAsync(CharaAnime.RopeClimbing, base.TransformPoint(param.param.path[4]), -1f);
		yield return null;
		if (!this.m_Decoparts.IsTurned())
		{
			base.character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			base.character.Direction = Character.DIRECTION.Back;
		}
		this.PlayJumpMotionAsync(base.TransformPoint(param.param.path[6]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		for (int i = 7; i < 11; i++)
		{
			this.GotoRunningLinerNoNormalize(base.TransformPoint(param.param.path[i]), true, 1f, false);
			yield return null;
		}
		if (!this.m_Decoparts.IsTurned())
		{
			base.character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			base.character.Direction = Character.DIRECTION.BackRight;
		}
		// SetCatJingle(false) clears the signal PoleRoutine waits on. Each of the four rounds
		// waits 0.2 seconds, plays PaintNonBlush and sets the jingle again, so a pole character
		// can move on after the first round.
		this.m_Decoparts.BellAnim(true);
		this.m_Decoparts.SetCatJingle(false);
		int loop = 4;
		float waitTime = 0.2f;
		while (loop > 0)
		{
			waitTime = 0.2f;
			this.PlayLoop(CharaAnime.Wait);
			while (waitTime > 0f)
			{
				waitTime -= Time.deltaTime;
				yield return null;
			}
			this.PlayAnimeAsync(CharaAnime.PaintNonBlush, false);
			yield return null;
			this.m_Decoparts.SetCatJingle(true);
			loop--;
		}
		for (int i = 11; i < 13; i++)
		{
			this.GotoRunningLinerNoNormalize(base.TransformPoint(param.param.path[i]), true, 1f, false);
			yield return null;
		}
		// The jump back to point 3 uses height 0.5 instead of the default, and the shadow stays
		// hidden only until the next yield returns.
		this.PlayJumpMotionAsync(base.TransformPoint(param.param.path[3]), DEFAULT_JUMP_SPEED, 0.5f, null);
		base.HideShadow();
		yield return null;
		base.RestoreShadow();
		if (!this.m_Decoparts.IsTurned())
		{
			base.character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			base.character.Direction = Character.DIRECTION.Right;
		}
		this.PlayLoop(CharaAnime.Wait);
		yield return null;
		// Waits with no time limit until no other character holds the pool flag, then claims it
		// for the climb over points 13 to 16 and releases it once 16 is reached.
		while (this.m_Decoparts.CheckPoolUse())
		{
			yield return null;
		}
		this.m_Decoparts.SetPoolUse(true);
		this.PlayLoop(CharaAnime.RopeClimbing);
		yield return null;
		this.PlayAnimeAndMoveAsync(CharaAnime.RopeClimbing, base.TransformPoint(param.param.path[13]), -1f);
		yield return null;
		if (!this.m_Decoparts.IsTurned())
		{
			base.character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			base.character.Direction = Character.DIRECTION.Left;
		}
		for (int i = 14; i < 17; i++)
		{
			this.PlayAnimeAndMoveAsync(CharaAnime.RopeClimbing, base.TransformPoint(param.param.path[i]), -1f);
			yield return null;
		}
		this.m_Decoparts.SetPoolUse(false);
		this.GotoRunningLinerNoNormalize(base.TransformPoint(param.param.path[17]), true, 1f, false);
		yield return null;
		this.PlayLoop(CharaAnime.Wait);
		yield return null;
		// Marks this character's index as done, then waits until CheckFinish is true or 15 seconds
		// of frame time pass before the closing animation and the walk to point 18.
		this.m_Decoparts.SetFinish(param.index);
		waitTime = 0f;
		while (!this.m_Decoparts.CheckFinish() && waitTime < 15f)
		{
			waitTime += Time.deltaTime;
			yield return null;
		}
		this.PlayAnimeAsync(CharaAnime.FishingSuccess, 3, false);
		yield return null;
		this.GotoWalkLinerNoNormalize(base.TransformPoint(param.param.path[18]), null, 1f);
		yield return null;
		yield break;
	}

	private IEnumerator PoleRoutine(FireDepartment.RoutineParam param, bool resumed)
	{
		this.GotoRunningLiner(param.entryPoint, true, true);
		yield return null;
		for (int i = 0; i < 5; i++)
		{
			this.GotoRunningLinerNoNormalize(base.TransformPoint(param.param.path[i]), true, 1f, false);
			yield return null;
		}
		if (!this.m_Decoparts.IsTurned())
		{
			base.character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			base.character.Direction = Character.DIRECTION.Right;
		}
		this.PlayLoop(CharaAnime.Wait);
		yield return null;
		float waitTime = 0f;
		// Waits while the pool flag is held or the cat jingle is unset, but after 15 seconds the
		// break leaves the loop and the flag is claimed regardless of either condition.
		while (this.m_Decoparts.CheckPoolUse() || !this.m_Decoparts.CheckCatJingle())
		{
			waitTime += Time.deltaTime;
			if (waitTime >= 15f)
			{
				break;
			}
			yield return null;
		}
		this.m_Decoparts.SetPoolUse(true);
		this.PlayLoop(CharaAnime.RopeClimbing);
		yield return null;
		this.PlayAnimeAndMoveAsync(CharaAnime.RopeClimbing, base.TransformPoint(param.param.path[5]), -1f);
		yield return null;
		if (!this.m_Decoparts.IsTurned())
		{
			base.character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			base.character.Direction = Character.DIRECTION.Left;
		}
		for (int i = 6; i < 8; i++)
		{
			this.PlayAnimeAndMoveAsync(CharaAnime.RopeClimbing, base.TransformPoint(param.param.path[i]), -1f);
			yield return null;
		}
		this.m_Decoparts.SetPoolUse(false);
		if (!this.m_Decoparts.IsTurned())
		{
			base.character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			base.character.Direction = Character.DIRECTION.Left;
		}
		// After point 8 it reports done and waits on the finish flag in the same way as
		// BellRoutine, ending at point 9.
		this.GotoRunningLinerNoNormalize(base.TransformPoint(param.param.path[8]), true, 1f, false);
		yield return null;
		this.PlayLoop(CharaAnime.Wait);
		yield return null;
		this.m_Decoparts.SetFinish(param.index);
		waitTime = 0f;
		while (!this.m_Decoparts.CheckFinish() && waitTime < 15f)
		{
			waitTime += Time.deltaTime;
			yield return null;
		}
		this.PlayAnimeAsync(CharaAnime.FishingSuccess, 3, false);
		yield return null;
		this.GotoWalkLinerNoNormalize(base.TransformPoint(param.param.path[9]), null, 1f);
		yield return null;
		yield break;
	}

	private IEnumerator GuestRoutine(FireDepartment.RoutineParam param, bool resumed)
	{
		this.GotoRunningLiner(param.entryPoint, true, true);
		yield return null;
		for (int i = 0; i < 2; i++)
		{
			this.GotoRunningLinerNoNormalize(base.TransformPoint(param.param.path[i]), true, 1f, false);
			yield return null;
		}
		// Float Random.Range includes both ends, so the pause lasts 1 to 2 seconds before
		// GladMute2 plays.
		float waitTime = UnityEngine.Random.Range(1f, 2f);
		this.PlayLoop(CharaAnime.Wait);
		while (waitTime > 0f)
		{
			waitTime -= Time.deltaTime;
			yield return null;
		}
		this.PlayAnimeAsync(CharaAnime.GladMute2, 2, false);
		yield return null;
		// Returns over the same points in reverse, 1 then 0.
		for (int i = 1; i >= 0; i--)
		{
			this.GotoRunningLinerNoNormalize(base.TransformPoint(param.param.path[i]), true, 1f, false);
			yield return null;
		}
		yield break;
	}
}
