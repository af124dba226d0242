/*
 * Runs a character's ride on a parade decoration. The character runs to the entry point and then
 * the action point, turns to face the parade, jumps to its seat and sits down. On each frame while
 * the parade is not in its FINISH state, the seat position, the ride car's direction and the car's
 * animation are copied onto the character. The parameters are kept in a field that OnFinished
 * reads to restore the shadow and finish the parade with the use flag before the base cleanup
 * runs.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Decoparts_ParadeCommon
/// </summary>
public class CharacterState_Decoparts_ParadeCommon : CharacterState_DecopartsBase
{
    // /////////////////////////////////////////////////
    // private number

    // /////////////////////////////////////////////////
    // private object

    // /////////////////////////////////////////////////
    // private object


    // /////////////////////////////////////////////////
    // private variable

    // /////////////////////////////////////////////////
    // private function
    private ParadeBase unique = null;
    /// <summary>
    /// This field is set by DecopartsRoutine, and OnFinished skips finishing the parade while it is
    /// still null.
    /// </summary>
    private ParadeBase.RoutineParam routineParam;


    // /////////////////////////////////////////////////
    // public function

    /// <summary>
    /// Initializes a new instance of the <see cref="CharacterState_Decoparts_ParadeCommon"/> class.
    /// </summary>
    /// <param name="chara">Chara.</param>
    /// <param name="anime">Anime.</param>
    /// <param name="param">Parameter.</param>
    /// <param name="resume">If set to <c>true</c> resume.</param>
    public CharacterState_Decoparts_ParadeCommon(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_ParadeCommon)
    {
    }

    /// <summary>
    /// Ons the finished.
    /// </summary>
    public override void OnFinished()
    {
        RestoreShadow();

        if ( decoparts != null && routineParam != null )
        {
            ((ParadeBase)decoparts).Finish(routineParam.useFlag);
        }

        base.OnFinished();
    }

    /// <summary>
    /// Ons the decoparts moving.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();

        if (null != decoparts)
        {
            // Scale and rotation are reset to identity before the base moving routine runs, so the
            // decoration is moved with no scale or rotation applied.
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }

        RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);
        yield return null;
    }

    /// <summary>
    /// Decoparts Move Routine.
    /// </summary>
    /// <param name="param_">Parameter.</param>
    /// <param name="resumed">If set to <c>true</c> resumed.</param>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (ParadeBase.RoutineParam)param_;

        unique = decoparts.GetComponent<ParadeBase>();

        // Unlike in the pancake cushion state, these points are used as given, not as offsets from
        // the decoration's position.
        var fromPosition = routineParam.entryPoint;
        var toPosition = routineParam.actionPoint;

        // ゴールへ
        GotoRunningLinerNoNormalize(fromPosition);
        yield return null;
        GotoRunningLinerNoNormalize(toPosition);
        yield return null;

        // 仕様：引いている形の時だけ、背面キャラクターが90度右回転する
        if ( unique.IsTurned() ) { character.Direction = Character.DIRECTION.BackRight; }        
        else { character.Direction = Character.DIRECTION.Back; }

        // UpdatePosition with the seat index gives the seat's current position, which becomes the
        // jump target.
        var pos = unique.UpdatePosition(character.gameObject, routineParam.index);

        // 体の向きの調整（位置やジャンプ方向を変えることもできる）
        PlayJumpMotionAsync(pos);
        yield return null;

        // 座る。
        unique.SetSitDown(routineParam.index, true, character);
        PlayLoop(CharaAnime.Wait);
        yield return null;

        // 動いてる間
        while ( false == unique.IsState( ParadeBase.State.FINISH ) )
        {
            // On an abort request the parade is asked to finish, and the loop ends at once without
            // waiting for FINISH.
            if ( RequestingAbort() ) {
                // キャンセル
                unique.ReqFinish();
                break;
            }

            // The seat position is read again on every frame so that the character follows the
            // moving parade.
            character.transform.localPosition = unique.UpdatePosition(character.gameObject, routineParam.index);

            var ride = unique.GetRideCar( routineParam.index );
            ParadeCarBase car = null;

            if ( ride != null ) { car = ride.car; }
            // When the seat has no ride or no car, the character keeps its previous direction and
            // animation for that frame.
            if ( car != null ) { character.Direction = car.GetNowDirection(); }

            if ( car != null ) { PlayLoop(car.GetCharaAnime()); }
            yield return null;
        }

        yield return null;
    }
}
