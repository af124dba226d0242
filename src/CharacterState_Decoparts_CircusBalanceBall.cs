/*
 * Drives a character through a circus balance-ball prop: it walks to an entry point, jumps onto
 * the ball, balances while the ball and character drift in random directions, then jumps back
 * down. DecopartsRoutine records the positions, runs the approach and jump, and starts
 * _StayAnimation, which every quarter of the prop's MoveTime starts _DecoMoveBall with a direction
 * from the prop. Each move first eases the ball target back to its local origin and the character
 * to actionPosition, then pushes both the same way. OnDecopartsMoving and OnFinished undo the
 * changes to the character, shadow and prop.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// サーカスのボール上のデコパーツ
/// </summary>
public class CharacterState_Decoparts_CircusBalanceBall : CharacterState_DecopartsBase
{
    /// <summary>
    /// Parameters cast from the routine argument; OnFinished later reads useFlag from here.
    /// </summary>
    CircusBalanceBall.RoutineParam	m_Param;
    CircusBalanceBall			m_Decoparts;
	
	Transform shadow;

    /// <summary>
    /// The base call takes only the character, animation manager and state id; param and resume are
    /// not used in this constructor.
    /// </summary>
    public CharacterState_Decoparts_CircusBalanceBall(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_CircusBalanceBall)
    {
    }

    /// <summary>
    /// ステートの終了時コールされる
    /// </summary>
    override public void OnFinished()
    {

		// The shadow is restored before the base finish, and the prop is told to finish
		// afterwards, passing the use flag recorded at routine start.
		RestoreShadow();
        base.OnFinished();

        if (decoparts != null)
        {
            ((CircusBalanceBall)decoparts).Finish(m_Param.useFlag);
        }
    }

    /// <summary>
    /// Character position captured when the routine starts; OnDecopartsMoving puts the character
    /// back here.
    /// </summary>
    Vector3 defaultPosition = Vector3.zero;
    /// <summary>
    /// Local position of the prop plus the action offset from the parameters; both motion
    /// coroutines ease the character toward it.
    /// </summary>
    Vector3 actionPosition = Vector3.zero;
    Vector3 basePosition = Vector3.zero;
    Vector3 baseCharaPosition = Vector3.zero;
    /// <summary>
    /// Runs when the prop is moved mid-use: it returns the character to its start position and
    /// resets the prop's scale and rotation before KillPlay, and only then hands off to the base
    /// handling.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();
        SetPosition(defaultPosition);
        if (decoparts != null)
        {
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
            ((CircusBalanceBall)decoparts).KillPlay();
        }
		// The base moving routine is passed to RunAsyncAndBlockedResume only after the local reset
		// above.
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        
		yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        // The argument must be a CircusBalanceBall.RoutineParam, or this cast throws.
        m_Param = (CircusBalanceBall.RoutineParam)param_;
        m_Decoparts = (CircusBalanceBall)decoparts;

		defaultPosition = GetPosition();
        // Entry and action points are offsets added to the prop's local position. For example, a
        // prop at (2,0,0) with entryPoint (-1,0,0) gives an entry position of (1,0,0).
        var entryPosition = decoparts.transform.localPosition + m_Param.entryPoint;
        actionPosition = decoparts.transform.localPosition + m_Param.actionPoint;
        basePosition = decoparts.transform.localPosition;
        baseCharaPosition = character.transform.localPosition + actionPosition;

        //appear
        SetLookDirection(entryPosition);
        GotoRunningLiner(entryPosition, false);
        yield return null;
        // Random.Range with float bounds gives a pause of anything from 0 to 2 seconds, so the
        // look-around time changes on each use.
        LookAround(Random.Range(0.0f, 2.0f), true);

        // The COMA type starts its own animation before the jump, while the BALL type starts its
        // animation only after the character lands.
        if(m_Decoparts.TargetType == CircusBalanceBall.DECOTYPE.COMA)
        {
            m_Decoparts.ComaAnime(true);
        }

        yield return null;

        //go action position
        SetLookDirection(actionPosition);
		PlayJumpMotionAsync(actionPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        //start action
        SetLookDirection(entryPosition);
        // The state's playing flag and the prop's Playing flag are set together here and cleared
        // at different points further down.
        playing = true;
        m_Decoparts.Playing = true;

        if(m_Decoparts.TargetType == CircusBalanceBall.DECOTYPE.BALL)
        {
            m_Decoparts.BallAnime(true);
        }

        // _StayAnimation drives the balancing moves; this routine goes on to the settle loop below
        // after it.
        RunAsyncAndBlockedResume(_StayAnimation());
        yield return null;

        //--go base point
        float _t = m_Decoparts.ThresholdPointReachTime;
        float t = 0.0f;
        while (t < _t)
        {
            m_Decoparts.Target.localPosition = Vector3.Lerp(m_Decoparts.Target.localPosition, Vector3.zero, t / _t);
            character.transform.localPosition = Vector3.Lerp(character.transform.localPosition, actionPosition, t / _t);
            t += Time.deltaTime;
            yield return null;
        }

        // The settle loop can stop at t just below _t, so the ball and character may end slightly
        // short of zero and actionPosition.
        playing = false;

        if(m_Decoparts.TargetType == CircusBalanceBall.DECOTYPE.BALL)
        {
            m_Decoparts.BallAnime(false);
        }
        else if(m_Decoparts.TargetType == CircusBalanceBall.DECOTYPE.COMA)
        {
            m_Decoparts.ComaReverseAnime();
        }

        yield return null;

        //return
        SetLookDirection(entryPosition);
		PlayJumpMotionAsync(entryPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        PlayLoop(CharaAnime.Wait);
        yield return null;

        //default part of jump
        switch (Random.Range(0, 4))
        {
            case 0:
                PlayAnimeAsync(CharaAnime.Surprise, false);
                yield return null;
                break;
            case 1:
                PlayAnimeAsync(CharaAnime.FarmCare, false);
                yield return null;
                break;
            case 2:
                PlayAnimeAsync(CharaAnime.Tumble, false);
                yield return null;
                break;
            default:
                break;
        }

        //last update time
        character.LastUseDecopartsTime = GameController.GetNowTime();
        yield return null;
    }

    //--behaviour
    protected IEnumerator _StayAnimation()
    {
        CircusBalanceBall decoHouse			= (CircusBalanceBall)this.decoparts;
        CircusBalanceBall.MOVE_DIRECTION dir= this.m_Param.dir;

		if(m_Decoparts.TargetType == CircusBalanceBall.DECOTYPE.COMA)
		{
			animeManager.PlayLoop(CharaAnime.Run, false);
		}
		else
		{
        	animeManager.PlayLoop(CharaAnime.Walk, false);
		}
        float nowTime        = 0f;                      

        float limit          = m_Decoparts.MoveTime;   
        float actionTime     = 0.0f;
        // A move starts whenever actionTime is back at zero. With MoveTime 8 the interval is 2
        // seconds, so moves start at about 0, 2, 4 and 6 seconds.
        float actionInterval = limit / 4;
        int   counter        = 0;

		while (nowTime < limit && !RequestingAbort())
        {
            // The exact comparison works because actionTime is reset to exactly 0.0f, never by
            // subtraction.
            if (actionTime == 0.0f)
            {
                counter++;
                // The stored parameter direction is replaced by one from the prop on every move.
                dir = decoHouse.GetMoveDirection();
				
				// 行動
                RunAsyncAndBlockedResume(_DecoMoveBall(dir));

				yield return null;
            }

			nowTime    += Time.deltaTime;
            actionTime += Time.deltaTime;

            // The reset happens only after actionTime passes the interval, so the gap between
            // moves is rounded up to whole frames.
            if( actionInterval < actionTime)
            {
                actionTime = 0.0f;
            }
            yield return null;
        }

        yield return null;
    }
    /// <summary>
    /// One balance move: it eases the ball target back to zero and the character to actionPosition,
    /// then drifts both in direction dir for ThresholdPointReachTime seconds.
    /// </summary>
    IEnumerator _DecoMoveBall( CircusBalanceBall.MOVE_DIRECTION dir)
	{
        CircusBalanceBall decoHouse = (CircusBalanceBall)this.decoparts;

		//--go base point
        {
            // This is the same easing loop the routine uses at the end of the stay.
            float _t = decoHouse.ThresholdPointReachTime;

            float t = 0.0f;
            while (t < _t)
            {
                m_Decoparts.Target.localPosition      = Vector3.Lerp(m_Decoparts.Target.localPosition, Vector3.zero, t / _t);
                character.transform.localPosition     = Vector3.Lerp(character.transform.localPosition, actionPosition, t / _t);
                t += Time.deltaTime;
                yield return null;
            }
        }

		//--Behaviour
        Vector3 d_velocity    = Vector3.zero;
        // The ball drifts from its local origin and the character from actionPosition, and both
        // get the same offset.
        Vector3 c_velocity    = actionPosition;
        CircusBalanceBall.MOVE_DIRECTION d = (CircusBalanceBall.MOVE_DIRECTION)dir;

        switch (d)
        {
            case CircusBalanceBall.MOVE_DIRECTION.TOP:
                {
                    // The lambda captures the local vectors, so each call changes d_velocity and
                    // c_velocity themselves. At 60 frames per second each call adds about 0.0017,
                    // so about 0.1 units build up over one second.
                    System.Action Move = () =>
                    {
                        d_velocity.y = d_velocity.y +(Time.deltaTime/10);
                        c_velocity.y = c_velocity.y +(Time.deltaTime/10);
                    };

                    float _t = decoHouse.ThresholdPointReachTime;
                    float t = 0.0f;
					
                    while (t < _t)
                    {
                        Move();
                        // Each frame the ball and character move a growing share (t/_t) of the gap
                        // toward a target that is itself moving. This is why the final assignments
                        // after the switch are needed to land them exactly.
                        Vector3 aPos                          = Vector3.Lerp(m_Decoparts.Target.localPosition, d_velocity, t / _t);
                        m_Decoparts.Target.localPosition      = aPos;
                        Vector3 bPos                          = Vector3.Lerp(character.transform.localPosition, c_velocity, t / _t);
                        character.transform.localPosition     = bPos;
                        t += Time.deltaTime;
                        yield return null;
                    }
                }
                break;
            case CircusBalanceBall.MOVE_DIRECTION.RIGHT:
                {
                    System.Action Move = () =>
                    {
                        d_velocity.x = d_velocity.x + (Time.deltaTime / 10);
                        c_velocity.x = c_velocity.x + (Time.deltaTime / 10);
                    };
                    float _t = decoHouse.ThresholdPointReachTime;
                    float t = 0.0f;
                    while (t < _t)
                    {
                        Move();
                        Vector3 aPos                          = Vector3.Lerp(m_Decoparts.Target.localPosition, d_velocity, t / _t);
                        m_Decoparts.Target.localPosition      = aPos;
                        Vector3 bPos                          = Vector3.Lerp(character.transform.localPosition, c_velocity, t / _t);
                        character.transform.localPosition     = bPos;
                        t += Time.deltaTime;
                        yield return null;
                    }
                }
                break;
            case CircusBalanceBall.MOVE_DIRECTION.BOTTOM:
                {
                    System.Action Move = () =>
                    {
                        d_velocity.y = d_velocity.y - (Time.deltaTime / 10);
                        c_velocity.y = c_velocity.y - (Time.deltaTime / 10);
                    };
                    float _t = decoHouse.ThresholdPointReachTime;
                    float t = 0.0f;
                    while (t < _t)
                    {
                        Move();
                        Vector3 aPos                          = Vector3.Lerp(m_Decoparts.Target.localPosition, d_velocity, t / _t);
                        m_Decoparts.Target.localPosition      = aPos;
                        Vector3 bPos                          = Vector3.Lerp(character.transform.localPosition, c_velocity, t / _t);
                        character.transform.localPosition     = bPos;
                        t                                    += Time.deltaTime;
                        yield return null;
                    }
                }
                break;
            case CircusBalanceBall.MOVE_DIRECTION.LEFT:
                {
                    System.Action Move = () =>
                    {
                        d_velocity.x = d_velocity.x - (Time.deltaTime / 10);
                        c_velocity.x = c_velocity.x - (Time.deltaTime / 10);
                    };
                    float _t = decoHouse.ThresholdPointReachTime;
                    float t = 0.0f;
                    while (t < _t)
                    {
                        Move();
                        Vector3 aPos                          = Vector3.Lerp(m_Decoparts.Target.localPosition, d_velocity, t / _t);
                        m_Decoparts.Target.localPosition      = aPos;
                        Vector3 bPos                          = Vector3.Lerp(character.transform.localPosition, c_velocity, t / _t);
                        character.transform.localPosition     = bPos;
                        t += Time.deltaTime;
                        yield return null;
                    }
                }
                break;
        }

        // Snaps both objects to the accumulated targets, so the next move starts from the drifted
        // positions. Any direction not handled above leaves the ball at zero and the character at
        // actionPosition.
        m_Decoparts.Target.localPosition  = d_velocity;
        character.transform.localPosition = c_velocity;
        yield return null;


        yield return null;
    }
    /// <summary>
    /// Entering faces the back and otherwise the front; HasTurned flips left or right. Here a
    /// turned object gives left when entering and right when leaving.
    /// </summary>
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        if (IsEnteringRoom)
        {
            character.SetBack();
            if (objManager.HasTurned)
            {
                character.SetLeft();
            }
            else
            {
                character.SetRight();
            }
        }
        else
        {
            character.SetFront();
            if (objManager.HasTurned)
            {
                character.SetRight();
            }
            else
            {
                character.SetLeft();
            }
        }
    }
    /// <summary>
    /// Builds direction bits: 1 when the target is to the right, and 2 when the target's y plus 0.3
    /// is above the source. For example, from (0,0) to (1,-0.2) gives 1 | 2 = 3, because 0 &lt;
    /// 0.1.
    /// </summary>
    private Character.DIRECTION _GetDirection(Vector3 from, Vector3 to)
    {
        // 方向ビット
	    Character.DIRECTION dir = (Character.DIRECTION)(((from.x<to.x)?1:0) | ((from.y<to.y+0.3f)?2:0));
	    return dir;
    }
}
