/*
 * Drives a character through playing a toy piano: it runs to a middle point, sits at the play
 * point, loops a piano animation while the piano's sound effect plays with the BGM turned down,
 * then walks back out to the entry point. All three points are offsets from the decoration's local
 * position, taken from the routine parameter. DecopartsRoutine sets the shared playing flag at its
 * start and clears it at its end. OnDecopartsMoving (clears playing, finishes the piano) and
 * OnFinished (restores the shadow, finishes the piano) wind down a session that is cut short.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ex2D;

/// <summary>
/// キャラクターがおもちゃのピアノを鳴らすためのキャラステート
/// </summary>
public class CharacterState_Decoparts_ToyPiano : CharacterState_DecopartsBase
{
   #region Member Variables

   private Vector3 defaultPosition = Vector3.zero;

   #endregion // Member Variables


   #region Public Methods

   /// <summary>
   /// コンストラクタ
   /// </summary>
   /// <param name="chara"></param>
   /// <param name="anime"></param>
   /// <param name="param"></param>
   public CharacterState_Decoparts_ToyPiano(Character chara, CharacterAnimeManager anime, object param, bool resume)
       : base(chara, anime, CharacterState.Decoparts_ToyPiano)
   {
   }


   /// <summary>
   /// Issues a walk to defaultPosition and restores the shadow hidden during play before base
   /// teardown, then stops the piano if a decoration is still attached.
   /// </summary>
   public override void OnFinished()
   {
        GotoWalkLiner(defaultPosition);

        RestoreShadow();
       base.OnFinished();

        if (decoparts != null)
        {
            ((ToyPiano)decoparts).Finish();
        }
   }

   /// <summary>
   /// Clears playing and finishes the piano before the base move handling runs, so the piano stops
   /// before the decoration is moved.
   /// </summary>
   protected override IEnumerator OnDecopartsMoving()
   {
          playing = false;

          if (decoparts != null)
          {
               ((ToyPiano)decoparts).Finish();
          }

        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
   }

   /// <summary>
   /// デコパーツの動作ループ
   /// </summary>
   /// <param name="param"></param>
   /// <param name="resumed"></param>
   /// <returns></returns>
   protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
   {
       ToyPiano.RoutineParam routineParam = (ToyPiano.RoutineParam)param_;

       Vector3 basePosition = decoparts.transform.localPosition;
        ToyPiano piano = (ToyPiano)decoparts;

        Vector3 fromPosition = basePosition + routineParam.entryPoint;
        Vector3 middlePosition = basePosition + routineParam.middlePoint;
        Vector3 toPosition = basePosition + routineParam.playPoint;

        this.playing = true;

        // Runs to the middle point first; the character is snapped to the play point only after
        // that.
        GotoRunningLinerNoNormalize(middlePosition, false, 1f, false);
        yield return null;

        HideShadow();

        Character.DIRECTION sitDirection;

        UpdateCharacterDivision(true);

        // Gives direction value 2 when the entry point is left of the play point and 3 otherwise;
        // e.g. entry x = -1 and play x = 2 gives b = 0, so (0 | 2) = 2.
        int b = (fromPosition.x < toPosition.x) ? 0 : 1;
        sitDirection = (Character.DIRECTION)(b | 2);

        character.Direction = sitDirection;
        SetPosition(toPosition);

        // 座る
        animeManager.Play(CharaAnime.Sit);
        yield return null;

        // 演奏
        animeManager.PlayLoop(CharaAnime.Piano, false);

        EL_Singleton<SoundManager>.GetInstance().Play(piano.GetSE());
        // The clip length sets how long the character plays; if GetSELength returns 0 or less, a
        // fixed 29.3 seconds is used.
        var maxTime = EL_Singleton<SoundManager>.GetInstance().GetSELength(piano.GetSE()) > 0.0f ? EL_Singleton<SoundManager>.GetInstance().GetSELength(piano.GetSE()) : 29.3f;

        EL_Singleton<SoundManager>.GetInstance().FadeToLowVolumeBGM(1);

        // Accumulates frame time until maxTime or an abort request; at 60 fps, 29.3 seconds is
        // about 1758 frames.
        float se_t = 0f;
        while (se_t < maxTime && !RequestingAbort())
        {
            se_t += Time.deltaTime;
            yield return null;
        }

        // The sound is stopped only on abort; on a normal finish the clip has already run its
        // length.
        if (RequestingAbort())
        {
            EL_Singleton<SoundManager>.GetInstance().StopSE(piano.GetSE());
        }

        // Runs on both exits of the loop, undoing FadeToLowVolumeBGM above.
        EL_Singleton<SoundManager>.GetInstance().FadeToDefaultVolumeBGM(1);

        SetLookDirectionLR(fromPosition);

        // Snaps back to the middle point, then walks out to the entry point, reversing the way in.
        SetPosition(middlePosition);
        GotoWalkLinerNoNormalize(fromPosition, 1f);
        yield return null;

        this.playing = false;
    }

    #endregion // Public Methods

    #region Private Methods

    /// <summary>
    /// キャラクターの座標を置き換える
    /// </summary>
    /// <param name="IsEnteringRoom"></param>
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        // True puts the character at the back and picks right or left from objManager.HasTurned;
        // false puts it at the front with the opposite side. This class calls it only with true.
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

    #endregion // Private Methods
}
