/*
 * Drives a character through the actions of a RyuguBook decoration piece, one per slot index 0 to
 * 3. DecopartsRoutine takes a RoutineParam, picks a coroutine for its ActionType and hands it to
 * RunAsyncAndBlockedResume. Most action coroutines place or move the character and turn it by the
 * decoration's IsTurned state. They wait for the effect-wait flag to clear, play their animation
 * and decrement the decoration's lock reference count once. They then idle until changeAction is
 * set. ChangePrivateState queues the next action in the three change fields, and the dispatch loop
 * moves them into routineParam and routeParam and clears them. OnFinished hands the current slot's
 * useFlag and index back to the decoration.
 */
using System;
using ScriptLifeDrarivanSaveData;
using UnityEngine;
using Random = UnityEngine.Random;
using System.Collections;

public class CharacterState_Decoparts_RyuguBook : CharacterState_DecopartsBase
{
    /// <summary>
    /// The RyuguBook component fetched in DecopartsRoutine. It stays null until that coroutine
    /// starts, yet ChangePrivateState and most action routines dereference it.
    /// </summary>
    private RyuguBook m_Decoparts;

    /// <summary>
    /// Parameters of the running action. DecopartsRoutine sets it first, and later it is replaced
    /// by changeRoutine. Its index (0 to 3) picks the entry point, the season action in
    /// GetSeasonAction and the slot passed to Finish in OnFinished.
    /// </summary>
    private RyuguBook.RoutineParam routineParam;

    /// <summary>
    /// Path points for the running action. Only the queued-change branch of DecopartsRoutine
    /// assigns it, so it is still null for the first action. That action comes from param_ (WAIT,
    /// IN, OUT or EXIT read no path). The season routines read path entries and need a change to
    /// have been applied first.
    /// </summary>
    private RyuguBook.RouteParam routeParam;

    private RyuguBook.ActionType actionType = RyuguBook.ActionType.NUM;

    /// <summary>
    /// Pending routine, written by ChangePrivateState and moved into routineParam by the dispatch
    /// loop, which then sets it back to null.
    /// </summary>
    private RyuguBook.RoutineParam changeRoutine;

    private RyuguBook.RouteParam changeRoute;

    /// <summary>
    /// Pending action. NUM means nothing is queued. Every idle loop below polls this field, and
    /// leaving the loop depends on it becoming non-NUM.
    /// </summary>
    private RyuguBook.ActionType changeAction = RyuguBook.ActionType.NUM;

    /// <summary>
    /// The param and resume arguments are not stored. Only the character, animation manager and
    /// state id go to the base. The routine parameters arrive later through DecopartsRoutine.
    /// </summary>
    public CharacterState_Decoparts_RyuguBook(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_RyuguBook)
    {
    }

    public override void OnFinished()
    {
        // The shadow is restored before Finish so it is back even when the decoration call is
        // skipped.
        this.RestoreShadow();

        // Finish is skipped when the state ends before DecopartsRoutine has set routineParam. The
        // cast goes through decoparts and not m_Decoparts, so it does not depend on the component
        // lookup having run.
        if (this.decoparts != null && this.routineParam != null)
            ((RyuguBook)this.decoparts).Finish(this.routineParam.useFlag, this.character, this.routineParam.index);
        base.OnFinished();
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        // The decoration is reset to unit scale and zero rotation before the base moving routine
        // runs. The base routine therefore starts from a neutral transform whatever a previous
        // action left.
        this.RestoreShadow();
        if (this.decoparts != null)
        {
            this.decoparts.transform.localScale = Vector3.one;
            this.decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }
        this.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
        
		yield return null;
    }

