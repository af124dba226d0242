/// <summary>
/// Runs a character through a maze decoration as a small state machine. DecopartsRoutine fetches
/// the HugeMaze component and its RoutineParam, then dispatches on m_CurrentState until it becomes
/// ABORT or an abort is requested. Each nested routine moves the machine on by writing
/// m_CurrentState, in the order WAIT, ACTION, FINISH, ABORT. _Action plays the param's action list
/// entry by entry, and _Finish sends the character to the exit point. The playing flag is set while
/// the routine runs and is cleared on finish, on moving and on abort.
/// </summary>
public class CharacterState_Decoparts_HugeMaze : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_HugeMaze(Character chara, CharacterAnimeManager anime, object param, bool resume) 
		: base(chara, anime, CharacterState.Decoparts_HugeMaze)
	{
	}

	public override void OnFinished()
	{
		// Base cleanup runs first, then the maze is told to finish with the param's useMask.
		base.OnFinished();

		playing = false;

		if(m_Deco != null && m_Param != null)
		{
			m_Deco.Finish(m_Param.useMask);
		}

	}

	protected override System.Collections.IEnumerator OnDecopartsMoving()
	{
		playing = false;
		if(m_Deco != null && m_Param != null)
		{
			// Stops the decoration's bell animation before the base moving routine takes over.
			m_Deco.StopBellAnimation();
		}
		return base.OnDecopartsMoving();
	}

	protected override System.Collections.IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Deco = decoparts.GetComponent<HugeMaze>();
		m_Param = (global::HugeMaze.RoutineParam)param_;
		// Every run starts from WAIT whether resumed or not, so the whole action list plays from
		// its first entry.
		m_CurrentState = global::HugeMaze.MoveState.WAIT;
		playing = true;
		

		while(!RequestingAbort())
		{
			// Each nested routine writes the next state, and the switch reads it again on the next
			// pass.
			switch(m_CurrentState)
			{
			case HugeMaze.MoveState.WAIT:
				RunAsyncAndBlockedResume(_Wait());
				yield return null;
				break;

			case HugeMaze.MoveState.ACTION:
				RunAsyncAndBlockedResume(_Action());
				yield return null;
				break;

			case HugeMaze.MoveState.FINISH:
				RunAsyncAndBlockedResume(_Finish());
				yield return null;
				break;

			// An unknown state ends the loop through ABORT.
			default:
				m_CurrentState = global::HugeMaze.MoveState.ABORT;
				yield return null;
				break;
			}

			if(m_CurrentState == HugeMaze.MoveState.ABORT)
			{
				playing = false;
				break;
			}
		}

		yield return null;
	}

	private System.Collections.IEnumerator _Wait()
	{
		m_CurrentState = HugeMaze.MoveState.ACTION;

		yield return null;
	}

	private System.Collections.IEnumerator _Action()
	{
		if(m_Param.actions != null && m_Param.actions.Count > 0)
		{
			for(int i = 0; i < m_Param.actions.Count; ++i)
			{
				if(m_Param.actions[i] != null)
				{
					global::HugeMaze.ActionParam _action = m_Param.actions[i];

					UnityEngine.Vector3 fromPosition = GetPosition();
					UnityEngine.Vector3 toPosition = _action.p;
					// A turned decoration mirrors the rotation, so 30 becomes -30.
					float charaRotate = m_Deco.IsTurned() ? -_action.charaRotate : _action.charaRotate; 
					float speed = _action.speed;

					Character.DIRECTION beforeDirection = character.Direction;
					// The facing argument is true when the start x is greater than the target x,
					// and isRight inverts it; moving from x 5 to x 2 with isRight false passes
					// true.
					character.SetLeftOrRight(fromPosition.x > toPosition.x ^ _action.isRight);
					character.SetFrontOrBack(_action.isFront);
					Character.DIRECTION currentDirection = character.Direction;

					// The image is refreshed only when the two setters actually changed the
					// direction.
					if(currentDirection != beforeDirection)
					{
						animeManager.UpdateImage();
					}

					// Stay entries snap to the point and animate in place instead of travelling.
					if(_action.isStay)
					{
						SetPosition(toPosition);

						switch(_action.anime)
						{
						case CharaAnime.Wait:
							RunAsyncAndBlockedResume(_View());
							yield return null;
							// Random.value lies between 0 and 1, so an actionRate of 0.3 adds
							// Heartbroken2 on about three visits in ten.
							if(UnityEngine.Random.value < _action.actionRate)
							{
								PlayAnimeAsync(CharaAnime.Heartbroken2, 5, false);
								yield return null;
							}
							break;
								
						default:
							PlayAnimeAsync(_action.anime, _action.actionCount, false);
							yield return null;
							break;
						}
					}
					else
					{
						if(_action.isJump)
						{
							PlayJumpMotionAsync(toPosition);
							yield return null;
						}
						else
						{
							// The last argument is the 2D distance divided by speed; the Vector2
							// cast drops z, so going from (0,0,5) to (3,4,1) at speed 2 gives 5 /
							// 2 = 2.5.
							PlayLoopAnimeAndTransformAsync(_action.anime, toPosition, charaRotate, ((UnityEngine.Vector2)(toPosition - fromPosition)).magnitude / speed);
						}
					}
					yield return null;
				}
			}
		}
		
		// Reached once every entry is done, or straight away when the list is null or empty.
		m_CurrentState = HugeMaze.MoveState.FINISH;
		yield return null;
	}
	
	private System.Collections.IEnumerator _Finish()
	{
		SetLookDirection(m_Param.exitPoint);
		KeepGotoNoNormalize(m_Param.exitPoint);
		
		yield return null;

		// The integer Random.Range excludes its upper bound, so this picks 0 or 1 with equal
		// chance.
		switch(UnityEngine.Random.Range(0, 2))
		{
		case 0:
			PlayAnimeAsync(CharaAnime.Glad, 3, false);
			yield return null;
			break;
			
		case 1:
			PlayAnimeAsync(CharaAnime.FarmCare, false);
			yield return null;
			break;
		}
		
		m_CurrentState = HugeMaze.MoveState.ABORT;
		
		yield return null;
	}

	private System.Collections.IEnumerator _View()
	{
		// Four rounds of LookAround, each followed by one second of the looping Wait animation.
		int actionCount = 4;

		while (actionCount > 0)
		{
			LookAround(2.0f, false, 0.5f);
			yield return null;

			animeManager.PlayLoop(CharaAnime.Wait, false);
			WaitForSecondWithRequestingAbort(1.0f);
			yield return null;
			
			--actionCount;
			yield return null;
		}

		yield return null;
	}

	/// <summary>
	/// Set at the start of DecopartsRoutine and read by every nested routine and by the finish and
	/// moving handlers.
	/// </summary>
	private global::HugeMaze m_Deco = null;
	private global::HugeMaze.RoutineParam m_Param = null;
	private global::HugeMaze.MoveState m_CurrentState = global::HugeMaze.MoveState.WAIT;
}
