/*
 * Makes a character come in through a sleigh chair's threshold, jump in, sit for a random time,
 * jump back out, and then play a random reaction. DecopartsRoutine stores the starting position in
 * defaultPosition. OnDecopartsMoving uses it to put the character back while it resets the
 * sleigh's scale and rotation. The shadow is hidden only during each jump and is turned back on
 * afterwards, as well as in OnDecopartsMoving and in OnFinished.
 */
using UnityEngine;

using System;
using System.Collections;

using ex2D;
using ex2D.Math;
using ex2D.Detail;

public class CharacterState_Decoparts_SleighChair : CharacterState_DecopartsBase {
  public CharacterState_Decoparts_SleighChair(Character chara, CharacterAnimeManager anime, System.Object param, bool resume) : base(chara, anime, CharacterState.Decoparts_SleighChair) {}

  private SleighChair.RoutineParam routineParam = null;
  private Vector3 defaultPosition = Vector3.zero;

  public override void OnFinished() {
    base.OnFinished();

    if (decoparts != null)
    {
        // 状態終了時にSleighを必ず設置フラグを落とす。
        if (routineParam != null)
        {
            (decoparts as SleighChair).Finish(routineParam.useFlag);
        }

        animeManager.SetActiveShadow(true);
    }
  }

  protected override System.Collections.IEnumerator OnDecopartsMoving() {
    SetPosition(defaultPosition);

    if(decoparts != null) {
      decoparts.transform.localScale = Vector3.one;
      decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
    }

    RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);

    animeManager.SetActiveShadow(true);

    yield return null;
  }

  protected override System.Collections.IEnumerator DecopartsRoutine(System.Object param_, bool resumed) {
    routineParam = param_ as SleighChair.RoutineParam;
    var sleighChair = decoparts as SleighChair;

    // 座標を取得
    defaultPosition = GetPosition();
    // All target points are routine parameters offset from the sleigh's local position.
    Vector3 basePosition = sleighChair.transform.localPosition;

    // 目標場所に設定
    Vector3 entryPosition     = basePosition + routineParam.entryPoint;
    Vector3 thresholdPosition = basePosition + routineParam.thresholdPoint;
    Vector3 landingPosition   = basePosition + routineParam.landingPoint;
    Vector3 stayPosition      = basePosition + routineParam.stayPoint;

    UpdateCharacterDivision(true);

    // 出口で待機してから開始
    animeManager.Play(CharaAnime.Wait);
    {
      float waitTime = 0.5f;
      yield return new WaitForSeconds(waitTime);
    }

    // ジャンプ
    SetPosition(thresholdPosition);
    SetLookDirection(stayPosition);
    animeManager.SetActiveShadow(false);
    // A jump height of 0.1 keeps the hop into the seat low.
    PlayJumpMotionAsync(landingPosition, DEFAULT_JUMP_SPEED, 0.1f);
    yield return null;

    // 到着後の処理
    animeManager.SetActiveShadow(true);
    playing = true;
    // Faces right on a turned sleigh and left otherwise.
    character.Direction = (decoparts.IsTurned()) ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT;

    // 座る
    animeManager.Play(CharaAnime.Sitdown);
    {
      float sittingTime = 0.3f;
      // Moves from landing to stay over 0.3 seconds of frame time. The ratios stay below 1, so
      // with 0.1-second frames the positions set are 0, 1/3 and 2/3 of the way.
      for(float t = 0.0f; t < sittingTime; t += Time.deltaTime) {
        SetPosition(Vector3.Lerp(landingPosition, stayPosition, t / sittingTime));
        yield return null;
      }
    }

    // 座ったまま待機
    animeManager.PlayLoop(CharaAnime.Sit);
    // Float Random.Range includes both bounds, so the wait lies between minSitTime and maxSitTime
    // seconds.
    WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
    yield return null;

    // 退場後の処理
    playing = false;
    SetLookDirection(entryPosition);
    SetPosition(landingPosition);
    animeManager.SetActiveShadow(false);
    PlayJumpMotionAsync(thresholdPosition, DEFAULT_JUMP_SPEED, 0.1f);
    yield return null;
    // The return jump ends at the threshold, and then the character is snapped to the entry point.
    SetPosition(entryPosition);
    animeManager.SetActiveShadow(true);

    // Values run from 0 to 3 and 3 has no case, so one exit in four plays no reaction.
    switch(UnityEngine.Random.Range(0, 4)) {
    case 0:
      PlayAnimeAsync(CharaAnime.Glad);
      yield return null;
      break;
    case 1:
      PlayAnimeAsync(CharaAnime.FarmCare);
      yield return null;
      break;
    case 2:
      PlayAnimeAsync(CharaAnime.Tumble);
      yield return null;
      PlayAnimeAsync(CharaAnime.Surprise);
      yield return null;
      break;
    }
  }

  /// <summary>
  /// Entering faces back and exiting faces front; left or right flips with objManager.HasTurned and
  /// is mirrored between the two cases.
  /// </summary>
  private void UpdateCharacterDivision(bool IsEnteringRoom) {
    if(IsEnteringRoom) {
      character.SetBack();
      if(objManager.HasTurned) {
        character.SetLeft();
      } else {
        character.SetRight();
      }
    } else {
      character.SetFront();
      if(objManager.HasTurned) {
        character.SetRight();
      } else {
        character.SetLeft();
      }
    }
  }
}
