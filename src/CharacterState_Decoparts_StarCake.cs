/*
 * Runs a character through one of two roles at a star cake decoration, chosen by
 * routineParam.actionType. After walking to the entry point, the role routine runs to path[0],
 * turns, sets its role flag on the StarCake, jumps to path[1], faces sideways, sings or dances,
 * turns back, jumps back to path[0] and clears the flag. Every facing is mirrored when the
 * decoration IsTurned(). OnFinished reports to StarCake.Finish, and OnDecopartsMoving resets the
 * decoration's scale and rotation before the base move handling.
 */
using UnityEngine;
using EL;
using System.Collections;

public class CharacterState_Decoparts_StarCake : CharacterState_DecopartsBase
{
	StarCake m_Decoparts;
	/// <summary>
	/// Kept so OnFinished can pass its useFlag and index to StarCake.Finish; that call is skipped
	/// when the routine never started.
	/// </summary>
	StarCake.RoutineParam routineParam;
	StarCake.RouteParam routeParam;

    public CharacterState_Decoparts_StarCake(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_StarCake)
    {
    }

    /// <summary>
    /// RestoreShadow runs first so the shadow is put back even when the state is left by force.
    /// </summary>
    public override void OnFinished()
    {
        //十字転生で無理やり抜ける対策
        RestoreShadow();

        //中断したか自然抜けした際に、抜けて良か確認
        if (decoparts != null && routineParam != null)
        {
            ((StarCake)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
        }

        base.OnFinished();
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        //十字転生中は影の調整プロセスをバイパスする
        RestoreShadow();

        //最後に向きを初期化
        if(decoparts != null)
        {
            ((StarCake)decoparts).transform.localScale = Vector3.one;
            ((StarCake)decoparts).transform.localRotation = Quaternion.Euler(Vector3.zero);
        }

        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (StarCake.RoutineParam)param_;
        m_Decoparts = decoparts.GetComponent<StarCake>();
        routeParam = routineParam.routeParam;

        GotoRunningLinerNoNormalize(routineParam.entryPoint, false);
        yield return null;

        // Any other actionType runs no role routine, so the state ends after reaching the entry
        // point.
        switch (routineParam.actionType)
        {
            case StarCake.ActionType.HIKOBOSHI:
                RunAsyncAndBlockedResume(HikoboshiRoutine(routineParam, resumed));
                yield return null;
                break;
            case StarCake.ActionType.ORIHIME:
                RunAsyncAndBlockedResume(OrihimeRoutine(routineParam, resumed));
                yield return null;
                break;
        }
    }

    IEnumerator HikoboshiRoutine(StarCake.RoutineParam param, bool resumed)
    {
        // path needs at least two points: path[0], where the jump starts and ends, and path[1],
        // where it lands.
        GotoRunningLiner(TransformPoint(routeParam.path[0]), false, true);
        yield return null;

        // The facing before the jump depends on IsTurned; OrihimeRoutine uses the swapped pair.
        if(decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.Back;
        }
        else
        {
            character.Direction = Character.DIRECTION.BackRight;
        }

        yield return null;

        // The role flag is set just before jumping up and cleared only after jumping back down.
        m_Decoparts.SetHikoBoshiFlag(true);

        PlayJumpMotionAsync(TransformPoint(routeParam.path[1]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        if(decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }
        yield return null;

        PlayLoop(CharaAnime.Wait);
        yield return null;

        // rnd is 0 to 99 and <= 50 covers 51 values, so singing three times is chosen 51% of the
        // time and HipDance 49%.
        int rnd = UnityEngine.Random.Range(0, 100);
        if (rnd <= 50)
        {
            PlayAnimeAsync(CharaAnime.Sing, 3, false);
            yield return null;
        }
        else
        {
            PlayAnimeAsync(CharaAnime.HipDance, false);
            yield return null;
        }
        
        // Turns the other way before jumping back to path[0].
        if (decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            character.Direction = Character.DIRECTION.Left;
        }

        yield return null;

        PlayJumpMotionAsync(TransformPoint(routeParam.path[0]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        m_Decoparts.SetHikoBoshiFlag(false);
    }

    /// <summary>
    /// Same sequence as HikoboshiRoutine with the facing pairs swapped and the orihime flag
    /// instead.
    /// </summary>
    IEnumerator OrihimeRoutine(StarCake.RoutineParam param, bool resumed)
    {
        GotoRunningLiner(TransformPoint(routeParam.path[0]), false, true);
        yield return null;

        if(decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.BackRight;
        }
        else
        {
            character.Direction = Character.DIRECTION.Back;
        }
        yield return null;

        m_Decoparts.SetOrihimeFlag(true);

        PlayJumpMotionAsync(TransformPoint(routeParam.path[1]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        if(decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            character.Direction = Character.DIRECTION.Left;
        }
        yield return null;

        PlayLoop(CharaAnime.Wait);
        yield return null;

        int rnd = UnityEngine.Random.Range(0, 100);
        if(rnd <= 50)
        {
            PlayAnimeAsync(CharaAnime.Sing, 3, false);
            yield return null;
        }
        else
        {
            PlayAnimeAsync(CharaAnime.HipDance, false);
            yield return null;
        }
        
        if (decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }

        yield return null;

        PlayJumpMotionAsync(TransformPoint(routeParam.path[0]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        m_Decoparts.SetOrihimeFlag(false);
    }
}
