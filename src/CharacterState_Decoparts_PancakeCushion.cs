/*
 * Drives a character's visit to a pancake cushion decoration as a coroutine state. The character
 * walks to a point partway along the line from entry to cushion, then either slides down onto the
 * cushion to sit or dives onto it along a curved arc. After a random rest, a sitter stands back up
 * to that partway point and walks off, while a diver tumbles and jumps back to the entry point.
 * The routine keeps its parameters in a field so that OnFinished can restore the shadow and tell
 * the cushion to finish with the parameter's use flag.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// パンケーキクッション.
/// </summary>
public class CharacterState_Decoparts_PancakeCushion : CharacterState_DecopartsBase
{
    // /////////////////////////////////////////////////
    // private enum

    // /////////////////////////////////////////////////
    // private number

    // /////////////////////////////////////////////////
    // private object

    // /////////////////////////////////////////////////
    // private variable

    private PancakeCushion.RoutineParam routineParam;

    // /////////////////////////////////////////////////
    // public function

    /// <summary>
    /// Initializes a new instance of the<see cref="CharacterState_Decoparts_PancakeCushion"/>class.
    /// </summary>
    /// <param name="chara">Chara.</param>
    /// <param name="anime">Anime.</param>
    /// <param name="param">Parameter.</param>
    /// <param name="resume">If set to<c>true</c>resume.</param>
    public CharacterState_Decoparts_PancakeCushion(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_PancakeCushion)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();

        // 影復活
        RestoreShadow();

        // Finish is only sent once DecopartsRoutine has stored routineParam, so a state that ends
        // before the routine starts leaves the cushion untouched.
        if (decoparts != null && routineParam != null) {
            ((PancakeCushion)decoparts).Finish(routineParam.useFlag);
        }
    }

    /// <summary>
    /// デコパーツの処理ルーチン。
    /// </summary>
    /// <param name="param_">Parameter.</param>
    /// <param name="resumed">If set to<c>true</c>resumed.</param>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        // The parameter is cast directly, so any other object type throws here; entryPoint and
        // actionPoint are offsets added to the decoration's local position.
        routineParam = (PancakeCushion.RoutineParam)param_;

        var basePosition = decoparts.transform.localPosition;
        var cushion = decoparts.GetComponent<PancakeCushion>();
        var fromPosition = basePosition + routineParam.entryPoint;
        var toPosition = basePosition + routineParam.actionPoint;
        // actionStartTiming chooses where the approach stops along the entry-to-cushion line; for
        // example, 0.25 with from at x=0 and to at x=8 gives a middle point at x=2.
        var middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.actionStartTiming);

        KeepGotoNoNormalize(middlePosition);
        yield return null;

        if (routineParam.actionType == PancakeCushion.ActionType.Sit)
        {
            // The character faces Left when the cushion lies toward larger x than the entry, and
            // Back otherwise, including when both x values are equal.
            var sitDirection = (fromPosition.x < toPosition.x ? Character.DIRECTION.Left : Character.DIRECTION.Back);
            character.Direction = sitDirection;
            animeManager.Play(CharaAnime.Sitdown, null);

            var time = 0.0f;
            var moveTime = routineParam.actionTime;
            // Lerp clamps its fraction, so the last frame may overrun the time but never the
            // target; with an actionTime of zero the loop is skipped.
            while (time < moveTime)
            {
                time += Time.deltaTime;
                SetPosition(Vector3.Lerp(middlePosition, toPosition, time / moveTime));
                yield return null;
            }

            animeManager.PlayLoop(CharaAnime.Sit);
        }
        else
        {
            // パンケーキの中央上へ姿勢制御
            SetLookDirection(toPosition);

            // The control point sits halfway between the start and the cushion, raised by
            // JumpVector scaled by diveJumpHeight, so a larger height gives a higher arc while
            // both ends stay fixed.
            var bezier = new Bezier2(middlePosition, ((toPosition + middlePosition) * 0.5f) + (Character.JumpVector * routineParam.diveJumpHeight), toPosition);

            PlayAnimeAsync(CharaAnime.Jump1);
            yield return null;

            animeManager.Play(CharaAnime.Jump2, null);

            var time = 0.0f;
            var moveTime = routineParam.actionTime;
            var switchAnime = false;
            while (time < moveTime)
            {
                time += Time.deltaTime;

                var n = Mathf.Clamp01(time / moveTime);
                // The Dive animation starts once, on the first frame whose progress passes
                // action2StartTiming; for example, 0.6 with a 1 second actionTime switches after
                // about 0.6 seconds.
                if ((false == switchAnime) && (n > routineParam.action2StartTiming)) {
                    animeManager.Play(CharaAnime.Dive);
                    switchAnime = true;
                }

                SetPosition(bezier.GetPointAtTime(n));
                yield return null;
            }

            // クッション上パーティクル発生
            if (null != cushion) {
                cushion.EmmitDustParticle();
            }

            middlePosition = fromPosition + routineParam.diveLandingOffset;
        }

        // Snapping onto the cushion makes both branches end exactly on it, even if a loop stopped
        // short or never ran.
        SetPosition(toPosition);

        // クッションする時間待機
        WaitForSecondWithRequestingAbort(Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
        // The rest length is drawn between minSitTime and maxSitTime by the float overload of
        // Random.Range, which can return either bound.
        yield return null;

        if (routineParam.actionType == PancakeCushion.ActionType.Sit)
        {
            // パンケーキの中央下へ姿勢制御
            animeManager.Play(CharaAnime.Situp, null);

            var time = 0.0f;
            var moveTime = routineParam.situpTime;
            while (time < moveTime)
            {
                time += Time.deltaTime;
                // Sitting up reverses the sit-down slide, moving from the cushion back to
                // middlePosition over situpTime.
                SetPosition(Vector3.Lerp(toPosition, middlePosition, time / moveTime));
                yield return null;
            }

            SetPosition(middlePosition);

            // The sitter walks on from the stopping point rather than returning to the entry
            // point.
            GotoWalkLinerNoNormalize(middlePosition, null);
        }
        else
        {
            PlayAnimeAsync(CharaAnime.Tumble2);
            yield return null;

            // The diver faces the entry point and jumps straight back to it.
            SetLookDirection(fromPosition);
            PlayJumpMotionAsync(fromPosition);
        }

        yield return null;
    }
}
