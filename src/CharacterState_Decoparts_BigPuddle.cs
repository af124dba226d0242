/*
 * Takes a character through the big puddle decoration: it jumps from the entry point into the
 * puddle, plays three rounds of three glad poses that each spawn a pair of ripple effects with a
 * sound, then jumps out to the action point. DecopartsRoutine fills the shared position fields
 * from the decoration's local position plus the routine parameter's offsets. _JumpTo and
 * _GladAction read those fields, so they must run after DecopartsRoutine has set them. The shadow
 * is hidden during the visit. OnFinished and OnDecopartsMoving turn it back on and call the
 * puddle's Finish with the parameter's useFlag.
 */
using UnityEngine;
using System.Collections;
using Random = UnityEngine.Random;

/// <summary>
/// デコパーツ行動ステート/大きな水たまり
/// </summary>
public class CharacterState_Decoparts_BigPuddle : CharacterState_DecopartsBase
{
    /** 水たまり */
    private BigPuddle puddle = null;

    /** デコパーツルーチンパラメータ */
    private BigPuddle.RoutineParam routineParam = null;

    /** 出発地 */
    private Vector3 fromPosition;

    /** ジャンプ中継点 */
    private Vector3 middlePosition;

    /** 行動場所 */
    private Vector3 actionPosition;

    /** 波紋エフェクト */
    GameObject rippleEffect = null;

    /** 波紋場所 */
    private Vector3 ripplePosition;
    /// <summary>
    /// Second ripple location. DecopartsRoutine fills this and ripplePosition as a pair chosen by
    /// routineParam.index, and every ripple spawn puts one effect at each of the two.
    /// </summary>
    private Vector3 ripplePosition1;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public CharacterState_Decoparts_BigPuddle(Character chara, CharacterAnimeManager anime, object param, bool resume)
    :base(chara, anime, CharacterState.Decoparts_BigPuddle)
    {
    }

    /// <summary>
    /// 終了
    /// </summary>
    public override void OnFinished()
    {
        base.OnFinished();

        if( animeManager != null )
        {
            animeManager.SetActiveShadow(true);
        }

        // Finish is reached only after DecopartsRoutine has stored both the puddle and its
        // parameter.
        if( puddle != null && routineParam != null )
        {
            puddle.Finish(routineParam.useFlag);
        }
    }

    /// <summary>
    /// デコパーツ移動が割り込まれた
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        // When an interrupting move arrives, the shadow and the puddle are restored here before
        // the base class handling runs.
        if( puddle != null && routineParam != null )
        {
            if( animeManager != null )
            {
                animeManager.SetActiveShadow(true);
            }
            puddle.Finish(routineParam.useFlag);
        }

        RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);
        yield return null;
    }

    /// <summary>
    /// デコパーツルーチン
    /// </summary>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        puddle = (BigPuddle)decoparts;
        routineParam = (BigPuddle.RoutineParam)param_;

        Vector3 basePosition = decoparts.transform.localPosition;

        // Every target is the decoration's local position plus an offset from the parameter, so
        // the whole route moves with the decoration.
        fromPosition   = basePosition + routineParam.entryPoint;
        middlePosition = basePosition + routineParam.middlePoint;
        actionPosition = basePosition + routineParam.actionPoint;
        rippleEffect = routineParam.ripple;

        int index = routineParam.index;

        // index selects the pair of ripple offsets: 0 takes ripplePoint and ripplePoint1, 1 takes
        // ripplePoint2 and ripplePoint3, and 2 takes ripplePoint4 and ripplePoint5. Any other
        // value leaves both fields as they were, which is Vector3.zero on a fresh state.
        switch( index )
        {
            case 0:
                ripplePosition = basePosition + routineParam.ripplePoint;
                ripplePosition1 = basePosition + routineParam.ripplePoint1;
                break;
            case 1:
                ripplePosition = basePosition + routineParam.ripplePoint2;
                ripplePosition1 = basePosition + routineParam.ripplePoint3;
                break;
            case 2:
                ripplePosition = basePosition + routineParam.ripplePoint4;
                ripplePosition1 = basePosition + routineParam.ripplePoint5;
                break;
        }

        // The shadow stays hidden from here through the jump out. OnFinished or OnDecopartsMoving
        // turn it back on.
        animeManager.SetActiveShadow(false);

        RunAsyncAndBlockedResume(_JumpTo(), null);
        yield return null;

        // Random.Range with int arguments excludes the upper bound, so animNum is 0 to 5. The
        // default branch takes 0 and the listed cases take 1 to 5, and both branches run
        // _GladAction.
        int animNum = Random.Range(0, 6);

        switch( animNum )
        {
            default:
                RunAsyncAndBlockedResume(_GladAction(), null);
                yield return null;
                break;
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
                RunAsyncAndBlockedResume(_GladAction(), null);
                yield return null;
                break;
        }

        SetLookDirection(actionPosition);

        animeManager.SetActiveShadow(false);
        // Stops the ripple animation that _JumpTo started on landing for this index, before the
        // final jump to actionPosition.
        puddle.StopRippleAnimation(routineParam.index);

        PlayJumpMotionAsync(actionPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;
    }

    /// <summary>
    /// 大喜びポーズ
    /// </summary>
    private IEnumerator _GladAction()
    {
        // With int arguments Random.Range(3, 3) returns 3. The outer loop therefore runs three
        // rounds and the inner loop three poses per round, nine in all, unless RequestingAbort
        // ends a loop early.
        for( int term_count = 0, term_playCount = Random.Range(3, 3); term_count < term_playCount && !RequestingAbort(); ++term_count )
        {
            // lastRippleCount is declared with the inner loop, so it restarts at -1 each round. It
            // records which pose has already spawned its ripples.
            for( int count = 0, lastRippleCount = -1, playCount = Random.Range(3, 3); count < playCount && !RequestingAbort(); ++count )
            {
                character.Direction = (fromPosition.x < middlePosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left;
                animeManager.Play(CharaAnime.GladMute, null);

                var anime = animeManager.exSpriteAnime;
                while( animeManager.IsPlaying() )
                {
                    // Frame 6 can stay current for several rendered frames. Comparing
                    // lastRippleCount with count makes each pose spawn exactly one pair of
                    // ripples.
                    if( anime.GetCurFrameIndex() == 6 && lastRippleCount != count )
                    {
                        GameObject ripple = Object.Instantiate(rippleEffect);
                        if( ripple != null )
                        {
                            // The second effect is created only when the first exists. Both are
                            // parented to the decoration and placed at the two ripple positions
                            // chosen in DecopartsRoutine.
                            GameObject ripple1 = Object.Instantiate(rippleEffect);

                            ripple.SetParent(decoparts.transform);
                            ripple1.SetParent(decoparts.transform);
                            ripple.transform.position = ripplePosition;
                            ripple1.transform.position = ripplePosition1;

                            SoundManager.GetInstance().Play(SoundManager.SE.Ripple);
                            lastRippleCount = count;
                        }
                    }

                    yield return null;
                }

                yield return null;
            }

            // Each round ends with one full Wait animation, waited out frame by frame.
            animeManager.Play(CharaAnime.Wait, null);
            while( animeManager.IsPlaying() )
            {
                yield return null;
            }
            yield return null;
        }

    }

    /// <summary>
    /// 飛び込み（もどき）→ジャンプに変更
    /// </summary>
    private IEnumerator _JumpTo()
    {
        var pos_0 = fromPosition;
        // Control point of the quadratic curve: halfway between start and middle, lifted by twice
        // Character.JumpVector, which gives the jump its arc.
        var pos_1 = (fromPosition + middlePosition) * 0.5f + Character.JumpVector * 2f;
        var pos_2 = middlePosition;

        var bezier = new Bezier2(pos_0, pos_1, pos_2);

        SetLookDirection(middlePosition);

        animeManager.Play(CharaAnime.Jump1, null);
        while( animeManager.IsPlaying() )
        {
            yield return null;
        }

        animeManager.Play(CharaAnime.Jump2, null);
        // The character follows the curve for as long as Jump2 plays. rate is elapsed time over
        // the clip length, clamped to 0..1. For a 0.5 s clip, 0.25 s gives rate 0.5. The first
        // frame uses time 0, so the curve starts at fromPosition.
        float animeTime = animeManager.GetAnimeLength(CharaAnime.Jump2);
        var time = 0f;
        while( animeManager.IsPlaying() )
        {
            var rate = Mathf.Clamp01(time / animeTime);
            SetPosition(bezier.GetPointAtTime(rate));
            time += Time.deltaTime;
            yield return null;
        }

        // Landing in the puddle starts its ripple animation for this index and spawns one ripple
        // pair with a sound.
        puddle.PlayRippleAnimation(routineParam.index);

        GameObject ripple = Object.Instantiate(rippleEffect);
        if( ripple != null )
        {

            GameObject ripple1 = Object.Instantiate(rippleEffect);

            ripple.SetParent(decoparts.transform);
            ripple1.SetParent(decoparts.transform);
            ripple.transform.position = ripplePosition;
            ripple1.transform.position = ripplePosition1;
            SoundManager.GetInstance().Play(SoundManager.SE.Ripple);
        }

        character.Direction = (fromPosition.x < middlePosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left;
        // The last curve frame can stop short of rate 1, so the position is snapped onto
        // middlePosition before the Jump3 landing clip.
        SetPosition(middlePosition);

        animeManager.Play(CharaAnime.Jump3, null);
        while( animeManager.IsPlaying() )
        {
            yield return null;
        }

    }
}
