/*
 * Runs one character's sled ride on a SnowyMountain part as a small state machine.
 * DecopartsRoutine claims a RoutineParam through Assign and then loops on currentState. Each pass
 * hands that state's coroutine to RunAsyncAndBlockedResume, and the coroutine sets the next state:
 * GO_RIDING_POINT leads to RIDING or TUMBLE, both lead to FINISH, and FINISH leads to ABORT, which
 * ends the loop and sends the character to exitPoint. OnFinished and OnDecopartsMoving read the
 * same mountain and routineParam fields to release and reset the sled when the routine is cut
 * short.
 */
using ex2D;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_SnowyMountain : CharacterState_DecopartsBase
{
	/// <summary>
	/// Both fields stay null until DecopartsRoutine runs, so every cleanup path checks them first.
	/// </summary>
	private SnowyMountain mountain;
	private SnowyMountain.RoutineParam routineParam;
	/// <summary>
	/// Written only by the per-state coroutines and read by the loop in DecopartsRoutine.
	/// </summary>
	private SnowyMountain.MoveState currentState;
	/// <summary>
	/// Set true only in _Tumble when a multi-anime tumble point plays Sit2; it then picks a happy
	/// ending instead of PlayAngryOrHeartBrokenAnimeAsync.
	/// </summary>
	private bool tumbleSit;

	public CharacterState_Decoparts_SnowyMountain(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_SnowyMountain)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		// Undoes the HideShadow done by _Riding or _Tumble in case the routine stopped mid-ride.
		this.RestoreShadow();
		// The routine may finish before Assign has produced a RoutineParam, so the sled calls are
		// skipped then.
		if (this.mountain != null && this.routineParam != null)
		{
			this.mountain.ReleaseSled(this.routineParam);
			this.mountain.ResetSled(this.routineParam);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		this.RestoreShadow();
		// Moving the part mid-ride resets and releases the sled, clears its params and calls
		// CanRide with the same useMask that _Finish passes, before the base handling runs.
		if (this.mountain != null && this.routineParam != null)
		{
			this.mountain.ResetSled(this.routineParam);
			this.mountain.ReleaseSled(this.routineParam);
			this.mountain.ResetSledParams(this.routineParam);
			this.mountain.CanRide(this.routineParam.useMask);
		}
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.mountain = this.decoparts.GetComponent<SnowyMountain>();
		this.routineParam = this.mountain.Assign(this.character);
		// Every run starts at GO_RIDING_POINT, whatever the resumed flag says.
		this.currentState = SnowyMountain.MoveState.GO_RIDING_POINT;
		while (true)
		{
			switch (this.currentState)
			{
			case SnowyMountain.MoveState.GO_RIDING_POINT:
				this.RunAsyncAndBlockedResume(this._GoRidingPoint(), null, null);
				yield return null;
				break;
			case SnowyMountain.MoveState.RIDING:
				this.RunAsyncAndBlockedResume(this._Riding(), null, null);
				yield return null;
				break;
			case SnowyMountain.MoveState.FINISH:
				this.RunAsyncAndBlockedResume(this._Finish(), null, null);
				yield return null;
				break;
			case SnowyMountain.MoveState.TUMBLE:
				this.RunAsyncAndBlockedResume(this._Tumble(), null, null);
				yield return null;
				break;
			// MoveState values without a coroutine just yield a frame and loop again.
			default:
				yield return null;
				break;
			}
			// Only _Finish sets ABORT, so every ride ends by passing through FINISH.
			if (this.currentState == SnowyMountain.MoveState.ABORT)
			{
				break;
			}
		}
		this.GotoRunningLinerNoNormalize(this.routineParam.exitPoint, false, 1f, false);
		yield return null;
		yield break;
	}

	private IEnumerator _GoRidingPoint()
	{
		this.mountain.Acceptable();
		this.GotoRunningLinerNoNormalize(this.routineParam.ridePoints.ToArray(), false, 1f, false);
		yield return null;
		this.SetLookDirection(this.mountain.GetCenter());
		this.animeManager.PlayLoop(CharaAnime.Wait, false);
		yield return null;
		// Puts the sled one unit below startPoint and 500 forward on z. These are the same offsets
		// _Riding adds, so the sled's first lerp starts exactly where it appears.
		this.routineParam.sled.transform.position = this.routineParam.startPoint + new Vector3(0f, -1f, 0f) + new Vector3(0f, 0f, 500f);
		this.mountain.PlayAppearAnimation(this.routineParam);
		this.WaitForSecondWithRequestingAbort(1.5f);
		yield return null;
		// Random.value lies in [0, 1], so tumbleRate is the chance of a tumble. For example, 0.2
		// gives about 20% TUMBLE, and a tumble skips the walk to startPoint.
		if (UnityEngine.Random.value > this.routineParam.tumbleRate)
		{
			this.GotoWalkLinerNoNormalize(this.routineParam.startPoint, null, 1f);
			yield return null;
			this.currentState = SnowyMountain.MoveState.RIDING;
		}
		else
		{
			this.currentState = SnowyMountain.MoveState.TUMBLE;
		}
		yield return null;
	}

	private IEnumerator _Riding()
	{
		this.HideShadow();
		// Drawn once per ride as 0 or 1 and reused for every multi-anime point, so all of them
		// play the same pick. The Length > 1 test keeps index 1 in range.
		int animeNum = UnityEngine.Random.Range(0, 2);
		using (List<SnowyMountain.Route>.Enumerator enumerator = this.routineParam.slidingPoints.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				SnowyMountain.Route point = enumerator.Current;
				Vector3 charaoffset = new Vector3(0f, 0f, -1f);
				Vector3 frompos = this.GetPosition();
				Vector3 topos = point.position;
				Vector3 toffset = new Vector3(0f, 0f, 500f);
				Vector3 standoffset = new Vector3(0f, 0f, 0f);
				Vector3 slideoffset = new Vector3(0f, -1f, 0f);
				float fromrotate = this.GetRotate();
				// When the mountain is turned, both the character and sled angles are mirrored by
				// sign.
				float torotate = (!this.mountain.IsTurned()) ? point.charaRotate : (-point.charaRotate);
				float fromBoatRotate = 0f;
				float toBoatRotate = (!this.mountain.IsTurned()) ? point.boatRotate : (-point.boatRotate);
				// Moving left (frompos.x > topos.x) flips facing, and isRight flips it again. For
				// example, moving left with isRight false calls SetLeftOrRight(true).
				this.character.SetLeftOrRight((frompos.x > topos.x) ^ point.isRight);
				this.character.SetFrontOrBack(point.isFront);
				int animenum = UnityEngine.Random.Range(0, point.animes.Length);
				if (point.animes.Length > 1)
				{
					this.animeManager.PlayLoop(point.animes[animeNum], false);
					if (point.animes[animeNum] == CharaAnime.Wait)
					{
						// The Wait pose rides 0.5 higher than the sitting poses.
						standoffset.y += 0.5f;
					}
				}
				else
				{
					this.animeManager.PlayLoop(point.animes[animenum], false);
				}
				this.mountain.SetSnowSled(this.routineParam, point);
				float t = 0f;
				// Duration is the x/y distance over slideSpeed, with z ignored. For example, 6
				// units at speed 3 gives 2 s. A zero-length segment skips the loop and only snaps.
				float time = ((Vector2)(topos - frompos)).magnitude / point.slideSpeed;
				while (t < time)
				{
					// On the last frame lt can pass 1, but Vector3.Lerp and Mathf.LerpAngle clamp
					// it, so nothing overshoots.
					t += Time.deltaTime;
					float lt = t / time;
					// The sled tracks the character's path, kept 500 ahead on z and one unit down.
					this.routineParam.sled.transform.position = Vector3.Lerp(frompos + toffset + slideoffset, topos + toffset + slideoffset, lt);
					// The sled angle restarts from 0 on each segment rather than from the previous
					// segment's angle.
					this.routineParam.sled.transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.LerpAngle(fromBoatRotate, toBoatRotate, lt));
					this.SetPosition(Vector3.Lerp(frompos + this.mountain.RevisionTurn(point.sitOffset) + standoffset + slideoffset, topos + this.mountain.RevisionTurn(point.sitOffset) + standoffset + slideoffset, lt));
					this.SetRotate(Mathf.LerpAngle(fromrotate, torotate, lt));
					yield return null;
				}
				// Snaps to the route point with z of -1 and drops the sit offset. This position
				// becomes frompos for the next segment.
				this.SetPosition(topos + charaoffset);
			}
		}
		this.mountain.ResetSledParams(this.routineParam);
		// A 50/50 draw between a Glad and a FarmCare ending.
		int lottery = UnityEngine.Random.Range(0, 2);
		switch (lottery)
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
		this.currentState = SnowyMountain.MoveState.FINISH;
		yield return null;
	}

	private IEnumerator _Tumble()
	{
		this.HideShadow();
		// Same once-per-tumble 0 or 1 pick as in _Riding, used for multi-anime tumble points.
		int animeNum = UnityEngine.Random.Range(0, 2);
		this.animeManager.PlayLoop(CharaAnime.Wait, false);
		using (List<SnowyMountain.Route>.Enumerator enumerator = this.routineParam.sledPoints.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				SnowyMountain.Route point = enumerator.Current;
				// In the first pass the empty sled slides alone along sledPoints while the
				// character loops Wait. The start point takes back the 500 z offset so the lerp
				// adds it once.
				Vector3 frompos = this.routineParam.sled.transform.position + new Vector3(0f, 0f, -500f);
				Vector3 topos = point.position;
				Vector3 toffset = new Vector3(0f, 0f, 500f);
				float fromBoatRotate = 0f;
				float toBoatRotate = (!this.mountain.IsTurned()) ? point.boatRotate : (-point.boatRotate);
				this.mountain.SetSnowSled(this.routineParam, point);
				float t = 0f;
				// The Vector2 conversion drops z, so the timing uses only x/y distance.
				Vector2 slide = topos - frompos;
				float time = slide.magnitude / point.slideSpeed;
				while (t < time)
				{
					t += Time.deltaTime;
					float lt = t / time;
					this.routineParam.sled.transform.position = Vector3.Lerp(frompos + toffset, topos + toffset, lt);
					this.routineParam.sled.transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.LerpAngle(fromBoatRotate, toBoatRotate, lt));
					yield return null;
				}
			}
		}
		yield return null;
		// In the second pass the character follows tumblePoints without the sled and without the
		// stand or slide offsets that _Riding uses.
		using (List<SnowyMountain.Route>.Enumerator enumerator2 = this.routineParam.tumblePoints.GetEnumerator())
		{
			while (enumerator2.MoveNext())
			{
				SnowyMountain.Route point = enumerator2.Current;
				Vector3 charaoffset = new Vector3(0f, 0f, -1f);
				Vector3 frompos = this.GetPosition();
				Vector3 topos = point.position;
				float fromrotate = this.GetRotate();
				float torotate = (!this.mountain.IsTurned()) ? point.charaRotate : (-point.charaRotate);
				this.character.SetLeftOrRight((frompos.x > topos.x) ^ point.isRight);
				this.character.SetFrontOrBack(point.isFront);
				int animenum = UnityEngine.Random.Range(0, point.animes.Length);
				if (point.animes.Length > 1)
				{
					this.animeManager.PlayLoop(point.animes[animeNum], false);
					if (point.animes[animeNum] == CharaAnime.Sit2)
					{
						this.tumbleSit = true;
					}
				}
				else
				{
					this.animeManager.PlayLoop(point.animes[animenum], false);
				}
				float t = 0f;
				Vector2 slide = topos - frompos;
				float time = slide.magnitude / point.slideSpeed;
				while (t < time)
				{
					t += Time.deltaTime;
					float lt = t / time;
					this.SetPosition(Vector3.Lerp(frompos + this.mountain.RevisionTurn(point.sitOffset), topos + this.mountain.RevisionTurn(point.sitOffset), lt));
					this.SetRotate(Mathf.LerpAngle(fromrotate, torotate, lt));
					yield return null;
				}
				this.SetPosition(topos + charaoffset);
			}
		}
		this.mountain.ResetSledParams(this.routineParam);
		// A rider who ended sitting gets the same random happy ending as a normal ride. Otherwise
		// the angry or heart-broken anime plays.
		if (this.tumbleSit)
		{
			int lottery = UnityEngine.Random.Range(0, 2);
			switch (lottery)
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
		}
		else
		{
			this.PlayAngryOrHeartBrokenAnimeAsync();
		}
		yield return null;
		this.currentState = SnowyMountain.MoveState.FINISH;
		yield return null;
	}

	private IEnumerator _Finish()
	{
		// Calls CanRide with this ride's useMask, then ABORT makes DecopartsRoutine leave its
		// loop.
		this.mountain.CanRide(this.routineParam.useMask);
		this.currentState = SnowyMountain.MoveState.ABORT;
		yield return null;
	}
}
