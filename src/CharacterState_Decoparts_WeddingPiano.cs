/*
 * Walks a character to a wedding piano, seats it and plays the piano sound for up to 43 seconds or
 * until an abort is requested. It then stands the character up and walks it back to the entry
 * point. The playing flag is held for the length of the routine and cleared by OnDecopartsMoving.
 * Both OnDecopartsMoving and OnFinished call Finish on the piano, and OnFinished also walks the
 * character toward defaultPosition.
 */
using UnityEngine;
using System.Collections;

//! ウェディング用ピアノ
public class CharacterState_Decoparts_WeddingPiano : CharacterState_DecopartsBase
{
    /// <summary>
    /// This field is never reassigned in this class, so OnFinished walks toward Vector3.zero.
    /// </summary>
    Vector3 defaultPosition = Vector3.zero;

    public
    CharacterState_Decoparts_WeddingPiano
    (
        global::Character chara,
        CharacterAnimeManager anime,
        object param,
        bool resume
    )
    : base(chara, anime, CharacterState.Decoparts_WeddingPiano)
    {
    }

    public override void OnFinished()
    {
        //ここでデフォルトポジションへ
        base.GotoWalkLiner(defaultPosition);
        RestoreShadow();
        base.OnFinished();

        if(decoparts != null)
        {
            ((WeddingPiano)decoparts).Finish();
        }
    }

    protected override
    System.Collections.IEnumerator
    OnDecopartsMoving()
    {
        playing = false;
        if(decoparts != null)
        {
            ((WeddingPiano)decoparts).Finish();
        }
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    protected override
    System.Collections.IEnumerator
    DecopartsRoutine
    (
        object param_,
        bool    resumed
    )
    {
        // パラメータを取り出してセット
        var routineParam= (WeddingPiano.RoutineParam)param_;

        var basePosition= decoparts.transform.localPosition;
        var piano       = ((WeddingPiano)decoparts);

        // 開始起点
        var fromPosition= basePosition + routineParam.entryPoint;
        var toPosition  = basePosition + routineParam.playPoint;

        // ここから移動開始
        playing = true;
        // Walking hands over to the sitting interpolation here; for example, sitStartTimings 0.5
        // is halfway from the entry point to the play point.
        var middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.sitStartTimings);
        KeepGotoNoNormalize(middlePosition);
        yield return null;

        // Called only with true here, which gives the back view, on the right when the room has
        // turned and on the left otherwise.
        UpdateCharacterDivision(true);

        // Faces opposite to the walking direction and downward, so the character turns round
        // before sitting.
        var sitDirection = (Character.DIRECTION)(
            ((fromPosition.x < toPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) | 
            Character.DIRECTION.Down);
        character.Direction = sitDirection;

        animeManager.Play(CharaAnime.Sitdown);
        animeManager.SetActiveShadow(false);

        {
            var t = 0.0f;
            var time = routineParam.sitTime;
            while (t < time)
            {
                t += Time.deltaTime;

                var position = Vector3.Lerp(middlePosition, toPosition, t / time);
                SetPosition(position);

                yield return null;
            }
        }
        animeManager.Play(CharaAnime.Sit);
        yield return null;

        animeManager.PlayLoop(CharaAnime.Piano);

        SetPosition(toPosition);

        // ここから演奏
        piano.PianoPlaySE();
        var se_t = 0.0f;
        // Playback lasts 43 seconds of frame time unless an abort is requested, and the sound is
        // stopped explicitly only in the abort case.
        while (se_t < 43.0f && !RequestingAbort())
        {
            se_t += Time.deltaTime;
            yield return null;
        }
        
        if (RequestingAbort())
        {
            piano.PianoStopSE();
        }

        // The BGM volume fades back to default whether the piece finished or was aborted.
        SoundManager.GetInstance().FadeToDefaultVolumeBGM();

        SetLookDirectionLR(fromPosition, false);

        animeManager.Play(CharaAnime.Situp);

        var t_up = 0.0f;
        // Standing up reuses sitTime, so getting up takes exactly as long as sitting down did.
        var time_up = routineParam.sitTime;
        while (t_up < time_up)
        {
            t_up += Time.deltaTime;

            var position = Vector3.Lerp(toPosition, middlePosition, t_up / time_up);
            SetPosition(position);

            yield return null;
        }

        SetPosition(middlePosition);
        animeManager.SetActiveShadow(true);

        GotoWalkLinerNoNormalize(fromPosition);
        yield return null;

        playing = false;
    }

    /// <summary>
    /// Passing true selects the back view and false the front view. The side is mirrored by
    /// objManager.HasTurned, and the two modes choose opposite sides for the same turn state.
    /// </summary>
    void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        if (IsEnteringRoom)
        {
            character.SetBack();
            if (objManager.HasTurned)
            {
                character.SetRight();
            }
            else
            {
                character.SetLeft();
            }
        }
        else
        {
            character.SetFront();
            if (objManager.HasTurned)
            {
                character.SetLeft();
            }
            else
            {
                character.SetRight();
            }
        }
    }
}
