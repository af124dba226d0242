/*
 * Runs a character through a Ferris wheel ride as a coroutine state. _Accept polls the wheel until
 * it hands out a queue position. _Wait idles there with reactions until the wheel calls GetOn,
 * which stores the gondola and a callback, or until an abort is requested. After boarding,
 * _OnGondola re-pins the character to the moving gondola every frame while weighted random actions
 * play. It keeps this up until the gondola allows getting off, or until an abort sends the rider
 * jumping to an exit point. getOnCallback is the handshake with the wheel: it is invoked at most
 * once, on boarding or on cancel, and OnFinished cancels any pending handshake and releases the
 * seat.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using ExtentionMethods;

public class CharacterState_Decoparts_Ferris : CharacterState_DecopartsBase {

	Ferris ferris = null;
	Ferris.RoutineParam routineParam = null;
	/// <summary>
	/// Ferris local position captured in GetOn; _GetGondolaPosition adds the gondola's current
	/// local position to it.
	/// </summary>
	Vector3 ferrisPosition = Vector3.zero;
	Vector3[] returnPath = null;
	/// <summary>
	/// Non-null only between the wheel's offer in GetOn and its notification, which clears it.
	/// </summary>
	System.Action getOnCallback = null;
	FerrisGondola gondola = null;
	FerrisGondola.Seat seat = null;
	Transform gondolaTransform = null;
	
	public CharacterState_Decoparts_Ferris( Character chara, CharacterAnimeManager anime, object param, bool resume ) : base( chara, anime, CharacterState.Decoparts_Ferris )
	{}

	public override void OnFinished()
	{
		base.OnFinished();
		IsGlad = false;	// 上書きされているかもしれないのでここで外す.
		playing = false;
		_CancelGetOn();
		if( gondola != null )
		{
			gondola.GetOff( this, seat );
		}
		RestoreShadow();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		SetRotate(0f);
		if( routineParam != null )
		{
			// Places the character at the entry point plus a random offset inside a unit circle on
			// x and y.
			SetPosition( routineParam.entryPoint + (Vector3)UnityEngine.Random.insideUnitCircle );
		}
		return base.OnDecopartsMoving();
	}

	IEnumerator _Accept()
	{
		animeManager.PlayLoop( CharaAnime.Wait );
		Vector3 waitPosition;
		while( !ferris.Accept( this, out waitPosition ) )
		{
			yield return null;
		}

		GotoWalkLinerNoNormalize( waitPosition );
		yield return null;
	}
	
	/// <summary>
	/// True only while a Glad action plays on the gondola with the character facing front; cleared
	/// by that anime's callback and by OnFinished.
	/// </summary>
	public bool IsGlad{ get; private set; } = false;

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		routineParam = (Ferris.RoutineParam)param_;
		ferris = (Ferris)decoparts;
		
		playing = true;
		
		RunAsyncAndBlockedResume( _Accept() );
		yield return null;

		RunAsyncAndBlockedResume( _Wait() );
		yield return null;

		if( RequestingAbort() )
		{
			_CancelGetOn();
			RunAsyncAndBlockedResume( _GotoWorkFromBeforeGetOn() );
			yield return null;
		}

		seat = gondola.AcquireSeat();
		SetLookDirection( _GetGondolaPosition() );
		// The target is passed as a function so the jump follows the gondola while it moves,
		// landing at the seat offset.
		PlayJumpMotionToDynamicObjectAsync( _GetGondolaPosition, seat.offset );
		yield return null;

		RunAsyncAndBlockedResume( _OnGondola() );
		yield return null;

		returnPath = ferris.GetReturnPath();

		character.SetFront();
		character.SetLeftOrRight(!this.decoparts.IsTurned());
		// Jumps off to the first return point at the seat offset, then walks the rest of the path.
		PlayJumpMotionAsync( returnPath[ 0 ] + seat.offset );
		yield return null;
		// The integer Random.Range excludes its maximum, so this loops 3 or 4 times.
		PlayAnimeAsync( CharaAnime.GladMute, Random.Range( 3, 5 ) );
		yield return null;
		GotoRunningOrWalkNoNormalizeIfAbort( returnPath.Skip( 1 ).ToArray() );
		yield return null;
		yield return null;
	}
	
	/// <summary>
	/// Weighted pick: with ratios [2, 1, 1] the sum is 4; a roll of 3 passes 2 (left 1), passes 1
	/// (left 0), and lands on the third action. If every ratio is 0, the roll is 0, nothing exceeds
	/// it and Glad is returned.
	/// </summary>
	Ferris.ActionType _GetRandomActionOnGondola()
	{
		var actions = this.ferris.actions;
		var sum = 0;
		foreach( var action in actions )
		{
			sum += action.ratio;
		}
		
		var value = Random.Range( 0, sum );
		var result = Ferris.ActionType.Glad;
		for( var i = 0; i < actions.Length; ++i )
		{
			var v = actions[ i ].ratio;
			if( v > value )
			{
				result = actions[ i ].type;
				break;
			}
			else
			{
				value -= v;
				continue;
			}
		}
		
		return result;
	}

	// 乗ってからの処理
	public bool Abort{ get; private set; } = false;

	IEnumerator _OnGondola()
	{
		// Boards first, then notifies the wheel through the stored callback.
		gondola.GetOn( this );
		_NotifyGetOnFinished();

		if( Random.Range( 0, 100 ) < 20 )
		{
			PlayAnimeAndMoveAsync( CharaAnime.FarmCare, _GetGondolaPosition, seat.offset, -1f);
			yield return null;
		}

		bool playAnime = false;
		bool moving = false;
		animeManager.PlayLoop( CharaAnime.Wait );
		Vector3 toMove = Vector3.zero;
		Vector3 fromMove = Vector3.zero;
		float moveTimeCount = 0f;
		float moveTime = 0f;
		bool escape = false;
		bool playEscapeAnime = false;
		bool sit = false;
		float sitTime = 0f;
		// A random start phase makes the first action come after a random delay.
		float actionTimer = UnityEngine.Random.Range( 0f, ferris.actionIntervalOnGondola );
		var beforeAction = Ferris.ActionType.Turn;
		while( !gondola.EnabledGetOff() )
		{
			var dt = UnityEngine.Time.deltaTime;
			// The action timer pauses while a one-shot anime plays.
			if( !playAnime )
			{
				actionTimer += dt;
			}
			// Aborts are not handled while seated; the seated branch below stands up on abort, and
			// the next frame comes here.
			if( !sit && RequestingAbort() )
			{
				Abort = true;
				if( !escape )
				{
					escape = true;
					playAnime = true;
					playEscapeAnime = true;
					if( Random.Range( 0, 100 ) < 70 )
					{
						animeManager.Play(
							CharaAnime.Angry,
							() => {
								if( playAnime )
								{
									animeManager.PlayLoop( CharaAnime.Wait );
									playAnime = false;
									playEscapeAnime = false;
								}
							}
						);
					}
					else
					{
						animeManager.Play(
							CharaAnime.Heartbroken,
							5,
							() => {
								if( playAnime )
								{
									animeManager.PlayLoop( CharaAnime.Wait );
									playAnime = false;
									playEscapeAnime = false;
								}
							}
						);
					}
				}
			}
			// While the escape anime plays nothing happens. Once its callback clears
			// playEscapeAnime, the rider asks each frame for this gondola's exit points and waits
			// until they exist.
			if( escape )
			{
				if( playEscapeAnime )
				{
				}
				else
				{
					var info = ferris.GetExitPoints( gondola );
					if( info != null )
					{
						gondola.GetOff( this, seat );
						var point = info.exitPoints[ Random.Range( 0, info.exitPoints.Length ) ];
						var landingPoint = ferris.TransformPoint( point );
						// XOR with IsTurned mirrors the exit's left/right choice when the wheel is
						// turned.
						character.SetLeftOrRight( ferris.IsTurned() ^ info.left );
						character.SetFrontOrBack( info.front );
						PlayJumpMotionAsync( landingPoint );
						yield return null;
						SetLookDirection( decoparts.GetCenter() );
						WaitAsync( 0.8f, true );
						yield return null;
						if( Random.Range( 0, 100 ) < 70 )
						{
							PlayAnimeAsync( CharaAnime.Heartbroken, 5 );
							yield return null;
						}
						QuitCurrentState();
						yield return null;
					}
				}
			}
			else if( !sit && !moving && !playAnime && actionTimer > ferris.actionIntervalOnGondola )
			{
				// Subtracting keeps the overshoot, so a timer at 5.3 with interval 5 carries 0.3
				// into the next wait.
				actionTimer -= ferris.actionIntervalOnGondola;
				Ferris.ActionType actionType;
				// Rerolls until the pick is not a second Sit in a row.
				while( true )
				{
					actionType = _GetRandomActionOnGondola();
					if( actionType != Ferris.ActionType.Sit || beforeAction != Ferris.ActionType.Sit )
					{
						break;
					}
				}
				beforeAction = actionType;
				switch( actionType )
				{
				case Ferris.ActionType.Glad:
					IsGlad = Character.IsFront( character.Direction );
					playAnime = true;
					animeManager.Play(
							CharaAnime.GladMute, 3,
						() => {
							IsGlad = false;
							if( playAnime && !playEscapeAnime )
							{
								animeManager.PlayLoop( CharaAnime.Wait );
								playAnime = false;
							}
						}
					);
					break;
				case Ferris.ActionType.Move:
					// The old seat is released only after another was acquired; with no free seat
					// this action does nothing. A 0.6 offset gap at WalkSpeed 1.2 gives moveTime
					// 0.5 seconds.
					var nextSeat = gondola.AcquireSeat();
					if( nextSeat != null )
					{
						gondola.ReleaseSeat( seat );
						fromMove = seat.offset;
						seat = nextSeat;
						toMove = seat.offset;
						moveTime = ( toMove - fromMove ).magnitude / character.WalkSpeed;
						moveTimeCount = 0f;
						character.SetDirectionByVector( toMove - fromMove );
						animeManager.PlayLoop( CharaAnime.Walk );
						moving = true;
					}
					break;
				case Ferris.ActionType.Turn:
					if( Random.Range( 0, 100 ) < 75 )
					{
						character.SetFrontOrBack( Random.Range( 0, 2 ) == 0 );
						character.SetLeftOrRight( Random.Range( 0, 2 ) == 0 );
					}
					break;
				case Ferris.ActionType.Sit:
					character.SetLeftOrRight( seat.left );
					character.SetFrontOrBack( seat.front );
					PlayAnimeAndMoveAsync( CharaAnime.Sitdown2, _GetGondolaPosition, ferris.sitdownOffset + seat.offset, -1f);
					yield return null;
					sitTime = Random.Range( ferris.minSitTime, ferris.maxSitTime );
					sit = true;
					break;
				}
			}
			if( sit )
			{
				sitTime -= dt;
				// Re-pinned every frame so the sitting rider follows the gondola.
				SetPosition( _GetGondolaPosition() + seat.offset + ferris.sitdownOffset );
				if( sitTime <= 0 || RequestingAbort() )
				{
					PlayAnimeAndMoveAsync( CharaAnime.Situp2, _GetGondolaPosition, seat.offset, -1f);
					yield return null;
					sitTime = 0;
					sit = false;
				}
			}
			else if( !moving )
			{
				SetPosition( _GetGondolaPosition() + seat.offset );
			}
			else
			{
				moveTimeCount += dt;
				var ratio = Mathf.Clamp01( moveTimeCount / moveTime );
				var movePosition = _GetGondolaPosition() + Vector3.Lerp( fromMove, toMove, ratio );
				// Depth comes from the destination seat for the whole walk; only x and y are
				// interpolated.
				movePosition.z = ( _GetGondolaPosition() + toMove ).z;
				SetPosition( movePosition );
				if( ratio >= 1 )
				{
					animeManager.PlayLoop( CharaAnime.Wait );
					moving = false;
				}
			}
			yield return null;
		}

		// Clearing playAnime makes any anime callback still pending skip its switch back to Wait.
		playAnime = false;
		if( sit )
		{
			PlayAnimeAndMoveAsync( CharaAnime.Situp2, _GetGondolaPosition, seat.offset, -1f);
			yield return null;
			sit = false;
		}

		gondola.GetOff( this, seat );
	}

	// 乗るリクエストが受理された時に呼ばれるコールバック
	public void GetOn( FerrisGondola gondola, System.Action callback )
	{
		getOnCallback = callback;
		this.gondola = gondola;
		// The wheel's position is snapshotted here, while the gondola transform is read live each
		// frame.
		this.ferrisPosition = this.ferris.transform.localPosition;
		this.gondolaTransform = gondola.transform;
	}

	// GetOnをキャンセルする
	void _CancelGetOn()
	{
		// - Acceptはされているが、FerrisGondola.GetOnは呼ばれていない
		//     - 受け入れが拒否される場合はコールバックを読んでもらう前にferris側のキャンセル命令が入る
		//     - IEnumerator_OnGondola上で、Abort要求が入るかGetOffが命令される前にキャンセルされると起きる
		if( getOnCallback != null )
		{
			_NotifyGetOnFinished();
		}
		// - Acceptまでもがキャンセルされている
		else if( ferris != null )
		{
			ferris.CancelGetOn( this );
		}
	}

	/// <summary>
	/// The field is cleared before the call, so later notify or cancel calls cannot invoke the same
	/// callback again.
	/// </summary>
	void _NotifyGetOnFinished()
	{
		var callback = getOnCallback;
		getOnCallback = null;
		if( callback != null )
		{
			callback();
		}
	}

	IEnumerator _Wait()
	{
		animeManager.PlayLoop( CharaAnime.Wait);
		var actionTimer = 0f;
		var actionInterval = ferris.waitActionInterval;
		var beforeOtherCharas = 0;
		var playAnime = false;
		// Ends once GetOn stores a callback or an abort is requested.
		while( getOnCallback == null && !RequestingAbort() )
		{
			var other = ferris.GetOtherWaitChara( this );
			// A drop in other waiters since the last frame, say 3 to 2, plays Heartbroken.
			if( other.Length < beforeOtherCharas && !playAnime )
			{
				playAnime = true;
				animeManager.Play(
					CharaAnime.Heartbroken,
					3,
					() => {
						if( playAnime )
						{
							animeManager.PlayLoop( CharaAnime.Wait );
							playAnime = false;
						}
					}
				);
			}
			beforeOtherCharas = other.Length;
			if( !playAnime && ferris.ExistGladChara )
			{
				character.SetBack();
				character.SetLeftOrRight( decoparts.IsTurned() );
				playAnime = true;
				animeManager.Play(
					CharaAnime.GladMute2,
					3,
					() => {
						if( playAnime )
						{
							animeManager.PlayLoop( CharaAnime.Wait );
							playAnime = false;
						}
					}
				);
			}
			// The timer keeps growing during animes, so an overdue action fires as soon as one
			// ends; 70% of actions look at another waiter or away, and 30% drum.
			if( actionTimer > actionInterval && !playAnime )
			{
				var random = Random.Range( 0, 100 );
				if( random < 70 )
				{
					if( other.Length > 0 )
					{
						SetLookDirection( other[ Random.Range( 0, other.Length ) ].GetPosition() );
					}
					else
					{
						character.SetBack();
						character.SetLeftOrRight( decoparts.IsTurned() );
					}
				}
				else
				{
					playAnime = true;
					character.SetLeftOrRight(Random.Range(0, 2) == 0);
					animeManager.Play(
						CharaAnime.DrumNoTool,
						3,
						() => {
							if( playAnime )
							{
								animeManager.PlayLoop( CharaAnime.Wait );
								playAnime = false;
							}
						}
					);
				}
				actionTimer -= actionInterval;
			}
			actionTimer += Time.deltaTime;
			yield return null;
		}
		playAnime = false;
	}
	
	IEnumerator _GotoWorkFromBeforeGetOn()
	{
		var path = ferris.GetReturnPath();
		character.SetFront();
		// 60% of the time walks the return path heartbroken at walk speed; otherwise 80% of the
		// time plays Angry before running it. Either way the state then quits.
		if( Random.Range( 0, 100 ) < 60 )
		{
			PlayAnimeAsync( CharaAnime.Heartbroken, 3 );
			yield return null;
			animeManager.PlayLoop( CharaAnime.HeartbrokenWalk );
			foreach( var p in path )
			{
				SetLookDirection( p );
				MoveLinearAsync( p, character.WalkSpeed );
				yield return null;
			}
		}
		else
		{
			if( Random.Range( 0, 100 ) < 80 )
			{
				PlayAnimeAsync( CharaAnime.Angry );
				yield return null;
			}
			GotoRunningLinerNoNormalize( path );
			yield return null;
		}
		QuitCurrentState();
		yield return null;
	}
	
	Vector3 _GetGondolaPosition()
	{
		if( gondola == null )
		{
			return Vector3.zero;
		}
		return ferrisPosition + gondolaTransform.localPosition;
	}
}
