/*
 * Drives a character through an Alice bottle decoration, which acts either as a bottle or as a
 * bath depending on the StateType read after arrival. DecopartsRoutine runs to the entry point,
 * waits for twice waitTimeOnTop, then starts _RouteBottle or _RouteSingleBath. Both routes split
 * on the parameter's State into an actor, who jumps in and performs, and a visitor, who walks up
 * and cheers. The actor registers itself on the decoration, which visitors check to choose Glad or
 * GladMute. Each route ends by clearing playing and playing one random reaction, and the finish
 * and move paths restore the shadow and rotation.
 */
using System;
using System.Collections;
using UnityEngine;


public class CharacterState_Decoparts_AliceBottle : CharacterState_DecopartsBase
{
	private AliceBottle.RoutineParam m_Param;

	private AliceBottle m_Decoparts;

	public CharacterState_Decoparts_AliceBottle( Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base( chara, anime, CharacterState.Decoparts_AliceBottle) { }

	/// <summary>
	/// m_Param is checked because it is only assigned once DecopartsRoutine runs; Finish takes the
	/// use flag and index from it.
	/// </summary>
	public override void OnFinished()
	{
		this.RestoreShadow();
		base.OnFinished();
		this.SetRotate( 0.0f);
		if ( this.decoparts != null && this.m_Param != null)
		{
			( (AliceBottle)this.decoparts).Finish( this.m_Param.useFlag, this.m_Param.index);
		}
	}

	/// <summary>
	/// This method is not an iterator itself, so the cleanup and KillPlay run as soon as it is
	/// called, before the returned base coroutine is stepped.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		this.RestoreShadow();
		this.SetRotate( 0.0f);
		this.animeManager.SetActiveShadow( true);
		if ( this.decoparts != null)
		{
			( (AliceBottle)this.decoparts).KillPlay();
		}
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed)
	{
		this.m_Decoparts = (AliceBottle)this.decoparts;
		this.m_Param = (AliceBottle.RoutineParam)param_;

		Vector3 entryPoint = this.m_Decoparts.transform.localPosition + this.m_Param.entryPoint;
		this.GotoRunningLiner( entryPoint, false, true);
		animeManager.PlayLoop( CharaAnime.Wait, false);
		// The pause is twice the decoration's top wait time, so 1.5 s becomes 3 s.
		yield return new WaitForSeconds( this.m_Decoparts.waitTimeOnTop * 2.0f);
		AliceBottle.ActorStateType type = this.m_Decoparts.StateType;
		// Only BOTTLE and BATH are handled; any other type falls through and the routine just
		// ends.
		switch ( type)
		{
			case AliceBottle.ActorStateType.BOTTLE:
			{
				yield return null;
				this.RunAsyncAndBlockedResume( this._RouteBottle( this.m_Param), null, null);
				break;
			}
			case AliceBottle.ActorStateType.BATH:
			{
				this.RunAsyncAndBlockedResume( this._RouteSingleBath( this.m_Param), null, null);
				yield return null;
				break;
			}
		}
		yield return null;
	}