    /// <summary>
    /// Maps a season and the current slot index to the action that slot plays in that season. With
    /// no routineParam, index stays -1, so nothing below matches and NUM is returned. An index
    /// outside 0 to 3 also gives NUM.
    /// </summary>
    public RyuguBook.ActionType GetSeasonAction(RyuguBook.SEASON season)
    {
        RyuguBook.ActionType result = RyuguBook.ActionType.NUM;
        int index = -1;
        if (this.routineParam != null)
        {
            index = this.routineParam.index;
        }
        // SEASON.NUM skips every branch and returns NUM. ChangePrivateState relies on this when
        // the caller gives an explicit type.
        if (season != RyuguBook.SEASON.NUM)
        {
            // These four checks set COVER_WAIT_n as a default that the season blocks below
            // override. Example: SEA with index 2 first gives COVER_WAIT_3, then SEA_WAIT2. A
            // season not listed below keeps the COVER_WAIT value.
            if (index == 0)
            {
                result = RyuguBook.ActionType.COVER_WAIT_1;
            }
            if (index == 1)
            {
                result = RyuguBook.ActionType.COVER_WAIT_2;
            }
            if (index == 2)
            {
                result = RyuguBook.ActionType.COVER_WAIT_3;
            }
            if (index == 3)
            {
                result = RyuguBook.ActionType.COVER_WAIT_4;
            }
            // The COVER block gives the same values as the default above, so COVER and the default
            // agree.
            if (season == RyuguBook.SEASON.COVER)
            {
                if (index == 0)
                {
                    result = RyuguBook.ActionType.COVER_WAIT_1;
                }
                if (index == 1)
                {
                    result = RyuguBook.ActionType.COVER_WAIT_2;
                }
                if (index == 2)
                {
                    result = RyuguBook.ActionType.COVER_WAIT_3;
                }
                if (index == 3)
                {
                    result = RyuguBook.ActionType.COVER_WAIT_4;
                }
            }
            if (season == RyuguBook.SEASON.BEACH1)
            {
                if (index == 0)
                {
                    result = RyuguBook.ActionType.BEACH1_PLAYER;
                }
                if (index == 1)
                {
                    result = RyuguBook.ActionType.BEACH1_STONE;
                }
                if (index == 2)
                {
                    result = RyuguBook.ActionType.BEACH1_TREE1;
                }
                if (index == 3)
                {
                    result = RyuguBook.ActionType.BEACH1_TREE2;
                }
            }
            if (season == RyuguBook.SEASON.SEA)
            {
                if (index == 0)
                {
                    result = RyuguBook.ActionType.SEA_PLAYER;
                }
                if (index == 1)
                {
                    result = RyuguBook.ActionType.SEA_WAIT1;
                }
                if (index == 2)
                {
                    result = RyuguBook.ActionType.SEA_WAIT2;
                }
                if (index == 3)
                {
                    result = RyuguBook.ActionType.SEA_WAIT3;
                }
            }
            if (season == RyuguBook.SEASON.RYUGU)
            {
                if (index == 0)
                {
                    result = RyuguBook.ActionType.RYUGU_PLAYER;
                }
                if (index == 1)
                {
                    result = RyuguBook.ActionType.RYUGU_2F;
                }
                if (index == 2)
                {
                    result = RyuguBook.ActionType.RYUGU_WAIT1;
                }
                if (index == 3)
                {
                    result = RyuguBook.ActionType.RYUGU_WAIT2;
                }
            }
            if (season == RyuguBook.SEASON.BEACH2)
            {
                if (index == 0)
                {
                    result = RyuguBook.ActionType.BEACH2_PLAYER;
                }
                if (index == 1)
                {
                    result = RyuguBook.ActionType.BEACH2_STONE;
                }
                if (index == 2)
                {
                    result = RyuguBook.ActionType.BEACH2_TREE1;
                }
                if (index == 3)
                {
                    result = RyuguBook.ActionType.BEACH2_TREE2;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Queues the next action rather than switching at once. The dispatch loop applies it after the
    /// running routine returns. An explicit type other than NUM wins over the season mapping. With
    /// type NUM the season decides, and type NUM with SEASON.NUM leaves changeAction at NUM, so
    /// nothing is applied even though changeRoutine and changeRoute are overwritten.
    /// </summary>
    public void ChangePrivateState(RyuguBook.ActionType type, RyuguBook.SEASON season = RyuguBook.SEASON.NUM)
    {
        // The season mapping uses the current routineParam index, so the queued action belongs to
        // the same slot.
        this.changeAction = this.GetSeasonAction(season);
        if (type != RyuguBook.ActionType.NUM)
        {
            this.changeAction = type;
        }
        // The slot index and useFlag carry over from the current routine, so the pet keeps its
        // slot. Both this.routineParam and m_Decoparts must already be set, which happens only
        // once DecopartsRoutine has started.
        RyuguBook.RoutineParam routineParam = new RyuguBook.RoutineParam();
        routineParam.season = season;
        routineParam.index = this.routineParam.index;
        routineParam.useFlag = this.routineParam.useFlag;
        // The slot's entry point is offset by the decoration's local position. Example: entry
        // point (1,0,0) with the decoration at (5,2,0) gives (6,2,0). The index must be inside the
        // array GetEntryPoints returns.
        routineParam.entryPoint = this.m_Decoparts.GetEntryPoints()[routineParam.index] + this.m_Decoparts.transform.localPosition;
        routineParam.actionType = changeAction;
        this.changeRoutine = routineParam;
        // The route is resolved now for the final action, so applying the change in the dispatch
        // loop is a plain field swap.
        this.changeRoute = this.m_Decoparts.GetRouteParam(this.changeAction, -1);
    }

    /// <summary>
    /// param_ must be a RoutineParam. Any other type makes the cast throw, and null fails on the
    /// actionType read just below. An initial actionType of NUM skips the loop, and the coroutine
    /// ends at once.
    /// </summary>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        this.routineParam = (RyuguBook.RoutineParam)param_;
        // m_Decoparts is first set here. ChangePrivateState must not be called before this point.
        this.m_Decoparts = this.decoparts.GetComponent<RyuguBook>();
        RyuguBook.ActionType type = this.routineParam.actionType;
        
		while (type != RyuguBook.ActionType.NUM)
        {
            RyuguBook.ActionType action = type;
            // Several actions share routines. The COVER_WAIT group uses WaitRoutine, BEACH2 stone
            // and trees reuse the Beach1 routines, and the RYUGU_2F and RYUGU_WAIT group shares
            // RyuguWaitRoutine. SEA_WAIT1 and SEA_WAIT3 run SeaWait2Routine and SEA_WAIT2 runs
            // SeaWait1Routine, and those two differ only in facing.
            switch (action)
            {
                case RyuguBook.ActionType.WAIT:
                    {
                        this.RunAsyncAndBlockedResume(WaitRoutine(this.routineParam, resumed), null, null);
                        yield return null;
                        break;
                    }
                case RyuguBook.ActionType.IN:
                    {
                        this.RunAsyncAndBlockedResume(InRoutine(this.routineParam, resumed), null, null);
                        yield return null;
                        break;
                    }
                case RyuguBook.ActionType.OUT:
                    {
                        this.RunAsyncAndBlockedResume(OutRoutine(this.routineParam, resumed), null, null);
                        yield return null;
                        break;
                    }
                case RyuguBook.ActionType.EXIT:
                    {
                        this.RunAsyncAndBlockedResume(ExitRoutine(this.routineParam, resumed), null, null);
                        yield return null;
                        break;
                    }
                case RyuguBook.ActionType.COVER_WAIT_1:
                case RyuguBook.ActionType.COVER_WAIT_2:
                case RyuguBook.ActionType.COVER_WAIT_3:
                case RyuguBook.ActionType.COVER_WAIT_4:
                    {
                        this.RunAsyncAndBlockedResume(WaitRoutine(this.routineParam, resumed), null, null);
                        yield return null;
                        break;
                    }
                case RyuguBook.ActionType.BEACH1_PLAYER:
                    {
                        this.RunAsyncAndBlockedResume(Beach1PlayerRoutine(this.routineParam, resumed), null, null);
                        yield return null;
                        break;
                    }
                case RyuguBook.ActionType.BEACH1_STONE:
                    {
                        this.RunAsyncAndBlockedResume(Beach1RockRoutine(this.routineParam, resumed), null, null);
                        yield return null;
                        break;
                    }
                case RyuguBook.ActionType.BEACH1_TREE1:
                    {
                        this.RunAsyncAndBlockedResume(Beach1Tree1Routine(this.routineParam, resumed), null, null);
                        yield return null;
                        break;
                    }
                case RyuguBook.ActionType.BEACH1_TREE2:
                    {
                        this.RunAsyncAndBlockedResume(Beach1Tree2Routine(this.routineParam, resumed), null, null);
                        yield return null;
                        break;
                    }
                case RyuguBook.ActionType.SEA_PLAYER:
                    {
                        this.RunAsyncAndBlockedResume(SeaPlayerRoutine(this.routineParam, resumed), null, null);
                        yield return null;
                        break;
                    }
                case RyuguBook.ActionType.SEA_WAIT1:
                case RyuguBook.ActionType.SEA_WAIT3:
                    {
                        // SeaWait2Routine turns the character Right when the decoration is turned,
                        // the mirror of SeaWait1Routine.
                        this.RunAsyncAndBlockedResume(SeaWait2Routine(this.routineParam, resumed), null, null);
                        yield return null;
                        break;
                    }
                case RyuguBook.ActionType.SEA_WAIT2:
                    {
                        this.RunAsyncAndBlockedResume(SeaWait1Routine(this.routineParam, resumed), null, null);
                        yield return null;
                        break;
                    }
                case RyuguBook.ActionType.RYUGU_PLAYER:
                    {
                        this.RunAsyncAndBlockedResume(RyuguPlayerRoutine(this.routineParam, resumed), null, null);
                        yield return null;
                        break;
                    }
                case RyuguBook.ActionType.RYUGU_2F:
                case RyuguBook.ActionType.RYUGU_WAIT1:
                case RyuguBook.ActionType.RYUGU_WAIT2:
                    {
                        this.RunAsyncAndBlockedResume(RyuguWaitRoutine(this.routineParam, resumed), null, null);
                        yield return null;
                        break;
                    }
                case RyuguBook.ActionType.BEACH2_PLAYER:
                    {
                        this.RunAsyncAndBlockedResume(Beach2PlayerRoutine(this.routineParam, resumed), null, null);
                        yield return null;
                        break;
                    }
                case RyuguBook.ActionType.BEACH2_STONE:
                    {
                        // BEACH2_STONE runs Beach1RockRoutine, which lowers the character, swings
                        // its legs and stays lowered until a change.
                        this.RunAsyncAndBlockedResume(Beach1RockRoutine(this.routineParam, resumed), null, null);
                        yield return null;
                        break;
                    }
                case RyuguBook.ActionType.BEACH2_TREE1:
                    {
                        this.RunAsyncAndBlockedResume(Beach1Tree1Routine(this.routineParam, resumed), null, null);
                        yield return null;
                        break;
                    }
                case RyuguBook.ActionType.BEACH2_TREE2:
                    {
                        this.RunAsyncAndBlockedResume(Beach1Tree2Routine(this.routineParam, resumed), null, null);
                        yield return null;
                        break;
                    }
                // END and unlisted actions only yield a frame. With nothing queued, the loop
                // returns here every frame with the same type until ChangePrivateState sets a
                // change.
                case RyuguBook.ActionType.END:
                    {
                        
						yield return null;
                        break;
                    }
                default:
                    {
                        
						yield return null;
                        break;
                    }
            }



            // A queued change is applied only after the running routine has returned. Most
            // routines return only once changeAction is non-NUM. Clearing the three change fields
            // here stops the same change being applied twice, and the next routine's idle loop
            // waits for a new one.
            if (this.changeAction != RyuguBook.ActionType.NUM)
            {
                type = this.changeAction;
                this.routineParam = this.changeRoutine;
                this.routeParam = this.changeRoute;
                this.changeAction = RyuguBook.ActionType.NUM;
                this.changeRoutine = null;
                this.changeRoute = null;

                // END stops the coroutine after one more frame. Any other type goes round the loop
                // to the switch with the new routineParam and routeParam.
                if (type == RyuguBook.ActionType.END)
                {
                    yield return null;
                    yield break;
                }
            }
        }
    }

    /// <summary>
    /// Runs to the slot's entry point and faces into the decoration. It then releases its lock
    /// count and plays the Wait loop until a change is queued.
    /// </summary>
    private IEnumerator WaitRoutine(RyuguBook.RoutineParam param, bool resumed)
    {
        this.GotoRunningLiner(param.entryPoint, false, true);
        yield return null;
        // A turned decoration gives Back and an unturned one gives BackRight. The pose is chosen
        // from the decoration's turned state rather than fixed.
        if (this.decoparts.IsTurned())
        {
            this.character.Direction = Character.DIRECTION.Back;
        }
        else
        {
            this.character.Direction = Character.DIRECTION.BackRight;
        }
        yield return null;
        // The count is decremented only after the move and facing steps. The decoration's lock
        // stays held while the character is placed. Every action routine here decrements it once.
        if (this.m_Decoparts != null)
        {
            this.m_Decoparts.DecLockRefCount();
        }
        while (true)
        {
            if (this.changeAction != RyuguBook.ActionType.NUM)
            {
                break;
            }
            this.PlayLoop(CharaAnime.Wait);
            yield return null;
        }
        // The Wait loop is issued once more after the change, so the character is in Wait when the
        // next routine starts.
        this.PlayLoop(CharaAnime.Wait);
        
		yield return null;
    }

    /// <summary>
    /// Like WaitRoutine but the character jumps to the entry point. It also waits for the
    /// decoration's effect-wait flag before releasing the lock count.
    /// </summary>
    private IEnumerator InRoutine(RyuguBook.RoutineParam param, bool resumed)
    {
        this.PlayJumpMotionAsync(param.entryPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
        yield return null;        
        if (this.decoparts.IsTurned())
        {
            this.character.Direction = Character.DIRECTION.Back;
        }
        else
        {
            this.character.Direction = Character.DIRECTION.BackRight;
        }
        yield return null;

		// The effect-wait flag is read without a null check, so m_Decoparts must be set before
		// this point. The null check below does not cover this line.
		while (this.m_Decoparts.IsEffectWaitFlag())
		{
			yield return null;
		}

		if (this.m_Decoparts != null)
		{
			this.m_Decoparts.DecLockRefCount();
		}
        while (true)
        {
            if (this.changeAction != RyuguBook.ActionType.NUM)
            {
                break;
            }
            this.PlayLoop(CharaAnime.Wait);
            yield return null;
        }
        this.PlayLoop(CharaAnime.Wait);
        
		yield return null;
    }

    /// <summary>
    /// No movement or animation. The lock count is released at once and the routine only yields
    /// until a change is queued.
    /// </summary>
    private IEnumerator OutRoutine(RyuguBook.RoutineParam param, bool resumed)
    {
        if (this.m_Decoparts != null)
        {
            this.m_Decoparts.DecLockRefCount();
        }
        while (true)
        {
            if (this.changeAction != RyuguBook.ActionType.NUM)
            {
                break;
            }
            
			yield return null;
        }
    }

    /// <summary>
    /// The character faces sideways first: Right when the decoration is turned, Left otherwise. It
    /// then jumps to the entry point and follows the same effect-wait, release and idle order as
    /// InRoutine.
    /// </summary>
    private IEnumerator ExitRoutine(RyuguBook.RoutineParam param, bool resumed)
    {        
        if (this.decoparts.IsTurned())
        {
            this.character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            this.character.Direction = Character.DIRECTION.Left;
        }
        yield return null;
        
        this.PlayJumpMotionAsync(param.entryPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
        yield return null;
        // Unlike the guarded decrement below, this read needs m_Decoparts to be non-null.
        while (this.m_Decoparts.IsEffectWaitFlag())
        {
            yield return null;
        }
        if (this.m_Decoparts != null)
        {
            this.m_Decoparts.DecLockRefCount();
        }
        while (true)
        {
            if (this.changeAction != RyuguBook.ActionType.NUM)
            {
                break;
            }
            this.PlayLoop(CharaAnime.Wait);
            yield return null;
        }
        this.PlayLoop(CharaAnime.Wait);

		yield return null;
    }

    /// <summary>
    /// Snaps the character to the first route point without walking. routeParam must already hold
    /// this action's route, with at least one point. The character faces Left when the decoration
    /// is turned.
    /// </summary>
    private IEnumerator Beach1Tree1Routine(RyuguBook.RoutineParam param, bool resumed)
    {
        this.SetPosition(this.TransformPoint(this.routeParam.path[0]));
        yield return null;
        if (this.decoparts.IsTurned())
        {
            this.character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            this.character.Direction = Character.DIRECTION.Right;
        }
        yield return null;

        while (this.m_Decoparts.IsEffectWaitFlag())
        {
            yield return null;
        }

        // Random.Range with int bounds excludes the upper bound, so count is 1, 2 or 3. Each pass
        // re-issues the Wait loop and yields one frame.
        int count = UnityEngine.Random.Range(1, 4);
        while (count > 0)
        {
            this.PlayLoop(CharaAnime.Wait);
            yield return null;
            count--;
        }

        if (this.m_Decoparts != null)
        {
            this.m_Decoparts.DecLockRefCount();
        }
        // After the release, Wait is set once and the idle loop below only yields. It does not
        // re-issue the animation each frame.
        this.PlayLoop(CharaAnime.Wait);
        while (true)
        {
            if (this.changeAction != RyuguBook.ActionType.NUM)
            {
                break;
            }
            yield return null;
        }
		yield return null;
    }

    /// <summary>
    /// Same steps as Beach1Tree1Routine with mirrored facing: Right when the decoration is turned,
    /// Left otherwise.
    /// </summary>
    private IEnumerator Beach1Tree2Routine(RyuguBook.RoutineParam param, bool resumed)
    {
        this.SetPosition(this.TransformPoint(this.routeParam.path[0]));
        yield return null;
        if (this.decoparts.IsTurned())
        {
            this.character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            this.character.Direction = Character.DIRECTION.Left;
        }
        yield return null;

        while (this.m_Decoparts.IsEffectWaitFlag())
        {
            yield return null;
        }

        int count = UnityEngine.Random.Range(1, 4);
        while (count > 0)
        {
            this.PlayLoop(CharaAnime.Wait);
            yield return null;
            count--;
        }

        if (this.m_Decoparts != null)
        {
            this.m_Decoparts.DecLockRefCount();
        }
        this.PlayLoop(CharaAnime.Wait);
        while (true)
        {
            if (this.changeAction != RyuguBook.ActionType.NUM)
            {
                break;
            }
            yield return null;
        }
		yield return null;
    }

    /// <summary>
    /// Same placement and facing as Beach1Tree2Routine. Each of the 1 to 3 passes may also play
    /// Glad.
    /// </summary>
    private IEnumerator Beach2TreeRoutine(RyuguBook.RoutineParam param, bool resumed)
    {
        this.SetPosition(this.TransformPoint(this.routeParam.path[0]));
        yield return null;
        if (this.decoparts.IsTurned())
        {
            this.character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            this.character.Direction = Character.DIRECTION.Left;
        }
        yield return null;

        while (this.m_Decoparts.IsEffectWaitFlag())
        {
            yield return null;
        }

        int count = UnityEngine.Random.Range(1, 4);
        while (count > 0)
        {
            // Range(0, 100) gives 0 to 99, and <= 50 accepts 51 of those 100 values. Glad plays in
            // each pass with probability 0.51.
            if (UnityEngine.Random.Range(0, 100) <= 50)
            {
                this.PlayAnimeAsync(CharaAnime.Glad, false);
                yield return null;
            }
            this.PlayLoop(CharaAnime.Wait);
            yield return null;
            count--;
        }

        if (this.m_Decoparts != null)
        {
            this.m_Decoparts.DecLockRefCount();
        }
        this.PlayLoop(CharaAnime.Wait);
        while (true)
        {
            if (this.changeAction != RyuguBook.ActionType.NUM)
            {
                break;
            }
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Sinks the character 0.2 units below its route point and swings its legs for four random
    /// waits. It rises back, turns and releases the lock count, then returns without an idle loop.
    /// </summary>
    private IEnumerator Beach2RockRoutine(RyuguBook.RoutineParam param, bool resumed)
    {
        float t = 0f;
        float time = 0.2f;
        this.SetPosition(this.TransformPoint(this.routeParam.path[0]));
        yield return null;
        int count = 4;
        bool sleep = false;
        if (UnityEngine.Random.Range(0, 100) <= 50)
        {
            sleep = true;
        }
        if (this.decoparts.IsTurned())
        {
            this.character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            this.character.Direction = Character.DIRECTION.Left;
        }
        yield return null;

        while (this.m_Decoparts.IsEffectWaitFlag())
        {
            yield return null;
        }

        this.animeManager.PlayLoop(CharaAnime.LegSwing, false);
        t = 0f;
        time = 0.2f;
        // The lerp fraction is t / time. With 0.05 s frames, after two frames t = 0.1 and the
        // character is halfway, 0.1 units down. t can pass time on the last frame. Vector3.Lerp
        // clamps the fraction to 1, and the SetPosition after the loop snaps to the exact end
        // point.
        while (t < time)
        {
            t += Time.deltaTime;
            this.SetPosition(Vector3.Lerp(this.TransformPoint(this.routeParam.path[0]), this.TransformPoint(this.routeParam.path[0] - Vector3.up * 0.2f), t / time));
            yield return null;
        }
        this.SetPosition(this.TransformPoint(this.routeParam.path[0] - Vector3.up * 0.2f));
        yield return null;
        while (count > 0)
        {
            this.animeManager.PlayLoop(CharaAnime.LegSwing, false);
            // The float overload of Random.Range includes both bounds, so each wait is between 1
            // and 2 seconds.
            this.WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(1f, 2f));
            yield return null;
            count--;
        }
        t = 0f;
        time = 0.2f;
        while (t < time)
        {
            t += Time.deltaTime;
            this.SetPosition(Vector3.Lerp(this.TransformPoint(this.routeParam.path[0] - Vector3.up * 0.2f), this.TransformPoint(this.routeParam.path[0]), t / time));
            yield return null;
        }
        this.SetPosition(this.TransformPoint(this.routeParam.path[0]));
        yield return null; 
        if (this.decoparts.IsTurned())
        {
            this.character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            this.character.Direction = Character.DIRECTION.Right;
        }
        // The facing flips to the opposite side from the start of the routine before SetFront is
        // called.
        this.character.SetFront();
        yield return null;
        if (this.m_Decoparts != null)
        {
            this.m_Decoparts.DecLockRefCount();
        }
    }

    /// <summary>
    /// Unlike Beach2RockRoutine, the character is lowered before the effect-wait flag is checked.
    /// It stays lowered after the four leg-swing waits and idles there until a change is queued.
    /// </summary>
    private IEnumerator Beach1RockRoutine(RyuguBook.RoutineParam param, bool resumed)
    {
        float t = 0f;
        float time = 0.2f;
        this.SetPosition(this.TransformPoint(this.routeParam.path[0]));
        yield return null;
        int count = 4;
        bool sleep = false;
        if (UnityEngine.Random.Range(0, 100) <= 50)
        {
            sleep = true;
        }
        if (this.decoparts.IsTurned())
        {
            this.character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            this.character.Direction = Character.DIRECTION.Left;
        }
        yield return null;
        // The character sinks 0.2 units over 0.2 seconds, interpolating from path[0] to the same
        // point minus 0.2 on y.
        this.animeManager.PlayLoop(CharaAnime.LegSwing, false);
        t = 0f;
        time = 0.2f;
        while (t < time)
        {
            t += Time.deltaTime;
            this.SetPosition(Vector3.Lerp(this.TransformPoint(this.routeParam.path[0]), this.TransformPoint(this.routeParam.path[0] - Vector3.up * 0.2f), t / time));
            yield return null;
        }
        this.SetPosition(this.TransformPoint(this.routeParam.path[0] - Vector3.up * 0.2f));
        yield return null;
        this.animeManager.PlayLoop(CharaAnime.LegSwing, false);
        while (this.m_Decoparts.IsEffectWaitFlag())
        {
            yield return null;
        }

        while (count > 0)
        {
            this.animeManager.PlayLoop(CharaAnime.LegSwing, false);
            this.WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(1f, 2f));
            yield return null;
            count--;
        }
        if (this.m_Decoparts != null)
        {
            this.m_Decoparts.DecLockRefCount();
        }
        while (true)
        {
            if (this.changeAction != RyuguBook.ActionType.NUM)
            {
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// The turtle is animated and the character jumps onto it and sits down. The character then
    /// rides as the turtle moves to the second route point over five seconds. routeParam.path needs
    /// at least two points.
    /// </summary>
    private IEnumerator Beach1PlayerRoutine(RyuguBook.RoutineParam param, bool resumed)
    {
        this.SetPosition(this.TransformPoint(this.routeParam.path[0]));
        yield return null;
        if (this.decoparts.IsTurned())
        {
            this.character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            this.character.Direction = Character.DIRECTION.Right;
        }
        yield return null;
        while (this.m_Decoparts.IsEffectWaitFlag())
        {
            yield return null;
        }

        this.m_Decoparts.BeachTurtlePlayAnim();
        this.PlayAnimeAsync(CharaAnime.Glad, 2, false);
        yield return null;
        // The turtle position is relative to the decoration, so the jump target adds the
        // decoration's local position. The z is lowered by 0.01 so the character sits at a
        // slightly lower z than the turtle.
        Vector3 pos = this.m_Decoparts.GetBeachTurtlePosition();
        pos.z -= 0.01f;
        this.PlayJumpMotionAsync(this.decoparts.transform.localPosition + pos, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
        yield return null;
        if (this.decoparts.IsTurned())
        {
            this.character.Direction = Character.DIRECTION.BackRight;
        }
        else
        {
            this.character.Direction = Character.DIRECTION.Back;
        }
        this.animeManager.Play(CharaAnime.Sitdown2, null, false);
        yield return null;
        float t = 0f;
        float time = 0.2f;
        // The character sinks 0.4 units over 0.2 seconds into the sitting pose. Every later
        // placement keeps this 0.4 offset.
        while (t < time)
        {
            t += Time.deltaTime;
            this.SetPosition(Vector3.Lerp(this.decoparts.transform.localPosition + pos, this.decoparts.transform.localPosition + pos - Vector3.up * 0.4f, t / time));
            yield return null;
        }
        this.animeManager.PlayLoop(CharaAnime.Sit2, false);
        yield return null;
        time = 1f;
        // The character stays in Sit2 for one second of frame time before it turns.
        while (time > 0f)
        {
            time -= Time.deltaTime;
            yield return null;
        }

        if (this.decoparts.IsTurned())
        {
            this.character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            this.character.Direction = Character.DIRECTION.Left;
        }
        this.animeManager.PlayLoop(CharaAnime.Sit, false);
        // After the turtle is re-initialised, the character is moved to the turtle's front
        // position, again 0.01 lower on z and 0.4 lower on y.
        this.m_Decoparts.Beach1OpeningInit(false);
        pos = this.m_Decoparts.GetBeachTurtleFrontPosition();
        pos.z -= 0.01f;
        this.SetPosition(this.decoparts.transform.localPosition + pos - Vector3.up * 0.4f);
        yield return null;
        Vector3 beachTurtleFrontPosition = this.m_Decoparts.GetBeachTurtleFrontPosition();
        // path[1] goes to SetBeach1TurtlePos without TransformPoint, unlike the path[0] placement
        // above.
        Vector3 targetPos = this.routeParam.path[1];
        time = 5f;
        // Over five seconds the fraction is 1 - time / 5. After 2.5 s the turtle is halfway
        // between its front position and path[1]. Clamping time to 0 makes the last frame land
        // exactly on fraction 1. Each frame the character follows the turtle position read back
        // from the decoration.
        while (time > 0f)
        {
            time -= Time.deltaTime;
            if (time < 0f)
            {
                time = 0f;
            }
            pos = Vector3.Lerp(beachTurtleFrontPosition, targetPos, 1f - time / 5f);
            this.m_Decoparts.SetBeach1TurtlePos(pos);
            pos = this.m_Decoparts.GetBeachTurtleFrontPosition();
            pos.z -= 0.01f;
            this.SetPosition(this.decoparts.transform.localPosition + pos - Vector3.up * 0.4f);
            yield return null;
        }
        if (this.m_Decoparts != null)
        {
            this.m_Decoparts.DecLockRefCount();
        }
        while (true)
        {
            if (this.changeAction != RyuguBook.ActionType.NUM)
            {
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Seats the character on the sea turtle with a fixed offset. The turtle moves to the second
    /// route point over ten seconds with an ease-in-out curve while the character follows.
    /// routeParam.path needs at least two points.
    /// </summary>
    private IEnumerator SeaPlayerRoutine(RyuguBook.RoutineParam param, bool resumed)
    {
        Vector3 offset = new Vector3(0.5f, 1f, 0f);
        Vector3 pos = Vector3.zero;
        Vector3 seaTurtlePosition = this.m_Decoparts.GetSeaTurtlePosition();
        Vector3 targetPos = this.routeParam.path[1];
        float time = 10f;
        // The offset and target go through RevisionTurn, but the turtle's start position does not.
        offset = this.decoparts.RevisionTurn(offset);
        targetPos = this.decoparts.RevisionTurn(targetPos);
        // The character is placed 0.1 lower on z than the turtle, both at the start and on every
        // frame of the move.
        seaTurtlePosition.z -= 0.1f;
        this.SetPosition(this.decoparts.transform.localPosition + (seaTurtlePosition + offset));
        yield return null;
        if (this.decoparts.IsTurned())
        {
            this.character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            this.character.Direction = Character.DIRECTION.Left;
        }
        this.animeManager.PlayLoop(CharaAnime.LegSwing, false);
        yield return null;
        while (this.m_Decoparts.IsEffectWaitFlag())
        {
            yield return null;
        }

        // The start position is captured once before the loop, so the ease runs between fixed end
        // points. With fraction 1 - time / 10, after 5 s the eased value of 0.5 is the midpoint.
        // The clamp to zero makes the last frame reach targetPos.
        while (time > 0f)
        {
            time -= Time.deltaTime;
            if (time < 0f)
            {
                time = 0f;
            }
            pos = Tween.easeInOutQuad(seaTurtlePosition, targetPos, 1f - time / 10f);
            this.m_Decoparts.SetSeaTurtlePos(pos);
            pos = this.m_Decoparts.GetSeaTurtlePosition();
            pos.z -= 0.1f;
            this.SetPosition(this.decoparts.transform.localPosition + (pos + offset));
            yield return null;
        }
        if (this.m_Decoparts != null)
        {
            this.m_Decoparts.DecLockRefCount();
        }
        while (true)
        {
            if (this.changeAction != RyuguBook.ActionType.NUM)
            {
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Places the character at the first route point facing Left when the decoration is turned. It
    /// then plays 1 to 3 random dances and idles in Wait until a change is queued.
    /// </summary>
    private IEnumerator SeaWait1Routine(RyuguBook.RoutineParam param, bool resumed)
    {
        this.SetPosition(this.TransformPoint(this.routeParam.path[0]));
        yield return null;
        if (this.decoparts.IsTurned())
        {
            this.character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            this.character.Direction = Character.DIRECTION.Right;
        }
        yield return null;
        this.PlayLoop(CharaAnime.Wait);
        yield return null;

        while (this.m_Decoparts.IsEffectWaitFlag())
        {            
            yield return null;
        }

        for (int count = UnityEngine.Random.Range(1, 4); count > 0; count--)
        {
            int rnd = UnityEngine.Random.Range(0, 100);
            // 51 of the 100 possible values play HipDance and the rest play Glad twice. Each pass
            // ends by returning to the Wait loop.
            if (rnd <= 50)
            {
                this.PlayAnimeAsync(CharaAnime.HipDance, false);
                yield return null;
            }
            else
            {
                this.PlayAnimeAsync(CharaAnime.Glad, 2, false);
                yield return null;
            }
            this.PlayLoop(CharaAnime.Wait);
            yield return null;
        }
        if (this.m_Decoparts != null)
        {
            this.m_Decoparts.DecLockRefCount();
        }
        this.PlayLoop(CharaAnime.Wait);
        while (true)
        {
            if (this.changeAction != RyuguBook.ActionType.NUM)
            {
                break;
            }
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Same steps as SeaWait1Routine with mirrored facing: Right when the decoration is turned,
    /// Left otherwise.
    /// </summary>
    private IEnumerator SeaWait2Routine(RyuguBook.RoutineParam param, bool resumed)
    {
        this.SetPosition(this.TransformPoint(this.routeParam.path[0]));
        yield return null;
        if (this.decoparts.IsTurned())
        {
            this.character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            this.character.Direction = Character.DIRECTION.Left;
        }
        yield return null;
        this.PlayLoop(CharaAnime.Wait);
        yield return null;

        while (this.m_Decoparts.IsEffectWaitFlag())
        {
            yield return null;
        }

        for (int count = UnityEngine.Random.Range(1, 4); count > 0; count--)
        {
            int rnd = UnityEngine.Random.Range(0, 100);
            if (rnd <= 50)
            {
                this.PlayAnimeAsync(CharaAnime.HipDance, false);
                yield return null;
            }
            else
            {
                this.PlayAnimeAsync(CharaAnime.Glad, 2, false);
                yield return null;
            }
            this.PlayLoop(CharaAnime.Wait);
            yield return null;
        }
        if (this.m_Decoparts != null)
        {
            this.m_Decoparts.DecLockRefCount();
        }
        this.PlayLoop(CharaAnime.Wait);
        while (true)
        {
            if (this.changeAction != RyuguBook.ActionType.NUM)
            {
                break;
            }
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Same placement, facing and random dances as SeaWait2Routine. While waiting for a change it
    /// keeps playing Glad rather than Wait.
    /// </summary>
    private IEnumerator RyuguWaitRoutine(RyuguBook.RoutineParam param, bool resumed)
    {
        this.SetPosition(this.TransformPoint(this.routeParam.path[0]));
        yield return null;
        if (this.decoparts.IsTurned())
        {
            this.character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            this.character.Direction = Character.DIRECTION.Left;
        }
        yield return null;
        this.PlayLoop(CharaAnime.Wait);
        yield return null;

        while (this.m_Decoparts.IsEffectWaitFlag())
        {
            yield return null;
        }

        for (int count = UnityEngine.Random.Range(1, 4); count > 0; count--)
        {
            int rnd = UnityEngine.Random.Range(0, 100);
            if (rnd <= 50)
            {
                this.PlayAnimeAsync(CharaAnime.HipDance, false);
                yield return null;
            }
            else
            {
                this.PlayAnimeAsync(CharaAnime.Glad, 2, false);
                yield return null;
            }
            this.PlayLoop(CharaAnime.Wait);
            yield return null;
        }
        if (this.m_Decoparts != null)
        {
            this.m_Decoparts.DecLockRefCount();
        }
        this.PlayLoop(CharaAnime.Wait);
        while (true)
        {
            if (this.changeAction != RyuguBook.ActionType.NUM)
            {
                break;
            }
            // Glad is re-issued every frame until a change is queued, and it is left looping
            // afterwards rather than Wait.
            this.PlayAnimeAsync(CharaAnime.Glad, false);
            yield return null;
        }
        this.PlayLoop(CharaAnime.Glad);
        yield return null;
    }

    /// <summary>
    /// Walks the character along a seven-point route, so routeParam.path needs at least seven
    /// points. It snaps to path[3], waits one second and starts the castle, then walks on to
    /// path[6].
    /// </summary>
    private IEnumerator RyuguPlayerRoutine(RyuguBook.RoutineParam param, bool resumed)
    {
        this.SetPosition(this.TransformPoint(this.routeParam.path[0]));
        yield return null;
        this.PlayLoop(CharaAnime.Wait);
        if (this.decoparts.IsTurned())
        {
            this.character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            this.character.Direction = Character.DIRECTION.Left;
        }
        this.character.SetFront();
        yield return null;

        while (this.m_Decoparts.IsEffectWaitFlag())
        {
            yield return null;
        }

        this.PlayAnimeAsync(CharaAnime.Glad, 4, false);
        yield return null;
        this.GotoRunningLinerNoNormalize(this.TransformPoint(this.routeParam.path[1]), true, 1f, false);
        yield return null;
        this.GotoRunningLinerNoNormalize(this.TransformPoint(this.routeParam.path[2]), true, 1f, false);
        yield return null;
        this.SetPosition(this.TransformPoint(this.routeParam.path[3]));
        this.WaitForSecond(1f);
        yield return null;
        this.m_Decoparts.ryuguCastleStart.StartInit(true);
        // The walk to path[4] keeps path[3]'s z, and only after it does the character snap to
        // path[4]'s own depth. Example: path[3].z = 1 and path[4] = (2,0,3) walks to (2,0,1), then
        // sets (2,0,3).
        Vector3 target = this.routeParam.path[4];
        target.z = this.routeParam.path[3].z;
        this.GotoRunningLinerNoNormalize(this.TransformPoint(target), true, 1f, false);
        yield return null;
        this.SetPosition(this.TransformPoint(this.routeParam.path[4]));
        this.GotoRunningLinerNoNormalize(this.TransformPoint(this.routeParam.path[5]), true, 1f, false);
        yield return null;
        this.GotoRunningLinerNoNormalize(this.TransformPoint(this.routeParam.path[6]), true, 1f, false);
        yield return null;

        if (this.m_Decoparts != null)
        {
            this.m_Decoparts.DecLockRefCount();
        }
        this.PlayLoop(CharaAnime.Wait);
        while (true)
        {
            if (this.changeAction != RyuguBook.ActionType.NUM)
            {
                break;
            }
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Plays Glad twice and opens the box with its particle effect. Beach2ActiveHige is on for five
    /// seconds, then the character plays Surprise. It then releases the lock count and idles until
    /// a change is queued.
    /// </summary>
    private IEnumerator Beach2PlayerRoutine(RyuguBook.RoutineParam param, bool resumed)
    {
        this.SetPosition(this.TransformPoint(this.routeParam.path[0]));
        yield return null;
        this.PlayLoop(CharaAnime.Wait);
        if (this.decoparts.IsTurned())
        {
            this.character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            this.character.Direction = Character.DIRECTION.Right;
        }
        this.character.SetFront();
        yield return null;

        while (this.m_Decoparts.IsEffectWaitFlag())
        {
            yield return null;
        }
        
        this.PlayAnimeAsync(CharaAnime.Glad, 2, false);
        yield return null;
        this.m_Decoparts.PlayBoxParticle();
        this.m_Decoparts.Beach2BoxOpen(true);
        this.m_Decoparts.Beach2ActiveHige(true);
        yield return null;
        this.PlayLoop(CharaAnime.Wait);
        // The hige object stays active through this wait and is turned off before Surprise plays.
        this.WaitForSecond(5f);
        yield return null;
        this.m_Decoparts.Beach2ActiveHige(false);
        this.PlayAnimeAsync(CharaAnime.Surprise, false);
        yield return null;
        if (this.m_Decoparts != null)
        {
            this.m_Decoparts.DecLockRefCount();
        }
        while (true)
        {
            if (this.changeAction != RyuguBook.ActionType.NUM)
            {
                break;
            }
            yield return null;
        }
        yield return null;
    }
}
