/*
 * Keeps a character waiting in a queue for a decoration. It registers with the ExtendedQueueSystem
 * and steps forward through wait points as they free up. While waiting it fills time with weighted
 * random idle actions, sleep, waking neighbours or skipping ahead. At the top, once the decoration
 * accepts it, it releases its wait point, runs to the entry point and changes to the queue's
 * transition state. On abort it may play an angry reaction, then releases its point and quits. The
 * taped and wakeup flags are set from outside the coroutine (TapReaction, WakeUp) and polled by it
 * each frame.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_ExtendedQueueSystem : CharacterState_DecopartsBase {
    /// <summary>
    /// Null until the routine runs, so OnFinished skips the release for a state that never started.
    /// </summary>
    private ExtendedQueueSystem			queue;
    private bool						taped       = false;
    private float						sleepTime   = 0.0f;
    /// <summary>
    /// When set, waking from sleep is followed by a look-around.
    /// </summary>
    public bool							BeSkiped	= false;				// ターン待ちをスキップしたかどうか
    private bool						wakeup      = false;
	/// <summary>
	/// Passed to NextWaitPoint to find the wait point ahead of this character.
	/// </summary>
	public int							WaitPointIndex = -1;


    public CharacterState_Decoparts_ExtendedQueueSystem( Character chara, CharacterAnimeManager anime,
                                                                object param, bool resume )
                                : base( chara, anime, CharacterState.Decoparts_ExtendedQueueSystem ) {
    }

    public override void OnFinished() {
        base.OnFinished();
        if ( queue != null ) {
            queue.ReleaseWaitPointSafe( this );
        }
        playing = false;
    }

    protected override void TapReaction() {
        taped = true;
    }

    public	bool	Sleeping {
        // True only while more than 3 seconds of sleep remain, so a sleeper in its last 3 seconds
        // does not count as sleeping.
        get { return sleepTime > 3.0f; }
    }

    private IEnumerator _Sleep() {
        wakeup = false;

        sleepTime = UnityEngine.Random.Range( queue.minSleepTime, queue.maxSleepTime );
        if ( queue.fixedSleepDirection ) {
            // The XOR flips the fixed sleep direction when the decoration is turned.
            character.SetLeftOrRight( queue.sleepDirection ^ decoparts.IsTurned() );
        }

        PlayAnimeAsync( CharaAnime.SleepBegin, false );
        yield return null;
        animeManager.PlayLoop( CharaAnime.Sleeping, false );
        while ( sleepTime > 0.0f && !RequestingAbort() ) {
            if ( taped ) {
                taped = false;
                // A tap wakes the character with surprise 80% of the time and ends the coroutine
                // without SleepEnd. Otherwise it shows anger, falls back asleep and draws a fresh
                // sleep time.
                if ( UnityEngine.Random.Range( 0, 100 ) < 80 ) {
                    sleepTime = 0.0f;
                    PlayAnimeAsync( CharaAnime.Surprise, false );
                    yield return null;
                    yield break;
                }
                PlayAnimeAsync( CharaAnime.Angry, false );
                yield return null;
                PlayAnimeAsync( CharaAnime.SleepBegin, false );
                yield return null;
                animeManager.PlayLoop( CharaAnime.Sleeping, false );
                sleepTime = UnityEngine.Random.Range( queue.minSleepTime, queue.maxSleepTime );
            } else if ( wakeup ) {
                wakeup = false;
                sleepTime = 0.0f;
                break;
            }

            float	deltaTime = Time.deltaTime;	
            sleepTime -= deltaTime;
            yield return null;
        }
        PlayAnimeAsync( CharaAnime.SleepEnd, false );
        yield return null;
        if ( BeSkiped && !RequestingAbort() ) {
            RunAsyncAndBlockedResume( _LookAround(), null );
            yield return null;
        }
    }

    public	void	WakeUp() {
        wakeup = true;
    }

    private	IEnumerator	_LookAround() {
        animeManager.PlayLoop( CharaAnime.Wait, false );
        character.SetFront();
        float	time   = UnityEngine.Random.Range( queue.minLookAround, queue.maxLookAround );
        float	action = 0.0f;
        while ( time > 0.0f && !RequestingAbort() ) {
            // Every half second a random side is chosen, and the image is refreshed only when the
            // direction actually changed.
            if ( action > 0.5f ) {
                Character.DIRECTION	fromDirection = character.Direction;
                character.SetLeftOrRight( UnityEngine.Random.Range( 0, 2 ) == 0 );
                action -= 0.5f;
                if ( character.Direction != fromDirection ) {
                    animeManager.UpdateImage();
                }
            }
            float	deltaTime = Time.deltaTime;	
            time   -= deltaTime;
            action += deltaTime;
            yield return null;
        }
    }

    private bool _IsWaitedOnNext() {
        // Nothing is ahead of the top character, so this returns false and the caller's loop
        // handles the top case itself.
        if ( queue.IsTop( this ) ) {
            return false;
        }
        // True when the wait point ahead is still occupied, which stops the forward movement.
        return queue.IsWaited( queue.NextWaitPoint(WaitPointIndex) );
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        playing      = true;
        ExtendedQueueSystem.RoutineParam   param = param_ as ExtendedQueueSystem.RoutineParam;
        queue		 = param.extendedQueueSystem;

        //今いるワールドがキューシステムの参加資格があるか調べる
        if( !queue.Assign( this, param ) )
        {
            yield break;
        }

        CharacterState_Decoparts_ExtendedQueueSystem	nextChara = queue.GetNextChara( this );
        float	actionTimer = 0.0f;
        float	checkTimer = 0.0f;
        bool	useDecoparts = false;
        bool	first = true;
        int		random = 0;
        while ( !RequestingAbort() ) {
            float	deltaTime = Time.deltaTime;
            CharacterState_Decoparts_ExtendedQueueSystem	currentNext = queue.GetNextChara( this );
            // Shows anger when GetNextChara changes from one non-null character to a different one
            // between frames.
            if ( nextChara != null && currentNext != null && nextChara != currentNext ) {
                PlayAnimeAsync( CharaAnime.Angry, false );
                yield return null;
            }
            nextChara = currentNext;
            checkTimer -= deltaTime;
            // The position, skip and advance checks run only when checkTimer runs out: on the
            // first frame, since it starts at 0, and then after each random interval between
            // minCheckInterval and maxCheckInterval.
            if ( checkTimer <= 0.0f ) {
                //次の次がスキップ可能なら
                KeepGotoNoNormalize( queue.GetWaitPointPosition( this ) );
                yield return null;
                if( queue.IsSkippable(this) )
                {
                    // Weighted roll from 0 to 99. For example, with wakeupParsent 20 and
                    // skippedParsent 30, rolls 0 to 19 wake the next character, 20 to 49 skip
                    // ahead, and 50 to 99 do nothing.
                    if( ( random = UnityEngine.Random.Range(0,100) - queue.wakeupParsentOnSkippable ) < 0 )
                    {
                        PlayAnimeAsync( CharaAnime.GladMute2, 2, false );
                        yield return null;
                        queue.WalkupNextChara(this);
                    }
                    else
                    if( ( random -= queue.skippedParsentOnSkippable ) < 0 )
                    {
                        //ターンを飛ばす
                        queue.SkipWaitPoint( this );
                        Vector3 p = queue.GetSkipPointPosition( this );
                        // Clearing nextChara stops the reordering caused by the skip from
                        // triggering the angry reaction on the next frame.
                        nextChara = null;
                        PlayAnimeAsync( CharaAnime.Wait, 3, false );
                        yield return null;
                        GotoRunningLinerNoNormalize( p, false, 1.0f );
                        yield return null;
                        GotoRunningLinerNoNormalize( queue.GetWaitPointPosition( this ), false, 1.0f );
                        yield return null;
                    }
                }

                // Each pass moves one wait point forward while the point ahead is free. At the top
                // it tries to be accepted and leaves the loop whether or not that succeeds.
                while ( !_IsWaitedOnNext() ) {
                    if ( queue.IsTop( this ) ) {
                        if ( decoparts.AcceptableFromQueue() ) {
                            if ( queue.TryAccept() ) {
                                useDecoparts = true;
                            }
                        }
                        break;
                    } else if ( queue.IsSleepingPrevChara( this ) ) {
                        // Half the time the character first faces a sleeping character at the
                        // previous wait point and wakes it.
                        if ( UnityEngine.Random.Range( 0, 100 ) < 50 ) {
                            SetLookDirection( queue.GetPrevWaitPointPosition( this ) );
                            PlayAnimeAsync( CharaAnime.GladMute2, 2, false );
                            yield return null;
                            queue.WalkupPrevChara( this );
                        }
                    }
                    queue.MoveNextWaitPoint( this );
                    Vector3	p = queue.GetWaitPointPosition( this );
                    // The first time through, the character is placed directly instead of walking.
                    if ( first ) {
                        KeepGotoNoNormalize( p );
                    } else {
                        GotoWalkLinerNoNormalize( p, null, 1.0f );
                    }
                    yield return null;
                }
                if ( useDecoparts ) {
                    break;
                }
                checkTimer = UnityEngine.Random.Range( queue.minCheckInterval, queue.maxCheckInterval );
            }

            animeManager.PlayLoop( CharaAnime.Wait, false );

            first = false;

            actionTimer += deltaTime;
            if ( taped ) {
                taped = false;
                if ( UnityEngine.Random.Range( 0, 100 ) < 70 ) {
                    PlayAnimeAsync( CharaAnime.Surprise, false );
                    yield return null;
                } else {
                    PlayAnimeAsync( CharaAnime.Glad, false );
                    yield return null;
                }
                animeManager.PlayLoop( CharaAnime.Wait, false );
            }
            // An idle action is chosen once per actionInterval. Subtracting the interval instead
            // of zeroing keeps the remainder.
            if ( actionTimer < queue.actionInterval ) {
                yield return null;
            } else {
                actionTimer -= queue.actionInterval;
                // The same weighted scheme picks, in order, sleep, look-around, look at the
                // decoration, turn, dance, or by default looking ahead. Sleep is skipped at the
                // top, and because random is then already negative, a sleep roll at the top
                // becomes a look-around.
                if ( (random = UnityEngine.Random.Range( 0, 100 ) - queue.sleepParsent ) < 0 && !queue.IsTop( this ) ) {
                    RunAsyncAndBlockedResume( _Sleep(), null );
                    yield return null;
                    // Setting checkTimer to 0 forces an immediate re-check after sleeping, and
                    // clearing nextChara stops changes made during sleep from triggering anger.
                    checkTimer = 0.0f;
                    nextChara = null;
                    animeManager.PlayLoop( CharaAnime.Wait, false );
                } else if ( (random -= queue.lookAroundParsent ) < 0 ) {
                    RunAsyncAndBlockedResume( _LookAround(), null );
                    yield return null;
                } else if ( ( random -= queue.lookToDecoparts ) < 0 ) {
                    SetLookDirection( decoparts.GetCenter() );
                    if ( decoparts != null && decoparts.Working ) {
                        PlayAnimeAsync( CharaAnime.GladMute2, UnityEngine.Random.Range( 2, 4 ), false );
                        yield return null;
                        animeManager.PlayLoop( CharaAnime.Wait, false );
                    }
                } else if ( ( random -= queue.turnParsent ) < 0 ) {
                    character.SetLeftOrRight();
                    PlayAnimeAsync( CharaAnime.FastTurn, UnityEngine.Random.Range( 5, 10 ), false );
                    yield return null;
                    PlayLoop( CharaAnime.Wait );
                } else if ( ( random -= queue.danceParsent ) < 0 ) {
                    bool	left = Util.RandomBool();
                    character.SetLeftOrRight( left );
                    PlayAnimeAsync( CharaAnime.DrumNoTool, 3, false );
                    yield return null;
                    character.SetLeftOrRight( !left );
                    PlayAnimeAsync( CharaAnime.DrumNoTool, 3, false );
                    yield return null;
                    PlayLoop( CharaAnime.Wait );
                } else {
                    if ( queue.IsTop( this ) ) {
                        SetLookDirection( decoparts.GetCenter() );
                    } else {
                        SetLookDirection( queue.GetNextWaitPointPosition( this ) );
                    }
                }
                yield return null;
            }
        }
        // The transition happens only if no abort was requested both before and after the run to
        // the entry point.
        if ( RequestingAbort() == false ) {
            if ( useDecoparts ) {
                queue.ReleaseWaitPointSafe( this );
                GotoRunningLinerNoNormalize( decoparts.TransformPoint( queue.entryPoint ), false, 1.0f );
                yield return null;
                if ( RequestingAbort() == false ) {
                    ChangeState( queue.transitionState, new DecopartsManager.Param( decoparts, null, queue.transitionState ) );
                    yield break;
                }
            }
        }
        // On abort there is an 80% chance of an angry or heartbroken reaction before the wait
        // point is released and the state quits.
        if ( RequestingAbort() ) {
            if ( UnityEngine.Random.Range( 0, 100 ) < 80 ) {
                PlayAngryOrHeartBrokenAnimeAsync();
                yield return null;
            }
            queue.ReleaseWaitPointSafe( this );
            QuitCurrentState();
            yield return null;
        } else {
            queue.ReleaseWaitPointSafe( this );
        }
    }
}