	IEnumerator _RouteBottle( AliceBottle.RoutineParam pParam)
	{
		// Both routes recompute the three points from the decoration's local position, so they
		// follow where it is placed now.
		this.m_Param = pParam;
		Vector3 entryPoint = this.m_Decoparts.transform.localPosition + this.m_Param.entryPoint;
		Vector3 middlePoint = this.m_Decoparts.transform.localPosition + this.m_Param.middlePoint;
		Vector3 actionPoint = this.m_Decoparts.transform.localPosition + this.m_Param.actionPoint;
		this.playing = true;
		if ( this.m_Param.State == AliceBottle.ActionState.ACTOR)
		{
			this.m_Decoparts.Actor = this.character;
			// The lid is toggled before the jump into the bottle, and toggled again with the
			// second flag true after the jump out.
			this.m_Decoparts.ToggleLid( true, false);
			this.SetLookDirection( middlePoint);
			this.PlayJumpMotionAsync( middlePoint, DEFAULT_JUMP_SPEED, this.m_Decoparts.JumpHeight, null);
			yield return null;
			this.animeManager.PlayLoop( CharaAnime.Wait, false);

			float t = 0f;

			// bottle内に隠れる動き 
			{
				float time = this.m_Decoparts.SitTime;
				// Linear descent from the middle point to the action point over SitTime seconds;
				// Vector3.Lerp clamps the overshoot on the last frame.
				while ( t < time)
				{
					t += Time.deltaTime;
					this.SetPosition( Vector3.Lerp( middlePoint, actionPoint, t / time));
					yield return null;
				}
			}
			yield return null;

			// bottle内で動く動き
			float nowTime = 0f;
			float playTime = this.m_Decoparts.GetPlayTime();
			float actionTime = 0f;
			float actionInterval = 0f;
			float rippleInterval = 0f;
			float rippleTime = 0f;
			float animeCount = 6f ;
			this.animeManager.PlayLoop( CharaAnime.Wait, false);
			// Each pass waits two frames but adds only one deltaTime, so the performance lasts
			// about twice playTime of real time. It also stops early if an abort is requested.
			while ( nowTime < playTime && !this.RequestingAbort())
			{
				// actionTime is 0 at the start and after each interval ends, and that is when a
				// new loop is picked. Random.Range(0,2) gives 0 or 1, meaning Turn or Sing, held
				// for six of its lengths, so a 0.5 s Sing runs 3 s.
				if ( actionTime == 0)
				{
					switch ( UnityEngine.Random.Range(0,2)) {
					case 0:
						actionInterval = this.animeManager.GetAnimeLength( CharaAnime.Turn) * animeCount;
						this.animeManager.PlayLoop( CharaAnime.Turn, false);
						break;
					case 1:
						actionInterval = this.animeManager.GetAnimeLength( CharaAnime.Sing) * animeCount;
						this.animeManager.PlayLoop( CharaAnime.Sing, false);
						break;
					}
					rippleInterval = actionInterval;
				}
				nowTime += Time.deltaTime;
				actionTime += Time.deltaTime;
				rippleTime += Time.deltaTime;
				if ( actionInterval < actionTime)
				{
					actionTime = 0f;
				}
				yield return null;
				if ( rippleInterval / animeCount < rippleTime)
				{
					rippleTime = 0f;
				}
				yield return null;
			}

			this.animeManager.PlayLoop( CharaAnime.Wait, false);
			yield return null;

			// bottleから出る動き
			t = 0f;
			{
				float time = this.m_Decoparts.SitTime;
				while ( t < time)
				{
					t += Time.deltaTime;
					// The climb out ends at the middle point shifted by the decoration's jump
					// offset, adjusted by RevisionTurn, rather than at the middle point itself.
					this.SetPosition( Vector3.Lerp( actionPoint, middlePoint + this.m_Decoparts.RevisionTurn( this.m_Decoparts.JumpOffset), t / time));
					yield return null;
				}
			}
			this.SetLookDirection( entryPoint);
			this.PlayJumpMotionAsync( entryPoint, DEFAULT_JUMP_SPEED, this.m_Decoparts.JumpHeight, null);
			yield return null;
			this.m_Decoparts.ToggleLid( true, true);
			this.m_Decoparts.ResetCharacter();
			yield return null;

		}
		else if ( this.m_Param.State == AliceBottle.ActionState.VISITOR)
		{
			this.SetLookDirection( middlePoint);
			this.GotoWalkLiner( middlePoint);
			yield return null;
			this.KeepGotoNoNormalize( actionPoint);
			this.GotoWalkLiner( actionPoint);
			yield return null;
			float playTime = this.m_Decoparts.GetPlayTime();
			float time = 0.0f;
			float interval = 0.0f;
			// Visitors replay their cheer every tenth of the play time, so with playTime 20 that
			// is every 2 s. GladMute is used while no actor is registered.
			float timer = playTime / 10f;
			while ( time < playTime && !this.RequestingAbort())
			{
				time += Time.deltaTime;
				if ( interval == 0.0f)
				{
					this.animeManager.PlayLoop( this.m_Decoparts.Actor == null ? CharaAnime.GladMute : CharaAnime.Glad, false);
					yield return null;
				}
				interval += Time.deltaTime;
				if ( interval > timer)
				{
					interval = 0.0f;
				}
				yield return null;
			}
			yield return null;
			this.SetLookDirection( entryPoint);
			this.GotoWalkLiner( entryPoint);
			yield return null;
		}
		this.playing = false;
		this.RunAsyncAndBlockedResume( this._RandomAnimation(), null, null);
		yield return null;
	}

