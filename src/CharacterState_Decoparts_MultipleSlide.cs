/*
 * Runs one cat through a multi-cat slide decoration as a small state machine. DecopartsRoutine
 * takes a cat slot from the decoration, then keeps dispatching on m_NowState to a private
 * sub-routine, and each sub-routine moves or animates the character and assigns the next state.
 * The path goes from the landing point through top points 3, 2 and 1, a short wait, the slide, and
 * a finishing pose. It ends at ABORT, which leaves the loop and sends the character to the exit
 * point. The slot is written into the routine parameter so later steps can spread the cats apart,
 * and OnFinished releases it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_MultipleSlide : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_MultipleSlide(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_MultipleSlide)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		// Shadow and rotation are put back first because the slide hides the shadow and tilts the
		// character. The decoration is then told to finish, and the slot recorded in catIndex is
		// released.
		this.RestoreShadow();
		this.SetRotate(0f);
		if (this.m_Decoparts != null && this.m_RoutineParam != null)
		{
			this.m_Decoparts.Finish(this.m_RoutineParam.useMask);
			this.m_Decoparts.SetNotUsingIndex(this.catIndex);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		this.RestoreShadow();
		this.SetRotate(0f);
		if (this.m_Decoparts != null && this.m_RoutineParam != null)
		{
			// When the decoration is moved mid-routine, its slot bookkeeping is reset as a whole
			// rather than freeing only this cat's slot.
			this.m_Decoparts.SetResetIsUsingIndex();
		}
		this.animeManager.SetActiveShadow(true);
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.m_Decoparts = (MultipleSlide)this.decoparts;
		this.m_RoutineParam = (MultipleSlide.RoutineParam)param_;
		// The resumed flag is not consulted, so every run starts at GO_LANDING_POINT.
		this.m_NowState = MultipleSlide.MoveState.GO_LANDING_POINT;
		this.catIndex = this.m_Decoparts.getCatIndex();
		// The slot is copied into the routine parameter because _Sliding and _Finish scale their
		// per-cat offsets by m_RoutineParam.index.
		this.m_RoutineParam.index = this.catIndex;
		for (;;)
		{
			// Each pass hands the current state's sub-routine to RunAsyncAndBlockedResume and
			// yields. m_NowState is read again on the next pass, so the sub-routines alone drive
			// the transitions.
			switch (this.m_NowState)
			{
			case MultipleSlide.MoveState.GO_LANDING_POINT:
				this.RunAsyncAndBlockedResume(this._GoLandingPoint(), null, null);
				yield return null;
				break;
			case MultipleSlide.MoveState.WAIT_LANDING_POINT:
				this.RunAsyncAndBlockedResume(this._WaitLandingPoint(), null, null);
				yield return null;
				break;
			case MultipleSlide.MoveState.GO_TOP_POINT_3:
				this.RunAsyncAndBlockedResume(this._GoTopPoint3(), null, null);
				yield return null;
				break;
			case MultipleSlide.MoveState.WAIT_TOP_POINT_3:
				this.RunAsyncAndBlockedResume(this._WaitTopPoint3(), null, null);
				yield return null;
				break;
			case MultipleSlide.MoveState.GO_TOP_POINT_2:
				this.RunAsyncAndBlockedResume(this._GoTopPoint2(), null, null);
				yield return null;
				break;
			case MultipleSlide.MoveState.WAIT_TOP_POINT_2:
				this.RunAsyncAndBlockedResume(this._WaitTopPoint2(), null, null);
				yield return null;
				break;
			case MultipleSlide.MoveState.GO_TOP_POINT_1:
				this.RunAsyncAndBlockedResume(this._GoTopPoint1(), null, null);
				yield return null;
				break;
			case MultipleSlide.MoveState.WAIT_TOP_POINT_1:
				this.RunAsyncAndBlockedResume(this._WaitTopPoint1(), null, null);
				yield return null;
				break;
			case MultipleSlide.MoveState.FINISH:
				this.RunAsyncAndBlockedResume(this._Finish(), null, null);
				yield return null;
				break;
			case MultipleSlide.MoveState.SLIDING:
				this.RunAsyncAndBlockedResume(this._Sliding(), null, null);
				yield return null;
				break;
			default:
				UnityEngine.Debug.Log("@@@ In default.");
				yield return null;
				break;
			}
			// _Finish sets ABORT, and this check after the dispatch is what leaves the loop.
			if (this.m_NowState == MultipleSlide.MoveState.ABORT)
			{
				break;
			}
		}
		this.GotoRunningLinerNoNormalize(this.m_RoutineParam.exitPoint, false, 1f, false);
		yield return null;
		yield break;
	}

	private IEnumerator _GoLandingPoint()
	{
		this.GotoRunningLinerNoNormalize(this.m_RoutineParam.goLandingPoints.ToArray(), false, 1f, false);
		yield return null;
		// Each Go step runs along its point list and then moves on to the next higher stage. Top
		// point 1 leads into WAIT_TOP_POINT_1 rather than straight to the slide.
		this.m_NowState = MultipleSlide.MoveState.GO_TOP_POINT_3;
		yield return null;
		yield break;
	}

	private IEnumerator _WaitLandingPoint()
	{
		this.m_NowState = MultipleSlide.MoveState.GO_TOP_POINT_3;
		yield return null;
		yield break;
	}

	private IEnumerator _GoTopPoint3()
	{
		this.GotoRunningLinerNoNormalize(this.m_RoutineParam.goTop3Points.ToArray(), false, 1f, false);
		yield return null;
		this.m_NowState = MultipleSlide.MoveState.GO_TOP_POINT_2;
		yield return null;
		yield break;
	}

	private IEnumerator _WaitTopPoint3()
	{
		this.m_NowState = MultipleSlide.MoveState.GO_TOP_POINT_2;
		yield return null;
		yield break;
	}

	private IEnumerator _GoTopPoint2()
	{
		this.GotoRunningLinerNoNormalize(this.m_RoutineParam.goTop2Points.ToArray(), false, 1f, false);
		yield return null;
		this.m_NowState = MultipleSlide.MoveState.GO_TOP_POINT_1;
		yield return null;
		yield break;
	}

	private IEnumerator _WaitTopPoint2()
	{
		this.m_NowState = MultipleSlide.MoveState.GO_TOP_POINT_1;
		yield return null;
		yield break;
	}

	private IEnumerator _GoTopPoint1()
	{
		this.GotoRunningLinerNoNormalize(this.m_RoutineParam.goTop1Points.ToArray(), false, 1f, false);
		yield return null;
		this.m_NowState = MultipleSlide.MoveState.WAIT_TOP_POINT_1;
		yield return null;
		yield break;
	}

	private IEnumerator _WaitTopPoint1()
	{
		this.animeManager.PlayLoop(CharaAnime.Wait, false);
		float waitTime = 0f;
		float direction = 0f;
		// The wait lasts 0.1 seconds of frame time. The direction accumulator re-faces the
		// character at random only after a full second, and the image is refreshed only when the
		// facing actually changed.
		while (waitTime < 0.1f)
		{
			waitTime += Time.deltaTime;
			direction += Time.deltaTime;
			if (1f < direction)
			{
				Character.DIRECTION beforeDirection = this.character.Direction;
				direction = 0f;
				this.character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
				this.character.SetFrontOrBack(UnityEngine.Random.Range(0, 2) == 0);
				if (this.character.Direction != beforeDirection)
				{
					this.animeManager.UpdateImage();
				}
			}
			yield return null;
		}
		this.m_NowState = MultipleSlide.MoveState.SLIDING;
		yield return null;
		yield break;
	}

	private IEnumerator _Sliding()
	{
		this.HideShadow();
		List<MultipleSlide.Route>.Enumerator enumerator = this.m_RoutineParam.slidingPoints.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				MultipleSlide.Route route = enumerator.Current;
				Vector3 fromPosition = this.GetPosition();
				// Each cat's target is shifted along baseOffset by its slot. With index 2 and a
				// baseOffset of (0.1, 0, 0), a route point at (1, 2, 0) becomes (1.2, 2, 0).
				Vector3 toPosition = route.p + this.m_Decoparts.baseOffset * ((float)this.m_RoutineParam.index);
				// On a turned decoration the tilt is mirrored by negating the route's rotation.
				float charaRotate = (!this.m_Decoparts.IsTurned()) ? route.charaRotate : (-route.charaRotate);
				Character.DIRECTION beforeDirection = this.character.Direction;
				// The facing flag is true when the target lies at smaller x, and reverseLR flips
				// it, because the two conditions are combined as an exclusive or.
				this.character.SetLeftOrRight(((fromPosition.x > toPosition.x) ? 1 : 0) != ((route.reverseLR) ? 1 : 0));
				this.character.SetFrontOrBack(route.isFront);
				Character.DIRECTION currentDirection = this.character.Direction;
				if (currentDirection != beforeDirection)
				{
					this.animeManager.UpdateImage();
				}
				// The slide time is the planar distance divided by slideSpeed: going from (0, 0)
				// to (3, 4) at speed 2.5 takes 5 / 2.5 = 2 seconds. The sit-down offset, adjusted
				// for turning, is added to the target.
				this.PlayAnimeAndTransformAsync(CharaAnime.Sit2, toPosition + this.m_Decoparts.RevisionTurn(this.m_Decoparts.sitdownOffset), charaRotate, ((Vector2)(toPosition - fromPosition)).magnitude / route.slideSpeed, null);
				yield return null;
			}
		}
		finally
		{
			((IDisposable)enumerator).Dispose();
		}
		this.m_NowState = MultipleSlide.MoveState.FINISH;
		yield return null;
		yield break;
	}

	private IEnumerator _Finish()
	{
		Vector3 currentPos = this.GetPosition();
		// Cats are fanned out by slot on arrival: index 3 shifts the character by (0.6, -0.6,
		// -0.045).
		Vector3 charaOffset = new Vector3(0.2f, -0.2f, -0.015f) * ((float)this.m_RoutineParam.index);
		this.SetPosition(currentPos + charaOffset);
		yield return null;
		// Random.Range with int bounds excludes the upper bound, so this picks 0 or 1 with equal
		// chance, giving either a triple Glad or one FarmCare animation.
		switch (UnityEngine.Random.Range(0, 2))
		{
		case 0:
			this.PlayAnimeAsync(CharaAnime.Glad, 3, false);
			yield return null;
			break;
		case 1:
			this.PlayAnimeAsync(CharaAnime.FarmCare, false);
			yield return null;
			break;
		}
		this.m_NowState = MultipleSlide.MoveState.ABORT;
		yield return null;
		yield break;
	}

	private MultipleSlide.RoutineParam m_RoutineParam;

	private MultipleSlide m_Decoparts;

	private MultipleSlide.MoveState m_NowState;

	public bool m_Exit;

	public bool m_GoReversePath;

	public bool m_ReverseSuccess;

	/// <summary>
	/// The slot taken from the decoration in DecopartsRoutine and released again in OnFinished.
	/// </summary>
	private int catIndex;
}
