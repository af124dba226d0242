/*
 * Drives a character through a visit to a tree house deco part as a chain of step coroutines:
 * entering through a floor door, taking a spot route, idling at the spot, and walking back out.
 * DecopartsRoutine loops on the actionType field, and each step writes the next step into that
 * field before it ends; NUM ends the loop. routineParam is set once from the routine argument.
 * routeParam is fetched from the deco part by ChangeRoutine and by the two boots routines, and the
 * spot routines and OutRoutine read it. ChangeRoutine raises the deco part's reference lock, and
 * the spot routines lower it once the character has settled. OnFinished reports the visit to the
 * deco part through Finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_Xmas16TreeHouse : CharacterState_DecopartsBase
{
    /// <summary>
    /// Xmas16TreeHouse component taken from decoparts when the routine starts; every step uses it
    /// for doors, ready flags, the lock and route lookup.
    /// </summary>
    Xmas16TreeHouse m_Decoparts = null;
    /// <summary>
    /// Cast from the routine argument; supplies the index, the entry, in and out points, the first
    /// action type, and the useFlag passed to Finish.
    /// </summary>
    Xmas16TreeHouse.RoutineParam routineParam = null;
    /// <summary>
    /// Route chosen for the current spot; its kind, path and point drive the spot routines, and
    /// OutRoutine retraces its path in reverse.
    /// </summary>
    Xmas16TreeHouse.RouteParam routeParam = null;
    /// <summary>
    /// Next step for the loop. Each pass of the loop reads this field, so a step that ends without
    /// writing it repeats the previous value; before any step writes it the value is NUM, which
    /// ends the loop at once.
    /// </summary>
    Xmas16TreeHouse.ActionType actionType = Xmas16TreeHouse.ActionType.NUM;

    /// <summary>
    /// Gives the base the Decoparts_Xmas16TreeHouse state id; param and resume are not kept here.
    /// </summary>
    public CharacterState_Decoparts_Xmas16TreeHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_Xmas16TreeHouse)
    {
    }

    /// <summary>
    /// Restores the shadow first because SitRoutine hides it during its shake animations.
    /// </summary>
    public override void OnFinished()
    {
		RestoreShadow();

        // routineParam is only assigned once DecopartsRoutine has run, so a state that finishes
        // earlier skips Finish.
        if (null != decoparts && null != routineParam)
        {
            ((Xmas16TreeHouse)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
        }

        base.OnFinished();
    }

	/// キャラのルーティンを開始する時のキャラの処理
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		// サイズと向きを強制的に戻しておく
		if (null != decoparts)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		// The base moving routine runs only after the scale and rotation reset, so it starts from
		// an identity transform.
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());

		yield return null;
	}

    /// <summary>
    /// Runs the step machine; for example IN leads to CHANGE, which leads to the route's spot type
    /// such as P1_BOX, which leads to OUT, which sets NUM and ends the loop.
    /// </summary>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (Xmas16TreeHouse.RoutineParam)param_;
        // Cached once so the step coroutines need no lookups of their own.
        m_Decoparts = decoparts.GetComponent<Xmas16TreeHouse>() as Xmas16TreeHouse;

        // The first step comes from routineParam, and every later step comes from the actionType
        // field written by the step before it.
        for (Xmas16TreeHouse.ActionType type = routineParam.actionType; Xmas16TreeHouse.ActionType.NUM != type; type = actionType)
        {
            switch (type)
            {
                case Xmas16TreeHouse.ActionType.IN:
                    // Each case hands its step to RunAsyncAndBlockedResume and yields one frame
                    // before the loop reads actionType again.
                    RunAsyncAndBlockedResume(InRoutine(routineParam, resumed));
                    yield return null;
                    break;
                case Xmas16TreeHouse.ActionType.OUT:
                    RunAsyncAndBlockedResume(OutRoutine(routineParam, resumed));
                    yield return null;
                    break;
                case Xmas16TreeHouse.ActionType.CHANGE:
                    RunAsyncAndBlockedResume(ChangeRoutine(routineParam, resumed));
                    yield return null;
                    break;
                case Xmas16TreeHouse.ActionType.P1_TABLE1:
                    // The bool picks the seat: true sits facing sideways with Sit, false sits
                    // facing away with Sit2.
                    RunAsyncAndBlockedResume(SitRoutine(routineParam, true));
                    yield return null;
                    break;
                case Xmas16TreeHouse.ActionType.P1_TABLE2:
                    RunAsyncAndBlockedResume(SitRoutine(routineParam, false));
                    yield return null;
                    break;
                case Xmas16TreeHouse.ActionType.P1_BOX:
                    RunAsyncAndBlockedResume(BoxRoutine(routineParam, resumed));
                    yield return null;
                    break;
                case Xmas16TreeHouse.ActionType.P1_TREE1:
                    RunAsyncAndBlockedResume(TreeRoutine(routineParam, true));
                    yield return null;
                    break;
                case Xmas16TreeHouse.ActionType.P1_TREE2:
                    RunAsyncAndBlockedResume(TreeRoutine(routineParam, false));
                    yield return null;
                    break;
                case Xmas16TreeHouse.ActionType.FLOOR_BOOTS:
                    RunAsyncAndBlockedResume(FloorBootsRoutine(routineParam, resumed));
                    yield return null;
                    break;
                case Xmas16TreeHouse.ActionType.P2_BOOTS1:
                    RunAsyncAndBlockedResume(TreeBootsRoutine(routineParam, true));
                    yield return null;
                    break;
                case Xmas16TreeHouse.ActionType.P2_BOOTS2:
                    RunAsyncAndBlockedResume(TreeBootsRoutine(routineParam, false));
                    yield return null;
                    break;
                case Xmas16TreeHouse.ActionType.P2_LAG1:
                case Xmas16TreeHouse.ActionType.P2_LAG2:
                    // Both rug spots share one routine, which reads its positions from routeParam.
                    RunAsyncAndBlockedResume(LagRoutine(routineParam, resumed));
                    yield return null;
                    break;
                case Xmas16TreeHouse.ActionType.P2_BED:
                    RunAsyncAndBlockedResume(SleepRoutine(routineParam, resumed));
                    yield return null;
                    break;
                default:
                    // Any other action type runs SitRoutine with resumed as the side flag, so true
                    // gives the sideways seat and false the back-facing one.
                    RunAsyncAndBlockedResume(SitRoutine(routineParam, resumed));
                    yield return null;
                    break;
            }
        }
    }

    /// <summary>
    /// Reads the routineParam field rather than its argument, and needs at least two inPoints and
    /// at least one outPoints.
    /// </summary>
    IEnumerator InRoutine(Xmas16TreeHouse.RoutineParam param, bool resumed)
    {
        m_Decoparts.FloorDoor(true);
		GotoRunningLinerNoNormalize(routineParam.inPoints[0]);
        yield return null;
		GotoRunningLinerNoNormalize(routineParam.inPoints[1]);
        yield return null;
        m_Decoparts.FloorDoor(false);
        // Snaps the character from the second in point to the first out point before the out path
        // is walked.
        SetPosition(routineParam.outPoints[0]);
		GotoRunningLinerNoNormalize(routineParam.outPoints);
        yield return null;

        PlayLoop(CharaAnime.Wait);
        yield return null;

        // A fresh route is picked next, through ChangeRoutine.
        actionType = Xmas16TreeHouse.ActionType.CHANGE;
    }

    IEnumerator ChangeRoutine(Xmas16TreeHouse.RoutineParam param, bool resumed)
    {
        // Every spot routine except FloorBootsRoutine calls DecRefLock once the character has
        // settled. The early exit on a null route releases it straight away.
        m_Decoparts.IncRefLock();

        // A null route ends this step without setting actionType. The loop then runs CHANGE again,
        // and the lock is released before each retry.
        routeParam = m_Decoparts.GetRouteParam(routineParam.index);
        if (null == routeParam)
        {
            m_Decoparts.DecRefLock();
            yield break;
        }

        // Holds the character in its wait loop, one frame at a time, for as long as the deco part
        // reports a fade-out.
        while (m_Decoparts.CheckFadeOutFlag())
        {
            PlayLoop(CharaAnime.Wait);
            yield return null;
        }

        // A FLOOR route clears the ready flag. Any other route marks the spot as P1 while the play
        // room flag is set and as P2 otherwise, the same pairing CheckRoom tests.
        if (Xmas16TreeHouse.Kind.FLOOR != routeParam.kind)
        {
            if (m_Decoparts.GetPlayRoomFlag())
            {
                m_Decoparts.SetReadyFlag(routineParam.index, Xmas16TreeHouse.Kind.P1);
            }
            else
            {
                m_Decoparts.SetReadyFlag(routineParam.index, Xmas16TreeHouse.Kind.P2);
            }
        }
        else
        {
            m_Decoparts.SetReadyFlag(routineParam.index, Xmas16TreeHouse.Kind.NONE);
        }

        GotoRunningLinerNoNormalize(TransformPoint(routeParam.path)); // 猫を歩かせる
        yield return null;

        // The route's own type picks the spot routine to run next.
        actionType = routeParam.type;

        yield return null;
    }

    /// <summary>
    /// Retraces the visit in reverse: route path, then out points, then in points with the floor
    /// door open, then a walk to entryPoint.
    /// </summary>
    IEnumerator OutRoutine(Xmas16TreeHouse.RoutineParam param, bool resumed)
    {
        // Clears the ready flag before leaving so the spot no longer counts as occupied.
        m_Decoparts.SetReadyFlag(routineParam.index, Xmas16TreeHouse.Kind.NONE);

        List<Vector3> path = new List<Vector3>(TransformPoint(routeParam.path));
        path.Reverse();
        GotoRunningLinerNoNormalize(path.ToArray()); // 猫を歩かせる
        yield return null;
        path = new List<Vector3>(routineParam.outPoints);
        path.Reverse();
        GotoRunningLinerNoNormalize(path.ToArray()); // 猫を歩かせる
        yield return null;
        path = new List<Vector3>(routineParam.inPoints);
        path.Reverse();
        // Snaps to the last in point, since the reversed list starts there; for in points [A, B]
        // the character is placed at B and walks to A.
        SetPosition(path[0]);
        m_Decoparts.FloorDoor(true);
        GotoRunningLinerNoNormalize(path.ToArray()); // 猫を歩かせる
        yield return null;
        m_Decoparts.FloorDoor(false);
        GotoRunningLinerNoNormalize(routineParam.entryPoint);
        yield return null;

        actionType = Xmas16TreeHouse.ActionType.NUM;
    }

    /// <summary>
    /// A P1 route is valid only while the play room flag is set, and a P2 route only while it is
    /// clear; any other kind is always valid.
    /// </summary>
    bool CheckRoom(Xmas16TreeHouse.RouteParam param)
    {
        if (Xmas16TreeHouse.Kind.P1 == param.kind && false == m_Decoparts.GetPlayRoomFlag())
        {
            return false;
        }

        if (Xmas16TreeHouse.Kind.P2 == param.kind && true == m_Decoparts.GetPlayRoomFlag())
        {
            return false;
        }

        return true;
    }

    IEnumerator BoxRoutine(Xmas16TreeHouse.RoutineParam param, bool resume)
    {
        float t = 0.0f;
        float time = 0.0f;

        GotoRunningLinerNoNormalize(TransformPoint(routeParam.point)); // 猫を歩かせる
        yield return null;
        animeManager.PlayLoop(CharaAnime.Wait);

        if (decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            character.Direction = Character.DIRECTION.Left;
        }

        yield return null;

        // Releases the lock that ChangeRoutine took, now that the character is at the box and
        // facing it.
        m_Decoparts.DecRefLock();

        t = 0.0f;
        // Idle length is 5 to 10 seconds, summed from Time.deltaTime each frame.
        time = Random.Range(5.0f, 10.0f);
        while (t < time)
        {
            t += Time.deltaTime;
            // The int form of Random.Range returns 0 to 99, so values 0 and 1 give each frame a 2
            // in 100 chance of the Glad animation.
            if (Random.Range(0, 100) <= 1)
            {
                PlayAnimeAsync(CharaAnime.Glad, 1); // 猫を動かす
                yield return null;
                animeManager.PlayLoop(CharaAnime.Wait);
            }

            // Leaves early for a new route when the room no longer matches and the deco part is
            // not READY; the lock is already released, so the next ChangeRoutine call keeps the
            // count balanced.
            if (false == CheckRoom(routeParam) && false == m_Decoparts.IsState(Xmas16TreeHouse.State.READY))
            {
                actionType = Xmas16TreeHouse.ActionType.CHANGE;
                yield break;
            }

            yield return null;
        }

        // Turns away from the box before OutRoutine starts the walk back.
        if (decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.BackRight;
        }
        else
        {
            character.Direction = Character.DIRECTION.Back;
        }

        yield return null;

        actionType = Xmas16TreeHouse.ActionType.OUT;
    }

    IEnumerator TreeRoutine(Xmas16TreeHouse.RoutineParam param, bool side)
    {
        float t = 0.0f;
        float time = 0.0f;

        GotoRunningLinerNoNormalize(TransformPoint(routeParam.point)); // 猫を歩かせる
        yield return null;
        // The side flag picks the animation only; both branches below set the same facing.
        if (side)
        {
            animeManager.PlayLoop(CharaAnime.StarCake_Back_02);
        }
        else
        {
            animeManager.PlayLoop(CharaAnime.StarCake_Back_01);
        }

        if (side)
        {
            if (decoparts.IsTurned())
            {
                character.Direction = Character.DIRECTION.Right;
            }
            else
            {
                character.Direction = Character.DIRECTION.Left;
            }
            yield return null;
        }
        else
        {
            if (decoparts.IsTurned())
            {
                character.Direction = Character.DIRECTION.Right;
            }
            else
            {
                character.Direction = Character.DIRECTION.Left;
            }
            yield return null;
        }

        // Released only after the character reaches the spot and turns to face it, as in the other
        // spot routines.
        m_Decoparts.DecRefLock();

        t = 0.0f;
        time = Random.Range(5.0f, 10.0f);
        while (t < time)
        {
            t += Time.deltaTime;

            if (false == CheckRoom(routeParam) && false == m_Decoparts.IsState(Xmas16TreeHouse.State.READY))
            {
                actionType = Xmas16TreeHouse.ActionType.CHANGE;
                yield break;
            }

            yield return null;
        }

        // Returns to the last path point so the reversed path in OutRoutine starts where the
        // character stands.
        GotoRunningLinerNoNormalize(TransformPoint(routeParam.path[routeParam.path.Length - 1])); // 猫を歩かせる
        yield return null;

        actionType = Xmas16TreeHouse.ActionType.OUT;
    }

    IEnumerator TreeBootsRoutine(Xmas16TreeHouse.RoutineParam param, bool side)
    {
        float t = 0.0f;
        float time = 0.0f;
        // Fetched again here rather than reused, so this step reads the route for
        // routineParam.index as it is now.
        routeParam = m_Decoparts.GetRouteParam(routineParam.index);

        // Facing before the jump depends on side; after landing, the mapping below is used
        // instead.
        if (side)
        {
            if (decoparts.IsTurned())
            {
                character.Direction = Character.DIRECTION.Right;
            }
            else
            {
                character.Direction = Character.DIRECTION.Left;
            }
        }
        else
        {
            if (decoparts.IsTurned())
            {
                character.Direction = Character.DIRECTION.Back;
            }
            else
            {
                character.Direction = Character.DIRECTION.BackRight;
            }
        }
        yield return null;
        // ジャンプ
		PlayJumpMotionAsync(TransformPoint(routeParam.point), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        animeManager.PlayLoop(CharaAnime.Wait);
        if (false == side)
        {
            if (decoparts.IsTurned())
            {
                character.Direction = Character.DIRECTION.Right;
            }
            else
            {
                character.Direction = Character.DIRECTION.Left;
            }
        }
        else
        {
            if (decoparts.IsTurned())
            {
                character.Direction = Character.DIRECTION.Left;
            }
            else
            {
                character.Direction = Character.DIRECTION.Right;
            }
        }
        yield return null;

        m_Decoparts.DecRefLock();

        t = 0.0f;
        time = Random.Range(5.0f, 10.0f);
        while (t < time)
        {
            t += Time.deltaTime;

            if (false == CheckRoom(routeParam) && false == m_Decoparts.IsState(Xmas16TreeHouse.State.READY))
            {
                actionType = Xmas16TreeHouse.ActionType.CHANGE;
                yield break;
            }

            yield return null;
        }

        // ジャンプ
		PlayJumpMotionAsync(TransformPoint(routeParam.path[routeParam.path.Length - 1]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        actionType = Xmas16TreeHouse.ActionType.OUT;
    }

    /// <summary>
    /// Walks the route path again, then jumps up with height 1 instead of DEFAULT_JUMP_HEIGHT.
    /// </summary>
    IEnumerator FloorBootsRoutine(Xmas16TreeHouse.RoutineParam param, bool resume)
    {
        float t = 0.0f;
        float time = 0.0f;
        routeParam = m_Decoparts.GetRouteParam(routineParam.index);

        GotoRunningLinerNoNormalize(TransformPoint(routeParam.path)); // 猫を歩かせる
        yield return null;

        if (decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.Back;
        }
        else
        {
            character.Direction = Character.DIRECTION.BackRight;
        }
        yield return null;
        // ジャンプ
		PlayJumpMotionAsync(TransformPoint(routeParam.point), DEFAULT_JUMP_SPEED, 1f);
        yield return null;

        animeManager.PlayLoop(CharaAnime.Wait);
        if (decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            character.Direction = Character.DIRECTION.Left;
        }
        yield return null;

        t = 0.0f;
        time = Random.Range(5.0f, 10.0f);
        // Waits 5 to 10 seconds with no room check, so a room change cannot cut this stay short.
        while (t < time)
        {
            t += Time.deltaTime;
            yield return null;
        }
        // ジャンプ
		PlayJumpMotionAsync(TransformPoint(routeParam.path[routeParam.path.Length - 1]), DEFAULT_JUMP_SPEED, 1f);
        yield return null;

        // Goes straight to entryPoint and ends the visit with NUM, skipping OutRoutine and its
        // door and out paths.
        GotoRunningLinerNoNormalize(routineParam.entryPoint); // 猫を歩かせる
        yield return null;

        actionType = Xmas16TreeHouse.ActionType.NUM;
    }

    IEnumerator LagRoutine(Xmas16TreeHouse.RoutineParam param, bool resume)
    {
        float t = 0.0f;
        float time = 0.0f;

        Vector3 fromPosition = TransformPoint(routeParam.path[routeParam.path.Length - 1]);
        Vector3 toPosition = TransformPoint(routeParam.point);
        // The halfway point of the approach; with from at (0,0,0) and to at (2,0,0) it is (1,0,0).
        Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, 0.5f);

        GotoRunningLinerNoNormalize(middlePosition); // 猫を歩かせる
        yield return null;

        if (decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            character.Direction = Character.DIRECTION.Left;
        }

        animeManager.Play(CharaAnime.Sitdown);
        time = 0.2f;
        while (t < time)
        {
            t += Time.deltaTime;
            // On the last frame t / time can pass 1; Vector3.Lerp clamps it, and SetPosition after
            // the loop fixes the exact end.
            SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
            yield return null;
        }
        animeManager.PlayLoop(CharaAnime.Sleeping);
        SetPosition(toPosition);

        // The lock is released only after the character lies at the spot.
        m_Decoparts.DecRefLock();

        // t is reset because the slide loop used it.
        t = 0.0f;
        time = Random.Range(5.0f, 10.0f);
        while (t < time)
        {
            t += Time.deltaTime;

            if (false == CheckRoom(routeParam) && false == m_Decoparts.IsState(Xmas16TreeHouse.State.READY))
            {
                actionType = Xmas16TreeHouse.ActionType.CHANGE;
                yield break;
            }

            yield return null;
        }

        animeManager.Play(CharaAnime.Situp);
        t = 0.0f;
        time = 0.2f;
        while (t < time)
        {
            t += Time.deltaTime;
            SetPosition(Vector3.Lerp(toPosition, middlePosition, t / time));
            yield return null;
        }
        // Forces the exact halfway point after the timed slide back before walking on.
        SetPosition(middlePosition);

        GotoRunningLinerNoNormalize(fromPosition); // 猫を歩かせる
        yield return null;

        actionType = Xmas16TreeHouse.ActionType.OUT;
    }

    IEnumerator SleepRoutine(Xmas16TreeHouse.RoutineParam param, bool resume)
    {
        float t = 0.0f;
        float time = 0.0f;

        Vector3 fromPosition = TransformPoint(routeParam.path[routeParam.path.Length - 1]);
        Vector3 toPosition = TransformPoint(routeParam.point);
        Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, 0.5f);

        // The bed is switched off for the approach and slide, on while lying, off again for the
        // getting up, and back on once the character has walked away.
        m_Decoparts.BathRoomBedActive(false);

        GotoRunningLinerNoNormalize(middlePosition); // 猫を歩かせる
        yield return null;

        if (decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            character.Direction = Character.DIRECTION.Left;
        }

        animeManager.Play(CharaAnime.Sitdown);
        time = 0.2f;
        while (t < time)
        {
            t += Time.deltaTime;
            SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
            yield return null;
        }
        animeManager.PlayLoop(CharaAnime.Sleeping);
        SetPosition(toPosition);

        m_Decoparts.BathRoomBedActive(true);

        m_Decoparts.DecRefLock();

        t = 0.0f;
        // Sleeps longer than the other spots, 10 to 20 seconds.
        time = Random.Range(10.0f, 20.0f);
        while (t < time)
        {
            t += Time.deltaTime;
            // A 4 second bob: for the first 2 seconds the character rises to 0.05, and over the
            // next 2 it sinks back. At t = 1 the lift is 0.025; at t = 3.5 it is 0.05 × (2 − 1.5)
            // / 2 = 0.0125.
            float per = t % 4.0f;
            if (per <= 2.0f)
            {
                SetPosition(toPosition + (Vector3.up * (0.05f * (per / 2.0f))));
            }
            else
            {
                SetPosition(toPosition + (Vector3.up * ((0.05f * ((2.0f - (per % 2.0f)) / 2.0f)))));
            }

            // An early exit leaves the bed switched on and the character lifted.
            if (false == CheckRoom(routeParam) && false == m_Decoparts.IsState(Xmas16TreeHouse.State.READY))
            {
                actionType = Xmas16TreeHouse.ActionType.CHANGE;
                yield break;
            }

            yield return null;
        }

        m_Decoparts.BathRoomBedActive(false);

        animeManager.Play(CharaAnime.Situp);
        t = 0.0f;
        time = 0.2f;
        while (t < time)
        {
            t += Time.deltaTime;
            SetPosition(Vector3.Lerp(toPosition, middlePosition, t / time));
            yield return null;
        }
        SetPosition(middlePosition);

        GotoRunningLinerNoNormalize(fromPosition); // 猫を歩かせる
        yield return null;

        m_Decoparts.BathRoomBedActive(true);

        actionType = Xmas16TreeHouse.ActionType.OUT;
    }

    IEnumerator SitRoutine(Xmas16TreeHouse.RoutineParam param, bool side)
    {
        float t = 0.0f;
        float time = 0.0f;

        Vector3 fromPosition = TransformPoint(routeParam.path[routeParam.path.Length - 1]);
        Vector3 toPosition = TransformPoint(routeParam.point);
        Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, 0.5f);

        GotoRunningLinerNoNormalize(middlePosition); // 猫を歩かせる
        yield return null;

        // side true gives the sideways Sitdown and Sit pair, false the back-facing Sitdown2 and
        // Sit2 pair; both slide from the halfway point to the spot in 0.2 seconds.
        if (side)
        {
            if (decoparts.IsTurned())
            {
                character.Direction = Character.DIRECTION.Left;
            }
            else
            {
                character.Direction = Character.DIRECTION.Right;
            }

            animeManager.Play(CharaAnime.Sitdown);
            time = 0.2f;
            while (t < time)
            {
                t += Time.deltaTime;
                SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
                yield return null;
            }
            animeManager.PlayLoop(CharaAnime.Sit);
        }
        else
        {
            if (decoparts.IsTurned())
            {
                character.Direction = Character.DIRECTION.BackRight;
            }
            else
            {
                character.Direction = Character.DIRECTION.Back;
            }

            animeManager.Play(CharaAnime.Sitdown2);
            // Resetting t here has no effect on this path, because t is still 0 from its
            // declaration.
            t = 0.0f;
            time = 0.2f;
            while (t < time)
            {
                t += Time.deltaTime;
                SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
                yield return null;
            }
            animeManager.PlayLoop(CharaAnime.Sit2);
        }
        SetPosition(toPosition);

        m_Decoparts.DecRefLock();

        t = 0.0f;
        time = Random.Range(5.0f, 10.0f);
        while (t < time)
        {
            t += Time.deltaTime;
            // Values 0, 1 and 2 pass, so each frame has a 3 in 100 chance of a shake animation.
            if (2 >= Random.Range(0, 100))
            {
                if (side)
                {
                    PlayAnimeAsync(CharaAnime.SitShake, 3);
					// Nothing in this routine shows the shadow again; RestoreShadow runs in
					// OnDecopartsMoving and OnFinished.
					HideShadow();
                    yield return null;
                    animeManager.PlayLoop(CharaAnime.Sit);
                }
                else
                {
                    PlayAnimeAsync(CharaAnime.SitShakeBack, 3);
					HideShadow();
                    yield return null;
                    animeManager.PlayLoop(CharaAnime.Sit2);
                }
            }

            if (false == CheckRoom(routeParam) && false == m_Decoparts.IsState(Xmas16TreeHouse.State.READY))
            {
                actionType = Xmas16TreeHouse.ActionType.CHANGE;
                yield break;
            }

            yield return null;
        }

        // Stands up with the animation that matches the seat, then slides back to the halfway
        // point and walks to the end of the path.
        if (side)
        {
            animeManager.Play(CharaAnime.Situp);
        }
        else
        {
            animeManager.Play(CharaAnime.Situp2);
        }
        t = 0.0f;
        time = 0.2f;
        while (t < time)
        {
            t += Time.deltaTime;
            SetPosition(Vector3.Lerp(toPosition, middlePosition, t / time));
            yield return null;
        }
        SetPosition(middlePosition);

        GotoRunningLinerNoNormalize(fromPosition); // 猫を歩かせる
        yield return null;

        actionType = Xmas16TreeHouse.ActionType.OUT;
    }
}