	IEnumerator _RouteSingleBath( AliceBottle.RoutineParam pParam)
	{
		this.m_Param = pParam;
		Vector3 entryPoint = this.m_Decoparts.transform.localPosition + this.m_Param.entryPoint;
		Vector3 middlePoint = this.m_Decoparts.transform.localPosition + this.m_Param.middlePoint;
		Vector3 actionPoint = this.m_Decoparts.transform.localPosition + this.m_Param.actionPoint;
		this.playing = true;
		if ( this.m_Param.State == AliceBottle.ActionState.ACTOR)
		{
			this.m_Decoparts.Actor = this.character;
			this.SetLookDirection( middlePoint);
			this.PlayJumpMotionAsync( middlePoint, DEFAULT_JUMP_SPEED, this.m_Decoparts.JumpHeight, null);
			yield return null;
			this.animeManager.PlayLoop( CharaAnime.Wait, false);
			float t = 0f;
			{
				float time = this.m_Decoparts.SitTime;
				while ( t < time)
				{
					t += Time.deltaTime;
					this.SetPosition( Vector3.Lerp( middlePoint, actionPoint, t / time));
					yield return null;
				}
			}
			yield return null;

			// bottle内で動く動き
			float nowTime = 0f;
			float playTime = this.m_Decoparts.GetPlayTime();
			float actionTime = 0f;
			float actionInterval = 0f;
			float rippleInterval = 0f;
			float rippleTime = 0f;
			float animeCount = 6f ;
			this.animeManager.PlayLoop( CharaAnime.Wait, false);
			// In the bath the actor faces left when the decoration is turned and right otherwise.
			this.character.Direction = (m_Decoparts.IsTurned()) ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT;
			
			while ( nowTime < playTime && !this.RequestingAbort())
			{
				// The water is switched on on every pass and switched off only after the actor has
				// jumped out.
				this.m_Decoparts.ToggleWaterRoot( true);
				if ( actionTime == 0)
				{
					// The bath adds a third choice. SigPoseReserve is held eight times longer than
					// the others, for 48 of its lengths.
					switch ( UnityEngine.Random.Range(0,3)) {
					case 0:
						actionInterval = this.animeManager.GetAnimeLength( CharaAnime.GladMute) * animeCount;
						this.animeManager.PlayLoop( CharaAnime.GladMute, false);
						break;
					case 1:
						actionInterval = this.animeManager.GetAnimeLength( CharaAnime.Sing) * animeCount;
						this.animeManager.PlayLoop( CharaAnime.Sing, false);
						break;
					case 2:
						actionInterval = this.animeManager.GetAnimeLength( CharaAnime.SigPoseReserve) * animeCount * 8f;
						this.animeManager.PlayLoop( CharaAnime.SigPoseReserve, false);
						break;
					}
					rippleInterval = actionInterval;
				}
				// A ripple is spawned at the character's position whenever rippleTime is 0. That
				// happens at the start and each time rippleTime passes a sixth of the interval,
				// about once per animation length, so a 0.5 s Sing ripples every 0.5 s of counted
				// time.
				if ( rippleTime == 0)
				{
					m_Decoparts.RippleCreate( this.GetPosition());
				}
				nowTime += Time.deltaTime;
				actionTime += Time.deltaTime;
				rippleTime += Time.deltaTime;
				if ( actionInterval < actionTime)
				{
					actionTime = 0f;
				}
				yield return null;
				if ( rippleInterval/animeCount < rippleTime)
				{
					rippleTime = 0f;
				}
				yield return null;
			}
			this.animeManager.PlayLoop( CharaAnime.Wait, false);
			yield return null;
			t = 0f;
			{
				float time = this.m_Decoparts.SitTime;
				while ( t < time)
				{
					t += Time.deltaTime;
					this.SetPosition( Vector3.Lerp( actionPoint, middlePoint + this.m_Decoparts.RevisionTurn( this.m_Decoparts.JumpOffset), t / time));
					yield return null;
				}
			}
			this.SetLookDirection( entryPoint);
			this.PlayJumpMotionAsync( entryPoint, DEFAULT_JUMP_SPEED, this.m_Decoparts.JumpHeight, null);
			yield return null;
			this.m_Decoparts.ResetCharacter();
			this.m_Decoparts.ToggleWaterRoot( false);
			yield return null;

		}
		else if ( this.m_Param.State == AliceBottle.ActionState.VISITOR)
		{
			this.SetLookDirection( middlePoint);
			this.GotoWalkLiner( middlePoint);
			yield return null;
			this.KeepGotoNoNormalize( actionPoint);
			this.GotoWalkLiner( actionPoint);
			yield return null;
			// bottle内で動く動き
			float nowTime = 0f;
			float totalTime = this.m_Decoparts.GetPlayTime(); 
			float actionTime = 0f;
			float actionInterval = 0f;
			// actionInterval stays 0 here, so any positive actionTime resets it and the cheer loop
			// is requested again on every pass.
			while ( nowTime < totalTime && !this.RequestingAbort())
			{
				if ( actionTime == 0)
				{
					this.animeManager.PlayLoop( m_Decoparts.Actor == null ? CharaAnime.GladMute : CharaAnime.Glad, false);
					yield return null;
				}
				nowTime += Time.deltaTime;
				actionTime += Time.deltaTime;
				if ( actionInterval < actionTime)
				{
					actionTime = 0f;
				}
				yield return null;
			}
			this.SetLookDirection( entryPoint);
			this.GotoWalkLiner( entryPoint);
			yield return null;
		}
		this.playing = false;
		this.RunAsyncAndBlockedResume( this._RandomAnimation(), null, null);
		yield return null;
	}

	/// <summary>
	/// Random.Range(0,3) returns 0, 1 or 2, picking Glad, FarmCare or Surprise with equal chance.
	/// </summary>
	IEnumerator _RandomAnimation()
	{
		switch ( UnityEngine.Random.Range(0,3))
		{
			case 0:
			this.PlayAnimeAsync( CharaAnime.Glad, false);
			yield return null;
			break;
			case 1:
			this.PlayAnimeAsync( CharaAnime.FarmCare, false);
			yield return null;
			break;
			case 2:
			this.PlayAnimeAsync( CharaAnime.Surprise, false);
			yield return null;
			break;
		}
		yield return null;
	}

	/// <summary>
	/// Sides are mirrored relative to the acorn states: here, entering with HasTurned faces left.
	/// </summary>
	void UpdateCharacterDivision( bool IsEnteringRoom)
	{
		if ( IsEnteringRoom)
		{
			this.character.SetBack();
			if ( this.objManager.HasTurned)
			{
				this.character.SetLeft();
			}
			else
			{
				this.character.SetRight();
			}
		}
		else
		{
			this.character.SetFront();
			if ( this.objManager.HasTurned)
			{
				this.character.SetRight();
			}
			else
			{
				this.character.SetLeft();
			}
		}
	}

}
