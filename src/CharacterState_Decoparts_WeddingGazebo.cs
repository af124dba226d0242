/*
 * Moves a character into a wedding gazebo and has it either sit down or dive onto the seat. After
 * a random wait it stands up and walks back to the entry point. The regular walk covers only the
 * stretch up to middlePosition, and the rest is interpolated frame by frame here. The gazebo's sit
 * count is raised once the character is seated.
 */
using UnityEngine;
using System;
using System.Collections;

//! ウェディング用あずまや
public class CharacterState_Decoparts_WeddingGazebo : CharacterState_DecopartsBase
{
    WeddingGazebo.RoutineParam      routineParam    = null;

    //! コンストラクタ
    public
    CharacterState_Decoparts_WeddingGazebo
    (
        Character chara,
        CharacterAnimeManager anime,
        object param,
        bool resume
    )
    : base(chara, anime, CharacterState.Decoparts_WeddingGazebo)
    {
    }

    //! 終了処理
    public override void OnFinished()
    {
        base.OnFinished();

        // routineParam is set only by DecopartsRoutine, so a state finished before that routine
        // ran leaves the gazebo untouched.
        if (decoparts != null && routineParam != null)
        {
            ((WeddingGazebo)decoparts).Finish(routineParam.useFlag);
        }
    }

    //! メインルーチン
    protected override
    System.Collections.IEnumerator
    DecopartsRoutine
    (
        object param_,
        bool    resumed
    )
    {
        // パラメータを取り出してセット
        routineParam    = (WeddingGazebo.RoutineParam)param_;

        var basePosition= decoparts.transform.localPosition;
        var bench       = decoparts.GetComponent<WeddingGazebo>();
        var sittingAnimeState = CharaAnime.Sit;

        var fromPosition    = basePosition + routineParam.entryPoint;
        var toPosition      = basePosition + routineParam.actionPoint;

        // This is where walking hands over to the sit or dive motion; for example,
        // actionStartTiming 0.8 puts it 80% of the way from the entry point to the action point.
        var middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.actionStartTiming);

        // ここから移動開始
        KeepGotoNoNormalize(middlePosition);
        yield return null;

        if (routineParam.actionType == WeddingGazebo.ActionType.Sit)
        {
            // Faces opposite to the walking direction and downward, so the character turns round
            // before settling onto the seat.
            var sitDirection = (Character.DIRECTION)(
                    ((fromPosition.x < toPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) |
                    Character.DIRECTION.Down);
            character.Direction = sitDirection;

            animeManager.Play(CharaAnime.Sitdown);

            {
                var t = 0.0f;
                var time = routineParam.actionTime;
                // On the last frame t / time can pass 1, but Vector3.Lerp clamps it to 1, so the
                // seat point is not overshot.
                while (t < time)
                {
                    t += Time.deltaTime;

                    var position = Vector3.Lerp(middlePosition, toPosition, t / time);
                    SetPosition(position);

                    yield return null;
                }
            }

            animeManager.PlayLoop(sittingAnimeState);
        }
        else if (routineParam.actionType == WeddingGazebo.ActionType.Dive)
        {
            SetLookDirection(toPosition);

            // A quadratic curve whose control point is the midpoint raised by JumpVector times
            // diveJumpHeight, giving an arc from middlePosition down onto the seat.
            Bezier2 bezier = new Bezier2(middlePosition,
                    (toPosition + middlePosition) * 0.5f + Character.JumpVector * routineParam.diveJumpHeight, toPosition);

            PlayAnimeAsync(CharaAnime.Jump1, false);
            yield return null;

            animeManager.Play(CharaAnime.Jump2);

            {
                var t = 0.0f;
                var time = routineParam.actionTime;
                bool switchAnime = false;

                while (t < time)
                {
                    t += Time.deltaTime;

                    var rate = Mathf.Clamp01(t / time);
                    // Switches from Jump2 to Dive only once, when the clamped progress first
                    // passes action2StartTiming.
                    if (!switchAnime && rate > routineParam.action2StartTiming)
                    {
                        animeManager.Play(CharaAnime.Dive);
                        switchAnime = true;
                    }

                    SetPosition(bezier.GetPointAtTime(rate));

                    yield return null;
                }
            }

            if (bench != null)
            {
                bench.EmmitDustParticle();
            }

            // After a dive, standing up ends at the entry point plus diveLandingOffset instead of
            // at the original middle point.
            middlePosition = fromPosition + routineParam.diveLandingOffset;
        }

        SetPosition(toPosition);

        bench.CountUpSitCount();

        // Sits for a random time between minSitTime and maxSitTime.
        WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
        yield return null;

        SetLookDirectionLR(fromPosition, false);

        animeManager.Play(CharaAnime.Situp);

        {
            var t = 0.0f;
            var time = routineParam.situpTime;
            while (t < time)
            {
                t += Time.deltaTime;

                // The stand-up mirrors the sit-down, going back from the seat to middlePosition
                // over situpTime before the walk out.
                var position = Vector3.Lerp(toPosition, middlePosition, t / time);
                SetPosition(position);

                yield return null;
            }
        }

        SetPosition(middlePosition);

        GotoWalkLinerNoNormalize(fromPosition);
        yield return null;
    }
}
